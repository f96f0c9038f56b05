using System;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using garsaNex.Core.Extensions;

namespace garsaNex.XamlCore {

    /// <summary>
    /// Provides a mechanism to merge styles together into a new style.
    /// </summary>
    public class MergedStyleExtension : MarkupExtension {

        /// <summary>
        /// Gets or sets source styles to merge.
        /// </summary>
        public Style Style1 { get; set; }
        
        /// <summary>
        /// Gets or sets source styles to merge.
        /// </summary>
        public Style Style10 { get; set; }
        
        /// <summary>
        /// Gets or sets source styles to merge.
        /// </summary>
        public Style Style11 { get; set; }
        
        /// <summary>
        /// Gets or sets source styles to merge.
        /// </summary>
        public Style Style12 { get; set; }
        
        /// <summary>
        /// Gets or sets source styles to merge.
        /// </summary>
        public Style Style13 { get; set; }
        
        /// <summary>
        /// Gets or sets source styles to merge.
        /// </summary>
        public Style Style14 { get; set; }
        
        /// <summary>
        /// Gets or sets source styles to merge.
        /// </summary>
        public Style Style15 { get; set; }
        
        /// <summary>
        /// Gets or sets source styles to merge.
        /// </summary>
        public Style Style16 { get; set; }
        
        /// <summary>
        /// Gets or sets source styles to merge.
        /// </summary>
        public Style Style2 { get; set; }

        /// <summary>
        /// Gets or sets source styles to merge.
        /// </summary>
        public Style Style3 { get; set; }
        
        /// <summary>
        /// Gets or sets source styles to merge.
        /// </summary>
        public Style Style4 { get; set; }
        
        /// <summary>
        /// Gets or sets source styles to merge.
        /// </summary>
        public Style Style5 { get; set; }

        /// <summary>
        /// Gets or sets source styles to merge.
        /// </summary>
        public Style Style6 { get; set; }
        
        /// <summary>
        /// Gets or sets source styles to merge.
        /// </summary>
        public Style Style7 { get; set; }
        
        /// <summary>
        /// Gets or sets source styles to merge.
        /// </summary>
        public Style Style8 { get; set; }
        
        /// <summary>
        /// Gets or sets source styles to merge.
        /// </summary>
        public Style Style9 { get; set; }
        
        /// <summary>
        /// Gets or sets the target type of the merged output style.
        /// </summary>
        public Type TargetType { get; set; }

        /// <summary>
        /// Provides values that should be attached to the provider.
        /// </summary>
        /// <param name="serviceProvider">The service that provides additional context for the markup extension.</param>
        /// <returns>
        /// Returns the object value to set on the property where the extension is applied.
        /// </returns>
        public override object ProvideValue(IServiceProvider serviceProvider) {
            // Null slots are skipped, so slots may be left empty in any order; the merge order is
            // Style1 up to Style16 by number, not by declaration order.
            var srcStyles = LinqExtensions
                .Enumerate(Style1, Style2, Style3, Style4, Style5, Style6, Style7, Style8, Style9, Style10, Style11, Style12, Style13, Style14, Style15, Style16)
                .SkipNull()
                .ToList();

            // When TargetType is not set, the last non-null style supplies it; if every slot is
            // null, Last throws InvalidOperationException.
            return StyleHelper.MergeStyles(TargetType ?? srcStyles.Last().TargetType, srcStyles);
        }
    }

}
