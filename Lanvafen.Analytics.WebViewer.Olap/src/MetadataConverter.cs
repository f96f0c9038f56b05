/*
 * Converts a cube definition into the viewer's CubeMetadata: a tree of measures, KPIs, named sets
 * and dimensions, plus a flat list of measure groups. ToCustom passes one integer counter by
 * reference through the four tree builders. Each builder takes the next values from it, so every
 * node that receives an Id gets a distinct decimal string, numbered in the order measures, KPIs,
 * sets, dimensions. Measures, KPIs and hierarchies are grouped under MetadataFolder nodes built
 * from backslash-separated display-folder paths. Each list is sorted with a comparison that puts
 * folders ahead of items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Types;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata;
using System.Globalization;

namespace Lanvafen.Analytics.WebViewer.Olap
{
    public class MetadataConverter
    {
        /// <summary>
        /// Builds the four tree sections and the measure-group list. Only the tree nodes get Ids;
        /// measure groups and folders do not.
        /// </summary>
        public static CubeMetadata ToCustom(CubeDefInfo cubeDefInfo)
        {
            // Shared Id counter. C# evaluates the constructor arguments left to right, so each
            // builder continues from where the previous one stopped. For example, 3 measures take
            // "0".."2" and the first KPI starts at "3". Reordering these arguments renumbers every
            // node.
            Int32 startIdElement = 0;
            var tree = new TreeMetadata(
                    GetMeasureItems(cubeDefInfo, ref startIdElement),
                    GetKpi(cubeDefInfo, ref startIdElement),
                    GetSet(cubeDefInfo, ref startIdElement),
                    GetDimensions(cubeDefInfo.Dimensions, ref startIdElement));
            return new CubeMetadata()
            {
                TreeMetadata = tree,
                MeasureGroups = GetMeasureGroups(cubeDefInfo.MeasureGroups)
            };
        }

        /// <summary>
        /// Maps each MeasureGroupInfo to a MeasureGroup field by field, keeping the source order.
        /// No Ids are assigned here.
        /// </summary>
        private static List<MeasureGroup> GetMeasureGroups(IEnumerable<MeasureGroupInfo> measureGroups)
        {
            return
                measureGroups.Select(measureGroupInfo => new MeasureGroup()
                {
                    Caption = measureGroupInfo.Caption,
                    Name = measureGroupInfo.Name,
                    Dimensions = measureGroupInfo.Dimensions,
                    Kpis = measureGroupInfo.Kpis,
                    Measures = measureGroupInfo.Measures
                }).ToList();
        }

        /// <summary>
        /// Each kept dimension takes the next Id before its hierarchies and levels. The object
        /// initializer assigns Id before Hierarchies, so a dimension numbered 20 has its first
        /// hierarchy at 21.
        /// </summary>
        private static IEnumerable<Dimension> GetDimensions(IEnumerable<DimensionInfo> dimensionList, ref Int32 idElement)
        {
            var res = new List<Dimension>();
            foreach (DimensionInfo di in dimensionList)
            {
                // Exact, case-sensitive match on the caption. A dimension captioned "Measures" is
                // left out of the dimension section.
                if (di.Caption != "Measures")
                {
                    Dimension tn = new Dimension
                    {
                        Id = (idElement++).ToString(CultureInfo.InvariantCulture),
                        Caption = di.Caption,
                        UniqueName = di.UniqueName,
                        Icon = "dimension",
                        IsDraggable = true,
                        Hierarchies =
                            GetHierarchies(di.Hierarchies, di.DimensionType, ref idElement),
                        DimensionType = di.DimensionType
                    };
                    res.Add(tn);
                }
            }
            return res;
        }

        /// <summary>
        /// Returns a mixed list of MetadataFolder and Hierarchy objects. It first builds every
        /// display folder with GetFolders, which adds the top-level folders directly to res. It
        /// then places each hierarchy either at the root or inside its folder. Each hierarchy takes
        /// its Id before its levels do.
        /// </summary>
        private static List<Object> GetHierarchies(List<HierarchyInfo> hierarchies, Lanvafen.Olap.Core.Types.DimensionInfoTypeEnum dimensionType, ref Int32 startIdElement)
        {
            var res = new List<object>();
            // Only non-empty DisplayFolder values are passed in, so hierarchies without a folder
            // never create folder nodes.
            var folders = GetFolders(hierarchies.Where(p => !String.IsNullOrEmpty(p.DisplayFolder)).Select(item => item.DisplayFolder), res);

            foreach (var item in hierarchies)
            {
                var hierarchy = new CustomCubeMetadata.Hierarchy()
                {
                    Id = (startIdElement++).ToString(CultureInfo.InvariantCulture),
                    IsDraggable = true,
                    Caption = item.Caption,
                    UniqueName = item.UniqueName,
                    Levels = GetLevels(item.Levels, dimensionType, ref startIdElement),
                    HierarchyType = GetHierarchyType(item.HierarchyOrigin),
                    DefaultMember = item.DefaultMember,
                    DimensionType = dimensionType
                };

                if (String.IsNullOrEmpty(item.DisplayFolder))
                {
                    res.Add(hierarchy);
                }
                else
                {
                    // The lookup uses the full DisplayFolder string. GetFolders stores that exact
                    // string as a key, because it rebuilds each full path by joining its split
                    // segments with the same backslash.
                    if (folders.ContainsKey(item.DisplayFolder))
                    {
                        folders[item.DisplayFolder].Children.Add(hierarchy);
                        // The folder's children are re-sorted after every insertion, so the
                        // folder's order is correct after each step.
                        folders[item.DisplayFolder].Children.Sort(CustomDimensionNodeComparison);
                    }
                }
            }

            // Sorts the root so that folders come first, followed by root-level hierarchies
            // ordered by type and caption.
            res.Sort(CustomDimensionNodeComparison);

            return res;
        }

        /// <summary>
        /// Orders folders before hierarchies. Two folders compare by caption, and two hierarchies
        /// compare by the numeric value of HierarchyType, then by caption. The comparer built with
        /// no arguments uses the current thread culture. Any pair that is neither folder nor
        /// Hierarchy throws NotImplementedException.
        /// </summary>
        private static Int32 CustomDimensionNodeComparison(object x, object y)
        {
            var c1 = x as MetadataFolder;
            var c2 = y as MetadataFolder;

            if (c1 != null && c2 == null)
                return -1;
            if (c2 != null && c1 == null)
                return 1;

            CaseInsensitiveComparer caseInsensitiveComparer = new CaseInsensitiveComparer();

            // Reaching here with c2 set means both are folders, because the mixed cases have
            // already returned.
            if (c2 != null)
                return caseInsensitiveComparer.Compare(c1.Caption, c2.Caption);

            var dim1 = x as Hierarchy;
            var dim2 = y as Hierarchy;

            if (dim1 == null || dim2 == null)
                throw new NotImplementedException();

            // Equal types fall back to a case-insensitive caption comparison. Otherwise the larger
            // enum value sorts later.
            if (dim1.HierarchyType == dim2.HierarchyType)
                return caseInsensitiveComparer.Compare(dim1.Caption, dim2.Caption);
            if (dim1.HierarchyType > dim2.HierarchyType)
                return 1;
            return -1;
        }

        /// <summary>
        /// Covers exactly the three known origins. Any other value throws
        /// InvalidOperationException.
        /// </summary>
        private static HierarchyType GetHierarchyType(HierarchyInfoOrigin type)
        {
            switch (type)
            {
                case HierarchyInfoOrigin.AttributeHierarchy:
                    return HierarchyType.Attribute;
                case HierarchyInfoOrigin.ParentChildHierarchy:
                    return HierarchyType.ParentChild;
                case HierarchyInfoOrigin.UserHierarchy:
                    return HierarchyType.User;
                default:
                    throw new InvalidOperationException();

            }
        }

        /// <summary>
        /// Public entry point for converting levels outside a cube tree. Ids start at "0" on a
        /// local counter, independent of ToCustom's numbering. DimensionType is set to the enum
        /// default.
        /// </summary>
        public static List<Level> GetLevels(IEnumerable<LevelInfo> levels)
        {
            var startIdElement = 0;
            return GetLevels(levels, default(DimensionInfoTypeEnum), ref  startIdElement);
        }

        /// <summary>
        /// Appends one Level per input in source order, and each Level takes the next value of the
        /// shared counter. ParentHirerachyId, LevelNumber and MemberCount are copied unchanged.
        /// </summary>
        private static List<Level> GetLevels(IEnumerable<LevelInfo> levels, Lanvafen.Olap.Core.Types.DimensionInfoTypeEnum dimensionType, ref Int32 startIdElement)
        {
            var res = new List<Level>();
            foreach (var item in levels)
            {
                var lvl = new Level()
                {
                    IsDraggable = true,
                    UniqueName = item.UniqueName,
                    Id = (startIdElement++).ToString(CultureInfo.InvariantCulture),
                    Caption = item.Caption,
                    LevelNumber = item.LevelNumber,
                    ParentHirerachyId = item.ParentHirerachyId,
                    MemberCount = item.MemberCount,
                    DimensionType = dimensionType
                };

                res.Add(lvl);
            }
            return res;
        }

        /// <summary>
        /// Registers every prefix of every backslash path as a folder keyed by its path, and links
        /// each folder to its parent. For "A\B\C" it creates A at the root, B under A and C under
        /// B, with keys "A", "A\B" and "A\B\C". Paths seen earlier are skipped, so shared prefixes
        /// produce one node.
        /// </summary>
        private static Dictionary<String, MetadataFolder> GetFolders(IEnumerable<String> folders1, List<Object> root)
        {
            var res = new Dictionary<String, MetadataFolder>();

            foreach (String item in folders1)
            {
                List<String> allParentsFolders = item.Split('\\').ToList();
                for (int i = 0; i < allParentsFolders.Count; i++)
                {
                    String current = allParentsFolders[i];
                    // The parent path is the first i segments, and the path is the first i+1.
                    // Prefixes are visited shortest first, so the parent has always been
                    // registered before the child looks it up.
                    String allParents = String.Join("\\", allParentsFolders.GetRange(0, i));
                    String path = String.Join("\\", allParentsFolders.GetRange(0, i + 1));
                    if (res.ContainsKey(path))
                    {
                        continue;
                    }
                    else
                    {
                        var orphan = new MetadataFolder()
                        {
                            Caption = current,
                            Icon = "folder",
                            IconExpanded = "folderOpen"
                        };
                        res.Add(path, orphan);
                        // An empty parent path means the first segment, which becomes a top-level
                        // folder added straight into the caller's list.
                        if (String.IsNullOrEmpty(allParents))
                        {
                            root.Add(orphan);
                        }
                        else
                        {
                            var parent = res[allParents];
                            parent.Children.Add(orphan);
                        }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Creates one SetInfo per named set in source order, each with the next Id. Sets are not
        /// grouped into folders and are not sorted.
        /// </summary>
        private static List<Object> GetSet(Lanvafen.Olap.Core.Metadata.CubeDefInfo cubeDefInfo, ref Int32 idElement)
        {
            var result = new List<object>();
            foreach (var item in cubeDefInfo.NamedSets)
            {
                var elem = new SetInfo()
                {
                    Name = item.Name,
                    Caption = item.Caption,
                    Expression = item.Expression,
                    IsDraggable = true,
                    Id = (idElement++).ToString(CultureInfo.InvariantCulture),
                };
                // Exact match on the property name. A set without a non-null DIMENSIONS value
                // keeps its Dimensions unset.
                var dimensionsPr = item.Properties.FirstOrDefault(p => p.Name == "DIMENSIONS");
                if (dimensionsPr != null && dimensionsPr.Value != null)
                {
                    var mgPr = GetDimensionUniqueNames(dimensionsPr.Value.ToString());
                    elem.Dimensions = new List<String>(mgPr);
                }
                result.Add(elem);
            }
            return result;
        }

        /// <summary>
        /// Splits a list of bracketed unique names on commas that fall outside square brackets,
        /// trimming each piece. For "[A].[B], [C]", the comma at index 7 yields "[A].[B]", and the
        /// final ']' at index 11 yields "[C]". A comma inside brackets, as in "[A,B]", does not
        /// split.
        /// </summary>
        private static String[] GetDimensionUniqueNames(string value)
        {
            var result = new List<String>();
            // Trimming first makes the last character the closing bracket, which the end-of-string
            // check depends on.
            value = value.TrimStart().TrimEnd();
            Action<int, int> addDime = (int index, int length) =>
            {
                var s1 = value.Substring(index, length);
                result.Add(s1.TrimEnd().TrimStart());
            };
            // begS is true while inside a bracket. startIndex marks where the current name begins,
            // one past the last splitting comma.
            bool begS = false;
            int startIndex = 0;
            for (var j = 0; j < value.Length; j++)
            {
                var symb = value[j];
                switch (symb)
                {
                    case '[':
                        begS = true;
                        continue;
                    // The final name is emitted only when a ']' is the last character. Input is
                    // therefore expected to end with a bracketed name.
                    case ']':
                        begS = false;
                        if (j + 1 == value.Length)
                        {
                            //somewhen we have many dimensions in set, added folders without comma
                            var lenght = j - startIndex + 1;
                            addDime(startIndex, lenght);
                        }
                        continue;
                    case ',':
                        // A comma outside brackets ends a name. The text from startIndex up to,
                        // but not including, the comma is added, and the next name starts after
                        // the comma.
                        if (!begS)
                        {
                            var lenght = j - startIndex;
                            addDime(startIndex, lenght);
                            startIndex = j + 1;
                        }
                        break;
                }
            }
            return result.ToArray();
        }


        /// <summary>
        /// Builds the measure section. Each measure is placed under a folder path made of its
        /// measure group followed by its display folder. For example, group "Sales" and folder
        /// "Amounts\Net" give Sales &gt; Amounts &gt; Net. Measures with neither a group nor a
        /// folder go to the root. The folders themselves get no Ids.
        /// </summary>
        private static List<Object> GetMeasureItems(Lanvafen.Olap.Core.Metadata.CubeDefInfo cubeDefInfo, ref Int32 idElement)
        {
            var res = new List<Object>();
            var folders = new Dictionary<String, MetadataFolder>();
            foreach (var einfo in cubeDefInfo.Measures)
            {
                MetadataFolder pfolder = null;
                // The path is built from the group alone, the display folder alone, or both joined
                // by a backslash, depending on which values are non-empty.
                var fullFolderName = einfo.MeasureGroup;
                if (!String.IsNullOrEmpty(einfo.DisplayFolder))
                {
                    if (!String.IsNullOrEmpty(fullFolderName))
                        fullFolderName = fullFolderName + "\\" + einfo.DisplayFolder;
                    else fullFolderName = einfo.DisplayFolder;
                }
                // After the loop, pfolder is the deepest folder on the path, whether it already
                // existed or was just created.
                List<String> allParentsFolders = !String.IsNullOrEmpty(fullFolderName) ? fullFolderName.Split('\\').ToList() : new List<String>();
                for (int i = 0; i < allParentsFolders.Count; i++)
                {
                    String current = allParentsFolders[i];
                    String allParents = String.Join("\\", allParentsFolders.GetRange(0, i));
                    String path = String.Join("\\", allParentsFolders.GetRange(0, i + 1));
                    if (folders.ContainsKey(path))
                    {
                        pfolder = folders[path];
                    }
                    else
                    {
                        var orphan = new MetadataFolder()
                        {
                            Caption = current,
                            Icon = "folder",
                            IconExpanded = "folderOpen"
                        };
                        // A top-level segment equal to the measure's own group gets the
                        // measure-group icons. The icon is fixed when the folder is created, so it
                        // depends on the first measure that produced that path.
                        if (i == 0 && einfo.MeasureGroup == current)
                        {
                            orphan.Icon = "measureFolder";
                            orphan.IconExpanded = "measureFolderOpen";
                        }
                        folders.Add(path, orphan);
                        pfolder = orphan;
                        if (String.IsNullOrEmpty(allParents))
                        {
                            res.Add(orphan);
                        }
                        else
                        {
                            var parent = folders[allParents];
                            parent.Children.Add(orphan);
                            // Parent children are re-sorted after each insertion with
                            // MeasureComparison, so folders stay ahead of measures.
                            parent.Children.Sort(MeasureComparison);
                        }
                    }
                }

                Measure cmInfo = new Measure
                {
                    Id = (idElement++).ToString(CultureInfo.InvariantCulture),
                    Caption = einfo.Caption,
                    UniqueName = einfo.UniqueName,
                    Expression = einfo.Expression,
                    IsDraggable = true
                };
                if (pfolder == null)
                {
                    res.Add(cmInfo);
                }
                else
                {
                    pfolder.Children.Add(cmInfo);
                    pfolder.Children.Sort(MeasureComparison);
                }
            }

            // Sorts the root last, because top-level folders and root measures are appended
            // without sorting along the way.
            res.Sort(MeasureComparison);
            return res;
        }

        /// <summary>
        /// Builds the KPI section the same way as the measures, but the folder path comes only from
        /// DisplayFolder. KPIs are sorted with KpiComparison.
        /// </summary>
        private static List<Object> GetKpi(Lanvafen.Olap.Core.Metadata.CubeDefInfo cubeDefInfo, ref Int32 idElement)
        {
            var res = new List<Object>();
            var folders = new Dictionary<String, MetadataFolder>();
            foreach (var einfo in cubeDefInfo.Kpis)
            {
                MetadataFolder pfolder = null;
                var fullFolderName = einfo.DisplayFolder;
                List<String> allParentsFolders = !String.IsNullOrEmpty(fullFolderName)
                                                     ? fullFolderName.Split('\\').ToList()
                                                     : new List<String>();
                for (int i = 0; i < allParentsFolders.Count; i++)
                {
                    String current = allParentsFolders[i];
                    String allParents = String.Join("\\", allParentsFolders.GetRange(0, i));
                    String path = String.Join("\\", allParentsFolders.GetRange(0, i + 1));
                    if (folders.ContainsKey(path))
                    {
                        pfolder = folders[path];
                    }
                    else
                    {
                        var folder = new MetadataFolder()
                        {
                            Caption = current,
                            Icon = "folder",
                            IconExpanded = "folderOpen"
                        };
                        folders.Add(path, folder);
                        pfolder = folder;
                        if (String.IsNullOrEmpty(allParents))
                        {
                            res.Add(folder);
                        }
                        else
                        {
                            var parent = folders[allParents];
                            parent.Children.Add(folder);
                            parent.Children.Sort(KpiComparison);
                        }
                    }
                }
                // Each KPI takes five Ids: its own, then Value, Goal, Status and Trend, in
                // initializer order. Starting from 10, they are "10" through "14", and the next
                // node gets "15". Indicators uses a collection initializer, which calls Add on the
                // collection the KpiInfo already holds.
                CustomCubeMetadata.KpiInfo cmInfo = new CustomCubeMetadata.KpiInfo
                {
                    Id = (idElement++).ToString(CultureInfo.InvariantCulture),
                    Caption = einfo.Caption,
                    Name = einfo.Name,
                    Icon = "kpi",
                    IsDraggable = true,
                    Indicators = {
                            new KpiItem {
                                Id=(idElement++).ToString(CultureInfo.InvariantCulture),
                                UniqueName = einfo.Custom_KpiValue,
                                Caption = "Value", 
                                ParentName = einfo.Name, 
                                KpiType =KpiType.Value,
                                IsDraggable = true
                            },
                            new KpiItem {
                                Id=(idElement++).ToString(CultureInfo.InvariantCulture),
                                UniqueName = einfo.Custom_KpiGoal,
                    Caption = "Goal", 
                    ParentName = einfo.Name,
                    KpiType = KpiType.Goal, 
                    IsDraggable = true
                            },
                            new KpiItem {
                                Id=(idElement++).ToString(CultureInfo.InvariantCulture),
                                UniqueName = einfo.Custom_KpiStatus,
                                Caption = "Status", 
                                ValueGraphic = einfo.StatusGraphic, 
                                ParentName = einfo.Name,
                                KpiType = KpiType.Status, 
                                IsDraggable = true
                            },
                            new KpiItem {
                                Id=(idElement++).ToString(CultureInfo.InvariantCulture),
                                UniqueName = einfo.Custom_KpiTrend,
                                ValueGraphic = einfo.TrendGraphic, 
                                ParentName = einfo.Name,
                                Caption = "Trend",
                                KpiType = KpiType.Trend, 
                                IsDraggable = true
                            }
                        }
                };

                // KPIs with no display folder stay at the root, which is sorted once after the
                // loop.
                if (pfolder == null)
                {
                    res.Add(cmInfo);
                }
                else
                {
                    pfolder.Children.Add(cmInfo);
                    pfolder.Children.Sort(KpiComparison);
                }
            }

            res.Sort(KpiComparison);
            return res;
        }

        /// <summary>
        /// Orders folders before KPIs, and compares within each kind by caption,
        /// case-insensitively, in the current culture. Anything other than a folder or KpiInfo
        /// throws NotImplementedException.
        /// </summary>
        private static Int32 KpiComparison(object x, object y)
        {
            var c1 = x as MetadataFolder;
            var c2 = y as MetadataFolder;

            if (c1 != null && c2 == null)
                return -1;
            if (c2 != null && c1 == null)
                return 1;

            CaseInsensitiveComparer caseInsensitiveComparer = new CaseInsensitiveComparer();

            if (c2 != null)
                return caseInsensitiveComparer.Compare(c1.Caption, c2.Caption);

            var dim1 = x as CustomCubeMetadata.KpiInfo;
            var dim2 = y as CustomCubeMetadata.KpiInfo;

            if (dim1 == null || dim2 == null)
                throw new NotImplementedException();

            return caseInsensitiveComparer.Compare(dim1.Caption, dim2.Caption);
        }

        /// <summary>
        /// Orders folders before measures, and compares within each kind by caption,
        /// case-insensitively, in the current culture. Anything other than a folder or Measure
        /// throws NotImplementedException.
        /// </summary>
        private static Int32 MeasureComparison(object x, object y)
        {
            var c1 = x as MetadataFolder;
            var c2 = y as MetadataFolder;

            if (c1 != null && c2 == null)
                return -1;
            if (c2 != null && c1 == null)
                return 1;

            CaseInsensitiveComparer caseInsensitiveComparer = new CaseInsensitiveComparer();

            if (c2 != null)
                return caseInsensitiveComparer.Compare(c1.Caption, c2.Caption);

            var dim1 = x as Measure;
            var dim2 = y as Measure;

            if (dim1 == null || dim2 == null)
                throw new NotImplementedException();

            return caseInsensitiveComparer.Compare(dim1.Caption, dim2.Caption);
        }
    }
}
