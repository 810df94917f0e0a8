/*
 * Groups the nested types for the effect edit panel: a property kind enum, a copy record, a
 * bit-flag enum for copy contents and a property index enum with a trailing count.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using Yukar.Common;
using Yukar.Common.Resource;
using Yukar.Engine;

namespace EffectEditorPlugin {
	public partial class EffectEditPanel : Yukar.Tool.EditPanel {

        enum PropType {
            PROP_NONE,
            PROP_NODE,
            PROP_FLASH,
            PROP_SE,
            PROP_PROPERTIES,
        };

        /// <summary>
        /// Pairs a byte buffer with a CopyFlag value and three integer positions.
        /// </summary>
        internal class CopyInfo {
            public CopyFlag copyFlag;
            public byte[] buf;
            public int tmpRow;
            public int tmpColumn;
            public int tmpFrame;
        }
        /// <summary>
        /// Each member is a separate bit, so values combine with bitwise OR; for example FRAME | SE
        /// is 0x09, and NONE is zero with no bit set.
        /// </summary>
        [Flags]
        public enum CopyFlag : int {
            NONE            = 0x00,
            FRAME           = 0x01,
            SCREEN_FLASH    = 0x02,
            TARGET_FLASH    = 0x04,
            SE              = 0x08,
            NODE            = 0x10,
            KEYFRAME        = 0x20,
            LAYER           = 0x40,
            MASK            = 0x80,
        }

        enum PropertyIndex {
            Color,
            Location,
            Scale,
            Rotate,
            Image,
            /// <summary>
            /// Count comes after the last real entry, so its value, 5, equals the number of entries
            /// before it.
            /// </summary>
            Count
        }
    }
}
