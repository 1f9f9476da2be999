/*
 * Lays out child StackPanels so that they slide into place rather than jump. Each StackPanel child
 * is arranged at the panel's origin. A render translation is then animated to the child's stacked
 * position. When menu animation is turned off, the animation has zero length and the move is
 * instant.
 */
namespace IceShell
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    public class AnimatedStackPanel : StackPanel
    {
        /// <summary>
        /// Returns 500 ms when UIHelper.ShowMenuAnimation is set and 0 ms otherwise, which makes
        /// every move below instant.
        /// </summary>
        TimeSpan AnimationLength
        {
            get { return TimeSpan.FromMilliseconds(UIHelper.ShowMenuAnimation ? 500 : 0); }
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            // The base pass positions every child and supplies the returned size. StackPanel
            // children are then re-arranged below.
            Size ret = base.ArrangeOverride(arrangeSize);
            TranslateTransform translateTransform;
            Size currentSize = new Size();
            double currentWidth = 0;

            foreach (UIElement child in this.Children)
            {
                double childWidth = child.DesiredSize.Width;
                double childHeight = child.DesiredSize.Height;

                if (child is StackPanel)
                {
                    // An existing TranslateTransform is reused so that a running animation on it
                    // can be replaced.
                    translateTransform = child.RenderTransform as TranslateTransform;
                    if (translateTransform == null)
                    {
                        child.RenderTransformOrigin = new Point(0.0, 0.0);
                        translateTransform = new TranslateTransform();
                        child.RenderTransform = translateTransform;
                    }

                    // The child is arranged at the origin, so its visible position comes only from
                    // the animated translation.
                    child.Arrange(new Rect(0, 0, childWidth, childHeight));

                    // SnapshotAndReplace starts the new animation from the current animated value.
                    // A re-layout in mid-slide therefore continues smoothly from where the child
                    // is.
                    translateTransform.BeginAnimation(TranslateTransform.XProperty, new DoubleAnimation(currentSize.Width, AnimationLength), HandoffBehavior.SnapshotAndReplace);
                    translateTransform.BeginAnimation(TranslateTransform.YProperty, new DoubleAnimation(currentSize.Height, AnimationLength), HandoffBehavior.SnapshotAndReplace);
                } 

                // Heights of all earlier children, StackPanel or not, add up to form the Y target.
                // For example, children 30 and 40 high put a third StackPanel child at Y = 70.
                currentSize.Height += childHeight;
                currentWidth += childWidth;
            }

            return ret;
        }
    }
}
