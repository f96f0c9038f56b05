using System;

namespace garsaNex.XamlCore.PropertyCore
{
    /// <summary>
	/// Designates characteristics of a DependencyProperty.
	/// </summary>
	[Flags]
	public enum FrameworkPropertyMetadataOptions
	{
		/// <summary>
		/// No metadata options are set.
		/// </summary>
		None = 0,
		/// <summary>
		/// Property contributes to the measure layout cycle.
		/// </summary>
		AffectsMeasure = 1 << 0,
		/// <summary>
		/// Property contributes to the arrange layout cycle .
		/// </summary>
		AffectsArrange = 1 << 1,
		/// <summary>
		/// Property contributes to the measure layout cycle of the parent object.
		/// </summary>
		AffectsParentMeasure = 1 << 2,
		/// <summary>
		/// Property contributes to the arrange layout cycle of the parent object
		/// </summary>
		AffectsParentArrange = 1 << 3
	}
}
