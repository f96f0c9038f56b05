using System.Windows.Markup;

namespace garsaNex.XamlCore
{
    public static class XamlUtil
    {
        /// <summary>
        /// Parses the markup into the object of its root element.
        /// </summary>
        public static T Load<T>(string xaml)
        {
            return (T)XamlReader.Parse(xaml);
        }
    }
}
