/*
 * Serves a member-choice UI through two POST endpoints under api/olap/memberchoice. One endpoint
 * returns a hierarchy's levels from cube metadata. The other runs a caller-supplied query and
 * returns the resulting members. Both read their arguments from a JSON body and build a new
 * provider for each request. On failure they log the exception and rethrow it.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Http;
using Lanvafen.Olap.Core.Providers;
using Lanvafen.Olap.Core.Common;
using Newtonsoft.Json;
using Lanvafen.Olap.Core.Metadata;
using System.Reflection;
using System.Net.Http;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata;
using Lanvafen.Analytics.WebViewer.Olap.CustomCellSetData;
using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using Lanvafen.Analytics.WebViewer.Olap;
using Lanvafen.Olap.Mdx.Interfaces;
using System.Text.RegularExpressions;
using Lanvafen.Analytics.Solutions.DynamicPivotGrid.Server.Utility;
using Lanvafen.Analytics.WebViewer.Olap.MemberChoice;

namespace Lanvafen.Analytics.Solutions.DynamicPivotGrid.Controllers
{
    [RoutePrefix("api/olap/memberchoice")]
    public class MemberChoiceController : ApiController
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Web Methods

        [Route("getLevels")]
        [HttpPost]
        public IEnumerable<Level> GetLevels(JObject getLevelsRequestArgs)
        {
            try
            {
                dynamic requestArgs = getLevelsRequestArgs;
                string connectionString = requestArgs.connectionString;
                string cubeName = requestArgs.cubeName;
                string hierarchyUniqueName = requestArgs.hierarchyUniqueName;
                // A fresh GUID on each call gives each request's ConnectionInfo its own
                // identifier.
                string providerId = Guid.NewGuid().ToString();
                var olapProvider = new OlapMetadataProvider(new ConnectionInfo(providerId, connectionString));
                Dictionary<string, LevelInfo> info = olapProvider.GetLevels(cubeName, null, hierarchyUniqueName);
                var levels = MetadataConverter.GetLevels(info.Values);
                return levels;
            }
            catch (Exception error)
            {
                Log.Error(error.Message, error);
                // A bare throw rethrows the same exception with its stack trace intact after
                // logging.
                throw;
            }

        }

        [Route("getMembers")]
        [HttpPost]
        public List<MemberDataExtended> GetMembers(JObject getMembersRequestArgs)
        {
            // Taken first so the measured time covers parsing, the query and conversion, and so
            // the catch block can use it too.
            DateTime startDate = DateTime.Now;
            try
            {
                dynamic requestArgs = getMembersRequestArgs;
                string connectionString = requestArgs.connectionString;
                string query = requestArgs.query;

                LogicalThreadContext.Properties["ServerTime"] = DateTime.Now;
                LogicalThreadContext.Properties["Query"] = query;
                // Password or pwd values are masked before logging, and the key keeps its own
                // casing: "Data Source=s;Pwd=abc;" becomes "Data Source=s;Pwd=*****;". A quoted
                // value such as "a;b" is replaced whole. A null string is stored as null because
                // Regex.Replace rejects null input.
                LogicalThreadContext.Properties["Connection string"] = connectionString == null
                    ? null
                    : Regex.Replace(connectionString, @"(?i)(password|pwd)\s*=\s*(?:""[^""]*""|[^;]*)", "$1=*****");

                MemberChoiceDataManager memberChoiceDataManager = new MemberChoiceDataManager(new OlapDataProvider(connectionString));
                List<MemberDataExtended> memberDataExtendedList = memberChoiceDataManager.GetMembers(query, 0);

                // Set before Log.Info so the entry written next carries the elapsed time alongside
                // the query and connection properties.
                LogicalThreadContext.Properties["Time"] = (DateTime.Now - startDate);
                Log.Info("Execute query. Members: " + memberDataExtendedList.Count);
                return memberDataExtendedList;
            }
            catch (Exception error)
            {
                // Elapsed time is also recorded on failure, so the error entry shows how long the
                // request ran.
                LogicalThreadContext.Properties["Time"] = (DateTime.Now - startDate);
                Log.Error(error.Message, error);
                throw;
            }
        }
        #endregion
    }
}
