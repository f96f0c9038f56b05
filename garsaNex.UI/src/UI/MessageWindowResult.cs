namespace garsaNex.UI
{
    /// <summary>
    /// The answer to a message window.
    /// </summary>
    public class MessageWindowResult
    {
        public MessageWindowResult(MessageWindowResultKind result)
        {
            Result = result;
        }

        public MessageWindowResultKind Result { get; private set; }
    }
}
