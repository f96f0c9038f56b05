/*
 * Asynchronous contract for running MDX select and update queries and for fetching cube metadata.
 * Every method returns void and has a matching Completed event that delivers its result. Each
 * method takes a state object for the caller's own use. Each operation has an overload that adds
 * an explicit connection string.
 */
using System;
using Lanvafen.AgOlap.Controls.PivotEditorForm.Contract.Args;
using Lanvafen.Olap.Core.PivotEditor;
using Lanvafen.Olap.Mdx;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.Contract
{
    public interface IMdxCommandProvider
    {
        event EventHandler<ExecuteQueryResultEventArgs> ExecuteSelectCompleted;
        event EventHandler<MdxCommandResultEventArgs> ExecuteUpdateCompleted;
        event EventHandler<GetCubeMetadataResultEventArgs> GetCubeMetadataCompleted;

        void ExecuteSelect(string query, object state);
        void ExecuteSelect(string connectionString, string query, object state);

        void ExecuteUpdate(string query, object state);
        void ExecuteUpdate(string connectionString, string query, object state);

        void GetCubeMetadata(object state);
        void GetCubeMetadata(string connectionString, string cubeName, object state);
    }
}
