// Stand-in for the host's split container (Yukar.Tool.Controls.SplitContainer), which can't be had
// here: the WinForms split container, usable by designer code as ISupportInitialize.
using System.ComponentModel;

namespace Yukar.Tool.Controls
{
    public class SplitContainer : System.Windows.Forms.SplitContainer, ISupportInitialize
    {
    }
}
