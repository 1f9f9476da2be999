/*
 * Turns stylus events on one element into gesture events, keeping one GestureTracker per stylus
 * device id. Down, move and up events are routed to that device's tracker, which is created on
 * first lookup and subscribed once. After an up, the entry is removed so the next touch starts
 * over. Each finished gesture is raised on at most one of Swipe, Tap or Hold by its type, then
 * always on GestureFinished.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace IceShell.Apps.Controls.Touch
{
    /// <summary>
    /// Take input of touch events and return high level gestures...
    /// </summary>
    public class GestureTrackerManager
    {
        private readonly Dictionary<int, GestureTracker> gestureTrackerMap;
        private readonly FrameworkElement control;

        public event GestureFinishedEventHandler GestureFinished;

        public event GestureFinishedEventHandler Tap;

        public event GestureFinishedEventHandler Swipe;

        public event GestureFinishedEventHandler Hold;

        public GestureTrackerManager(FrameworkElement controlParam)
        {
            control = controlParam;
            gestureTrackerMap = new Dictionary<int, GestureTracker>();

            controlParam.StylusDown += new StylusDownEventHandler(Process_TouchDown);
            controlParam.StylusUp += new StylusEventHandler(Process_TouchUp);
            controlParam.StylusMove += new StylusEventHandler(Process_TouchMove);
        }

        public void Process_TouchDown(object sender, StylusEventArgs args)
        {
            Point location = args.GetPosition(control);
            // A down creates the device's tracker if it is absent; it stays in the map until the
            // matching up.
            GetGestureTracker(args.StylusDevice.Id).ProcessDown(location, args);
        }

        public void Process_TouchMove(object sender, StylusEventArgs args)
        {
            GestureTracker tracker = GetGestureTracker(args.StylusDevice.Id);

            if (tracker == null) return;

            Point location = args.GetPosition(control);
            tracker.ProcessMove(location, args);
        }

        public void Process_TouchUp(object sender, StylusEventArgs args)
        {
            Point location = args.GetPosition(control);
            GestureTracker tracker = GetGestureTracker(args.StylusDevice.Id);

            if (tracker == null) return;

            tracker.ProcessUp(location, args);

            // The next down on this device then gets a new tracker with an empty point list, since
            // a tracker only ever adds points.
            gestureTrackerMap.Remove(args.StylusDevice.Id);
        }

        private GestureTracker GetGestureTracker(int deviceId)
        {
            GestureTracker tracker = null;

            // 1. Get GestureTracker
            if (gestureTrackerMap.TryGetValue(deviceId, out tracker))
            {
                return tracker;
            }

            // 2. If doesn't exists, create and add it DpTouchMap
            if (tracker == null)
            {
                tracker = new GestureTracker(control);
                // The handler is attached only when the tracker is created, so each tracker
                // reports each finished gesture to this manager once.
                gestureTrackerMap.Add(deviceId, tracker);
                tracker.GestureFinished += new GestureFinishedEventHandler(GestureTracker_GestureFinished);
            }

            return tracker;
        }

        void GestureTracker_GestureFinished(TouchGesture gesture, StylusEventArgs args)
        {
            // Matches the SwipeFrom types by enum name. A movement that did not start inside a
            // border zone keeps type None and reaches only GestureFinished.
            if (gesture.Type.ToString().StartsWith("Swipe"))
            {
                Swipe?.Invoke(gesture, args);
            }
            else if (gesture.Type == GestureType.Tap)
            {
                Tap?.Invoke(gesture, args);
            }
            else if (gesture.Type == GestureType.Hold)
            {
                Hold?.Invoke(gesture, args);
            }

            GestureFinished?.Invoke(gesture, args);
        }
    }
}
