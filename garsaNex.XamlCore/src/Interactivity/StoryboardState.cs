namespace garsaNex.XamlCore.Interactivity
{
    /// <summary>
    /// Enumerates the possible states of a storyboard
    /// </summary>
    public enum StoryboardState
    {
        /// <summary>
        /// Storyboard is raunning.
        /// </summary>
        Running = 0,
        /// <summary>
        /// Storyboard is paused.
        /// </summary>
        Paused = 1,
        /// <summary>
        /// Storyboard is stopped.
        /// </summary>
        Stopped = 2,
        /// <summary>
        /// Storyboard is skipped.
        /// </summary>
        Skipped = 3,
    }
}
