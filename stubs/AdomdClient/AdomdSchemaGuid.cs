// Stand-in for ADOMD.NET's AdomdSchemaGuid: the schema rowsets that the code asks GetSchemaDataSet for.
using System;

namespace Microsoft.AnalysisServices.AdomdClient
{
    public static class AdomdSchemaGuid
    {
        /// <summary>MDSCHEMA_CUBES.</summary>
        public static readonly Guid Cubes = new Guid("C8B522D8-5CF3-11CE-ADE5-00AA0044773D");
    }
}
