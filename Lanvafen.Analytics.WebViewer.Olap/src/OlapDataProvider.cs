/*
 * Runs query text against an ADOMD.NET connection and turns the resulting CellSet into the custom
 * CellSetData the viewer uses. Both GetCustomCellSet overloads follow the same order: execute,
 * convert with CellSetDataConverter, reorder axes and cells with CellSetLinkToParentSorter, then
 * refresh the data transfer objects with the what-if flag set at construction. The second overload
 * also passes visual calculations and a resource manager to that refresh.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using Microsoft.AnalysisServices.AdomdClient;
using Lanvafen.Analytics.WebViewer.Olap.CustomCellSetData;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.Sorting;
using Lanvafen.Analytics.WebViewer.Olap.Utility;
using System.Resources;

namespace Lanvafen.Analytics.WebViewer.Olap
{
    public class OlapDataProvider
    {
        /// <summary>
        /// Keeps outside code from creating an instance without passing a connection.
        /// </summary>
        private OlapDataProvider() { }

        public OlapDataProvider(AdomdConnection adomdConnection)
        {
            _adomdConnection = adomdConnection;
        }

        public OlapDataProvider(AdomdConnection adomdConnection, bool isEnabledWhatIfAnalysis)
            : this(adomdConnection)
        {
            _isEnabledWhatIfAnalysis = isEnabledWhatIfAnalysis;
        }

        public CellSetData GetCustomCellSet(
            String query,
            List<SortingHierarchyDescription> sortingColumns,
            List<SortingHierarchyDescription> sortingRows,
            List<String> orderMeasures)
        {
            CellSet adomdCellSet = GetAdomdCellSet(query);

            CellSetData customCellSetData = CellSetDataConverter.ToCustom(adomdCellSet);

            CellSetLinkToParentSorter.Sort(customCellSetData, sortingColumns, sortingRows, orderMeasures);

            // Runs after sorting, so it works on the already reordered axes and cell matrix.
            customCellSetData.RefreshDataTransferObjects(_isEnabledWhatIfAnalysis);

            return customCellSetData;
        }

        public CellSetData GetCustomCellSet(
            String query,
            List<SortingHierarchyDescription> sortingColumns,
            List<SortingHierarchyDescription> sortingRows,
            List<String> orderMeasures,
            AdditionalVisualCalculations VisualCalculations,
            ResourceManager clientRM)
        {
            CellSet adomdCellSet = GetAdomdCellSet(query);

            CellSetData customCellSetData = CellSetDataConverter.ToCustom(adomdCellSet);

            CellSetLinkToParentSorter.Sort(customCellSetData, sortingColumns, sortingRows, orderMeasures);

            // Same steps as the shorter overload, except that the visual calculations and resource
            // manager go to the refresh.
            customCellSetData.RefreshDataTransferObjects(_isEnabledWhatIfAnalysis, VisualCalculations, clientRM);

            return customCellSetData;
        }

        /// <summary>
        /// Builds a new command on every call and neither opens nor closes the connection, so the
        /// caller manages the connection's state.
        /// </summary>
        public CellSet GetAdomdCellSet(string query)
        {
            var adomdCommand = new AdomdCommand(query, _adomdConnection);
            CellSet adomdCellSet = adomdCommand.ExecuteCellSet();

            return adomdCellSet;
        }

        private readonly AdomdConnection _adomdConnection;

        /// <summary>
        /// Stays false unless the two-argument constructor is used.
        /// </summary>
        private readonly bool _isEnabledWhatIfAnalysis;
    }
}
