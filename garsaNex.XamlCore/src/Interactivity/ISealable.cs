namespace garsaNex.XamlCore.Interactivity
{
    /// <summary>
    /// Defines a seable object.
    /// </summary>
    public interface ISealable
    {
        /// <summary>
        /// Whether the object is sealed or not.
        /// </summary>
        bool IsSealed { get; }
        /// <summary>
        /// Seals the object.
        /// </summary>
        void Seal();
    }
}
