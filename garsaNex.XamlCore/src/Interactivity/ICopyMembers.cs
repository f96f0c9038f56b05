namespace garsaNex.XamlCore.Interactivity
{
    /// <summary>
    /// Internal interface to enable shallow copying of objects.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface ICopyMembers<in T>
    {
        /// <summary>
        /// Copy members from another object
        /// </summary>
        /// <param name="source"></param>
        void CopyMembers(T source);
    }
}
