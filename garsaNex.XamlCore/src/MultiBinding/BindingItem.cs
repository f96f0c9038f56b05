/*
 * A dependency object that holds one bound value under a string key. A change of its Binding
 * property, seen by the property-changed callback, raises BindingChanged so the owning collection
 * can re-raise it.
 */
using System;
using System.Windows;

namespace garsaNex.XamlCore.MultiBinding
{
	/// <summary>
	/// BindingItem is a base class for items in <see cref="BindingCollection"/>.
	/// </summary>
	public class BindingItem : DependencyObject
	{
		public static readonly DependencyProperty BindingProperty =
			DependencyPropertyManager.Register("Binding", typeof(object), typeof(BindingItem), new PropertyMetadata(null, OnBindingPropertyChanged));

		/// <summary>
		/// A plain CLR property, so changing it raises no event; GetNamedBinding compares against
		/// it.
		/// </summary>
		public string Key { get; set; }

		public object Binding
		{
			get { return GetValue(BindingProperty); }
			set { SetValue(BindingProperty, value); }
		}

		public event EventHandler BindingChanged;

		/// <summary>
		/// Set and cleared by BindingCollection as the item joins or leaves it.
		/// </summary>
		internal DependencyObject Element { get; set; }
		private static void OnBindingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((BindingItem)d).OnBindingChanged();
		}

		protected virtual void OnBindingChanged()
		{
			var changed = BindingChanged;
			if (changed != null) changed(this, EventArgs.Empty);
		}
	}
}
