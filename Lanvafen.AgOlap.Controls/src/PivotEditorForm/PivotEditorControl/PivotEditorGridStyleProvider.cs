/*
 * Defines cell styles and the providers that choose one for a grid cell. A CellStyle has two
 * groups of settings: appearance (brushes, font, alignment), which raises StyleChanged, and a
 * matching rule (hierarchy, member, role flags, level range), which raises RuleChanged. A provider
 * holds a list of styles and re-raises any add, remove, load or rule change as StylesChanged,
 * which the style manager forwards to the controls. The member provider scores each style against
 * the cell's MemberData and returns the highest-scoring one, or DefaultStyle when none applies.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using garsaNex.UI.Panels.TablePanel;
using Lanvafen.Olap.Core.Data;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable;
using garsaNex.Core.Monads;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl
{
    public class CellStyle
    {
        public event EventHandler StyleChanged;
        public event EventHandler RuleChanged;
        /// <summary>
        /// One shared instance returned as the fallback by providers and controls; a change to it
        /// affects every cell that falls back to it.
        /// </summary>
        public static readonly CellStyle DefaultStyle = new CellStyle();

        private SolidColorBrush _backgroundBrush;
        private FontFamily _fontFamily;
        private double _fontSize;
        private SolidColorBrush _foregroundBrush;
        private FontWeight _fontWeight;
        private FontStyle _fontStyle;

        public CellStyle()
        {
            SetupByDefault();
        }

        /// <summary>
        /// Sets only the appearance fields; text alignment and all rule fields keep their type
        /// defaults, and no event is raised.
        /// </summary>
        public CellStyle(SolidColorBrush backgroundBrush, FontFamily fontFamily, double fontSize,
            SolidColorBrush foregroundBrush, FontWeight fontWeight, FontStyle fontStyle)
        {
            _backgroundBrush = backgroundBrush;
            _fontFamily = fontFamily;
            _fontSize = fontSize;
            _foregroundBrush = foregroundBrush;
            _fontWeight = fontWeight;
            _fontStyle = fontStyle;
        }

        public FontStyle FontStyle
        {
            get { return _fontStyle; }
            set
            {
                _fontStyle = value;
                OnStyleChanged();
            }
        }

        public SolidColorBrush BackgroundBrush
        {
            get { return _backgroundBrush; }
            set
            {
                _backgroundBrush = value;
                OnStyleChanged();
            }
        }

        public FontFamily FontFamily
        {
            get { return _fontFamily; }
            set
            {
                _fontFamily = value;
                OnStyleChanged();
            }
        }

        public double FontSize
        {
            get { return _fontSize; }
            set
            {
                _fontSize = value;
                OnStyleChanged();
            }
        }

        public SolidColorBrush ForegroundBrush
        {
            get { return _foregroundBrush; }
            set
            {
                _foregroundBrush = value;
                OnStyleChanged();
            }
        }

        public FontWeight FontWeight
        {
            get { return _fontWeight; }
            set
            {
                _fontWeight = value;
                OnStyleChanged();
            }
        }

        /// <summary>
        /// Resets only the appearance fields, rule fields are untouched, and it raises no
        /// StyleChanged, so listeners are not told about the reset.
        /// </summary>
        public void SetupByDefault()
        {
            _backgroundBrush = null;
            _foregroundBrush = null;
            _fontWeight = FontWeights.Normal;
            _fontSize = 11;
            _fontFamily = new FontFamily("Portable User Interface");
            _fontStyle = FontStyles.Normal;
            _textAlignment = TextAlignment.Left;
        }

        protected virtual void OnStyleChanged()
        {
            var handler = StyleChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Rule properties raise RuleChanged rather than StyleChanged, so the owning provider
        /// re-raises StylesChanged and cells choose their style again.
        /// </summary>
        public string HierarchyUniqueName
        {
            get { return _hierarchyUniqueName; }
            set
            {
                _hierarchyUniqueName = value;
                OnRuleChanged();
            }
        }

        public int StartLevelRange
        {
            get { return _startLevelRange; }
            set
            {
                _startLevelRange = value;
                OnRuleChanged();
            }
        }

        public int EndLevelRange
        {
            get { return _endLevelRange; }
            set
            {
                _endLevelRange = value;
                OnRuleChanged();
            }
        }

        public string MemberUniqueName
        {
            get { return _memberUniqueName; }
            set
            {
                _memberUniqueName = value;
                OnRuleChanged();
            }
        }

        public MemberRole FlagMemberRole
        {
            get { return _flagMemberRole; }
            set
            {
                _flagMemberRole = value;
                OnRuleChanged();
            }
        }

        public bool UseLevelRange
        {
            get { return _useLevelRange; }
            set
            {
                _useLevelRange = value;
                OnRuleChanged();
            }
        }

        /// <summary>
        /// Alignment counts as appearance, so it raises StyleChanged even though its field is
        /// declared with the rule fields.
        /// </summary>
        public TextAlignment TextAlignment
        {
            get { return _textAlignment; }
            set
            {
                _textAlignment = value;
                OnStyleChanged();
            }
        }

        private string _hierarchyUniqueName;
        private int _startLevelRange;
        private int _endLevelRange;
        private string _memberUniqueName;
        private MemberRole _flagMemberRole;
        private bool _useLevelRange;
        private TextAlignment _textAlignment;

        protected virtual void OnRuleChanged()
        {
            var handler = RuleChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    public abstract class PivotEditorGridStyleProvider
    {
        public event EventHandler StylesChanged;

        /// <summary>
        /// Kept in order of addition; GetStyle implementations iterate this list, and order decides
        /// ties.
        /// </summary>
        protected readonly List<CellStyle> CellStyles = new List<CellStyle>();

        protected PivotEditorGridStyleProvider()
        {
        }

        public abstract CellStyle GetStyle(ICellRange cell);

        /// <summary>
        /// Duplicates are not checked, so adding the same style twice subscribes its RuleChanged
        /// twice and lists it twice.
        /// </summary>
        public void AddStyle(CellStyle cellStyle)
        {
            CellStyles.Add(cellStyle);
            cellStyle.RuleChanged += OnCellStyleRuleChanged;
            OnStylesChanged();
        }

        private void OnCellStyleRuleChanged(object sender, EventArgs eventArgs)
        {
            OnStylesChanged();
        }

        public void RemoveStyle(CellStyle cellStyle)
        {
            // Remove takes out only the first occurrence; the handler is detached and
            // StylesChanged is raised whether or not the style was in the list.
            CellStyles.Remove(cellStyle);
            cellStyle.RuleChanged -= OnCellStyleRuleChanged;
            OnStylesChanged();
        }

        /// <summary>
        /// The list is copied with ToList so that RemoveStyle can change CellStyles during the
        /// loop.
        /// </summary>
        public void LoadStyles(List<CellStyle> styles)
        {
            foreach (var cellStyle in CellStyles.ToList())
            {
                RemoveStyle(cellStyle);
            }
            foreach (var cellStyle in styles)
            {
                AddStyle(cellStyle);
            }
            // StylesChanged fires once for each removed and added style and once more here, so a
            // load of two styles into an empty provider raises it three times.
            OnStylesChanged();
        }

        protected virtual void OnStylesChanged()
        {
            EventHandler handler = StylesChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    public class PivotEditorGridMemberStyleProvider : PivotEditorGridStyleProvider
    {
        /// <summary>
        /// Ranges that are not member ranges always get DefaultStyle.
        /// </summary>
        public override CellStyle GetStyle(ICellRange cellRange)
        {
            var memberCellRange = cellRange as MemberCellRange;
            if (memberCellRange == null)
            {
                return CellStyle.DefaultStyle;
            }
            MemberData memberData = memberCellRange.MemberData;
            int priority = -1;
            CellStyle resultStyle = CellStyle.DefaultStyle;
            foreach (CellStyle cellStyle in CellStyles)
            {
                int stylePriority = GetStylePriority(memberData, cellStyle);
                // The >= lets a later style replace an earlier one of equal priority, so with two
                // level-range matches at priority 2, the later one in the list wins; negative
                // scores never qualify.
                if (stylePriority >= priority && stylePriority >= 0)
                {
                    priority = stylePriority;
                    resultStyle = cellStyle;
                }
            }
            return resultStyle;
        }

        /// <summary>
        /// Scores how closely a style's rule fits a member: -1 no match, 4 the member itself, 3 a
        /// child of the named member, 2 depth inside the level range, 1 same hierarchy with no
        /// narrower rule.
        /// </summary>
        private int GetStylePriority(MemberData data, CellStyle cellStyle)
        {
            // A mismatch here ends the check with -1, whatever the other conditions give.
            bool hierarchyCond = cellStyle.HierarchyUniqueName == data.HierarchyUniqueName;
            bool childrenCond = ((cellStyle.FlagMemberRole & MemberRole.Children) != 0);
            bool selfCond = ((cellStyle.FlagMemberRole & MemberRole.Self) != 0);
            bool getMemberRangeCond = cellStyle.UseLevelRange;
            bool getMemberCond = cellStyle.MemberUniqueName == data.UniqueName;
            // Compares against the member's PARENT_UNIQUE_NAME property value, with null as the
            // fallback given to Return when that property is absent.
            bool getChildrenCond = cellStyle.MemberUniqueName ==
                                   data.GetMemberProperty("PARENT_UNIQUE_NAME")
                                       .Return(p => (string) p.Value, null);
            // Both range ends are inclusive: Start 1 and End 3 accept depths 1, 2 and 3.
            bool levelCond = ((data.LevelDepth >= cellStyle.StartLevelRange) && (data.LevelDepth <= cellStyle.EndLevelRange));
            if (!hierarchyCond)
            {
                return -1;
            }
            // With both Self and Children flags set, the member itself scores 4 and a child of the
            // named member 3; anything else is rejected.
            if (selfCond)
            {
                if (childrenCond)
                {
                    if (getMemberCond)
                    {
                        return 4;
                    }
                    if (getChildrenCond)
                    {
                        return 3;
                    }
                    return -1;
                }
            }
            // Self alone matches only the exact member.
            if (selfCond)
            {
                if (!getMemberCond)
                {
                    return -1;
                }
                return 4;
            }
            // Children alone matches only members whose parent is the named member, not the member
            // itself.
            if (childrenCond)
            {
                if (!getChildrenCond)
                {
                    return -1;
                }
                return 3;
            }
            // The level range is checked only when neither role flag is set.
            if (getMemberRangeCond)
            {
                if (!levelCond)
                {
                    return -1;
                }
                return 2;
            }

            // A style with only a matching hierarchy applies to every member of it, at the lowest
            // priority.
            return 1;
        }
    }

    public class PivotEditorGridCellStyleProvider : PivotEditorGridStyleProvider
    {
        public override CellStyle GetStyle(ICellRange cellRange)
        {
            throw new NotImplementedException();
        }
    }
}
