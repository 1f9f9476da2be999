/*
 * A tile control that turns both a left mouse button release and a touch tap from its gesture
 * tracker into one Click call, which raises ItemClick with the original input event. Its
 * IClickableObject answers are fixed: it is never draggable and never reports an inner scroller.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using IceShell.Apps.Controls.Touch;

namespace IceShell.Apps.Controls {
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers")]
    public class ClickableControl : BaseTile, IClickableObject {

        GestureTrackerManager _gestureMgr;

        /// <summary>
        /// Points the default style key at this type, so a style keyed by ClickableControl is used
        /// rather than the base tile's.
        /// </summary>
        static ClickableControl() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ClickableControl), new FrameworkPropertyMetadata(typeof(ClickableControl)));
        }

        public ClickableControl()
            : base() {
            this.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(ClickableControl_Click);
            _gestureMgr = new GestureTrackerManager(this);
            _gestureMgr.Tap += new GestureFinishedEventHandler(ClickableControl_Tap);
        }

        private void ClickableControl_Tap(object sender, InputEventArgs e) {
            this.Click(e);
        }

        private void ClickableControl_Click(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            this.Click(e);
        }


        public event InputEventHandler ItemClick;

        #region IClickableObject Members

        /// <summary>
        /// Both the mouse and the tap paths end here; with no subscribers the event is simply
        /// dropped.
        /// </summary>
        public void Click(InputEventArgs e) {
            if (ItemClick != null) {
                ItemClick(this, e);
            }
        }

        public bool IsDraggable() {
            return false;
        }


        public bool HasInnerScroller() {
            return false;
        }

        public bool IsInnerScroller(System.Windows.Controls.ScrollViewer scroller) {
            return false;
        }
        #endregion
    }
}
