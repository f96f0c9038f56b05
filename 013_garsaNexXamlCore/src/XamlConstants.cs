using System.Windows;

namespace garsaNex.XamlCore
{
    /// <summary>
	/// XamlConstants for all needed framework constants.
	/// </summary>
	public static class XamlConstants
	{
		/// <summary>
		/// NanSize is a size with Width = double.NaN and Height = double.NaN
		/// </summary>
		public static readonly Size NanSize = new Size(double.NaN, double.NaN);
	}
}
