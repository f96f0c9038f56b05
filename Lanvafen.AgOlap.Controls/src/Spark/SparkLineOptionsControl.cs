using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Lanvafen.Olap.Core.Common;
using System.ComponentModel;

namespace Lanvafen.AgOlap.Controls.Spark
{
  /// <summary>
  /// Contains options for sparkline: show markers.
  /// </summary>
  public partial class SparkLineOptionsControl : UserControl, INotifyPropertyChanged
  {
    private SparkLineCellStyleOptions _options;
    /// <summary>
    /// Each assignment raises PropertyChanged for "Options", even when the same instance is set
    /// again, so bindings reread the options.
    /// </summary>
    public SparkLineCellStyleOptions Options
    {
      get
      {
        return _options;
      }
      set
      {
        _options = value;
        OnPropertyChanged("Options");
      }
    }

    /// <summary>
    /// Interface member.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// Raises PropertyChanged event. Interface member.
    /// </summary>
    /// <param name="propertyName"></param>
    protected virtual void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }
    /// <summary>
    /// Creates new instance of <see cref="SparkLineOptionsControl"/>.
    /// </summary>
    public SparkLineOptionsControl()
    {
      // InitializeComponent must run first so named elements such as showMarkersCheckBox exist.
      InitializeComponent();
    }
  }
}
