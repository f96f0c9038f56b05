namespace garsaNex.XamlCore
{
	/// <summary>
	/// Enumeration of possible comparison operation.
	/// </summary>
	public enum ComparerOperator
	{
		/// <summary>
		/// == (Equal)
		/// </summary>
		Equal = 0,
		/// <summary>
		/// != (Not Equal)
		/// </summary>
		NotEqual = 1,
		/// <summary>
		/// &lt; (Lower)
		/// </summary>
		LessThan = 2,
		/// <summary>
		/// &lt;= (Equal or Lower)
		/// </summary>
		LessThanOrEqual = 3,
		/// <summary>
		/// &gt; (Greater)
		/// </summary>
		GreaterThan = 4,
		/// <summary>
		/// &gt;= (Equal or Greater)
		/// </summary>
		GreaterThanOrEqual = 5
	}

    /// <summary>
    /// Defines a point that is located at the horizontal border of a rectangle.
    /// </summary>
    public enum HorizontalPoint
    {
        /// <summary>
        /// Right border position.
        /// </summary>
        Right = 0,

        /// <summary>
        /// Left border position.
        /// </summary>
        Left = 1,
    }

    /// <summary>
    /// Defines a point that is located in a rectangle
    /// </summary>
    public enum RectPoint
    {
        /// <summary>
        /// Top left of the rect.
        /// </summary>
        TopLeft = 0,
        /// <summary>
        /// Top right of the rect.
        /// </summary>
        TopRight = 1,
        /// <summary>
        /// Bottom right of the rect.
        /// </summary>
        BottomRight = 2,
        /// <summary>
        /// Bottom let of the rect.
        /// </summary>
        BottomLeft = 3,
        /// <summary>
        /// Center of the rect.
        /// </summary>
        Center = 4
    }

    /// <summary>
    /// Defines a point that is located at the vertical border of a rectangle.
    /// </summary>
    public enum VerticalPoint
    {
        /// <summary>
        /// Top border position.
        /// </summary>
        Top = 0,

        /// <summary>
        /// Bottom border position.
        /// </summary>
        Bottom = 1,
    }

    /// <summary>
    /// Enumeration of possible visibility states.
    /// </summary>
    public enum VisibilityEx
	{
		/// <summary>
		/// Element is visible.
		/// </summary>
		Visible = 0,
		/// <summary>
		/// Element is invisible but occupies its space.
		/// </summary>
		Hidden = 1,
		/// <summary>
		/// Element is invisible.
		/// </summary>
		Collapsed = 2
	}
}
