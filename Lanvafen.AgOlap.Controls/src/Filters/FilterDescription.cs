/*
 * Wraps a FilteredItemControl so that a filter can be shown as a list entry. The hierarchy
 * caption, filter text and hint are all read live from that control, while the area icon is chosen
 * once, in the constructor. Static helpers check a whole list: one reports whether every control
 * has loaded its captions, the other whether any description looks like it holds MDX unique names.
 * UpdateDescription raises PropertyChanged for Description so that bound views re-read the
 * control's current text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Lanvafen.AgOlap.Controls.List;
using System.ComponentModel;
using Lanvafen.AgOlap.Controls.MdxDesigner;

namespace Lanvafen.AgOlap.Controls.Filters
{
  public class FilterDescription:INotifyPropertyChanged
  {
    public FilteredItemControl ItemControl;
    

    /// <summary>
    /// Возвращает признак того, что все фильтры уже загрузили заголовки выбранных элементов.
    /// </summary>
    /// <param name="list"></param>
    /// <returns></returns>
    public static bool IsCaptionsLoaded(List<FilterDescription> list)
    {
      // All returns true for an empty list, so an empty list counts as loaded.
      return list.All(item => item.IsCaptionLoaded());
    }

    /// <summary>
    /// Возвращает признак того, что заголовки фильтра уже загружены.
    /// </summary>
    /// <returns></returns>
    public bool IsCaptionLoaded()
    {
      return ItemControl.IsCaptionLoaded();
    }

    /// <summary>
    /// Конструктор класса
    /// </summary>
    /// <param name="itemControl">Элемент управления, описывающий фильтруемый элемент.</param>
    /// <param name="area">Область, к которой относится элемент управления.</param>
    public FilterDescription(FilteredItemControl itemControl, FiltersAreaTypes area)
    {
      // The check matters because IsCaptionLoaded, Hierarchy and Description all dereference
      // ItemControl directly.
      if (itemControl == null)
        throw new ArgumentNullException("itemControl");
      ItemControl = itemControl;
      switch (area)
      {
          case FiltersAreaTypes.Columns:
              this.m_AreaImage = UriResources.Images.ColumnsArea16;
              break;
          case FiltersAreaTypes.Rows:
              this.m_AreaImage = UriResources.Images.RowsArea16;
              break;
          case FiltersAreaTypes.Data:
              this.m_AreaImage = UriResources.Images.DataArea16;
              break;
          // Any other area value gets the filters-area icon, which is also what the field
          // initializer sets.
          default:
              this.m_AreaImage = UriResources.Images.FiltersArea16;
              break;
      }
    }

    private ImageSource m_AreaImage = Lanvafen.AgOlap.Controls.UriResources.Images.FiltersArea16;
    public ImageSource AreaImage
    {
      get { return m_AreaImage; }
    }

    public string Hierarchy
    {
      get { return ItemControl.Caption;}
    }

    public string Hint
    {
      // For example, caption "Year" and description "All" give "Year : All".
      get { return string.Format("{0} : {1}", Hierarchy, Description); }
    }

    public string Description
    {
      get { return ItemControl.FilterDescription;}
    }

    public static bool IsFiltersContainsUniqueNames(List<FilterDescription> list)
    {
      bool res = false;
      // The loop does not stop at the first match: the result is true if any item matches, and
      // false for an empty list.
      foreach (var item in list)
      {
        if (IsUseUniqueName(item.Description))
        {
          res = true;
        }
      }

      return res;
    }

    /// <summary>
    /// A value counts as a unique name if it contains an ampersand, the "].[" separator, or both
    /// square brackets anywhere. For example, "[Year].[All]" matches, while "All" does not.
    /// </summary>
    public static bool IsUseUniqueName(string value)
    {
      if (value.Contains("&"))
        return true;
      if (value.Contains("].["))
        return true;
      if (value.Contains("[") && value.Contains("]"))
        return true;

      return false;
    }


    #region INotifyPropertyChanged Members

    /// <summary>
    /// Interface member.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// Raises property changed.
    /// </summary>
    /// <param name="property"></param>
    private void Raise_PropertyChanged(string property)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
    }

    #endregion

    /// <summary>
    /// Updates description.
    /// </summary>
    internal void UpdateDescription()
    {
      Raise_PropertyChanged("Description");
    }
  }
}
