/*
 * Keeps a toolbar's visual panels in step with its Items collection. Each added element is wrapped
 * in an OverflowableControlHost paired with a ContentPresenter; the host goes into the main items
 * panel and the presenter into the overflow panel. item2Host remembers each pair so removal can
 * undo it. Applying a template rebuilds every pair against the new panels, and Orientation follows
 * whichever ToolBarTray is assigned.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using garsaNex.Core.Collections;
using garsaNex.UI.Panels;
using garsaNex.Core.Monads;
using System.ComponentModel;
using garsaNex.XamlCore;
using System.Runtime.CompilerServices;

namespace garsaNex.UI.Controls.ToolBar
{
  [ContentProperty("Items")]
  public class ToolBar : Control, INotifyPropertyChanged
  {
    private FlexStackPanel _itemsPanel;
    private ToolBarTray _toolBarTray;
    /// <summary>
    /// Both panel fields stay null until OnApplyTemplate reads them from the template parts.
    /// </summary>
    private StackPanel _overflowPanel;

    private readonly ToolBarItemsCollection _items = new ToolBarItemsCollection();
    /// <summary>
    /// Keyed by item reference; adding the same element again replaces its earlier entry.
    /// </summary>
    private readonly Dictionary<UIElement, OverflowableControlHost> item2Host = new Dictionary<UIElement, OverflowableControlHost>();

    #region Band property
    public static readonly DependencyProperty BandProperty =
        DependencyPropertyManager.Register(
                "Band", typeof(int), typeof(ToolBar), new PropertyMetadata(0));

    public int Band
    {
      get { return (int)GetValue(BandProperty); }
      set { SetValue(BandProperty, value); }
    }
    #endregion

    #region BandIndex property
    public static readonly DependencyProperty BandIndexProperty =
        DependencyPropertyManager.Register(
                "BandIndex", typeof(int), typeof(ToolBar), new PropertyMetadata(0));

    public int BandIndex
    {
      get { return (int)GetValue(BandIndexProperty); }
      set { SetValue(BandIndexProperty, value); }
    }
    #endregion

    public Orientation Orientation
    {
      // With no tray the toolbar reports Vertical; otherwise it copies the tray and has no setter
      // of its own.
      get { return (ToolBarTray == null) ? Orientation.Vertical : ToolBarTray.Orientation; }
    }

    public ToolBar()
    {
      DefaultStyleKey = typeof(ToolBar);

      _items.ItemAdded += OnItemAdded;
      _items.ItemRemoved += OnItemRemoved;
    }

    public ToolBarTray ToolBarTray
    {
      get { return _toolBarTray; }
      internal set
      {
        // The old value is read before the field changes so a tray swap that flips the derived
        // Orientation also raises it; e.g. going from no tray (Vertical) to a Horizontal tray
        // raises ToolBarTray, then Orientation.
        var or = Orientation;
        _toolBarTray = value;
        OnPropertyChanged();

        if (Orientation != or)
          OnPropertyChanged("Orientation");
      }
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      // Hosts are torn down while the fields still point at the previous template's panels, then
      // rebuilt into the new ones.
      foreach(var i in Items)
        OnItemRemoved(i);

      _itemsPanel = (FlexStackPanel)GetTemplateChild("PART_ItemsPanel");
      _overflowPanel = (StackPanel)GetTemplateChild("OverflowPanel");

      foreach(var i in Items)
        OnItemAdded(i);
    }

    public CollectionBase<UIElement> Items
    {
      get { return _items; }
    }

    private void OnItemAdded(UIElement uie)
    {
      var overflowHost = new ContentPresenter();
      var controlHost = new OverflowableControlHost(uie, overflowHost);

      item2Host[uie] = controlHost;

      _overflowPanel.Do(p => p.Children.Add(overflowHost));
      _itemsPanel.Do(h => h.Children.Add(controlHost));
    }

    private void OnItemRemoved(UIElement uie)
    {
      // An element with no entry makes this indexer throw KeyNotFoundException.
      var controlHost = item2Host[uie];
      // The host is disposed before leaving the map and both panels.
      controlHost.Dispose();

      item2Host.Remove(uie);

      _overflowPanel.Do(p => p.Children.Remove(controlHost.OverflowHost));
      _itemsPanel.Do(h => h.Children.Remove(controlHost));
    }

    private class ToolBarItemsCollection : EventCollection<UIElement> { }

    #region INotifyPropertyChanged
    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion
  }
}
