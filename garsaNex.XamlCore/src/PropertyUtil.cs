using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace garsaNex.XamlCore
{
    /// <summary>
    /// Setter helpers for properties that report their changes through IRaiseOnPropertyChanged.
    /// </summary>
    public static class PropertyUtil
    {
        /// <summary>
        /// Stores a value that differs (by Equals) from the field and raises the change under the name
        /// of the calling property. True when the value changed.
        /// </summary>
        internal static bool ChangeNotifiableProperty<T>(this IRaiseOnPropertyChanged owner, ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            owner.OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Stores a value that is not the same reference as the field: onChanging runs before the store,
        /// onChanged after it (either may be null), then the change is raised. True when the value changed.
        /// </summary>
        internal static bool ChangeNotifiableRefProperty<T>(IRaiseOnPropertyChanged owner, ref T field, T value, System.Action onChanging, System.Action onChanged, string propertyName) where T : class
        {
            if (ReferenceEquals(field, value))
            {
                return false;
            }
            if (onChanging != null)
            {
                onChanging();
            }
            field = value;
            if (onChanged != null)
            {
                onChanged();
            }
            owner.OnPropertyChanged(propertyName);
            return true;
        }
    }
}
