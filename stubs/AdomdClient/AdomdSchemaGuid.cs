// Stand-in for ADOMD.NET's AdomdSchemaGuid: the schema rowsets that the code asks GetSchemaDataSet for.
using System;

namespace Microsoft.AnalysisServices.AdomdClient
{
    /// <summary>
    /// Only eleven schema GUIDs are here; ADOMD.NET's class also has others, such as Catalogs and
    /// Functions, so code that names one of those does not compile against this stub.
    /// </summary>
    public static class AdomdSchemaGuid
    {
        /// <summary>MDSCHEMA_CUBES.</summary>
        public static readonly Guid Cubes = new Guid("C8B522D8-5CF3-11CE-ADE5-00AA0044773D");

        /// <summary>MDSCHEMA_DIMENSIONS.</summary>
        public static readonly Guid Dimensions = new Guid("C8B522D9-5CF3-11CE-ADE5-00AA0044773D");

        /// <summary>MDSCHEMA_HIERARCHIES.</summary>
        public static readonly Guid Hierarchies = new Guid("C8B522DA-5CF3-11CE-ADE5-00AA0044773D");

        /// <summary>MDSCHEMA_LEVELS.</summary>
        public static readonly Guid Levels = new Guid("C8B522DB-5CF3-11CE-ADE5-00AA0044773D");

        /// <summary>MDSCHEMA_MEASURES.</summary>
        public static readonly Guid Measures = new Guid("C8B522DC-5CF3-11CE-ADE5-00AA0044773D");

        /// <summary>MDSCHEMA_PROPERTIES.</summary>
        public static readonly Guid Properties = new Guid("C8B522DD-5CF3-11CE-ADE5-00AA0044773D");

        /// <summary>MDSCHEMA_ACTIONS.</summary>
        public static readonly Guid Actions = new Guid("A07CCD08-8148-11D0-87BB-00C04FC33942");

        /// <summary>MDSCHEMA_SETS.</summary>
        public static readonly Guid Sets = new Guid("A07CCD0B-8148-11D0-87BB-00C04FC33942");

        /// <summary>MDSCHEMA_MEASUREGROUP_DIMENSIONS.</summary>
        public static readonly Guid MeasureGroupDimensions = new Guid("A07CCD33-8148-11D0-87BB-00C04FC33942");

        /// <summary>MDSCHEMA_MEASUREGROUPS.</summary>
        public static readonly Guid MeasureGroups = new Guid("E1625EBF-FA96-42FD-BEA6-DB90ADAFD96B");

        /// <summary>MDSCHEMA_KPIS.</summary>
        public static readonly Guid Kpis = new Guid("2AE44109-ED3D-4842-B16F-B694D1CB0E3F");
    }
}
