/*
 * Keeps a pivot editor row or column header cell in step with its current HeaderCellRange and the
 * editor's services: the text highlight, the level indentation and the cell style. When the cell
 * range changes, handlers move from the old range to the new one, and the margin, highlight and
 * style are refreshed. When the service provider changes, the style manager and options
 * subscriptions move the same way. Margin and style updates need the template's text block, so
 * they do nothing until OnApplyTemplate has run, and that method applies them again. Style comes
 * from the style manager's Row or Column provider, chosen by the cell's axis, and its StyleChanged
 * event re-pushes fonts, brushes and alignment.
 */
using System;
using System.Windows;
using System.Windows.Media;
using garsaNex.UI.Controls;
using garsaNex.UI.Panels.TablePanel;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable;
using Lanvafen.Olap.Core.Types;
using Lanvafen.Olap.Mdx;
namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl
{
    public class PivotEditorGridMemberControl : PivotGridMemberControl
    {
        /// <summary>
        /// Indent in pixels for each level that a member sits below the shallowest depth in its
        /// range; used by UpdateTextMargin.
        /// </summary>
        private const int MarginStep = 20;
        private int _highlightLength;
        private int _highlightStart;
        private bool _highlightText;
        private bool _searchHighlight;
        private bool _showHighlightLine;
        private TextBlockEx _textBlock;
        private CellStyle _cellStyle;

        public PivotEditorGridMemberControl()
        {
            DefaultStyleKey = typeof(PivotEditorGridMemberControl);
        }

        public bool ShowHighlightLine
        {
            get { return _showHighlightLine; }
            set
            {
                if (_showHighlightLine == value)
                {
                    return;
                }
                _showHighlightLine = value;
                OnPropertyChanged("ShowHighlightLine");
            }
        }

        /// <summary>
        /// Unlike the other setters, this one has no equality check, so every assignment raises
        /// PropertyChanged, even with an unchanged value.
        /// </summary>
        public bool SearchHighlight
        {
            get { return _searchHighlight; }
            private set
            {
                _searchHighlight = value;
                OnPropertyChanged("SearchHighlight");
            }
        }

        public bool HighlightText
        {
            get
            {
                return _highlightText;
            }
            private set
            {
                if (_highlightText == value)
                {
                    return;
                }
                _highlightText = value;
                OnPropertyChanged("HighlightText");
            }
        }

        public int HighlightStart
        {
            get
            {
                return _highlightStart;
            }
            set
            {
                if (_highlightStart == value)
                {
                    return;
                }
                _highlightStart = value;
                OnPropertyChanged("HighlightStart");
            }
        }

        public int HighlightLength
        {
            get
            {
                return _highlightLength;
            }
            set
            {
                if (_highlightLength == value)
                {
                    return;
                }
                _highlightLength = value;
                OnPropertyChanged("HighlightLength");
            }
        }

        /// <summary>
        /// Moves both range subscriptions from the old range to the new one, so only the current
        /// range can drive this control, then refreshes everything that depends on the range.
        /// </summary>
        protected override void OnCellRangeChanged(ICellRange oldCellRange)
        {
            base.OnCellRangeChanged(oldCellRange);
            // Both casts assume that any range given to this control is a HeaderCellRange or null;
            // any other type throws InvalidCastException.
            var oldMemberCellRange = (HeaderCellRange)oldCellRange;
            var memberCellRange = (HeaderCellRange)CellRange;
            if (oldMemberCellRange != null)
            {
                oldMemberCellRange.TextHighlightChanged -= OnTextHighlightChanged;
                oldMemberCellRange.PropertyChanged -= OnMemberCellRangePropertyChanged;
            }
            if (memberCellRange != null)
            {
                memberCellRange.TextHighlightChanged += OnTextHighlightChanged;
                memberCellRange.PropertyChanged += OnMemberCellRangePropertyChanged;
            }
            // Margin and style need _textBlock and are skipped before the template is applied; the
            // highlight properties need only the range.
            UpdateTextMargin();
            UpdateTextHighlight();
            ApplyCellStyle();
        }

        private IPivotEditorOptions PivotEditorOptions
        {
            get
            {
                return ServiceProvider.AsPivotEditorService().PivotEditorOptions;
            }
        }

        private void UpdateTextMargin()
        {
            if (_textBlock == null)
            {
                return;
            }
            // Only member ranges are indented; other header ranges keep the margin they already
            // have.
            var cellRange = CellRange as MemberCellRange;
            if (cellRange == null)
            {
                return;
            }
            // A level margin that is switched off for this axis resets the margin to zero, so a
            // change of option removes indentation left by an earlier call.
            if ((cellRange.AxisType == AxisType.Rows && !PivotEditorOptions.IsRowLevelMarginEnabled) ||
                (cellRange.AxisType == AxisType.Columns && !PivotEditorOptions.IsColumnLevelMarginEnabled))
            {
                _textBlock.Margin = new Thickness();
                return;
            }
            // Example: LevelDepth 3 with MinDepth 1 gives 20 * 2 = 40, a 40 px left inset on rows
            // or a 40 px top inset on columns; the shallowest members get 0.
            double memberMargin = MarginStep * (cellRange.MemberData.LevelDepth - cellRange.MinDepth);
            _textBlock.Margin = cellRange.AxisType == AxisType.Rows ?
                new Thickness(memberMargin, 0, 0, 0) :
                new Thickness(0, memberMargin, 0, 0);
        }

        /// <summary>
        /// Only SearchHighlight is copied from the range here; other highlight changes arrive
        /// through TextHighlightChanged.
        /// </summary>
        private void OnMemberCellRangePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SearchHighlight")
            {
                SearchHighlight = ((HeaderCellRange) CellRange).SearchHighlight;
            }
        }

        private void OnTextHighlightChanged(object sender, EventArgs e)
        {
            UpdateTextHighlight();
        }

        /// <summary>
        /// Copies the range's current highlight into this control's bindable properties, so
        /// template bindings can show the highlighted span.
        /// </summary>
        private void UpdateTextHighlight()
        {
            var cellRange = (HeaderCellRange)CellRange;
            // The highlight is on only for a positive length; a start with length 0 still sets
            // HighlightStart but HighlightText stays false.
            HighlightText = cellRange.TextHighlightLength > 0;
            HighlightStart = cellRange.TextHighlightStart;
            HighlightLength = cellRange.TextHighlightLength;
            SearchHighlight = cellRange.SearchHighlight;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // _textBlock is set only here, from the template part named "TextBlockExHeader", so
            // margin and style are applied again now that it exists.
            _textBlock = (TextBlockEx)GetTemplateChild("TextBlockExHeader");
            UpdateTextMargin();
            ApplyCellStyle();
        }

        protected override void OnServiceProviderChanged(IServiceProvider oldServiceProvider)
        {
            base.OnServiceProviderChanged(oldServiceProvider);
            // Restyles from the new provider's style manager before the event subscriptions are
            // moved.
            ApplyCellStyle();
            // The handlers are removed from the old provider's services so that they no longer
            // restyle or re-indent this control.
            if (oldServiceProvider != null)
            {
                IPivotEditorGridStyleManager styleManager = oldServiceProvider.GetServiceExt<IPivotEditorGridStyleManager>();
                if (styleManager != null)
                {
                    styleManager.StyleProviderChanged -= StyleManagerOnStyleProviderChanged;
                }
                IPivotEditorOptions pivotEditorOptions = oldServiceProvider.GetServiceExt<IPivotEditorOptions>();
                if (pivotEditorOptions != null)
                {
                    pivotEditorOptions.PropertyChanged -= PivotEditorOptionsOnPropertyChanged;
                }

            }
            if (ServiceProvider != null)
            {
                IPivotEditorGridStyleManager styleManager = ServiceProvider.GetServiceExt<IPivotEditorGridStyleManager>();
                if (styleManager != null)
                {
                    styleManager.StyleProviderChanged += StyleManagerOnStyleProviderChanged;
                }
                IPivotEditorOptions pivotEditorOptions = ServiceProvider.GetServiceExt<IPivotEditorOptions>();
                if (pivotEditorOptions != null)
                {
                    pivotEditorOptions.PropertyChanged += PivotEditorOptionsOnPropertyChanged;
                }
            }
        }

        private void PivotEditorOptionsOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the two margin switches matter here; other option changes are ignored.
            if (e.PropertyName == "IsRowLevelMarginEnabled" || e.PropertyName == "IsColumnLevelMarginEnabled")
            {
                UpdateTextMargin();
            }
        }

        private void StyleManagerOnStyleProviderChanged(object sender, garsaNex.Core.EventArgs<PivotEditorGridStyleProvider> eventArgs)
        {
            ApplyCellStyle();
        }

        /// <summary>
        /// Write-only. Moves the StyleChanged subscription to the new style and pushes that style
        /// to the visuals. Assigning the same instance does nothing.
        /// </summary>
        private CellStyle CellStyle
        {
            set
            {
                if (ReferenceEquals(_cellStyle, value))
                {
                    return;
                }
                if (_cellStyle != null)
                {
                    _cellStyle.StyleChanged -= CellStyleOnChanged;
                }
                _cellStyle = value;
                if (_cellStyle != null)
                {
                    _cellStyle.StyleChanged += CellStyleOnChanged;
                }
                // Runs on every real change of instance, so switching styles updates the text
                // block even if the new style never raises StyleChanged.
                OnCellStyleChanged();
            }
        }

        private void CellStyleOnChanged(object sender, EventArgs eventArgs)
        {
            OnCellStyleChanged();
        }

        private void OnCellStyleChanged()
        {
            // A null style falls back to the shared default instance.
            CellStyle cellStyle = _cellStyle ?? CellStyle.DefaultStyle;
            // A null foreground or background brush leaves the current brush as it is instead of
            // clearing it.
            if (cellStyle.ForegroundBrush != null)
            {
                _textBlock.Foreground = cellStyle.ForegroundBrush;
            }
            _textBlock.FontSize = cellStyle.FontSize;
            _textBlock.FontStyle = cellStyle.FontStyle;
            _textBlock.FontFamily = cellStyle.FontFamily;
            _textBlock.FontWeight = cellStyle.FontWeight;
            _textBlock.TextAlignment = cellStyle.TextAlignment;
            // The border is looked up each time from the template part "border"; if it is missing,
            // only the background is skipped and the text settings above stay applied.
            var border = (System.Windows.Controls.Border)GetTemplateChild("border");
            if (border == null)
            {
                return;
            }
            if (cellStyle.BackgroundBrush != null)
            {
                border.Background = cellStyle.BackgroundBrush;                
            }
        }

        /// <summary>
        /// Does nothing until the template has supplied _textBlock, so calls made from range or
        /// provider changes before then are no-ops.
        /// </summary>
        private void ApplyCellStyle()
        {
            if (_textBlock == null)
            {
                return;
            }
            var cellStyleManager = ServiceProvider.GetServiceExt<IPivotEditorGridStyleManager>();
            // Rows use the Row area provider; every other axis value uses the Column area
            // provider.
            var cellStyleProvider = cellStyleManager.GetStyleProvider(AxisType == AxisType.Rows
                ? AreaType.Row
                : AreaType.Column);
            // A null result from the provider is replaced by CellStyle.DefaultStyle before it is
            // assigned.
            CellStyle = cellStyleProvider.GetStyle(CellRange) ?? CellStyle.DefaultStyle;
        }
    }
}
