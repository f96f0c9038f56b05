/*
 * Keeps a single selected DependencyObject. When it changes, the old object is marked unselected
 * and the new one selected through SelectableBehavior, and SelectedObjectChanged is raised.
 * SetSelectedObjectInt changes the value while the suspender is active, so the callback skips both
 * the marking and the event. The generic SelectionScope<T> wraps a non-generic scope, casting
 * values to T and forwarding changes to a callback.
 */
using System;
using System.Windows;
using garsaNex.XamlCore;
using garsaNex.XamlCore.PropertyCore;

namespace garsaNex.Behaviors.SelectableBehavior
{
	public class SelectedObjectChangedEventArgs : EventArgs
	{
		public readonly object CurrentSelectedObject;
		public readonly object PreviosSelectedObject;

		public SelectedObjectChangedEventArgs(object previosSelectedObject, object currentSelectedObject)
		{
			PreviosSelectedObject = previosSelectedObject;
			CurrentSelectedObject = currentSelectedObject;
		}
	}

	[System.Diagnostics.DebuggerDisplay("{SelectedObject}")]
	public class SelectionScope : DependencyObject, ISelectionScope<DependencyObject>
	{
		public event EventHandler<SelectedObjectChangedEventArgs> SelectedObjectChanged;

		public static readonly DependencyProperty SelectedObjectProperty =
			DependencyPropertyManager.Register("SelectedObject", typeof(DependencyObject), typeof(SelectionScope), new PropertyMetadata(null, DP.Callback<SelectionScope, DependencyObject>((s, o, v) => s.OnSelectedObjectChanged(o, v))));


		public DependencyObject SelectedObject
		{
			get { return (DependencyObject)GetValue(SelectedObjectProperty); }
			set { SetValue(SelectedObjectProperty, value); }
		}

		protected virtual void OnSelectedObjectChanged(DependencyObject oldValue, DependencyObject newValue)
		{
			// Returns early inside SetSelectedObjectInt, so neither the flags nor the event are
			// touched.
			if (skipChangedSuspender.IsSuspended)
				return;

			// The old object is cleared before the new one is set, so at most one object in the
			// scope is marked selected.
			if (oldValue != null)
				SelectableBehavior.SetIsSelectedInt(oldValue, false);

			if (newValue != null)
				SelectableBehavior.SetIsSelectedInt(newValue, true);

			if (SelectedObjectChanged != null)
				SelectedObjectChanged(this, new SelectedObjectChangedEventArgs(oldValue, newValue));
		}

		private readonly BoolSuspender skipChangedSuspender = new BoolSuspender();

		internal void SetSelectedObjectInt(DependencyObject value)
		{
			// The value is set within the using block, and the suspension ends when the block is
			// disposed.
			using (BoolSuspender.Suspend(skipChangedSuspender))
				SelectedObject = value;
		}
	}


	[System.Diagnostics.DebuggerDisplay("{SelectedObject}")]
	public class SelectionScope<T> : ISelectionScope<T>
																	 where T : DependencyObject
	{
		private readonly SelectionScope selectionScope;


		public SelectionScope(Action<T, T> onSelectionChanged)
		{
			selectionScope = new SelectionScope();
			// Both values are cast to T. Null stays null, but an object of another type set on the
			// inner scope would throw here.
			selectionScope.SelectedObjectChanged += (sender, args) => onSelectionChanged((T)args.PreviosSelectedObject, (T)args.CurrentSelectedObject);
		}

		public T SelectedObject
		{
			get { return (T)selectionScope.SelectedObject; }
			set { selectionScope.SelectedObject = value; }
		}
	}
}
