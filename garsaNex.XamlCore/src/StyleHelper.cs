/*
 * Combines styles. It walks a style's BasedOn chain, copies setters, and merges a list of styles
 * into one new style for a given target type. Setters are keyed by property, so a later style
 * overrides an earlier one, while triggers are all kept as deep clones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections;
using garsaNex.Core.Monads;
using garsaNex.XamlCore;
using garsaNex.XamlCore.PropertyCore;

namespace garsaNex.XamlCore
{
  public static class StyleHelper
  {
    public static Setter CloneSetter(Setter source)
    {
      var propertyType = source.Property.Return(p => DependencyPropertyManager.GetPropertyType(p), null);
      // Without a property type the setter is copied as is.
      if (propertyType == null) return new Setter(source.Property, source.Value);

      // An int or uint given to an enum property becomes the enum value through Enum.ToObject; for
      // example, 2 becomes the member whose value is 2.
      if (propertyType.IsEnum)
        if (source.Value is int || source.Value is uint)
          return new Setter(source.Property, Enum.ToObject(propertyType, source.Value));
      if (source.Value is IList)
        return new Setter(source.Property, Interactivity.SilverlightExtensions.Clone(source.Value));
      return new Setter(source.Property, source.Value);
    }

    /// <summary>
    /// Yields the BasedOn chain, nearest base first, without the style itself.
    /// </summary>
    public static IEnumerable<Style> EnumerateBaseStyles(this Style style)
    {
      while ((style = style.BasedOn) != null) yield return style;
    }
    public static IEnumerable<Style> EnumerateBaseStylesAndSelf(this Style style)
    {
      yield return style;
      foreach (var baseStyle in style.EnumerateBaseStyles()) yield return baseStyle;
    }

    public static Style MergeStyles(Type targetType, List<Style> styles)
    {
      if (targetType == null) throw new ArgumentNullException("targetType");
      var style = new Style(targetType);

      var setters = new Dictionary<DependencyProperty, Setter>();
      var propertySetters = new Dictionary<DependencyProperty, Interactivity.Setter>();
      var propertySetterColletion = new StyleSetterCollection();
      var triggerCollection = new StyleTriggerCollection();
      // Reverse puts the root base first. For styles [A, B] with A based on A0, the order is A0,
      // A, B, so a property set in both A0 and B ends with B's setter.
      foreach (var baseStyle in styles.SelectMany(s => s.EnumerateBaseStylesAndSelf().Reverse()))
      {
        foreach (var setter in baseStyle.Setters.OfType<Setter>()) setters[setter.Property] = setter;

        var settersInt = baseStyle.GetSettersInt();
        foreach (var setter in settersInt.Return(s => s.OfType<Interactivity.Setter>(), Enumerable.Empty<Interactivity.Setter>()))
          propertySetters[setter.Property] = setter;

        var triggersInt = baseStyle.GetTriggersInt();
        // Triggers are appended without removing duplicates, one deep clone per trigger.
        foreach (var trigger in triggersInt.Return(s => s, Enumerable.Empty<Interactivity.TriggerBase>()))
          triggerCollection.Add(trigger.DeepClone());
      }

      foreach (var setter in setters.Values) style.Setters.Add(CloneSetter(setter));
      foreach (var propertySetter in propertySetters.Values) propertySetterColletion.Add(propertySetter.DeepClone());
      // The setter and trigger collections are attached only when they are non-empty.
      if (propertySetterColletion.Count > 0) style.SetSetters(propertySetterColletion);
      if (triggerCollection.Count > 0) style.SetTriggers(triggerCollection);

      return style;
    }
  }
}
