/*
 * Displays text through a single inner TextBlock and, for trimming modes other than None and
 * WordEllipsis on non-wrapping text, shortens the text itself during measure. The constructor
 * binds wrapping, trimming, alignment, line height and stacking from this control onto the
 * TextBlock, with trimming passed through TextTrimmingConverter. MeasureOverride copies Text in,
 * measures it at unlimited width, then drops characters from the end and appends an ellipsis until
 * the result fits. Finally it pads the TextBlock's right margin so the measured width can take up
 * the leftover gap.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using garsaNex.XamlCore;
using garsaNex.XamlCore.PropertyCore;
using FrameworkPropertyMetadata = garsaNex.XamlCore.PropertyCore.FrameworkPropertyMetadata;
using FrameworkPropertyMetadataOptions = garsaNex.XamlCore.PropertyCore.FrameworkPropertyMetadataOptions;

namespace garsaNex.UI.Controls
{
    public class TextBlockEx : ContentControl
    {
        /// <summary>
        /// Its value only reaches the TextBlock inside MeasureOverride, so a change to it depends
        /// on the AffectsMeasure flag to trigger a new measure.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyPropertyManager.Register("Text",
                                               typeof(string), typeof(TextBlockEx), new FrameworkPropertyMetadata(null,
                                                                                                                  FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Besides being forwarded to the TextBlock, this value chooses between the plain measure
        /// path and the manual shortening in MeasureOverride.
        /// </summary>
        public static readonly DependencyProperty TextTrimmingProperty =
            DependencyPropertyManager.Register("TextTrimming",
                                               typeof(TextTrimmingEx), typeof(TextBlockEx),
                                               new FrameworkPropertyMetadata(TextTrimmingEx.None,
                                                                             FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty TextWrappingProperty =
            DependencyPropertyManager.Register("TextWrapping",
                                               typeof(TextWrapping), typeof(TextBlockEx),
                                               new FrameworkPropertyMetadata(TextWrapping.NoWrap,
                                                                             FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty TextAlignmentProperty =
            DependencyPropertyManager.Register("TextAlignment",
                                               typeof(TextAlignment), typeof(TextBlockEx),
                                               new FrameworkPropertyMetadata(TextAlignment.Left,
                                                                             FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty LineHeightProperty =
            DependencyPropertyManager.Register("LineHeight",
                                               typeof(double), typeof(TextBlockEx),
                                               new FrameworkPropertyMetadata(0.0,
                                                                             FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty LineStackingStrategyProperty =
            DependencyPropertyManager.Register("LineStackingStrategy",
                                               typeof(LineStackingStrategy), typeof(TextBlockEx),
                                               new FrameworkPropertyMetadata(LineStackingStrategy.BlockLineHeight,
                                                                             FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// The only content; wrapping, trimming, alignment, line height and stacking are forwarded to it by
        /// bindings, while Text is copied in MeasureOverride.
        /// </summary>
        private readonly TextBlock textBlock = new TextBlock();

        /// <summary>
        /// Sets the TextBlock as content once; Source = this makes each binding follow this
        /// control's own property value.
        /// </summary>
        public TextBlockEx()
        {
            this.Content = this.textBlock;

            this.textBlock.SetBinding(TextBlock.TextWrappingProperty, new Binding
                                                                      {
                                                                          Source = this,
                                                                          Path = new PropertyPath(TextWrappingProperty)
                                                                      });

            // Needs TextTrimmingConverter because this control's property holds a TextTrimmingEx
            // value, not the TextBlock's own TextTrimming type.
            this.textBlock.SetBinding(TextBlock.TextTrimmingProperty, new Binding
                                                                      {
                                                                          Source = this,
                                                                          Path = new PropertyPath(TextTrimmingProperty),
                                                                          Converter = TextTrimmingConverter.Instance
                                                                      });
            

            this.textBlock.SetBinding(TextBlock.TextAlignmentProperty, new Binding
                                                                      {
                                                                          Source = this,
                                                                          Path = new PropertyPath(TextAlignmentProperty)
                                                                      });

            this.textBlock.SetBinding(TextBlock.LineHeightProperty, new Binding
                                                                      {
                                                                          Source = this,
                                                                          Path = new PropertyPath(LineHeightProperty)
                                                                      });

            this.textBlock.SetBinding(TextBlock.LineStackingStrategyProperty, new Binding
                                                                      {
                                                                          Source = this,
                                                                          Path = new PropertyPath(LineStackingStrategyProperty)
                                                                      });
            
        }

        public double LineHeight
        {
            get { return (double)this.GetValue(LineHeightProperty); }
            set { this.SetValue(LineHeightProperty, value); }
        }

        public LineStackingStrategy LineStackingStrategy
        {
            get { return (LineStackingStrategy)this.GetValue(LineStackingStrategyProperty); }
            set { this.SetValue(LineStackingStrategyProperty, value); }
        }
        public string Text
        {
            get { return (string)this.GetValue(TextProperty); }
            set { this.SetValue(TextProperty, value); }
        }

        public TextTrimmingEx TextTrimming
        {
            get { return (TextTrimmingEx)this.GetValue(TextTrimmingProperty); }
            set { this.SetValue(TextTrimmingProperty, value); }
        }

        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)this.GetValue(TextAlignmentProperty); }
            set { this.SetValue(TextAlignmentProperty, value); }
        }

        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)this.GetValue(TextWrappingProperty); }
            set { this.SetValue(TextWrappingProperty, value); }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // Restores the full text and clears any margin left by the previous pass, so each
            // measure starts from the untrimmed state.
            this.textBlock.Text = this.Text;
            this.textBlock.Margin = new Thickness();

            // Wrapped text, no trimming and word ellipsis all use the plain measure; every other
            // trimming value falls through to the character-by-character shortening below.
            if (this.TextWrapping == TextWrapping.Wrap || this.TextTrimming == TextTrimmingEx.None ||
                this.TextTrimming == TextTrimmingEx.WordEllipsis)
                return base.MeasureOverride(availableSize);

            // Infinite width with the real height gives the single-line natural width of the text.
            var testSize = new Size(Double.PositiveInfinity, availableSize.Height);
            string text = this.Text;

            // originalSize keeps the untrimmed width for the margin calculation after the loop.
            Size originalSize = base.MeasureOverride(testSize);
            Size size = originalSize;

            // Each pass removes one character and measures again, so a long string in a narrow
            // space costs one measure per removed character.
            while (size.Width > availableSize.Width)
            {
                int length = text.Length;
                text = ShrinkText(text);
                // Once the text is empty ShrinkText cannot shorten it and the loop stops; the
                // shortest result shown is the bare ellipsis, even if that is still wider than the
                // available space.
                if (text.Length == length) break;

                // Measures the candidate with the ellipsis appended, while text itself keeps only
                // the retained characters for the next pass.
                this.textBlock.Text = text + @"...";
                size = base.MeasureOverride(testSize);
            }

            // Worked example: available 100, untrimmed 150 and trimmed 93 give min(57, 7) = 7.
            // When the text fitted from the start the loop never ran, size equals originalSize and
            // the difference is 0.
            double dif = Math.Min(originalSize.Width - size.Width, availableSize.Width - size.Width);
            // In that example a right margin of 7 brings the measured width to 93 + 7 = 100;
            // differences of 0.01 or less are ignored.
            if (dif > 0.01)
                this.textBlock.Margin = new Thickness(0, 0, dif, 0);

            // The final measure at the real size, with the trimmed text and any margin in place,
            // gives the size returned to layout.
            return base.MeasureOverride(availableSize);
        }

        /// <summary>
        /// Removes the last character; an empty string comes back unchanged, which is the condition
        /// that ends the loop in MeasureOverride.
        /// </summary>
        private static string ShrinkText(string text)
        {
            if (text.Length <= 0)
                return string.Empty;

            return text.Substring(0, text.Length - 1);
        }
    }
}
