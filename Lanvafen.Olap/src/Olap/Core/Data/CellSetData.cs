/*
 * Holds an OLAP query result as plain lists: axes of positions that refer to deduplicated members,
 * an optional filter axis, and a flat list of cells whose list index serves as the cell ordinal.
 * It is filled either from an ADOMD CellSet, from ready-made axes and cells, or by reading back
 * its own serialized form. Serialization writes a "csd" XML element whose text and child elements
 * (Axes, FilterAxis, Cells) carry JSON payloads; deserialization reads those elements in exactly
 * that order, so the two sides form one format contract. Cell lookup turns per-axis coordinates
 * into an ordinal through an OrdinalHelper sized from each axis's position count, so axes must be
 * complete before cells are added or looked up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Microsoft.AnalysisServices.AdomdClient;
using Lanvafen.Olap.Core.Providers;
using Lanvafen.Olap.Core.Common;
using System.Xml;
using System.Runtime.Serialization.Json;
using System.IO;
using Lanvafen.Olap.Common.Utilities.Serialization;
using System.Globalization;
using Lanvafen.Olap.Core.Caches;
using garsaNex.Core.Extensions;

namespace Lanvafen.Olap.Core.Data
{
    /// <summary>
    /// Cells are kept in ordinal order and looked up by index; several cells may share one
    /// PropertyCollection instance when their properties compare equal.
    /// </summary>
    public class CellSetData : ICellSet, IDisposable
    {
        /// <summary>
        /// Root element name written by Serialize and searched for by Deserialize; both must use
        /// the same value.
        /// </summary>
        private const string XML_CellSetData = "csd";

        private string _cubeName = string.Empty;

        private List<AxisData> _axes;
        private List<CellData> _cells;

        private Dictionary<int, PropertyCollection> _cellsProperties = new Dictionary<int, PropertyCollection>();
        /// <summary>
        /// Built once from the position count of every axis, either lazily by EnsureOrdinalHelper
        /// or directly in Deserialize and the REST constructor; it is never rebuilt, so it reflects
        /// whatever axes existed when it was first created.
        /// </summary>
        private OrdinalHelper _ordinalHelper;

        private ConnectionInfo _connection = new ConnectionInfo();

        /// <summary>
        /// Buffer passed by ref to FillIndices in GetAxis0_Coord and GetAxis1_Coord, so those calls
        /// reuse one list rather than allocating a new one each time.
        /// </summary>
        private List<int> _indices;

        /// <summary>
        /// Returns the whole cell set as an XML string; the writer is closed before reading the
        /// StringBuilder so buffered output is flushed into it.
        /// </summary>
        public string Serialize()
        {
            var sb = new StringBuilder();
            var writer = XmlWriter.Create(sb);
            Serialize(this, this.Connection, writer);
            writer.Close();
            return sb.ToString();
        }

        /// <summary>
        /// Writes nothing when writer or cs is null. Output order is root text (metadata JSON),
        /// Axes, FilterAxis, then Cells, and Deserialize/DeserializeData depend on that order.
        /// </summary>
        private static void Serialize(CellSetData cs, ConnectionInfo connectionInfo, XmlWriter writer)
        {
            if (writer == null || cs == null)
                return;

            var metaData = new List<object>();

            // start serialize cellset data
            writer.WriteStartElement(XML_CellSetData);

            // Metadata slots are read back by position: 0 cube name, 1 LastDataUpdate, 2
            // LastSchemaUpdate, 3 the connection pair; dates use the invariant culture so
            // DateTime.Parse with InvariantCulture can read them on any machine.
            var cubeName = cs.CubeName;
            metaData.Add(cubeName);
            metaData.Add(cs.LastDataUpdate.ToString(CultureInfo.InvariantCulture));
            metaData.Add(cs.LastSchemaUpdate.ToString(CultureInfo.InvariantCulture));

            // Connection pair is written as [ConnectionID, ConnectionString]; Deserialize reads
            // index 0 and 1 in that order.
            var connection = new List<object>
            {
                connectionInfo.ConnectionID.ToString(CultureInfo.InvariantCulture),
                connectionInfo.ConnectionString.ToString(CultureInfo.InvariantCulture)
            };
            metaData.Add(connection.ToArray());

            // One array per regular axis, in list order; the filter axis is kept out of this list
            // and written separately below.
            var axesData = new List<object>();
            foreach (var a in cs.Axes)
                axesData.Add(SerializeAxis(a).ToArray());

            // Known types let the serializer handle string arrays and string lists that sit inside
            // the object-typed outer list.
            var knownTypes1 = new List<Type> {typeof (List<string>), typeof (string[])};
            var s1 = new DataContractJsonSerializer(metaData.GetType(), knownTypes1);
            var stream1 = new MemoryStream();
            s1.WriteObject(stream1, metaData);
            // The JSON bytes are decoded as UTF-8 and written as element text, so XmlWriter
            // escapes any markup characters in it.
            var str2 = Encoding.UTF8.GetString(stream1.ToArray(), 0, stream1.ToArray().Length);
            stream1.Close();
            writer.WriteString(str2);

            writer.WriteStartElement("Axes");
            s1 = new DataContractJsonSerializer(axesData.GetType(), knownTypes1);
            stream1 = new MemoryStream();
            s1.WriteObject(stream1, axesData);
            str2 = Encoding.UTF8.GetString(stream1.ToArray(), 0, stream1.ToArray().Length);
            stream1.Close();
            writer.WriteString(str2);
            writer.WriteEndElement();

            // The FilterAxis element is always written, left empty when there is no filter axis;
            // Deserialize uses empty text to mean no filter axis.
            writer.WriteStartElement("FilterAxis");
            if (cs.FilterAxis != null)
            {
                List<object> filterAxis = SerializeAxis(cs.FilterAxis);
                s1 = new DataContractJsonSerializer(filterAxis.GetType());
                stream1 = new MemoryStream();
                s1.WriteObject(stream1, filterAxis);
                str2 = Encoding.UTF8.GetString(stream1.ToArray(), 0, stream1.ToArray().Length);
                stream1.Close();
                writer.WriteString(str2);
            }
            writer.WriteEndElement();

            // Cells come last; DeserializeData is called right after the FilterAxis element has
            // been read.
            SerializeCells(writer, cs);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Builds the axis as a list with fixed slots: 0 name, 1 positions, 2 property names, 3
        /// custom property names, 4 per-member rows, 5 value rows of distinct custom-property sets,
        /// 6 names for slot 5, 7 hierarchies. DeserializeAxis reads the same indices.
        /// </summary>
        private static List<object> SerializeAxis(AxisData axis)
        {
            var axisData = new List<object>();

            object axisName = axis.Name;
            axisData.Add(axisName);

            // Members are renumbered by unique name in order of first appearance in the positions,
            // e.g. positions (A,X),(B,X) give A=0, X=1, B=2. DeserializeAxis stores members under
            // keys 0,1,2… in this order, so the new ids match; members not used by any position
            // are left out.
            var membersList = new List<MemberData>();
            var members = new Dictionary<object, int>();

            var positionsContent = new List<object>();
            foreach (PositionData position in axis.Positions)
            {
                var a = new List<object>();
                foreach (PositionMemberData member in position.Members)
                {
                    // A position member whose Id is not a key of axis.Members makes this indexer
                    // throw KeyNotFoundException.
                    MemberData mDescription = axis.Members[member.Id];
                    var m1 = new List<object>();
                    int memberId;
                    if (!members.ContainsKey(mDescription.UniqueName))
                    {
                        memberId = membersList.Count;
                        membersList.Add(mDescription);
                        members.Add(mDescription.UniqueName, memberId);
                    }
                    else
                        memberId = members[mDescription.UniqueName];

                    // Each position member becomes [new member id, DrilledDown as text]; the flag
                    // comes from the member description, and DeserializeAxis reads it back with
                    // Convert.ToBoolean.
                    m1.Add(memberId.ToString(CultureInfo.InvariantCulture));
                    m1.Add(mDescription.DrilledDown.ToString(CultureInfo.InvariantCulture));
                    a.Add(m1.ToArray());
                }
                positionsContent.Add(a.ToArray());
            }

            axisData.Add(positionsContent.ToArray());

            #region Members
            var memberProps = new List<object>();
            var memberPropList = new List<AdomdCustomMemberPropsObjCSD>();
            var memberPropHash = new Dictionary<AdomdCustomMemberPropsObjCSD, int>();

            var propObjHash = new List<object>();
            var propHash = new Dictionary<object, int>();

            var customPropObjHash = new List<object>();
            var customPropHash = new Dictionary<object, int>();

            // Each member row is [fixed fields, property values, custom property values, index of
            // its distinct custom-property set].
            foreach (var member in membersList)
            {
                var a = new List<object>();
                var tmp = new List<object>();
                tmp.Add(member.Caption.ToString(CultureInfo.InvariantCulture));
                tmp.Add(member.Description.ToString(CultureInfo.InvariantCulture));

                // A Name equal to UniqueName is stored as "^" to avoid writing it twice;
                // DeserializeAxis turns "^" back into the UniqueName, which also happens to a
                // member whose real Name is "^".
                if (member.Name == member.UniqueName)
                    tmp.Add("^".ToString(CultureInfo.InvariantCulture));
                else
                    tmp.Add(member.Name.ToString(CultureInfo.InvariantCulture));
                tmp.Add(member.UniqueName.ToString(CultureInfo.InvariantCulture));
                tmp.Add(member.ChildCount.ToString(CultureInfo.InvariantCulture));
                // Booleans here are "1"/"0", matched on read by comparing with "1".
                tmp.Add(member.DrilledDown ? "1" : "0");
                tmp.Add(member.LevelDepth.ToString(CultureInfo.InvariantCulture));
                tmp.Add(member.LevelName.ToString(CultureInfo.InvariantCulture));

                // The HIERARCHY_UNIQUE_NAME property value, when present, wins over the stored
                // field; that property is excluded from the custom values below, so this is where
                // it survives.
                var hierarchyUniqueName = GetMemberPropertyValue(member, "HIERARCHY_UNIQUE_NAME") ?? member.HierarchyUniqueName;

                tmp.Add(hierarchyUniqueName.ToString(CultureInfo.InvariantCulture));
                tmp.Add(member.ParentSameAsPrevious ? "1" : "0");
                a.Add(tmp.ToArray());

                // Property names share one column table per axis: a name gets the next column the
                // first time any member has it, and the row array grows by one slot. E.g. member 1
                // {a,b} gives names [a,b], row [va,vb]; member 2 {b,c} gives names [a,b,c], row
                // [null,vb,vc].
                var mo = new AdomdMemberPropsObjCSD(new PropertyCollection(member.Properties));
                var props = new object[propObjHash.Count];
                foreach (var p in mo.Properties)
                {
                    int idx;
                    if (!propHash.TryGetValue(p.Key, out idx))
                    {
                        idx = propObjHash.Count;
                        propObjHash.Add(p.Key);
                        propHash[p.Key] = idx;

                        var t2 = new object[propObjHash.Count];
                        Array.Copy(props, t2, props.Length);
                        props = t2;
                    }
                    props[idx] = p.Value;
                }

                a.Add(props.ToArray());

                // Members whose custom property sets are equal, as judged by the equality of
                // AdomdCustomMemberPropsObjCSD, share one entry in memberPropList, and cmpoRef
                // points at it.
                var cmpo = new AdomdCustomMemberPropsObjCSD(new PropertyCollection(member.MemberProperties));
                int cmpoRef;
                if (!memberPropHash.TryGetValue(cmpo, out cmpoRef))
                {
                    cmpoRef = memberPropList.Count;
                    memberPropHash[cmpo] = cmpoRef;
                    memberPropList.Add(cmpo);
                }

                object[] cprops = new object[customPropObjHash.Count];
                foreach (var p in cmpo.Properties)
                {
                    // These structural names are skipped; they are not written as custom property
                    // values and so are absent from MemberProperties after reading back.
                    switch (p.Key)
                    {
                        case "CUBE_NAME":
                        case "DIMENSION_UNIQUE_NAME":
                        case "HIERARCHY_UNIQUE_NAME":
                        case "LEVEL_UNIQUE_NAME":
                        case "LEVEL_NUMBER":
                        case "PARENT_COUNT":
                        case "PARENT_LEVEL":
                        case "PARENT_UNIQUE_NAME":
                        case "SKIPPED_LEVELS":
                            continue;
                    }
                    int idx;
                    if (!customPropHash.TryGetValue(p.Key, out idx))
                    {
                        idx = customPropObjHash.Count;
                        customPropObjHash.Add(p.Key);
                        customPropHash[p.Key] = idx;

                        var t2 = new object[customPropObjHash.Count];
                        Array.Copy(cprops, t2, cprops.Length);
                        cprops = t2;
                    }
                    cprops[idx] = p.Value;
                }
                a.Add(cprops.ToArray());
                a.Add(cmpoRef);

                memberProps.Add(a.ToArray());
            }
            axisData.Add(propObjHash.ToArray());
            axisData.Add(customPropObjHash.ToArray());
            axisData.Add(memberProps.ToArray());

            // Second pass over each distinct custom-property set, with its own name table but the
            // same skip list and column growth; DeserializeAxis applies these values after the
            // per-member ones, overwriting equal names.
            var customMemberPropertiesCustomPropNameHash = new List<object>();
            var customMemberPropertiesCustomPropHash = new Dictionary<object, int>();

            var props1 = new List<object>();
            for (var i = 0; i < memberPropList.Count; i++)
            {
                var custommemberprop = memberPropList[i];
                var cprops = new object[customMemberPropertiesCustomPropNameHash.Count];
                foreach (var p in custommemberprop.Properties)
                {
                    var propName = p.Key;
                    switch (propName)
                    {
                        case "CUBE_NAME":
                        case "DIMENSION_UNIQUE_NAME":
                        case "HIERARCHY_UNIQUE_NAME":
                        case "LEVEL_UNIQUE_NAME":
                        case "LEVEL_NUMBER":
                        case "PARENT_COUNT":
                        case "PARENT_LEVEL":
                        case "PARENT_UNIQUE_NAME":
                        case "SKIPPED_LEVELS":
                            continue;
                    }
                    int idx;
                    if (!customMemberPropertiesCustomPropHash.TryGetValue(p.Key, out idx))
                    {
                        idx = customMemberPropertiesCustomPropNameHash.Count;
                        customMemberPropertiesCustomPropNameHash.Add(p.Key);
                        customMemberPropertiesCustomPropHash[p.Key] = idx;

                        var t2 = new object[customMemberPropertiesCustomPropNameHash.Count];
                        Array.Copy(cprops, t2, cprops.Length);
                        cprops = t2;
                    }
                    if (idx >= 0 && idx < cprops.Length)
                        cprops[idx] = p.Value;
                }
                props1.Add(cprops.ToArray());
            }

            axisData.Add(props1.ToArray());
            axisData.Add(customMemberPropertiesCustomPropNameHash.ToArray());

            // Each hierarchy becomes [caption, unique name, description, default member, name]; a
            // field whose getter throws ArgumentException is written as an empty string while the
            // others are kept.
            var hiers = new List<object>();
            foreach (var hrd in axis.Hierarchies)
            {
                var ho = new List<object>();
                var h = hrd;
                try { ho.Add(h.Caption); }
                catch (ArgumentException) { ho.Add(string.Empty); }
                ho.Add(h.UniqueName);
                try { ho.Add(h.Description); }
                catch (ArgumentException) { ho.Add(string.Empty); }
                try { ho.Add(h.DefaultMember); }
                catch (ArgumentException) { ho.Add(string.Empty); }
                try { ho.Add(h.Name); }
                catch (ArgumentException) { ho.Add(string.Empty); }
                hiers.Add(ho.ToArray());
            }
            axisData.Add(hiers.ToArray());
            #endregion

            return axisData;
        }

        /// <summary>
        /// The Cells element is closed in finally, so an empty cell list yields an empty Cells
        /// element, which DeserializeData checks for with IsEmptyElement; exceptions still
        /// propagate after the element is closed.
        /// </summary>
        private static void SerializeCells(XmlWriter writer, CellSetData cs)
        {
            try
            {
                writer.WriteStartElement("Cells");

                if (cs == null || cs.Cells.Count == 0)
                    return;

                var cellsCount = cs.Cells.Count;

                var propsList = new List<AdomdCellPropsObjCSD>();
                var hash = new Dictionary<AdomdCellPropsObjCSD, int>();

                var index = 0;

                // Fills a block from the shared index counter, so blocks must be serialized in
                // order and together cover cells 0..Count-1 exactly once. Each cell's property set
                // is deduplicated into propsList and the block stores only its index.
                Func<CellsBlock, string> serialize = (cellsBlock) =>
                    {
                        var i = 0;
                        while (i < cellsBlock.cellCount)
                        {
                            var celldata = cs.Cells[index];
                            var value = celldata.Value.Value;
                            var formattedValue = celldata.Value.DisplayValue;

                            var props = new AdomdCellPropsObjCSD(celldata.Value.Properties);
                            int cpIdx;
                            if (!hash.TryGetValue(props, out cpIdx))
                            {
                                cpIdx = propsList.Count;
                                hash[props] = cpIdx;
                                propsList.Add(props);
                            }

                            cellsBlock.props[i] = cpIdx;
                            cellsBlock.values[i] = value;
                            cellsBlock.formattedValues[i] = formattedValue;
                            i++;
                            index++;
                        }
                        // The block becomes JSON of [values, formatted values, property indexes];
                        // it is later passed through WriteDataContractJson as a string, so the
                        // element holds a JSON string containing JSON and DeserializeData decodes
                        // it twice.
                        return SerializeJsonDataContract(cellsBlock.data);
                    };

                var stringsData = new List<string>();
                // Cells go in blocks of 8192, e.g. 20000 cells give two full blocks and one of
                // 3616. The full blocks reuse one CellsBlock because each is turned into a string
                // before it is refilled.
                var blocks = cellsCount / 8192;
                if (blocks > 0)
                {
                    var cb = new CellsBlock(8192);
                    for (var i = 0; i < blocks; i++)
                    {
                        stringsData.Add(serialize(cb));
                    }
                }
                if (cellsCount % 8192 > 0)
                {
                    stringsData.Add(serialize(new CellsBlock(cellsCount % 8192)));
                }

                var custompropNameHash = new List<object>();
                var hash1 = new Dictionary<object, int>();

                // Builds one value row per distinct cell property set, with columns added by first
                // appearance as in SerializeAxis; the name list is appended as the final element,
                // which DeserializeData takes as the column names.
                var props1 = new List<object>();
                for (int i = 0; i < propsList.Count; i++)
                {
                    AdomdCellPropsObjCSD props = propsList[i];
                    object[] cprops = new object[custompropNameHash.Count];
                    foreach (var p in props.Properties)
                    {
                        var whitelist = new HashSet<string>
                        {
                            "CellOrdinal",
                            "VALUE",
                            "FORMATTED_VALUE"
                        };
                        string propName = p.Key;
                        // CellOrdinal, VALUE and FORMATTED_VALUE are skipped, since value and
                        // formatted value are stored per cell and the ordinal is implied by the
                        // cell's position in the blocks.
                        if (whitelist.Contains(propName))
                            continue;

                        int idx;
                        if (!hash1.TryGetValue(p.Key, out idx))
                        {
                            idx = custompropNameHash.Count;
                            custompropNameHash.Add(p.Key);
                            hash1[p.Key] = idx;

                            var t2 = new object[custompropNameHash.Count];
                            Array.Copy(cprops, t2, cprops.Length);
                            cprops = t2;
                        }

                        // If reading the value throws, its exception message is stored in that
                        // column so one failing property does not stop the whole write.
                        try
                        {
                            cprops[idx] = p.Value;
                        }
                        catch (Exception ex)
                        {
                            cprops[idx] = ex.Message;
                        }
                    }

                    props1.Add(cprops.ToArray());
                }
                props1.Add(custompropNameHash.ToArray());

                // Properties precede the CellsBlock elements because DeserializeData builds the
                // property collections first and the blocks refer to them by index.
                writer.WriteStartElement("Properties");
                WriteDataContractJson(writer, props1);
                writer.WriteEndElement();

                foreach (string item in stringsData)
                {
                    writer.WriteStartElement("CellsBlock");
                    WriteDataContractJson(writer, item);
                    writer.WriteEndElement();
                }
            }

            finally
            {
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Three parallel arrays of length cellCount; data holds references to these same arrays,
        /// so filling them changes what gets serialized without rebuilding the list.
        /// </summary>
        private class CellsBlock
        {
            public readonly int cellCount;
            public readonly object[] values;
            public readonly object[] formattedValues;
            public readonly object[] props;
            public readonly List<object> data;

            public CellsBlock(int cellCount)
            {
                this.cellCount = cellCount;
                values = new object[cellCount];
                formattedValues = new object[cellCount];
                props = new object[cellCount];
                data = new List<object> { values, formattedValues, props };
            }
        }

        private static void WriteDataContractJson(XmlWriter writer, object obj)
        {
            writer.WriteString(SerializeJsonDataContract(obj));
        }

        /// <summary>
        /// Serializes obj with its runtime type and returns the JSON as a UTF-8 decoded string.
        /// </summary>
        private static string SerializeJsonDataContract(object obj)
        {
            var s = new DataContractJsonSerializer(obj.GetType());
            var stream1 = new MemoryStream();
            s.WriteObject(stream1, obj);
            var gs = stream1.ToArray();
            var str = Encoding.UTF8.GetString(gs, 0, gs.Length);
            stream1.Close();
            return str;
        }

        /// <summary>
        /// Returns null for a null member, null MemberProperties, an empty name, or when the
        /// property or its value comes back null; otherwise the value's ToString.
        /// </summary>
        private static string GetMemberPropertyValue(MemberData member, string propName)
        {
            if (member == null || member.MemberProperties == null || string.IsNullOrEmpty(propName))
                return null;

            var prop = member.MemberProperties.GetValueOrDefault(propName);
            if (prop != null && prop.Value != null)
                return prop.Value.ToString();

            return null;
        }

        /// <summary>
        /// Cube name comes from the first cube in OlapInfo when one exists, else stays empty. Axes
        /// are numbered 0,1,… in CellSet order and added before any cell, so the ordinal helper
        /// created by the first AddCell sees all axes.
        /// </summary>
        public CellSetData(CellSet cs)
        {
            if (cs.OlapInfo != null && cs.OlapInfo.CubeInfo != null && cs.OlapInfo.CubeInfo.Cubes != null && cs.OlapInfo.CubeInfo.Cubes.Count > 0)
            {
                this.CubeName = cs.OlapInfo.CubeInfo.Cubes[0].CubeName;
            }

            int axisCount = 0;

            HierarchyToLevelCache hierarchyToLevelCache = new HierarchyToLevelCache();

            foreach (var adomAxis in cs.Axes)
            {
                AxisData axis = BuildAxisDescription(adomAxis, hierarchyToLevelCache);
                axis.AxisNum = axisCount;
                this.Axes.Add(axis);
                axisCount++;
            }

            // Null when the CellSet has no filter axis, because BuildAxisDescription returns null
            // for a null axis.
            this.FilterAxis = BuildAxisDescription(cs.FilterAxis, hierarchyToLevelCache);

            var cellProps = new Dictionary<AdomdCellPropsObj, PropertyCollection>();

            foreach (Cell cdata in cs.Cells)
            {
                object val;
                string formattedVal;

                CellSetDescriptionProvider.ReadCellValues(cdata, out val, out formattedVal);

                // Cells whose property collections give equal AdomdCellPropsObj keys share one
                // PropertyCollection, created only for the first of them.
                var cellPropsCollection = cdata.CellProperties;
                var propCollection =
                    cellProps.GetValueOrCreate(new AdomdCellPropsObj(cellPropsCollection),
                                            () => CreatePropertyCollection(cellPropsCollection));

                CellValueData cv = new CellValueData(val, formattedVal, propCollection);

                // The cell index is the current count, so each cell's ordinal is its position in
                // the CellSet's cell enumeration.
                this.AddCell(new CellData(this, this.Cells.Count, cv));
            }
         }

        private PropertyCollection CreatePropertyCollection(CellPropertyCollection cellProperties)
        {
            return new PropertyCollection(cellProperties);
        }

        /// <summary>
        /// Deduplicates members by unique name within this axis; a new member's key is the current
        /// member count, and every position records that key plus the position member's own
        /// DrilledDown. Each position is expected to have one member per hierarchy of the axis set.
        /// </summary>
        private AxisData BuildAxisDescription(Axis axis, HierarchyToLevelCache hierarchyToLevelCache)
        {
            if (axis == null)
                return null;

            Dictionary<string, int> members = new Dictionary<string, int>();

            AxisData axisData = new AxisData() { Name = axis.Name };

            foreach (Position pos in axis.Positions)
            {
                PositionData positionData = new PositionData();

                for (int i = 0; i < axis.Set.Hierarchies.Count; i++)
                {
                    int mIdx = -1;
                    Member m = pos.Members[i];
                    if (!members.ContainsKey(m.UniqueName))
                    {
                        MemberData desc = CreateMemberDescription(m, axis.Set.Hierarchies[i].UniqueName, hierarchyToLevelCache);
                        mIdx = axisData.Members.Count;

                        if (!axisData.Members.ContainsKey(mIdx))
                            axisData.Members.Add(mIdx, desc);
                        else
                            axisData.Members[mIdx] = desc;

                        members.Add(m.UniqueName, mIdx);
                    }
                    else
                        mIdx = members[m.UniqueName];

                    positionData.Members.Add(new PositionMemberData(mIdx) { DrilledDown = m.DrilledDown });
                }
                axisData.Positions.Add(positionData);
            }

            // If any of the four getters throws NotSupportedException, all four fields of that
            // hierarchy are blanked, unlike SerializeAxis which blanks single fields on
            // ArgumentException.
            foreach (Hierarchy h in axis.Set.Hierarchies)
            {
                string uniqueName = h.UniqueName;
                string caption;
                string description;
                string defaultMember;
                string name;
                try
                {
                    caption = h.Caption;
                    description = h.Description;
                    defaultMember = h.DefaultMember;
                    name = h.Name;
                }
                catch (NotSupportedException)
                {
                    caption = string.Empty;
                    description = string.Empty;
                    defaultMember = string.Empty;
                    name = string.Empty;
                }
                axisData.Hierarchies.Add(new HierarchyDescription(uniqueName, caption, description, defaultMember, name));
            }
            return axisData;
        }

        /// <summary>
        /// Copies the member's scalar fields, taking the hierarchy unique name from the axis set
        /// hierarchy passed in rather than from the member.
        /// </summary>
        private MemberData CreateMemberDescription(Member member, string hierarchyUniqueName, HierarchyToLevelCache hierarchyToLevelCache)
        {
            if (member == null)
                return null;

            MemberData memberDescription = new MemberData()
            {
                Caption = member.Caption,
                ChildCount = member.ChildCount,
                Description = member.Description,
                DrilledDown = member.DrilledDown,
                LevelDepth = member.LevelDepth,
                LevelName = member.LevelName,
                Name = member.Name,
                ParentSameAsPrevious = member.ParentSameAsPrevious,
                HierarchyUniqueName = hierarchyUniqueName,
                UniqueName = member.UniqueName
            };

            #region Properties
            // A property whose value throws AdomdErrorResponseException gets the exception text as
            // its value; properties with the same name overwrite earlier ones.
            foreach (Property prop in member.Properties)
            {
                PropertyData propData = new PropertyData(prop.Name, null);
                try { propData.Value = prop.Value; }
                catch (AdomdErrorResponseException ex) { propData.Value = ex.ToString(); }

                memberDescription.Properties[propData.Name] = propData;
            }

            foreach (MemberProperty prop in member.MemberProperties)
            {
                PropertyData propData = new PropertyData(prop.Name, null);
                try { propData.Value = prop.Value; }
                catch (AdomdErrorResponseException ex) { propData.Value = ex.ToString(); }

                memberDescription.MemberProperties[prop.Name] = propData;
            }
            #endregion

            return memberDescription;
        }

        /// <summary>
        /// Same rules as the MemberData overload, but reads an ADOMD Member's properties through
        /// Find.
        /// </summary>
        private static string GetMemberPropertyValue(Member member, string propName)
        {
            if (member == null || member.MemberProperties == null || string.IsNullOrEmpty(propName))
                return null;

            MemberProperty prop = member.MemberProperties.Find(propName);
            if (prop != null && prop.Value != null)
                return prop.Value.ToString();

            return null;
        }

        /// <summary>
        /// Expects the reader on the Cells element. Reads the Properties table into one
        /// PropertyCollection per row, then every CellsBlock until the Cells end tag, appending
        /// cells with an index that continues across blocks so ordinals match the written order.
        /// </summary>
        internal void DeserializeData(XmlReader reader)
        {
            // An empty Cells element means no cells; the reader is moved past it and nothing is
            // added.
            if (reader.NodeType == XmlNodeType.Element && reader.Name == "Cells" && reader.IsEmptyElement == true)
            {
                reader.Read();
                return;
            }
            reader.ReadToFollowing("Properties");
            var cellProps = new List<PropertyCollection>();

            if (reader.NodeType == XmlNodeType.Element && reader.Name == "Properties")
            {
                // ReadStartElement leaves the reader on the text node, whose Value is the JSON;
                // Read then moves to the end tag that ReadEndElement consumes. This assumes the
                // text is a single node.
                reader.ReadStartElement("Properties");
                string data = reader.Value;
                reader.Read();
                reader.ReadEndElement();
                List<object> props = XmlSerializationUtility.DeserializeFromJSON<List<object>>(data);

                // The last element is the column name list; each earlier element is one property
                // row. A row shorter than the name list only fills the leading names.
                object[] props1 = (object[])props[props.Count - 1];
                foreach (object[] p in props.Take(props.Count - 1))
                {
                    var propsCollection = new PropertyCollection();
                    for (int i = 0; i < props1.Length && i < p.Length; i++)
                    {
                        // Double quotes and backslashes are stripped from names and from string
                        // values before they are stored.
                        string propName = ClearProperty((string)props1[i]);
                        object propValue = p[i];
                        var str = propValue as string;
                        if (str != null)
                            propValue = CoerceString(ClearProperty(str));
                        propsCollection.AddProperty(propName, propValue);
                    }
                    cellProps.Add(propsCollection);
                }
            }
            int cellIndex = 0;

            while (true)
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "Cells")
                {
                    reader.Read();
                    break;
                }
                reader.ReadStartElement("CellsBlock");
                string data = reader.Value;
                reader.Read();
                reader.ReadEndElement();

                // The block text is a JSON string whose content is itself JSON, so it is decoded
                // twice, giving [values, formatted values, property indexes].
                string cln = XmlSerializationUtility.DeserializeFromJSON<string>(data);

                List<object> dt = XmlSerializationUtility.DeserializeFromJSON<List<object>>(cln);
                Object[] vals = (Object[])dt[0];
                Object[] fvals = (Object[])dt[1];
                object[] cps = (object[])dt[2];
                int i = 0;

                _cellsProperties.Clear();
                
                for (int k = vals.Length; i < k; i++)
                {
                    var val = vals[i];
                    // The property index must unbox to int and be within the rows read from
                    // Properties, or the cast or list index throws.
                    var propsIndex = (int)cps[i];

                    var cv = new CellValueData(val, (string)fvals[i], cellProps[propsIndex]);
                    var cd = new CellData(this, cellIndex, cv);

                    AddCell(cd);
                    cellIndex++;
                }
            }
        }

        /// <summary>
        /// Returns null for a null reader or on XmlException; other exceptions propagate. Metadata
        /// is read by the slot positions written in Serialize, then Axes, FilterAxis and Cells in
        /// that order.
        /// </summary>
        internal static CellSetData Deserialize(XmlReader reader)
        {
            if (reader != null)
            {
                try
                {
                    // Skips forward to the root element if the reader is not already on it.
                    if (!(reader.NodeType == XmlNodeType.Element && reader.Name == XML_CellSetData))
                        reader.ReadToFollowing(XML_CellSetData);

                    CellSetData csd = new CellSetData();

                    reader.ReadStartElement(XML_CellSetData);

                    List<object> cellSetDataObjects = new List<object>();

                    cellSetDataObjects = XmlSerializationUtility.FromJSON<List<object>>(cellSetDataObjects, reader.Value);

                    csd.CubeName = cellSetDataObjects[0] != null ? cellSetDataObjects[0].ToString() : string.Empty;

                    csd.LastDataUpdate = DateTime.Parse((string)cellSetDataObjects[1], CultureInfo.InvariantCulture);

                    csd.LastSchemaUpdate = DateTime.Parse((string)cellSetDataObjects[2], CultureInfo.InvariantCulture);

                    var connection = cellSetDataObjects[3] as object[];

                    csd.Connection.ConnectionID = connection[0].ToString();

                    csd.Connection.ConnectionString = connection[1].ToString();

                    reader.Read();

                    reader.ReadStartElement("Axes");

                    object[] axesArrData = new object[10000];

                    axesArrData = XmlSerializationUtility.FromJSON<object[]>(axesArrData, reader.Value);

                    for (int i = 0; i < axesArrData.Length; i++)
                    {
                        object[] axis_data = axesArrData[i] as object[];
                        AxisData axis = DeserializeAxis(axis_data, i);
                        csd.Axes.Add(axis);
                    }

                    // After the Axes text, Read moves on and the end tag is consumed only if the
                    // reader is on it.
                    reader.Read();

                    if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "Axes")
                        reader.ReadEndElement();

                    reader.ReadStartElement("FilterAxis");

                    // With no filter axis the element is empty, Value is empty and FilterAxis
                    // stays null; the reader is then already on the Cells element.
                    if (!string.IsNullOrEmpty(reader.Value))
                    {
                        object[] filterAxisArrData = new object[10000];
                        filterAxisArrData = XmlSerializationUtility.FromJSON<object[]>(filterAxisArrData, reader.Value);

                        csd.FilterAxis = DeserializeAxis(filterAxisArrData, 0);

                        reader.Read();

                        if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "FilterAxis")
                            reader.ReadEndElement();
                    }

                    // The helper is built from the finished axes before cells are read, so AddCell
                    // presizes the list with the real axis sizes.
                    csd._ordinalHelper = new OrdinalHelper(csd.Axes.Select(a => a.Positions.Count), true);
                    csd.DeserializeData(reader);
                    return csd;

                }
                catch (XmlException)
                {
                }
            }
            return null;
        }

        /// <summary>
        /// Reverses SerializeAxis: member ids in positions refer to members stored here under keys
        /// 0,1,2… in row order. Property values pass through ConvertFromJson, and shared
        /// custom-property values are applied after the per-member ones.
        /// </summary>
        private static AxisData DeserializeAxis(object[] axis_data, int a)
        {
            var axisData = new AxisData() { AxisNum = a, Name = axis_data[0].ToString() };

            foreach (object pos_obj1 in axis_data[1] as object[])
            {
                object[] pos_data = pos_obj1 as object[];
                PositionData position = new PositionData();
                for (int i = 0; i < pos_data.Length; i++)
                {
                    object[] m_data = pos_data[i] as object[];
                    PositionMemberData pmd = new PositionMemberData(Convert.ToInt32(m_data[0])) { DrilledDown = Convert.ToBoolean(m_data[1]) };
                    position.Members.Add(pmd);
                }
                axisData.Positions.Add(position);
            }

            #region Members
            object[] propobjhash = axis_data[2] as object[];
            object[] custompropobjhash = axis_data[3] as object[];
            object[] memProps = axis_data[4] as object[];
            object[] memProps1 = axis_data[5] as object[];
            object[] custommempropobjhash = axis_data[6] as object[];
            object[] hierarchies = axis_data[7] as object[];

            if (hierarchies != null)
                foreach (var item in hierarchies)
                {
                    object[] arr = item as object[];
                    string caption = arr[0] == null ? string.Empty : arr[0].ToString();
                    string uniqueName = arr[1] == null ? string.Empty : arr[1].ToString();
                    string description = arr[2] == null ? string.Empty : arr[2].ToString();
                    string defaultMember = arr[3] == null ? string.Empty : arr[3].ToString();
                    string name = arr[4] == null ? string.Empty : arr[4].ToString();

                    axisData.Hierarchies.Add(new HierarchyDescription(uniqueName, caption, description, defaultMember, name));
                }

            for (int i = 0; i < memProps.Length; i++)
            {
                object[] mp = memProps[i] as object[];
                object[] mpvalue = mp[0] as object[];
                object[] mpprops = mp[1] as object[];
                object[] mpcustomprops = mp[2] as object[];
                int customMemberPropertyIndex = Convert.ToInt32(mp[3]);

                var mem = new MemberData();

                int k = 0;
                mem.Caption = mpvalue[k++].ToString();
                mem.Description = mpvalue[k++].ToString();
                mem.Name = mpvalue[k++].ToString();
                mem.UniqueName = mpvalue[k++].ToString();

                if (mem.Name == "^")
                    mem.Name = mem.UniqueName;

                mem.ChildCount = Convert.ToInt32(mpvalue[k++].ToString());
                mem.DrilledDown = (mpvalue[k++].ToString() == "1") ? true : false;
                mem.LevelDepth = Convert.ToInt32(mpvalue[k++].ToString());
                mem.LevelName = mpvalue[k++].ToString();
                mem.HierarchyUniqueName = mpvalue[k++].ToString();
                mem.ParentSameAsPrevious = (mpvalue[k++].ToString() == "1") ? true : false;

                // Each row only covers the columns that existed when the member was written, so
                // reading stops at the row's length; null gaps become properties with a null
                // value.
                for (int j = 0; j < mpprops.Length; j++)
                {
                    var propName = propobjhash[j].ToString();
                    mem.Properties[propName] = new PropertyData(propName, ConvertFromJson(mpprops[j]));
                }

                for (int j = 0; j < mpcustomprops.Length; j++)
                {
                    var propName = custompropobjhash[j].ToString();
                    mem.MemberProperties[propName] = new PropertyData(propName, ConvertFromJson(mpcustomprops[j]));
                }

                var t1 = memProps1[customMemberPropertyIndex] as object[];
                for (int j = 0; j < t1.Length; j++)
                {
                    var propName = custommempropobjhash[j].ToString();
                    mem.MemberProperties[propName] = new PropertyData(propName, ConvertFromJson(t1[j]));
                }

                axisData.Members.Add(axisData.Members.Count, mem);
            }
            #endregion

            return axisData;
        }

        /// <summary>
        /// Text that parses as a number becomes a double, then a long if it also parses as an
        /// integer, e.g. "42" gives 42L, "4.5" gives 4.5, "abc" stays a string. Non-string values
        /// become their ToString text unless numeric; parsing uses the current culture.
        /// </summary>
        public static object ConvertFromJson(object val)
        {
            object result = val;
            if (result != null)
            {
                bool resolved = false;
                double d;
                long l;
                string sval = result.ToString();
                if (Double.TryParse(sval, out d))
                {
                    result = d;
                    resolved = true;
                }
                if (Int64.TryParse(sval, out l))
                {
                    result = l;
                    resolved = true;
                }
                if (!resolved)
                    result = result.ToString();
            }
            return result;
        }

        /// <summary>
        /// Returns null for null or empty input; otherwise parses the text as XML and hands it to
        /// the reader overload.
        /// </summary>
        public static CellSetData Deserialize(string str)
        {
            if (!string.IsNullOrEmpty(str))
            {
                var strReader = new StringReader(str);
                var xml = XmlReader.Create(strReader);
                return Deserialize(xml);
            }
            return null;
        }

        #region For REST service
        /// <summary>
        /// Used by Deserialize, which fills the fields itself.
        /// </summary>
        public CellSetData()
        {
        }

        /// <summary>
        /// The helper is built from the given axes before any cell is added; cells keep the given
        /// order, which therefore defines their ordinals.
        /// </summary>
        public CellSetData(IEnumerable<AxisData> axes, AxisData filterAxis, IEnumerable<CellData> cells)
        {
            Axes.AddRange(axes);
            FilterAxis = filterAxis;

            _ordinalHelper = new OrdinalHelper(Axes.Select(a => a.Positions.Count), true);

            foreach (var cell in cells)
                AddCell(cell);
        }
        #endregion

        public string ZippedData { get; set; }

        /// <summary>
        /// Created empty on first access; assigning a new list does not rebuild _ordinalHelper,
        /// which keeps the sizes it was built with.
        /// </summary>
        public List<AxisData> Axes
        {
            get
            {
                return _axes ?? (_axes = new List<AxisData>());
            }
            set
            {
                _axes = value;
            }
        }

        /// <summary>
        /// Created empty on first access; the index of each cell in this list is its ordinal for
        /// lookups.
        /// </summary>
        public List<CellData> Cells
        {
            get
            {
                return _cells ?? (_cells = new List<CellData>());
            }
            private set
            {
                _cells = value;
            }
        }

        IEnumerable<ICellData> ICellSet.Cells
        {
            get
            {
                return Cells;
            }
        }

        ICellData ICellSet.GetCellDescription(int axis0)
        {
            return GetCellDescription(axis0);
        }

        ICellData ICellSet.GetCellDescription(int axis0, int axis1)
        {
            return GetCellDescription(axis0, axis1);
        }

        /// <summary>
        /// Splits the ordinal into per-axis positions and returns the first, or 0 with no axes. It
        /// does not call EnsureOrdinalHelper, so the helper must already exist.
        /// </summary>
        public int GetAxis0_Coord(long ordinal)
        {
            var indices = _ordinalHelper.FillIndices(ordinal, ref _indices);
            return indices.Count > 0 ? indices[0] : 0;
        }

        public int GetAxis1_Coord(long ordinal)
        {
            var indices = _ordinalHelper.FillIndices(ordinal, ref _indices);
            return indices.Count > 1 ? indices[1] : 0;
        }

        /// <summary>
        /// The position on each axis of the cell with the ordinal, in a new list.
        /// </summary>
        internal List<int> GetCoordinates(long ordinal)
        {
            EnsureOrdinalHelper();
            List<int> indices = null;
            return _ordinalHelper.FillIndices(ordinal, ref indices);
        }

        /// <summary>
        /// Время последнего изменения данных кубическом соединении с источником
        /// </summary>
        public DateTime LastDataUpdate { get; private set; }

        /// <summary>
        /// Время последнего изменения схемы куба в кубическом соединении с источником
        /// </summary>
        public DateTime LastSchemaUpdate { get; private set; }

        /// <summary>
        /// Данные о подключении
        /// </summary>
        public ConnectionInfo Connection
        {
            get
            {
                return _connection ?? (_connection = new ConnectionInfo());
            }
            set
            {
                _connection = value;
            }
        }

        /// <summary>
        /// Имя куба
        /// </summary>
        public string CubeName
        {
            get
            {
                return _cubeName;
            }
            set
            {
                _cubeName = value;
            }
        }

        /// <summary>
        /// Данные фильтра
        /// </summary>
        public AxisData FilterAxis { get; set; }

        #region Methods
        /// <summary>
        /// Null or empty gives an empty string; otherwise every double quote and backslash is
        /// removed, e.g. a value written as "12" with its quotes comes back as 12.
        /// </summary>
        private static string ClearProperty(string obj)
        {
            var s = string.Empty;

            if (string.IsNullOrEmpty(obj))
                s = string.Empty;
            else
            {
                s = obj.Replace("\"", "");
                s = s.Replace("\\", "");
            }

            return s;
        }

        /// <summary>
        /// Returns its argument unchanged; an empty string stays empty and null stays null.
        /// </summary>
        private static string CoerceString(string str)
        {
            return (str != string.Empty) ? str : string.Empty;
        }
 
        /// <summary>
        /// Nulls axes and cells so their accessors recreate empty lists; _cellsProperties is set to
        /// null and not recreated, and _ordinalHelper is left as built.
        /// </summary>
        public void Clear()
        {
            if (_axes != null)
                _axes.Clear();

            _axes = null;

            if (_cells != null)
                _cells.Clear();

            _cells = null;

            if (_cellsProperties != null)
                _cellsProperties.Clear();

            _cellsProperties = null;
        }

        public CellData GetCellDescription(int axis0Coord)
        {
            return GetCellDescriptionInt(axis0Coord);
        }

        /// <summary>
        /// Получение информации о ячейке по координатам
        /// </summary>
        /// <param name="axis0Coord">Номер вызера</param>
        /// <param name="axis1Coord">Номер кэолонки</param>
        /// <returns></returns>
        public CellData GetCellDescription(int axis0Coord, int axis1Coord)
        {
            return GetCellDescriptionInt(axis0Coord, axis1Coord);
        }

        public CellData GetCellDescription(params int[] indices)
        {
            return GetCellDescriptionInt(indices);
        }

        /// <summary>
        /// An invalid coordinate gives ordinal -1, which GetCellByOrdinal turns into an invalid
        /// cell unless the single-cell rule applies.
        /// </summary>
        private CellData GetCellDescriptionInt(int axis0Coord)
        {
            EnsureOrdinalHelper();
            long ordinal;
            return GetCellByOrdinal(_ordinalHelper.TryGetDefaultOrdinal(axis0Coord, out ordinal) ? ordinal : -1);
        }

        private CellData GetCellDescriptionInt(int axis0Coord, int axis1Coord)
        {
            EnsureOrdinalHelper();
            long ordinal;
            return GetCellByOrdinal(_ordinalHelper.TryGetDefaultOrdinal(axis0Coord, axis1Coord, out ordinal) ? ordinal : -1);
        }

        /// <summary>
        /// Takes one coordinate per axis in axis order; the helper decides whether they form a
        /// valid ordinal.
        /// </summary>
        private CellData GetCellDescriptionInt(params int[] indices)
        {
            EnsureOrdinalHelper();
            long ordinal;
            return GetCellByOrdinal(_ordinalHelper.TryGetOrdinal(indices, out ordinal) ? ordinal : -1);
        }

        private CellData GetCellByOrdinal(long ordinal)
        {
            // Если результат MDX-запоса обернуть в CTE (https://msdn.microsoft.com/en-us/library/ms175972.aspx), 
            // то результат будет представлен без осей - порядковый номер будет назначен -1
            // Аналогично для случая CELL_ORDINAL()
            if (ordinal == -1 && _axes.Count == 0 && _cells.Count == 1)
                return _cells[0];

            // CheckOrdinal keeps the ordinal within Cells, so the int cast cannot overflow;
            // out-of-range ordinals return a new cell with index -1 and empty value instead of
            // throwing.
            return CheckOrdinal(ordinal) ? _cells[(int)ordinal] : CreateInvalidCell();
        }

        private bool CheckOrdinal(long ordinal)
        {
            return ordinal >= 0 && ordinal < Cells.Count;
        }

        private CellData CreateInvalidCell()
        {
            return new CellData(this, -1, CellValueData.Empty);
        }

        /// <summary>
        /// Lookups index Cells by ordinal, so cells must be added in ordinal order; the index
        /// stored in cellData is not checked. Capacity is raised to the helper's Size so the list
        /// does not grow step by step.
        /// </summary>
        internal void AddCell(CellData cellData)
        {
            this.EnsureOrdinalHelper();

            if (this.Cells.Capacity < _ordinalHelper.Size)
                this.Cells.Capacity = _ordinalHelper.Size;

            this.Cells.Add(cellData);
        }

        /// <summary>
        /// Builds the helper from the current axes only if none exists yet.
        /// </summary>
        private void EnsureOrdinalHelper()
        {
            if (_ordinalHelper != null)
                return;

            _ordinalHelper = new OrdinalHelper(Axes.Select(a => a.Positions.Count), true);
        }

        /// <summary>
        /// Освобождение памяти, перед сборкой мусора
        /// </summary>
        public void Dispose()
        {
            // Only drops the held lists through Clear.
            this.Clear();
        }
        #endregion
    }

}
