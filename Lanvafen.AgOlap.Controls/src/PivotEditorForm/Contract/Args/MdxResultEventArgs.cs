/*
 * Carries the outcome of an MDX command to event handlers. The base type holds the caller's user
 * state, a session id and an optional error, and HasError is simply whether that error is
 * non-null. Each result type accepts either a ready object or its serialized text. Its getter
 * deserializes the text on first read and caches the object, and throws InvalidOperationException
 * when an error was set. Metadata results always pass an empty session id.
 */
namespace Lanvafen.AgOlap.Controls.PivotEditorForm.Contract.Args
{
    #region Using Directives

    using System;

    using Lanvafen.Olap.Core.Data;
    using CubeMetadata = Lanvafen.Olap.Core.Metadata.CubeDefInfo;

    #endregion

    public class MdxCommandResultEventArgs : EventArgs
    {
        private readonly Exception _error;
        private readonly object _userState;
        private readonly string _sessionId;

        /// <summary>
        /// Success constructor: the error stays null, so HasError reports false.
        /// </summary>
        public MdxCommandResultEventArgs(object userState, string sessionId)
        {
            _userState = userState;
            _sessionId = sessionId;
        }

        /// <summary>
        /// Failure constructor; a non-null error makes HasError true and makes the result getters
        /// of the derived types throw.
        /// </summary>
        public MdxCommandResultEventArgs(Exception error, object userState, string sessionId)
        {
            _error = error;
            _userState = userState;
            _sessionId = sessionId;
        }

        public Exception Error
        {
            get { return _error; }
        }

        public object UserState
        {
            get { return _userState; }
        }

        public bool HasError
        {
            get { return _error != null; }
        }

        public string SessionId
        {
            get { return _sessionId; }
        }
    }

    public class ExecuteQueryResultEventArgs : MdxCommandResultEventArgs
    {
        private readonly string m_SerializedResult;
        /// <summary>
        /// Not readonly because the CellSet getter fills it on first read from m_SerializedResult.
        /// </summary>
        private CellSetData m_CellSet;

        public ExecuteQueryResultEventArgs(Exception error, object userState, string sessionId)
            : base(error, userState, sessionId)
        {
        }

        public ExecuteQueryResultEventArgs(string serializedCellSet, object userState, string sessionId)
            : base(userState, sessionId)
        {
            m_SerializedResult = serializedCellSet;
        }

        public ExecuteQueryResultEventArgs(CellSetData cellSet, object userState, string sessionId)
            : base(userState, sessionId)
        {
            m_CellSet = cellSet;
        }

        /// <summary>
        /// Holds text only when the string constructor was used; it is null after the error and
        /// CellSetData constructors.
        /// </summary>
        public string SerializedResult
        {
            get { return m_SerializedResult; }
        }

        /// <summary>
        /// Gets the result.
        /// </summary>
        /// <value>
        /// The result.
        /// </value>
        /// <exception cref="System.InvalidOperationException"><c>System.InvalidOperationException</c>.</exception>
        public CellSetData CellSet
        {
            get
            {
                if (HasError)
                {
                    throw new InvalidOperationException();
                }

                // The ?? assignment caches the object, so once it is non-null later reads skip
                // CellSetData.Deserialize.
                return m_CellSet ?? (m_CellSet = CellSetData.Deserialize(m_SerializedResult));
            }
        }
    }

    public class GetCubeMetadataResultEventArgs : MdxCommandResultEventArgs
    {
        private readonly string m_SerializedData;
        private CubeMetadata m_Metadata;

        /// <summary>
        /// Cube metadata results carry no session, so every constructor hands the base an empty
        /// session id.
        /// </summary>
        public GetCubeMetadataResultEventArgs(Exception error, object userState)
            : base(error, userState, string.Empty)
        {
        }

        public GetCubeMetadataResultEventArgs(string serializedData, object state)
            : base(state, string.Empty)
        {
            m_SerializedData = serializedData;
        }

        public GetCubeMetadataResultEventArgs(CubeMetadata metadata, object state)
            : base(state, string.Empty)
        {
            m_Metadata = metadata;
        }

        /// <summary>
        /// Gets the result.
        /// </summary>
        /// <value>
        /// The result.
        /// </value>
        /// <exception cref="System.InvalidOperationException"><c>System.InvalidOperationException</c>.</exception>
        public CubeMetadata Metadata
        {
            get
            {
                if (HasError)
                {
                    throw new InvalidOperationException();
                }

                // Same lazy pattern as CellSet: deserialize the stored text on first read, then
                // reuse the cached metadata.
                return m_Metadata ?? (m_Metadata = CubeMetadata.Deserialize(m_SerializedData));
            }
        }
    }

}
