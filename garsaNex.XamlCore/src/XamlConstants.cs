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

		public static readonly Size ZeroSize = new Size(0, 0);

		public static readonly Size InfiniteSize = new Size(double.PositiveInfinity, double.PositiveInfinity);

		public static readonly Rect ZeroRect = new Rect(0, 0, 0, 0);
	}
}
