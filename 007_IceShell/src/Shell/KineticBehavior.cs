/*
 * Mouse-drag scrolling with a coasting glide after release, switched on per ScrollViewer by the
 * attached HandleKineticScrolling property. Turning the property on subscribes the three preview
 * mouse handlers, and turning it off unsubscribes them and stops any glide. Each scroller keeps
 * its own KineticState, attached to it lazily through StateProperty. Button-down resets the state,
 * each move scrolls by the pointer delta and records that delta as the velocity, and button-up
 * starts the state's timer if the last delta was fast enough. The timer keeps scrolling by the
 * velocity and shrinks it on every tick until it falls to MinimumSpeed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace IceShell
{
    /// <summary>
    /// Kinetic scrolling for a ScrollViewer: when HandleKineticScrolling is on, dragging with the
    /// mouse scrolls the content, and on release it glides on and slows down. While a touch is
    /// being tracked (IsTouching) the mouse drag is left to the touch handling.
    /// </summary>
    public static class KineticBehavior
    {
        /// <summary>
        /// Factor applied to the velocity on each glide tick. A 10-pixel velocity becomes 10 ×
        /// 0.95^n after n ticks and reaches 0.1 after about 90 ticks (about 1.8 s at 20 ms per
        /// tick), covering just under 200 pixels in total.
        /// </summary>
        private const double Friction = 0.95;
        /// <summary>
        /// Velocity length, in pixels per step, that a release must exceed to start a glide and at
        /// or below which a glide stops.
        /// </summary>
        private const double MinimumSpeed = 0.1;

        public static readonly DependencyProperty HandleKineticScrollingProperty =
            DependencyProperty.RegisterAttached("HandleKineticScrolling", typeof(bool), typeof(KineticBehavior),
                new PropertyMetadata(false, OnHandleKineticScrollingChanged));

        /// <summary>
        /// Private attached slot that holds each scroller's KineticState; GetState fills it on
        /// first use.
        /// </summary>
        private static readonly DependencyProperty StateProperty =
            DependencyProperty.RegisterAttached("KineticState", typeof(KineticState), typeof(KineticBehavior), new PropertyMetadata(null));

        /// <summary>
        /// Set while a touch gesture is in progress anywhere in the shell.
        /// </summary>
        public static bool IsTouching { get; set; }

        public static void SetHandleKineticScrolling(DependencyObject obj, bool value)
        {
            obj.SetValue(HandleKineticScrollingProperty, value);
        }

        private static void OnHandleKineticScrollingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Elements that are not ScrollViewers get the property but no behaviour.
            if (!(d is ScrollViewer scroller))
            {
                return;
            }

            if ((bool)e.NewValue)
            {
                scroller.PreviewMouseLeftButtonDown += Scroller_PreviewMouseLeftButtonDown;
                scroller.PreviewMouseMove += Scroller_PreviewMouseMove;
                scroller.PreviewMouseLeftButtonUp += Scroller_PreviewMouseLeftButtonUp;
            }
            else
            {
                scroller.PreviewMouseLeftButtonDown -= Scroller_PreviewMouseLeftButtonDown;
                scroller.PreviewMouseMove -= Scroller_PreviewMouseMove;
                scroller.PreviewMouseLeftButtonUp -= Scroller_PreviewMouseLeftButtonUp;
                // A glide still running when the behaviour is switched off is stopped; GetState
                // creates the state first if none exists yet.
                GetState(scroller).Stop();
            }
        }

        private static KineticState GetState(ScrollViewer scroller)
        {
            var state = (KineticState)scroller.GetValue(StateProperty);
            if (state == null)
            {
                state = new KineticState(scroller);
                scroller.SetValue(StateProperty, state);
            }

            return state;
        }

        private static void Scroller_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsTouching)
            {
                return;
            }

            var scroller = (ScrollViewer)sender;
            KineticState state = GetState(scroller);
            // A press during a glide stops it, so clicking acts as a brake.
            state.Stop();
            state.IsMouseDown = true;
            state.LastPoint = e.GetPosition(scroller);
            // Clearing the velocity means a press and release with no movement never glides.
            state.Velocity = new Vector();
        }

        private static void Scroller_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            var scroller = (ScrollViewer)sender;
            KineticState state = GetState(scroller);
            if (!state.IsMouseDown || IsTouching || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            Point point = e.GetPosition(scroller);
            // Last minus current makes the content follow the pointer. Moving from (0,100) to
            // (0,110) gives (0,-10), so the vertical offset drops by 10 and the content moves down
            // with the mouse.
            Vector delta = state.LastPoint - point;
            state.LastPoint = point;
            // The velocity is only the latest move's delta, not an average, and the timer later
            // applies it once per 20 ms tick.
            state.Velocity = delta;
            scroller.ScrollToHorizontalOffset(scroller.HorizontalOffset + delta.X);
            scroller.ScrollToVerticalOffset(scroller.VerticalOffset + delta.Y);
        }

        private static void Scroller_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var scroller = (ScrollViewer)sender;
            KineticState state = GetState(scroller);
            // Ignores a release whose press was never tracked, for example because a touch was in
            // progress at press time.
            if (!state.IsMouseDown)
            {
                return;
            }

            state.IsMouseDown = false;
            if (state.Velocity.Length > MinimumSpeed)
            {
                state.Start();
            }
        }

        /// <summary>
        /// Drag state of one scroller and the timer that lets it glide after release.
        /// </summary>
        private class KineticState
        {
            private readonly ScrollViewer scroller;
            private readonly DispatcherTimer timer;

            public KineticState(ScrollViewer scroller)
            {
                this.scroller = scroller;
                // The DispatcherTimer ticks on the UI thread, so Timer_Tick can change the
                // scroller's offsets directly.
                timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(20) };
                timer.Tick += Timer_Tick;
            }

            public bool IsMouseDown { get; set; }

            public Point LastPoint { get; set; }

            public Vector Velocity { get; set; }

            public void Start()
            {
                timer.Start();
            }

            public void Stop()
            {
                timer.Stop();
            }

            private void Timer_Tick(object sender, EventArgs e)
            {
                scroller.ScrollToHorizontalOffset(scroller.HorizontalOffset + Velocity.X);
                scroller.ScrollToVerticalOffset(scroller.VerticalOffset + Velocity.Y);
                Velocity *= Friction;
                // The timer stops here on its own; Start is only called again after a new release.
                if (Velocity.Length <= MinimumSpeed)
                {
                    timer.Stop();
                }
            }
        }
    }
}
