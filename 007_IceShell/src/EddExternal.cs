/*
 * A COM-visible object handed to a browser as its scripting object, so page script can call
 * HandleClose and set ViewId; both reach the owning app's shell. ViewId stores
 * Shell.NewDiscoveryViewId, which the constructor clears, so the app's ShellApp must already be
 * set. HandleClose selects the current shell app's tile on the current bar first, so that
 * CloseCurrent then closes that tile.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace IceShell
{
    /// <summary>
    /// Callback methods class for view designer, see
    /// 
    /// http://msdn.microsoft.com/en-us/library/aa752156(v=vs.85).aspx
    /// 
    /// </summary>
    [ComVisible(true), 
    ClassInterface(ClassInterfaceType.None), 
    System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
    public class EddExternal 
    {        
        internal BaseApp _app;
        public bool HandlesClose = true;

        internal EddExternal(BaseApp app)
        {
            _app = app;
            //Reset on load
            _app.ShellApp.NewDiscoveryViewId = string.Empty;
        }

        public void HandleClose()
        {
            _app.ShellApp.CurrentBar.SelectTile(_app.ShellApp.CurrentShellApp.Key);
            _app.ShellApp.CurrentBar.CloseCurrent();
        }

        public string ViewId
        {
            set
            {
                _app.ShellApp.NewDiscoveryViewId = value;
            }
        }
    }
}
