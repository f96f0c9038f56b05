namespace garsaNex.XamlCore.Interactivity
{
    /// <summary>
    /// Internal interface to enable deep cloning of objects.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface IDeepCloneable<out T>
    {
        /// <summary>
        /// Clones the current object.
        /// </summary>
        /// <returns></returns>
        T DeepClone();
    }
}
