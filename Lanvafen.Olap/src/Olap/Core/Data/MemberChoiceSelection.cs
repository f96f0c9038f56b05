using System.Collections.Generic;
using System.Linq;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Types;

namespace Lanvafen.Olap.Core.Data
{
    /// <summary>
    /// What a member choice has chosen: members one by one, whole levels, and members taken out of
    /// a chosen level. Gives it as an MDX set and as the tree of MemberChoiceSettings.
    /// </summary>
    public class MemberChoiceSelection
    {
        private readonly List<MemberData> _members = new List<MemberData>();
        private readonly List<LevelInfo> _levels = new List<LevelInfo>();
        private readonly List<MemberData> _excluded = new List<MemberData>();

        public bool IsEmpty
        {
            get { return _members.Count == 0 && _levels.Count == 0; }
        }

        public bool IsLevelSelected(string levelUniqueName)
        {
            return _levels.Any(l => l.UniqueName == levelUniqueName);
        }

        /// <summary>
        /// A member of a chosen level is chosen unless it was taken out; any other member only when
        /// it was chosen by itself.
        /// </summary>
        public bool IsSelected(MemberData member)
        {
            return IsLevelSelected(member.LevelName)
                ? !_excluded.Any(m => m.UniqueName == member.UniqueName)
                : _members.Any(m => m.UniqueName == member.UniqueName);
        }

        /// <summary>
        /// A member of a chosen level is taken out of it or put back; any other member is chosen
        /// or dropped by itself.
        /// </summary>
        public void SetSelected(MemberData member, bool selected)
        {
            var inLevel = IsLevelSelected(member.LevelName);
            var list = inLevel ? _excluded : _members;
            list.RemoveAll(m => m.UniqueName == member.UniqueName);
            if (selected != inLevel)
            {
                list.Add(member);
            }
        }

        /// <summary>
        /// Choosing or dropping a level forgets the choices made among its members.
        /// </summary>
        public void SetLevelSelected(LevelInfo level, bool selected)
        {
            _levels.RemoveAll(l => l.UniqueName == level.UniqueName);
            _members.RemoveAll(m => m.LevelName == level.UniqueName);
            _excluded.RemoveAll(m => m.LevelName == level.UniqueName);
            if (selected)
            {
                _levels.Add(level);
            }
        }

        public void Clear()
        {
            _members.Clear();
            _levels.Clear();
            _excluded.Clear();
        }

        /// <summary>
        /// The chosen members and levels in the order they were chosen, as {m1, [L].Members}; with
        /// members taken out, Except({...}, {m2}); {} when nothing is chosen.
        /// </summary>
        public string GetSet()
        {
            var set = "{" + string.Join(", ", _members.Select(m => m.UniqueName).Concat(_levels.Select(l => l.UniqueName + ".Members"))) + "}";
            if (_excluded.Count == 0)
            {
                return set;
            }
            return "Except(" + set + ", {" + string.Join(", ", _excluded.Select(m => m.UniqueName)) + "})";
        }

        /// <summary>
        /// A Selected_Self node for each chosen member, then a Selected_Level node for each chosen
        /// level with its members taken out below it as Excluded.
        /// </summary>
        public List<MemberChoiceSettings> GetSelectedInfo()
        {
            var result = _members.Select(m => new MemberChoiceSettings(m, SelectStates.Selected_Self) { Info = m }).ToList();
            foreach (var level in _levels)
            {
                var node = new MemberChoiceSettings
                {
                    UniqueName = level.UniqueName,
                    Caption = level.Caption,
                    HierarchyUniqueName = level.ParentHirerachyId,
                    SelectState = SelectStates.Selected_Level
                };
                node.Children.AddRange(_excluded.Where(m => m.LevelName == level.UniqueName)
                    .Select(m => new MemberChoiceSettings(m, SelectStates.Excluded) { Info = m }));
                result.Add(node);
            }
            return result;
        }
    }
}
