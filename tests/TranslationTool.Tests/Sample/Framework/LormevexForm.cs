// Test data: the client framework's form base class, as far as the sample form needs it. It lies
// outside the sample project folder, so the translation tool compiles it in but does not translate it.
using System.Windows.Forms;

namespace Ice.Lib.Framework
{
    public class LormevexForm : Form
    {
    }
}
