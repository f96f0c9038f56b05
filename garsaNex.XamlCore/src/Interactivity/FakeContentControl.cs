using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace garsaNex.XamlCore.Interactivity
{
  /// <summary>
  /// This control gives a chance for user to manipulate Triggers on a control containing template without visual content.
  /// In this way user can see in a designer results of his interactivity design.
  /// </summary>
  public class FakeContentControl : System.Windows.Controls.ContentControl
  {
    public FakeContentControl()
    {
      // Stretching lets the wrapped content fill the wrapper like the original template would.
      VerticalContentAlignment = VerticalAlignment.Stretch;
      HorizontalContentAlignment = HorizontalAlignment.Stretch;
    }


    private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
    {
    }
  }

  public class DataTemplateExtension : MarkupExtension
  {
    public DataTemplateExtension()
    {
      
    }

    [TypeConverter(typeof(DataTemplate.DPNotifiableTypeConverter))]
    public DependencyProperty TemplateProperty { get; set; }

    public override object ProvideValue(global::System.IServiceProvider serviceProvider)
    {
      return TemplateProperty;
    }
  }
}
