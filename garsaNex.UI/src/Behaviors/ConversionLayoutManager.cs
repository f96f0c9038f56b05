/*
 * Wraps another LayoutManager and lets an ILayoutConverter rewrite positions and sizes before they
 * are written, while reads go straight to the inner manager. Drag notifications are passed on only
 * when the inner manager implements IDraggableFeedback; otherwise they are dropped.
 */
using System;
using System.Windows;
using garsaNex.XamlCore;

namespace garsaNex.Behaviors
{
	public class ConversionLayoutManager : LayoutManager, IDraggableFeedback
	{
		public ILayoutConverter Converter { get; set; }
		/// <summary>
		/// Must be set before a position or size is read or written, because those calls go
		/// straight to it.
		/// </summary>
		public LayoutManager LayoutManager { get; set; }

		public ConversionLayoutManager(bool useLayoutRounding) : base(useLayoutRounding)
		{
		}

		public override Point GetPosition(UIElement element)
		{
			return this.LayoutManager.GetPosition(element);
		}

		public override Size GetSize(UIElement element)
		{
			return this.LayoutManager.GetSize(element);
		}

		public override void SetPosition(UIElement element, Point value)
		{
			// With no Converter the value is written unchanged. With a GridLayoutConverter of step
			// 10, (23, 37) is stored as (20, 40).
			this.LayoutManager.SetPosition(element, Converter != null ? Converter.ConvertPosition(element, value) : value);
		}

		public override void SetSize(UIElement element, Size value)
		{
			this.LayoutManager.SetSize(element, Converter != null ? Converter.ConvertSize(element, value) : value);
		}


		public void OnDragComplete(UIElement element)
		{
			var feedback = this.LayoutManager as IDraggableFeedback;
			if (feedback != null) feedback.OnDragComplete(element);
		}

		public void OnDragMove(UIElement element, Vector delta)
		{
			var feedback = this.LayoutManager as IDraggableFeedback;
			if (feedback != null) feedback.OnDragMove(element, delta);
		}

		public void OnDragStart(UIElement element)
		{
			var feedback = this.LayoutManager as IDraggableFeedback;
			if (feedback != null) feedback.OnDragStart(element);
		}
	}
}
