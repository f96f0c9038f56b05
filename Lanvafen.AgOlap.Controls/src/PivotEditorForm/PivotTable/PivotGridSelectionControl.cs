/*
 * Cell range control that draws the selection frame. Its MaskBorderThickness holds a 2.0 thickness
 * and one flag per edge, all on at construction. The private setter means other code changes the
 * flags on the existing object, as PivotGridCellsPanel does in each measure pass, rather than
 * replacing it.
 */
using System.Windows;
using garsaNex.XamlCore;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable
{
    public class PivotGridSelectionControl : CellRangeControl
    {
        public static readonly DependencyProperty MaskBorderThicknessProperty =
            DependencyProperty.Register(
                "MaskBorderThickness", typeof(MaskBorderThickness), typeof(PivotGridSelectionControl),
                new PropertyMetadata(null));

        public PivotGridSelectionControl()
        {
            // Makes the control take the default style keyed on this type.
            DefaultStyleKey = typeof(PivotGridSelectionControl);

            MaskBorderThickness = new MaskBorderThickness
            {
                Thickness = new Thickness(2.0),
                Left = true,
                Top = true,
                Right = true,
                Bottom = true
            };
        }

        public MaskBorderThickness MaskBorderThickness
        {
            get { return (MaskBorderThickness)GetValue(MaskBorderThicknessProperty); }
            private set { SetValue(MaskBorderThicknessProperty, value); }
        }
    }
}
