using System;

namespace Lanvafen.Olap.Core.Interfaces
{
    /// <summary>
    /// The name under which a user settings storage keeps the settings class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class UserSettingsNameAttribute : Attribute
    {
        public UserSettingsNameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
