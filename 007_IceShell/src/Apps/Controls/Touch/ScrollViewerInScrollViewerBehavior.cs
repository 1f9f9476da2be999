using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Input.Manipulations;
using System.Windows.Interactivity;


namespace IceShell.Apps.Controls.Touch
{
    /// <summary>
    /// When scrollviewer is in a scrollviewer, inner scrollviewer will accept scrolling and deny bubbling to the parent if it is possible to scroll.
    /// 
    /// This behavior allows scrolling on parent scrollviewer when inner cannot be scrolled.
    /// </summary>
    public class ScrollViewerInScrollViewerBehavior : Behavior<ScrollViewer>
    {
        /// <summary>
        /// Both values default to 30, in degrees and in device-independent pixels respectively.
        /// </summary>
        public static readonly DependencyProperty SensitivityAngleProperty = DependencyProperty.Register("SensitivityAngle", typeof(double), typeof(ScrollViewerInScrollViewerBehavior), new PropertyMetadata(30d));
        public static readonly DependencyProperty SensitivityDistanceProperty = DependencyProperty.Register("SensitivityDistance", typeof(double), typeof(ScrollViewerInScrollViewerBehavior), new PropertyMetadata(30d));

        /// <summary>
        /// The minimum angle allowed in scrolling direction
        /// </summary>
        public double SensitivityAngle
        {
            get { return (double)GetValue(SensitivityAngleProperty); }
            set { SetValue(SensitivityAngleProperty, value); }
        }

        /// <summary>
        /// The minimum scroll distance before disallowing a switch
        /// </summary>
        public double SensitivityDistance
        {
            get { return (double)GetValue(SensitivityDistanceProperty); }
            set { SetValue(SensitivityDistanceProperty, value); }
        }

        private ManipulationProcessor2D _manipulationProcessor;
        private ScrollViewer _parentScrollViewer;
        private PanningMode _originalPanningMode;
        private TouchDevice _currentTouchDevice;

        /// <summary>
        /// We need preview touch events to handle since the scrollviewer won't propagate.
        /// We then map the touch manipulators to the manipulation processor for changing direction
        /// </summary>
        protected override void OnAttached()
        {
            // We handle delta events for determining when to give up control the the parent scrollviewer.
            // We handle PreviewTouch events for handling maniplation with the manipulation processor.
            // The extra event handler for touch preview up is used to manage process.
            _manipulationProcessor = new ManipulationProcessor2D(Manipulations2D.TranslateX | Manipulations2D.TranslateY | Manipulations2D.Scale);
            _manipulationProcessor.Delta += ManipulationProcessor_Delta;

            // The panning mode is captured once at attach time and is restored on every touch up
            // in the parent.
            _originalPanningMode = AssociatedObject.PanningMode;
            AssociatedObject.PreviewTouchDown += ScrollViewerTouchHandler;
            AssociatedObject.PreviewTouchMove += ScrollViewerTouchHandler;
            AssociatedObject.PreviewTouchUp += ScrollViewerTouchHandler;
        }

        /// <summary>
        /// Handle preview events and change scrolling behavior to accomodate the parent scrollviewer
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollViewerTouchHandler(object sender, TouchEventArgs e)
        {
            KineticBehavior.IsTouching = true;
            _currentTouchDevice = e.TouchDevice;
            List<Manipulator2D> manipulators = new List<Manipulator2D>();
            // All touches currently over the viewer are fed in on each event, so the processor
            // always sees the full set of contacts.
            foreach (TouchDevice Device in AssociatedObject.TouchesOver)
            {
                Point touchPoint = Device.GetTouchPoint(AssociatedObject).Position;
                manipulators.Add(new Manipulator2D(Device.Id, (float)touchPoint.X, (float)touchPoint.Y));
            }
            // The manipulation processor expects timestamps in 100-nanosecond ticks, which is the
            // unit DateTime.Ticks uses.
            _manipulationProcessor.ProcessManipulators(DateTime.UtcNow.Ticks, manipulators);
            KineticBehavior.IsTouching = false;
        }

        /// <summary>
        /// On every delta we need to determine if we should capture touch or not.  This handler determines
        /// wether or not to give the touch to the parent scrollviewer.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ManipulationProcessor_Delta(object sender, Manipulation2DDeltaEventArgs e)
        {
            // Lazily look up the parent scrollviewer and attach necessary event handlers for restoring
            // default behaviors and maintaining control.
            if (_parentScrollViewer == null)
            {
                _parentScrollViewer = UIHelper.FindVisualParent<ScrollViewer>(AssociatedObject);

                if (_parentScrollViewer != null)
                {
                    _parentScrollViewer.PreviewTouchUp += Scrollviewer_PreviewContactUp;
                }
            }

            if (_parentScrollViewer == null)
            {
                return;
            }

            // Any expansion change, as from a multi-finger gesture, hands control to the parent
            // straight away.
            if(e.Delta.ExpansionX != 0)
            {
                GiveControlToParentScrollViewer();
                return;
            }

            // Determine the distance in the length of the manipulation and if it exceeds our sensitivity then we will give control.
            Vector distance = new Vector(e.Cumulative.TranslationX, e.Cumulative.TranslationY);
            // Strokes shorter than 10 pixels leave control where it is, so small jitters do not
            // switch scrolling.
            if(Math.Abs(distance.Length) < 10)  // Give a tiny delay to allow for unintentional touches
            {
                return;
            }


            // When the inner viewer has nothing to scroll on either axis, the parent always takes
            // over.
            if (AssociatedObject.ScrollableHeight <= 0 && AssociatedObject.ScrollableWidth <= 0)
            {
                GiveControlToParentScrollViewer();
                return;
            }

            // Once the stroke passes the sensitivity distance, the inner viewer keeps it. The
            // manipulation ends so no later switch can happen.
            if (distance.Length >= SensitivityDistance)
            {
                _manipulationProcessor.CompleteManipulation(DateTime.UtcNow.Ticks);
                return;
            }

            // Atan2 is called as (X, Y), so 0 degrees points along +Y and 90 degrees is sideways.
            // The absolute value folds this into the range 0 to 180.
            double angle = Math.Abs(Math.Atan2(e.Cumulative.TranslationX, e.Cumulative.TranslationY) * 180 / Math.PI);


            if (AssociatedObject.PanningMode == PanningMode.VerticalOnly)
            {
                // A vertical-only viewer gives up strokes that are mostly sideways, within
                // SensitivityAngle of 90 degrees.
                if (angle >= 90 - SensitivityAngle && angle <= 90 + SensitivityAngle)
                {
                    GiveControlToParentScrollViewer();
                    return;
                }
            }
            else if (AssociatedObject.PanningMode == PanningMode.HorizontalOnly)
            {
                // A horizontal-only viewer gives up strokes near the Y axis, using the angle
                // measured from +Y.
                if (e.Cumulative.TranslationX < 0)
                {
                    if (180 - angle < SensitivityAngle || angle <= SensitivityAngle)
                    {
                        GiveControlToParentScrollViewer();
                    }
                }
                else
                {
                    if (angle <= SensitivityAngle || 180 - angle < SensitivityAngle)
                    {
                        GiveControlToParentScrollViewer();
                    }
                }
            }
        }

        /// <summary>
        /// Complete the manipulation and give the control back to the parent scrollviewer
        /// </summary>
        private void GiveControlToParentScrollViewer()
        {
            // The parent captures the touch before the manipulation ends, so later moves go to the
            // parent.
            _parentScrollViewer.CaptureTouch(_currentTouchDevice);
            _manipulationProcessor.CompleteManipulation(DateTime.UtcNow.Ticks);
        }

        /// <summary>
        /// When we detect the touch is no longer over the scrollviewer heirarchy then we restore things to their default.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Scrollviewer_PreviewContactUp(object sender, TouchEventArgs e)
        {
            // Runs on each touch up in the parent and returns capture of any touches still over
            // this viewer to it.
            AssociatedObject.PanningMode = _originalPanningMode;
            AssociatedObject.TouchesOver.ToList().ForEach(deviceToCapture => AssociatedObject.CaptureTouch(deviceToCapture));
        }

        /// <summary>
        /// Remove all the events that we attached to the associated object and the parent object because the 
        /// behavior has been deattached.
        /// </summary>
        protected override void OnDetaching()
        {
            AssociatedObject.PreviewTouchDown -= ScrollViewerTouchHandler;
            AssociatedObject.PreviewTouchMove -= ScrollViewerTouchHandler;
            AssociatedObject.PreviewTouchUp -= ScrollViewerTouchHandler;

            if (_parentScrollViewer != null)
            {
                _parentScrollViewer.PreviewTouchUp -= Scrollviewer_PreviewContactUp;
                _parentScrollViewer = null;
            }

            // The processor is set to null after detaching, so a touch event arriving after this
            // would throw.
            _manipulationProcessor.Delta -= ManipulationProcessor_Delta;
            _manipulationProcessor = null;

            base.OnDetaching();
        }


    }
}
