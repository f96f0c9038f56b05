using System.Windows;

namespace garsaNex.Behaviors
{
	// A NullObject layout manager that reports empty values and ignores all changes.
	public class DummyLayoutManager : LayoutManager
	{
		/// <summary>
		/// Shared instance, since the constructor is protected. Reads give (0,0) and an empty size.
		/// </summary>
		public static readonly LayoutManager Instance = new DummyLayoutManager();

		protected DummyLayoutManager() : base(false)
		{
		}


		public override Point GetPosition(UIElement element)
		{
			return new Point();
		}

		public override Size GetSize(UIElement element)
		{
			return new Size();
		}

		public override void SetPosition(UIElement element, Point value)
		{
		}

		public override void SetSize(UIElement element, Size value)
		{
		}
	}
}
