/*
 * Returns an element's first visual child after a zero-size measure builds its template, then
 * invalidates that measure for normal layout.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace garsaNex.XamlCore.Interactivity
{
  public static class ControlExtensions
  {
    public static FrameworkElement GetRootChild(this FrameworkElement fre)
    {
      fre.Measure(new Size(0,0));
      var frameworkElement = (FrameworkElement) fre.VisualChildren().FirstOrDefault();
      fre.InvalidateMeasure();
      return frameworkElement;
    }
  }
}
