// Stand-in for the host's split container (Yukar.Tool.Controls.SplitContainer), which can't be had
// here: the WinForms split container, usable by designer code as ISupportInitialize. Mono adds
// Panel2 before Panel1, so Tab went from Panel2 back into Panel1; as on .NET, Panel1 comes first.
using System.ComponentModel;

namespace Yukar.Tool.Controls
{
    public class SplitContainer : System.Windows.Forms.SplitContainer, ISupportInitialize
    {
        public SplitContainer()
        {
            Panel1.TabIndex = 0;
            Panel2.TabIndex = 1;
        }
    }
}
