/*
 * Adds an attached AutoTooltip property for TextBlocks. Setting it to true turns on
 * character-ellipsis trimming and shows the full text as a tooltip only while the text does not
 * fit. It checks the fit again on each resize. Setting it back to false stops the resize checks
 * but leaves the trimming and the last tooltip in place.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IceShell
{
    public class TextBlockUtils
    {
        public static bool GetAutoTooltip(DependencyObject obj)
        {
            return (bool)obj.GetValue(AutoTooltipProperty);
        }

        public static void SetAutoTooltip(DependencyObject obj, bool value)
        {
            obj.SetValue(AutoTooltipProperty, value);
        }

        public static readonly DependencyProperty AutoTooltipProperty =
            DependencyProperty.RegisterAttached("AutoTooltip", typeof(bool), typeof(TextBlockUtils),
                new PropertyMetadata(false, OnAutoTooltipPropertyChanged));

        /// <summary>
        /// Runs only when the value actually changes, so setting true twice does not attach the
        /// resize handler twice. Objects other than TextBlocks are ignored.
        /// </summary>
        private static void OnAutoTooltipPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextBlock textBlock = d as TextBlock;

            if (textBlock == null)
            {
                return;
            }

            if (e.NewValue.Equals(true))
            {
                textBlock.TextTrimming = TextTrimming.CharacterEllipsis;
                // Checks right away and again on each size change, since ActualWidth can change
                // after layout.
                ComputeAutoTooltip(textBlock);

                textBlock.SizeChanged += TextBlock_SizeChanged;
            }
            else
            {
                textBlock.SizeChanged -= TextBlock_SizeChanged;
            }
        }

        private static void TextBlock_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ComputeAutoTooltip(sender as TextBlock);
        }

        private static void ComputeAutoTooltip(TextBlock textBlock)
        {
            Typeface typeface = new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch);
            // Wraps the text at the block's current width, so the measured height is how tall the
            // full text would be.
            FormattedText formattedText = new FormattedText(
                textBlock.Text,
                System.Threading.Thread.CurrentThread.CurrentCulture,
                textBlock.FlowDirection,
                typeface,
                textBlock.FontSize,
                textBlock.Foreground,
                VisualTreeHelper.GetDpi(textBlock).DpiScaleX)
            { MaxTextWidth = textBlock.ActualWidth };

            // Taller means some text is cut off. A one-line block 20 high whose text wraps to a
            // second line of 40 gets the tooltip.
            if (formattedText.Height > textBlock.ActualHeight)
            {
                ToolTipService.SetToolTip(textBlock, textBlock.Text);
            }
            else
            {
                ToolTipService.SetToolTip(textBlock, null);
            }
        }
    }
}
