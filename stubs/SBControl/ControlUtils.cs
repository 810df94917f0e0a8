// Stand-in for the host's control helpers (namespace SBControl.Util), which can't be had here:
// highlight colours and a walk over every descendant control.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SBControl.Util
{
    public static class ControlUtils
    {
        public static Color DefaultHighlightForeColor => SystemColors.HighlightText;
        public static Color DefaultHighlightBackColor => SystemColors.Highlight;

        /// <summary>All descendants of the control, parents before their children.</summary>
        public static IEnumerable<Control> GetAllControlList(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (var d in GetAllControlList(c))
                    yield return d;
            }
        }
    }

    public static class HsvColor
    {
        /// <summary>
        /// Resets the colour adjustment used by owner-drawn highlights. The stand-in draws colours
        /// unadjusted, so it keeps no such state and there is nothing to reset.
        /// </summary>
        public static void ResetAdjustColorValueParam()
        {
        }
    }
}
