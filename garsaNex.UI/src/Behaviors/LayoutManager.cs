/*
 * Base class for layout managers, plus an attached Manager property that records which
 * ILayoutManager handles an element. Static helpers read that property from an element or from its
 * visual parent. Subclasses implement position and size access and call ApplyRounding where they
 * want written values rounded.
 */
using System.Windows;
using System.Windows.Media;
using garsaNex.XamlCore;
using garsaNex.XamlCore.Utils;

namespace garsaNex.Behaviors
{
	// A base class for the different ways an element's position and size can be read and written.
	public abstract class LayoutManager : ILayoutManager
	{
		/// <summary>
		/// Defaults to null, so GetManager returns null for an element that was never given a
		/// manager.
		/// </summary>
		public static readonly DependencyProperty ManagerProperty = DependencyPropertyManager.RegisterAttached("Manager", typeof(ILayoutManager), typeof(LayoutManager), new PropertyMetadata(null));

		protected readonly bool _useLayoutRounding;		

		protected LayoutManager(bool useLayoutRounding)
		{
			_useLayoutRounding = useLayoutRounding;
		}

		public static ILayoutManager GetManager(UIElement element)
		{
			return (ILayoutManager)element.GetValue(ManagerProperty);
		}

		public static ILayoutManager GetParentManager(UIElement element)
		{
			var parent = VisualTreeHelper.GetParent(element) as UIElement;
			// A root element, or a parent that is not a UIElement, has no manager to report.
			if (parent == null) return null;
			return GetManager(parent);
		}

		public static void SetManager(UIElement element, ILayoutManager value)
		{
			element.SetValue(ManagerProperty, value);
		}

		public abstract Point GetPosition(UIElement element);

		public abstract Size GetSize(UIElement element);

		public abstract void SetPosition(UIElement element, Point value);

		public abstract void SetSize(UIElement element, Size value);

		protected double ApplyRounding(double value)
		{
			return !_useLayoutRounding ? value : XamlDoubleUtil.LayoutRound(value);
		}
	}
}
