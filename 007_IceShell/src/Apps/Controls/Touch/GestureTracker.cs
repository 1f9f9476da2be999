using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace IceShell.Apps.Controls.Touch
{
    /// <summary>
    /// Monitor touches on the ui and determine if they are gestures.
    ///  we can then fire GestureFinished events.
    /// </summary>
    public class GestureTracker
    {
        private readonly FrameworkElement control;

        // Border zones for detecting swipe from border gestures
        private static int BORDER_WIDTH = 65;

        // Delta in time from touch up to determine if a gesture was a tap gesture
        private static int TAP_MAX_MILLISECONDS = 500;

        // Delta in time from touch down to determine if a gesture was a tap gesture
        private static int DOWN_MAX_MILLISECONDS = TAP_MAX_MILLISECONDS + 1;

        // Max delta for which the user can deviate from the tap point and still have the
        // tap processed...the user still might have thier finger on the device and we don't
        // want to miss the tap event just because they bumped the device a little
        private static double TAP_MAX_MOVEMENT = 25.0; // pixels

        // Record of the time the touch started
        private DateTime _touchDownTime;

        // Determine if the touch is moving or not
        private bool _hasMoved = false;

        // Press and hold gesturer timout
        private bool _isFinished = false;

        /// <summary>
        /// Static and shared by every tracker. Any code can set it to stop pending hold timers, and
        /// each new touch down clears it again.
        /// </summary>
        public static bool CancelAllHolds = false;

        private List<Point> points = new List<Point>();

        public event GestureFinishedEventHandler GestureFinished;

        public GestureTracker(FrameworkElement controlParam)
        {
            control = controlParam;
        }

        public void ProcessDown(Point location, StylusEventArgs args)
        {
            KineticBehavior.IsTouching = true;
            CancelAllHolds = false;
            _touchDownTime = DateTime.Now;
            _hasMoved = false;
            _isFinished = false;

            // The callback raises Hold only if the finger stayed within 25 pixels, no up has
            // finished the gesture, and nothing cancelled holds.
            UIHelper.SetTimeout(DOWN_MAX_MILLISECONDS,
                () => 
                {
                    if (!_hasMoved && !_isFinished && !CancelAllHolds)
                    {
                        _isFinished = true;
                        GestureFinished?.Invoke(new TouchGesture(GestureDirection.None, GestureType.Hold, control), args);
                    }
                }
            );

            points.Add(location);
        }

        public void ProcessMove(Point location, StylusEventArgs args)
        {
            points.Add(location);

            // Movement is measured from the first point, so drifting away and back still counts as
            // moved.
            if ((location - points[0]).Length > TAP_MAX_MOVEMENT)
            {
                _hasMoved = true;
            }
        }

        public void ProcessUp(Point location, StylusEventArgs args)
        {
            KineticBehavior.IsTouching = false;

            // When a hold has already fired, the up is swallowed so that no tap or swipe follows
            // it.
            if (_isFinished) // we are working on a tap and hold
            {
                args.Handled = true;
                return;
            }

            points.Add(location);    // add the point to the list of points

            GestureDirection gestureDirection = GestureDirection.None;
            GestureType gestureType = GestureType.None;
            
            // If the touch was never moved then we want to make sure that it wasn't a tap
            if (!_hasMoved) 
            {
                // Check to make sure that the time delta for the start to end of the gesture was within range
                if (_touchDownTime.AddMilliseconds(TAP_MAX_MILLISECONDS).CompareTo(DateTime.Now) > 0)
                {
                    gestureType = GestureType.Tap;
                }
            }
            else // the touch had movement so we will try and determine what the movement was
            {
                gestureDirection = GestureInterpreter.InterpretGesture(points);
                gestureType = GestureType.None;

                // determine if the gesture was a border gesture or not
                if (points.Count > 0)
                {
                    Point startPoint = points[0];
                    double height = control.ActualHeight;
                    double width = control.ActualWidth;
                    // Edge detection matches on the enum name, so compound directions such as
                    // LeftDown also count for both of their edges.
                    string direction = gestureDirection.ToString();

                    if (direction.Contains("Down") && startPoint.Y <= BORDER_WIDTH)
                    {
                        gestureType = GestureType.SwipeFromTop;
                    }
                    else if (direction.Contains("Up") && startPoint.Y >= height - BORDER_WIDTH)
                    {
                        gestureType = GestureType.SwipeFromBottom;
                    }
                    else if (direction.Contains("Right") && startPoint.X <= BORDER_WIDTH)
                    {
                        gestureType = GestureType.SwipeFromLeft;
                    }
                    else if (direction.Contains("Left") && startPoint.X >= width - BORDER_WIDTH)
                    {
                        gestureType = GestureType.SwipeFromRight;
                    }
                }
            }

            // Marks the gesture done so a pending hold timer will not fire after the up.
            _isFinished = true; // we have completed the gesture

            // fire the finish event so that other parties can utilize it!
            GestureFinished?.Invoke(new TouchGesture(gestureDirection, gestureType, control), args);
        }
    }
}
