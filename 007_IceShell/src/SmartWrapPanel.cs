/*
 * Lays out children in rows or columns like a wrap panel, but positions each child by animating a
 * translate transform, so a reflow slides items to their new places. Measuring reports the
 * optional DesiredWidth or DesiredHeight, grown to fit the largest child, or else the incoming
 * constraint. It falls back to the base wrap measurement only when a dimension is infinite.
 * Arranging walks the children in order, keeping a running offset that wraps against the measured
 * size.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace IceShell
{
	public class SmartWrapPanel : WrapPanel, IClickableObject
	{
		/// <summary>
		/// NaN means no fixed size; a real number becomes a minimum that MeasureOverride grows to
		/// the largest child.
		/// </summary>
		public static readonly DependencyProperty DesiredHeightProperty = DependencyProperty.Register("DesiredHeight", typeof(double), typeof(SmartWrapPanel), new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));
		public static readonly DependencyProperty DesiredWidthProperty = DependencyProperty.Register("DesiredWidth", typeof(double), typeof(SmartWrapPanel), new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

		public event EventHandler PanelClicked;

		/// <summary>
		/// Duration of every reflow slide: 500 ms when menu animation is on, otherwise zero so
		/// children jump straight to their targets.
		/// </summary>
		private TimeSpan AnimationLength
		{
			get
			{
				return TimeSpan.FromMilliseconds(UIHelper.ShowMenuAnimation ? 500 : 0);
			}
		}

		[TypeConverter(typeof (LengthConverter))]
		public double DesiredHeight
		{
			get
			{
				return (double) this.GetValue(SmartWrapPanel.DesiredHeightProperty);
			}
			set
			{
				this.SetValue(SmartWrapPanel.DesiredHeightProperty, value);
			}
		}

		[TypeConverter(typeof (LengthConverter))]
		public double DesiredWidth
		{
			get
			{
				return (double) this.GetValue(SmartWrapPanel.DesiredWidthProperty);
			}
			set
			{
				this.SetValue(SmartWrapPanel.DesiredWidthProperty, value);
			}
		}

		protected override Size MeasureOverride(Size originalSize)
		{
			double finalHeight = originalSize.Height;
			bool hasDesiredHeight = false;
			bool hasDesiredWidth = false;
			if (!double.IsNaN(this.DesiredHeight))
			{
				finalHeight = this.DesiredHeight;
				hasDesiredHeight = true;
			}
			double finalWidth = originalSize.Width;
			if (!double.IsNaN(this.DesiredWidth))
			{
				finalWidth = this.DesiredWidth;
				hasDesiredWidth = true;
			}
			foreach (UIElement child in this.Children)
			{
				// Children are measured against the incoming constraint, not the desired size, so
				// a fixed size never shrinks a child.
				child.Measure(originalSize);
				Size desiredSize = child.DesiredSize;
				if ((!double.IsInfinity(desiredSize.Height) && !double.IsNaN(desiredSize.Height)) & hasDesiredHeight)
					finalHeight = Math.Max(child.DesiredSize.Height, finalHeight);
				if ((!double.IsInfinity(desiredSize.Width) && !double.IsNaN(desiredSize.Width)) & hasDesiredWidth)
					finalWidth = Math.Max(child.DesiredSize.Width, finalWidth);
				// In vertical mode ItemWidth ends up as the widest child seen; a NaN ItemWidth is
				// first seeded with the current child's width.
				if (this.Orientation == Orientation.Vertical)
				{
					if (double.IsNaN(this.ItemWidth))
						this.ItemWidth = desiredSize.Width;
					this.ItemWidth = Math.Max(desiredSize.Width, this.ItemWidth);
				}
			}
			// Only an infinite dimension defers to the base wrap measure, which then computes the
			// real extent.
			if (double.IsInfinity(finalWidth) || double.IsInfinity(finalHeight))
				return base.MeasureOverride(new Size(finalWidth, finalHeight));
			return new Size(finalWidth, finalHeight);
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			base.ArrangeOverride(finalSize);
			Size size = new Size(0.0, 0.0);
			foreach (UIElement child in this.Children)
			{
				TranslateTransform renderTransform = child.RenderTransform as TranslateTransform;
				if (renderTransform == null)
				{
					child.RenderTransformOrigin = new Point(0.0, 0.0);
					renderTransform = new TranslateTransform();
					child.RenderTransform = renderTransform;
				}
				// Each child must be a FrameworkElement or this cast throws; it is arranged at the
				// origin with its current size, and only the transform moves it.
				double actualWidth = ((FrameworkElement) child).ActualWidth;
				double actualHeight = ((FrameworkElement) child).ActualHeight;
				child.Arrange(new Rect(0.0, 0.0, actualWidth, actualHeight));
				// SnapshotAndReplace starts each new slide from the current animated value, so a
				// reflow during a slide continues from where the child is.
				renderTransform.BeginAnimation(TranslateTransform.XProperty, new DoubleAnimation(size.Width, AnimationLength), HandoffBehavior.SnapshotAndReplace);
				renderTransform.BeginAnimation(TranslateTransform.YProperty, new DoubleAnimation(size.Height, AnimationLength), HandoffBehavior.SnapshotAndReplace);
				// The offset advances after a child is placed: with a measured width of 300 and
				// children 100 wide, children land at x 0, 100 and 200, then the sum reaches 300
				// and the fourth child starts a new row.
				if (this.Orientation == Orientation.Horizontal)
				{
					if (size.Width + actualWidth >= this.DesiredSize.Width)
					{
						size.Height += actualHeight;
						size.Width = 0.0;
					}
					else
						size.Width += actualWidth;
				}
				else if (size.Height + actualHeight * 2.0 > this.DesiredSize.Height)
				{
					// Vertical mode wraps when another child of the same height would not fit:
					// with height 250 and children 100 tall, two children stack at y 0 and 100,
					// then 100+200 exceeds 250.
					size.Width += actualWidth;
					size.Height = 0.0;
				}
				else
					size.Height += actualHeight;
			}
			return finalSize;
		}

		public void Click(InputEventArgs e)
		{
			EventHandler panelClicked = this.PanelClicked;
			if (panelClicked == null)
				return;
			// Handlers receive a null sender and the original input arguments.
			panelClicked(null, e);
		}

		public bool IsDraggable()
		{
			return false;
		}

		public bool HasInnerScroller()
		{
			return true;
		}

		public bool IsInnerScroller(ScrollViewer scroller)
		{
			return scroller.Name == "MenuItemsScroller";
		}
	}

}
