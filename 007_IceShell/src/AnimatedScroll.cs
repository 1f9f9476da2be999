/*
 * Animates a ScrollViewer by about one viewport in a chosen direction, moving the offset in small
 * steps on a DispatcherTimer instead of jumping there at once. Left, Right, Up and Down each read
 * the current offset and viewport size, work out a clamped target and a per-tick increment, and
 * start the timer. Timer_Tick then adds the increment to the current offset until the next step
 * would pass the target, stops the timer and raises ScrollingComplete. All four methods share one
 * timer and one CurrentScrollType, so starting a scroll while another is running redirects the
 * running animation.
 */
using System;
using System.Windows.Controls;
using System.Windows.Threading;

namespace IceShell
{
    public class AnimatedScroll
    {
        private DispatcherTimer Timer { get; }
        private double NewHorizontalOffset { get; set; }
        private double NewVerticalOffset { get; set; }
        private double HorizontalOffsetIncrement { get; set; }
        private double VerticalOffsetIncrement { get; set; }
        private double CurrentHorizontalOffset { get; set; }
        private double CurrentVerticalOffset { get; set; }
        private ScrollViewer ScrollViewer { get; }
        private double ViewportWidth { get; set; }
        private double ViewportHeight { get; set; }
        private double HorizontalOffset { get; set; }
        private double VerticalOffset { get; set; }
        /// <summary>
        /// Number of ticks one animation is spread over: the duration times 120 ticks per second,
        /// so 0.5 seconds gives 60 steps.
        /// </summary>
        private double Intervals { get; }
        private ScrollType CurrentScrollType { get; set; }

        private enum ScrollType
        {
            Horizontal,
            Vertical
        }

        /// <summary>
        /// How far each page scroll falls short of a full viewport, so that this many units of the
        /// previous view stay visible.
        /// </summary>
        public double ScrollPad { get; set; }

        public event EventHandler ScrollingComplete;

        public AnimatedScroll(ScrollViewer scrollViewer, double durationInSeconds, double scrollPad = 50)
        {
            ScrollViewer = scrollViewer;
            // The 120 here matches the 1/120 second timer interval below, so the step count spans
            // roughly durationInSeconds; change both values together.
            var intervalsPerSecond = 120;
            Intervals = durationInSeconds * intervalsPerSecond;
            // DispatcherTimer raises Tick on the dispatcher thread that created it, so Timer_Tick
            // can touch the ScrollViewer directly as long as this object is built on the UI
            // thread.
            Timer = new DispatcherTimer();
            Timer.Interval = TimeSpan.FromSeconds(1d / 120);
            Timer.Tick += Timer_Tick;
            ScrollPad = scrollPad;
        }

        public void Left()
        {
            CurrentScrollType = ScrollType.Horizontal;

            ViewportWidth = ScrollViewer.ViewportWidth;
            HorizontalOffset = ScrollViewer.HorizontalOffset;

            // Moves back one viewport less the pad; offset 1000, viewport 800 and pad 50 give 250,
            // and any result below 0 is clamped to 0.
            NewHorizontalOffset = HorizontalOffset - ViewportWidth + ScrollPad;

            if (NewHorizontalOffset < 0)
                NewHorizontalOffset = 0;

            HorizontalOffsetIncrement = (NewHorizontalOffset - HorizontalOffset) / Intervals;

            // At the left edge the increment is 0, so the method returns without starting the
            // timer and ScrollingComplete is not raised.
            if (HorizontalOffsetIncrement == 0)
                return;

            // Seeds the stepping position from the real offset; Timer_Tick adds the increment
            // before each scroll call.
            CurrentHorizontalOffset = HorizontalOffset;

            Timer.Start();
        }

        public void Right()
        {
            CurrentScrollType = ScrollType.Horizontal;

            ViewportWidth = ScrollViewer.ViewportWidth;
            HorizontalOffset = ScrollViewer.HorizontalOffset;

            // With offset 0, viewport 800, pad 50 and Intervals of 60, the target is 750 and the
            // increment is 12.5 per tick.
            NewHorizontalOffset = HorizontalOffset + ViewportWidth - ScrollPad;

            if (NewHorizontalOffset > ScrollViewer.ExtentWidth)
                NewHorizontalOffset = ScrollViewer.ExtentWidth;

            HorizontalOffsetIncrement = (NewHorizontalOffset - HorizontalOffset) / Intervals;

            if (HorizontalOffsetIncrement == 0)
                return;

            CurrentHorizontalOffset = HorizontalOffset;

            Timer.Start();
        }

        public void Up()
        {
            CurrentScrollType = ScrollType.Vertical;

            ViewportHeight = ScrollViewer.ViewportHeight;
            VerticalOffset = ScrollViewer.VerticalOffset;

            // Vertical counterpart of Left: moves up one viewport less the pad, clamped at 0.
            NewVerticalOffset = VerticalOffset - ViewportHeight + ScrollPad;

            if (NewVerticalOffset < 0)
                NewVerticalOffset = 0;

            VerticalOffsetIncrement = (NewVerticalOffset - VerticalOffset) / Intervals;

            if (VerticalOffsetIncrement == 0)
                return;

            CurrentVerticalOffset = VerticalOffset;

            Timer.Start();
        }

        public void Down()
        {
            CurrentScrollType = ScrollType.Vertical;

            ViewportHeight = ScrollViewer.ViewportHeight;
            VerticalOffset = ScrollViewer.VerticalOffset;

            // Vertical counterpart of Right: moves down one viewport less the pad, clamped at
            // ExtentHeight.
            NewVerticalOffset = VerticalOffset + ViewportHeight - ScrollPad;

            if (NewVerticalOffset > ScrollViewer.ExtentHeight)
                NewVerticalOffset = ScrollViewer.ExtentHeight;

            VerticalOffsetIncrement = (NewVerticalOffset - VerticalOffset) / Intervals;

            if (VerticalOffsetIncrement == 0)
                return;

            CurrentVerticalOffset = VerticalOffset;

            Timer.Start();
        }

        public void ScrollToTop()
        {
            NewVerticalOffset = 0;
            Up();
        }

        /// <summary>
        /// The sign of the increment selects the overshoot test. The tick that would pass the
        /// target stops the timer without scrolling, so the viewer stays on the last step that did
        /// not pass it; in the Right example, 60 steps of 12.5 reach 750 and the 61st tick stops
        /// the timer.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            if (CurrentScrollType == ScrollType.Horizontal)
            {
                CurrentHorizontalOffset += HorizontalOffsetIncrement;
                if ((HorizontalOffsetIncrement > 0 && CurrentHorizontalOffset > NewHorizontalOffset)
                    || (HorizontalOffsetIncrement < 0 && NewHorizontalOffset > CurrentHorizontalOffset))
                {
                    Timer.Stop();

                    // Subscribers receive null as the event args.
                    ScrollingComplete?.Invoke(this, null);
                    return;
                }

                ScrollViewer.ScrollToHorizontalOffset(CurrentHorizontalOffset);
                return;
            }

            CurrentVerticalOffset += VerticalOffsetIncrement;
            if ((VerticalOffsetIncrement > 0 && CurrentVerticalOffset > NewVerticalOffset)
                || (VerticalOffsetIncrement < 0 && NewVerticalOffset > CurrentVerticalOffset))
            {
                Timer.Stop();

                ScrollingComplete?.Invoke(this, null);
                return;
            }

            ScrollViewer.ScrollToVerticalOffset(CurrentVerticalOffset);
        }
    }
}
