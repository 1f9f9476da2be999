using System;
using System.Collections.Generic;
using System.Windows;

namespace IceShell.Apps.Controls.Touch
{
    /// <summary>
    /// Turns a recorded stroke into a direction. Screen Y grows downward, so up means the end point
    /// has a smaller Y than the start.
    /// </summary>
    public class GestureInterpreter
    {
        private const int MINIMUM_GESTURE_PIXELS = 10;

        /// <summary>
        /// Interpret gesture takes a list of points and returns a gesture direction constant.
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        public static GestureDirection InterpretGesture(List<Point> points)
        {
            GestureDirection interpretation = GestureDirection.None;
            // Needs at least one point. An empty list throws here, and a single point gives zero
            // deltas and so None.
            Point startingPoint = points[0];
            Point endPoint = points[points.Count - 1];
            // Deltas are start minus end, so a positive deltaX means a leftward move and a
            // positive deltaY an upward one.
            double deltaX = startingPoint.X - endPoint.X;
            double deltaY = startingPoint.Y - endPoint.Y;
            bool up = false, right = false, down = false, left = false;

            // Check for Y Movement
            if (Math.Abs(deltaY) > MINIMUM_GESTURE_PIXELS)
            {
                up = deltaY > 0;
                down = !up;
            }
            
            // check for X movement
            if (Math.Abs(deltaX) > MINIMUM_GESTURE_PIXELS)
            {
                left = deltaX > 0;
                right = !left;
            }

            // There are positive movements on multiple axes so lets see if we have
            //  a gesture that is a multiple axis gesture or not
            if ((up || down) && (left || right))
            {
                // If the offset between the y and x are too dramatic then we only take
                //  one direction or the other
                if (Math.Abs(deltaX) > Math.Abs(deltaY))
                {
                    // A ratio above 7 counts as a straight horizontal line. For example dx 80 and
                    // dy 10 gives 8, so the up or down part is dropped. Both deltas exceed 10
                    // here, so the division is never by zero.
                    if(Math.Abs(deltaX)/Math.Abs(deltaY)  > 7)
                    {
                        up = down = false;
                    }
                }
                else
                {
                    // The same test for the other axis: dy 75 and dx 10 gives 7.5, so the stroke
                    // is treated as purely vertical.
                    if(Math.Abs(deltaY)/Math.Abs(deltaX) > 7)
                    {
                        right = left = false;
                    }
                }
            }

            interpretation = GestureDirection.None;

            // Now determine the direction
            if (up || down) // Vertical Movement
            {
                // Only strokes with both axes over the threshold and a ratio of 7 or less reach
                // the compound interpreter.
                if (right || left) // Check for a compound gesture
                {
                    // There is a horizontal and vertical movement
                    interpretation = InterpretCompoundGesture(points, up, down, right, left);
                }
                else //   Otherwise it is just a veritcal movement
                {
                    if (up) interpretation = GestureDirection.Up;
                    else interpretation = GestureDirection.Down;
                }
            }
            else if (right || left) // Horizontal movement 
            {
                if (right) interpretation = GestureDirection.Right;
                else interpretation = GestureDirection.Left;
            }

            return interpretation;
        }

        /// <summary>
        /// Interpret the results of a multi dimensional gesture.
        /// </summary>
        /// <param name="points"></param>
        /// <param name="up"></param>
        /// <param name="down"></param>
        /// <param name="right"></param>
        /// <param name="left"></param>
        /// <returns></returns>
        private static GestureDirection InterpretCompoundGesture(List<Point> points, bool up, bool down, bool right, bool left)
        {
            GestureDirection interpretation = GestureDirection.None;
            int numAbove = 0, numBelow = 0;

            // Let's determine which way is dominant by taking a frames per point pass
            //   on the points list
            Point startingPoint = points[0];
            Point endPoint = points[points.Count - 1];

            foreach (Point p in points)
            {
                // on the point (x,y)
                // noting that the 2nd coordinate of the pair is in a weird direction
                double yCoord = (p.X - startingPoint.X) * (startingPoint.Y - endPoint.Y) / (startingPoint.X - endPoint.X) + startingPoint.Y;

                // A larger Y is lower on the screen. Points on the chord count as below, so a tie
                // picks the second name in each pair below.
                if (p.Y > yCoord) numAbove++;
                else numBelow++;
            }

            // Return the right enumeration for the direction that has the most points
            if (up)
            {
                if (right)
                {
                    // Up and right with most points below the chord means the stroke went right
                    // first and then up, giving RightUp.
                    if (numAbove > numBelow)
                    {
                        interpretation = GestureDirection.RightUp;
                    }
                    else
                    {
                        interpretation = GestureDirection.UpRight;
                    }
                }
                else
                {
                    if (numAbove > numBelow)
                    {
                        interpretation = GestureDirection.LeftUp;
                    }
                    else
                    {
                        interpretation = GestureDirection.UpLeft;
                    }
                }
            }
            else if (down)
            {
                if (right)
                {
                    // For a downward stroke most points below the chord means it went down first,
                    // so the name order flips compared with the up case.
                    if (numAbove > numBelow)
                    {
                        interpretation = GestureDirection.DownRight;
                    }
                    else
                    {
                        interpretation = GestureDirection.RightDown;
                    }
                }
                else
                {
                    if (numAbove > numBelow)
                    {
                        interpretation = GestureDirection.DownLeft;
                    }
                    else
                    {
                        interpretation = GestureDirection.LeftDown;
                    }
                }
            }
            return interpretation;
        }
    }
}
