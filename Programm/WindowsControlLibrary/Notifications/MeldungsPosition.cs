/*
 * Enum-like set of four notification positions built on EnumWrapper. The private constructor keeps
 * other code from creating further instances.
 */
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.Notifications
{
    public class MeldungsPosition : EnumWrapper
    {
        private MeldungsPosition(int Val, string Bez)
            : base(Val, Bez, null)
        { }

        /// <summary>
        /// Each static field pairs a fixed integer value with a label translated once, when the
        /// static fields are initialized.
        /// </summary>
        public static readonly MeldungsPosition BottomRight = new MeldungsPosition(0, Sprachtools.Translate("Unten rechts"));
        public static readonly MeldungsPosition BottomLeft = new MeldungsPosition(1, Sprachtools.Translate("Unten links"));
        public static readonly MeldungsPosition TopRight = new MeldungsPosition(2, Sprachtools.Translate("Oben rechts"));
        public static readonly MeldungsPosition TopLeft = new MeldungsPosition(3, Sprachtools.Translate("Oben links"));
    }
}
