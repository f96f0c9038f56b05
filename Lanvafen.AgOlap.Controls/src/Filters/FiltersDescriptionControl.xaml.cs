using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using Lanvafen.AgOlap.Controls.List;
using Lanvafen.AgOlap.Controls.MdxDesigner;

namespace Lanvafen.AgOlap.Controls.Filters
{
  /// <summary>
  /// Interaction logic for FiltersDescriptionControl.xaml
  /// </summary>
  public partial class FiltersDescriptionControl : UserControl, IDisposable
  {
    private bool _isReadyToDrop = false;

    /// <summary>
    /// Gets a value indicating whether is ready to drop.
    /// </summary>
    /// <value>
    ///     <c>true</c> if is ready to drop; otherwise, <c>false</c>.
    /// </value>
    public bool IsReadyToDrop 
    {
      get
      { return _isReadyToDrop; }
      set
      {
        // если не поменялось то ничего не делаем
        if (_isReadyToDrop == value)
          return;

        // или устанавливаем
        _isReadyToDrop = value;

        // и рисуем тень если поставили true
        FiltersList.Effect = (_isReadyToDrop == true)
                                     ? new DropShadowEffect
                                     {
                                       ShadowDepth = 1, Opacity = 0.8, Color = Colors.Blue
                                     }
                                     : null;
      }
    }

    /// <summary>
    /// Null until Initialize runs. GetFilters returns this list itself, not a copy.
    /// </summary>
    private List<FilterDescription> _filterDescriptions = null;

    public FiltersDescriptionControl()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Gets the filters.
    /// </summary>
    /// <returns></returns>
    public List<FilterDescription> GetFilters()
    {
      return _filterDescriptions;
    }

    /// <summary>
    /// Releases the items.
    /// </summary>
    public void Dispose()
    {
      // Clears and disposes the item controls only. The list passed to Initialize is kept.
      ClearItems();
    }


    /// <summary>
    /// Initializes the specified list.
    /// </summary>
    /// <param name="list">The list.</param>
    /// <param name="isNeedCheckUniqueName">
    /// if установлен в истину, то перед созданием элементов с именами будут загружены 
    /// уникальные имена элементов.
    /// </param>
    public void Initialize(List<FilterDescription> list, bool isNeedCheckUniqueName = false)
    {
      _filterDescriptions = list;

      // Each filter without a loaded caption is asked to load it through OnShowFilter(false). In
      // that case the panel is not rebuilt here, so items from the previous call stay shown.
      if (isNeedCheckUniqueName && list != null)
      {
        bool isAnyRequests = false;
        foreach (var filterDescription in list.Where(item => !item.IsCaptionLoaded()))
        {
          isAnyRequests = true;
          filterDescription.ItemControl.OnShowFilter(false);
        }

        // All captions are already loaded, so the items are built at once.
        if (isAnyRequests == false)
        {
          this.InitFilterDescriptionItems();
        }
      }
      else
      {
        this.InitFilterDescriptionItems();
      }
    }

    /// <summary>
    /// Initializes the filter description items.
    /// </summary>
    private void InitFilterDescriptionItems()
    {
      // Old items are disposed before rebuilding, even when the new list is null; a null list
      // leaves the panel empty.
      ClearItems();

      if (_filterDescriptions == null)
        return;
      
      foreach (FilterDescription item in _filterDescriptions)
      {
        var filterDescControl = new FilterDescriptionItemControl { FilterDescription = item };
        this.FiltersList.Items.Add(new ListBoxItem { Content = filterDescControl });
      }
    }

    /// <summary>
    /// Updates captions.
    /// </summary>
    internal void UpdateCaptions()
    {
      // Every entry is expected to be a ListBoxItem wrapping a FilterDescriptionItemControl, as
      // InitFilterDescriptionItems adds them.
      foreach (var item in FiltersList.Items.Cast<ListBoxItem>().Select(l => l.Content).Cast<FilterDescriptionItemControl>())
      {
        item.FilterDescription.UpdateDescription();
      }
    }

    /// <summary>
    /// Clears the items.
    /// </summary>
    private void ClearItems()
    {

      foreach (var item in FiltersList.Items.Cast<ListBoxItem>().Select(l => l.Content).Cast<FilterDescriptionItemControl>())
      {
        // The link to the description is cut before Dispose, and all entries are removed
        // afterwards.
        item.FilterDescription = null;
        item.Dispose();
      }
      
      this.FiltersList.Items.Clear();
    }

  }
}
