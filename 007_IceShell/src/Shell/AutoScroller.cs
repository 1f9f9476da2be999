using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace IceShell.Apps.Home
{
    /// <summary>
    /// Scrolls a ScrollViewer while the mouse is held near one of its edges, e.g. while a tile is
    /// dragged towards the side of the home page. Off by default; Auto turns it on.
    /// </summary>
    public class AutoScroller
    {
        /// <summary>
        /// Distance from the edge, in pixels, in which scrolling starts.
        /// </summary>
        private const double EdgeSize = 40;

        /// <summary>
        /// Pixels scrolled per timer tick at the very edge.
        /// </summary>
        private const double MaxStep = 20;

        private readonly ScrollViewer scroller;
        private readonly DispatcherTimer timer;
        private Mode mode;

        public enum Mode
        {
            Off,
            Auto
        }

        public AutoScroller(ScrollViewer scroller, Mode mode)
        {
            this.scroller = scroller;
            timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(30) };
            timer.Tick += Timer_Tick;
            AutoScroll = mode;
        }

        public Mode AutoScroll
        {
            get { return mode; }
            set
            {
                mode = value;
                if (mode == Mode.Auto)
                {
                    timer.Start();
                }
                else
                {
                    timer.Stop();
                }
            }
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            if (scroller == null || !scroller.IsVisible)
            {
                return;
            }

            Point position = Mouse.GetPosition(scroller);
            scroller.ScrollToHorizontalOffset(scroller.HorizontalOffset + Step(position.X, scroller.ActualWidth));
            scroller.ScrollToVerticalOffset(scroller.VerticalOffset + Step(position.Y, scroller.ActualHeight));
        }

        /// <summary>
        /// Negative near the start edge, positive near the end edge, zero in between; faster the
        /// closer the mouse is to the edge.
        /// </summary>
        private static double Step(double position, double size)
        {
            if (position < EdgeSize)
            {
                return -MaxStep * (EdgeSize - Math.Max(position, 0)) / EdgeSize;
            }

            if (position > size - EdgeSize)
            {
                return MaxStep * (Math.Min(position, size) - (size - EdgeSize)) / EdgeSize;
            }

            return 0;
        }
    }
}
