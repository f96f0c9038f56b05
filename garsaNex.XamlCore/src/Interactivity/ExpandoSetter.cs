using System.Collections.Generic;
using System.Windows;

namespace garsaNex.XamlCore.Interactivity
{
    /// <summary>
    /// A setter of a property given by name: the target type's dependency property of that name, or else
    /// an expando property, an attached property of that name registered here on first use (so a template
    /// can bind to it as ExpandoSetter.Name).
    /// </summary>
    public class ExpandoSetter : SetterBase
    {
        private static readonly Dictionary<string, DependencyProperty> expandoProperties = new Dictionary<string, DependencyProperty>();

        private string property;

        public string Property
        {
            get { return property; }
            set
            {
                CheckSeal();
                property = value;
            }
        }

        public override void CopyMembers(SetterBase source)
        {
            base.CopyMembers(source);
            Property = ((ExpandoSetter)source).Property;
        }

        protected override DependencyProperty ResolveActualProperty()
        {
            if (string.IsNullOrEmpty(Property))
                return null;
            var dp = DependencyPropertyManager.GetDependencyProperty(Property, ActualTarget.GetType());
            if (dp != null)
                return dp;
            lock (expandoProperties)
            {
                if (!expandoProperties.TryGetValue(Property, out dp))
                {
                    dp = DependencyPropertyManager.RegisterAttached(Property, typeof(object), typeof(ExpandoSetter), new PropertyMetadata(null));
                    expandoProperties.Add(Property, dp);
                }
            }
            return dp;
        }
    }
}
