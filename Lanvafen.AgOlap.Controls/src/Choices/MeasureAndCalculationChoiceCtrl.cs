using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lanvafen.AgOlap.Controls.General.Tree;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Metadata;

namespace Lanvafen.AgOlap.Controls.Choices
{
    /// <summary>
    /// Tree of a cube's measures, by measure group and display folder, followed by the user's
    /// calculated members; CaptionFilter hides the ones whose caption does not contain it.
    /// </summary>
    public class MeasureAndCalculationChoiceCtrl : CustomTree
    {
        private CubeDefInfo _cubeInfo;
        private List<CalcMemberInfo> _calculations;
        private string _captionFilter;

        /// <summary>
        /// Case-insensitive part of a caption; null or empty shows every node.
        /// </summary>
        public string CaptionFilter
        {
            get { return _captionFilter; }
            set
            {
                _captionFilter = value;
                ApplyFilter(Items);
            }
        }

        /// <summary>
        /// The selected measure's unique name or calculated member's name; null for any other node.
        /// </summary>
        public string SelectedUniqueName
        {
            get
            {
                var measureNode = SelectedItem as MeasureTreeNode;
                if (measureNode != null)
                {
                    return measureNode.Info.UniqueName;
                }
                var calcNode = SelectedItem as CalculatedMemberTreeNode;
                return calcNode != null ? calcNode.Info.Name : null;
            }
        }

        public void Initialize(CubeDefInfo cubeInfo)
        {
            _cubeInfo = cubeInfo;
            Build();
        }

        public void SetCustomCalculations(List<CalcMemberInfo> calculations)
        {
            _calculations = calculations;
            Build();
        }

        public CustomTreeNode FindMeasureNode(string uniqueName)
        {
            return EnumerateNodes(Items).OfType<MeasureTreeNode>().FirstOrDefault(n => n.Info.UniqueName == uniqueName);
        }

        public CustomTreeNode FindCalculatedMember(string name)
        {
            return EnumerateNodes(Items).OfType<CalculatedMemberTreeNode>().FirstOrDefault(n => n.Info.Name == name);
        }

        private void Build()
        {
            ClearNodes();
            if (_cubeInfo != null)
            {
                foreach (var group in _cubeInfo.MeasureGroups.Where(g => g.IsVisible && g.Measures.Any()).OrderBy(g => g.Caption))
                {
                    var groupNode = new CustomTreeNode(group.Caption, UriResources.Images.MeasuresFolder16);
                    AddChildNode(groupNode);
                    AddMeasures(groupNode, _cubeInfo.Measures.Where(m => group.Measures.Contains(m.UniqueName)));
                }
                AddMeasures(null, _cubeInfo.Measures.Where(m => string.IsNullOrEmpty(m.MeasureGroup)));
            }
            if (_calculations != null)
            {
                foreach (var calculation in _calculations.OrderBy(c => c.Name))
                {
                    AddChildNode(new CalculatedMemberTreeNode(calculation));
                }
            }
            ApplyFilter(Items);
        }

        /// <summary>
        /// Adds the measures under the parent, or at the top when it is null, each in the folder
        /// nodes its display folder (parts split by "\") names.
        /// </summary>
        private void AddMeasures(CustomTreeNode parent, IEnumerable<MeasureInfo> measures)
        {
            var folders = new Dictionary<string, CustomTreeNode>();
            foreach (var measure in measures.OrderBy(m => m.Caption))
            {
                var node = parent;
                var path = string.Empty;
                foreach (var part in (measure.DisplayFolder ?? string.Empty).Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    path += "\\" + part;
                    CustomTreeNode folder;
                    if (!folders.TryGetValue(path, out folder))
                    {
                        folder = new CustomTreeNode(part, UriResources.Images.Folder16);
                        AddNode(node, folder);
                        folders[path] = folder;
                    }
                    node = folder;
                }
                AddNode(node, new MeasureTreeNode(measure));
            }
        }

        private void AddNode(CustomTreeNode parent, CustomTreeNode node)
        {
            if (parent == null)
            {
                AddChildNode(node);
            }
            else
            {
                parent.AddChildNode(node);
            }
        }

        private static IEnumerable<CustomTreeNode> EnumerateNodes(ItemCollection items)
        {
            foreach (var node in items.OfType<CustomTreeNode>())
            {
                yield return node;
                foreach (var child in EnumerateNodes(node.Items))
                {
                    yield return child;
                }
            }
        }

        /// <summary>
        /// Shows the measures and calculations that match and the groups and folders above them,
        /// opened while a filter is set; tells whether any node of items is shown.
        /// </summary>
        private bool ApplyFilter(ItemCollection items)
        {
            bool filtered = !string.IsNullOrEmpty(_captionFilter);
            bool anyShown = false;
            foreach (var node in items.OfType<CustomTreeNode>())
            {
                bool shown;
                if (node is MeasureTreeNode || node is CalculatedMemberTreeNode)
                {
                    shown = !filtered || (node.Text ?? string.Empty).IndexOf(_captionFilter, StringComparison.OrdinalIgnoreCase) >= 0;
                }
                else
                {
                    shown = ApplyFilter(node.Items);
                    if (shown && filtered)
                    {
                        node.IsExpanded = true;
                    }
                }
                node.Visibility = shown ? Visibility.Visible : Visibility.Collapsed;
                anyShown |= shown;
            }
            return anyShown;
        }
    }
}
