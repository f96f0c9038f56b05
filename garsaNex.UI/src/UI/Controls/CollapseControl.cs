/*
 * A content control that limits its measured height (Horizontal orientation) or width (Vertical)
 * to a fraction of the content's natural size, set by CollapseRatio. MeasureOverride measures
 * twice: first to learn the natural size, then under the scaled limit. Changing CollapseRatio
 * triggers a re-measure and updates the read-only IsCollapsed flag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using garsaNex.XamlCore;
using garsaNex.XamlCore.PropertyCore;
using FrameworkPropertyMetadata = garsaNex.XamlCore.PropertyCore.FrameworkPropertyMetadata;
using FrameworkPropertyMetadataOptions = garsaNex.XamlCore.PropertyCore.FrameworkPropertyMetadataOptions;

namespace garsaNex.UI.Controls
{
public class CollapseControl : ContentControl
{
    public static readonly DependencyProperty CollapseRatioProperty =
        DependencyPropertyManager.Register(
        "CollapseRatio",
        typeof(double),
        typeof(CollapseControl),
        new FrameworkPropertyMetadata(1.0,
            FrameworkPropertyMetadataOptions.AffectsMeasure |
            FrameworkPropertyMetadataOptions.AffectsArrange,
            OnCollapseRatioPropertyChanged));

    /// <summary>
    /// The private IsCollapsed setter writes through this key, and IsCollapsedProperty below is the
    /// identifier used for reading.
    /// </summary>
    public static readonly DependencyPropertyKey IsCollapsedPropertyKey =
        DependencyPropertyManager.RegisterReadOnly(
        "IsCollapsed",
        typeof(bool),
        typeof(CollapseControl),
        new ReadOnlyPropertyMetadata(false));

    public static readonly DependencyProperty IsCollapsedProperty =
        IsCollapsedPropertyKey.DependencyProperty;

    public static readonly DependencyProperty OrientationProperty =
        DependencyPropertyManager.Register(
        "Orientation",
        typeof(Orientation),
        typeof(CollapseControl),
        new PropertyMetadata(Orientation.Horizontal));

    public double CollapseRatio
    {
        get { return (double)GetValue(CollapseRatioProperty); }
        set { SetValue(CollapseRatioProperty, value); }
    }

    public bool IsCollapsed
    {
        get { return (bool)GetValue(IsCollapsedProperty); }
        private set { this.SetValue(IsCollapsedPropertyKey, value); }
    }

    public Orientation Orientation
    {
        get { return (Orientation)GetValue(OrientationProperty); }
        set { SetValue(OrientationProperty, value); }
    }

    protected override Size MeasureOverride(Size constraint)
    {
        // The first pass finds the content's desired size under the caller's constraint.
        var size = base.MeasureOverride(constraint);
        if (Orientation == Orientation.Horizontal)
        {
            // For example, content wanting 200 high with CollapseRatio 0.25 is measured again with
            // a height limit of 50.
            constraint.Height = size.Height * CollapseRatio;
        }
        else
        {
            constraint.Width = size.Width * CollapseRatio;
        }

        return base.MeasureOverride(constraint);
    }

    private static void OnCollapseRatioPropertyChanged (DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
        var control = (CollapseControl)d;
        // Ratios within 0.001 of zero count as collapsed, so the check does not depend on exact
        // floating-point equality. For example, 0.0005 or -0.0005 gives true and 0.01 gives false.
        control.IsCollapsed = Math.Abs((double)e.NewValue - 0) < 0.001;
    }
}
}
