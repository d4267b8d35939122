/*
 * Defines a fixed set of button layouts for a message, each pairing MessageBoxButtons with the
 * button that is pre-selected. It is built on EnumWrapper with an ID and a label. Because the
 * constructor is private, only the static instances exist. Von goes the other way and finds the
 * instance for a given MessageBox combination.
 */
using System.Windows.Forms;
using WindowsControlLibrary.Base;

namespace Daten
{
    /// <summary>
    /// Die Schaltflächen einer Nachricht und welche davon vorbelegt ist.
    /// </summary>
    public class MessageOptions : EnumWrapper
    {
        /// <summary>
        /// Paired entries such as OkCancel and CancelOk share the same button set and differ only
        /// in the default: Button2 pre-selects the second button of that set.
        /// </summary>
        public static readonly MessageOptions Ok = new MessageOptions(0, "OK", MessageBoxButtons.OK, MessageBoxDefaultButton.Button1);
        public static readonly MessageOptions OkCancel = new MessageOptions(1, "OK/Abbrechen", MessageBoxButtons.OKCancel, MessageBoxDefaultButton.Button1);
        public static readonly MessageOptions CancelOk = new MessageOptions(2, "Abbrechen/OK", MessageBoxButtons.OKCancel, MessageBoxDefaultButton.Button2);
        public static readonly MessageOptions YesNo = new MessageOptions(3, "Ja/Nein", MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button1);
        public static readonly MessageOptions NoYes = new MessageOptions(4, "Nein/Ja", MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button2);
        public static readonly MessageOptions YesNoCancel = new MessageOptions(5, "Ja/Nein/Abbrechen", MessageBoxButtons.YesNoCancel, MessageBoxDefaultButton.Button1);
        public static readonly MessageOptions NoYesCancel = new MessageOptions(6, "Nein/Ja/Abbrechen", MessageBoxButtons.YesNoCancel, MessageBoxDefaultButton.Button2);
        public static readonly MessageOptions CancelYesNo = new MessageOptions(7, "Abbrechen/Ja/Nein", MessageBoxButtons.YesNoCancel, MessageBoxDefaultButton.Button3);
        public static readonly MessageOptions RetryCancel = new MessageOptions(8, "Wiederholen/Abbrechen", MessageBoxButtons.RetryCancel, MessageBoxDefaultButton.Button1);

        /// <summary>Die Vorgabe: nur OK.</summary>
        public static readonly MessageOptions Default = Ok;

        /// <summary>
        /// Both values are fixed at construction and exposed as get-only properties.
        /// </summary>
        private MessageOptions(int ID, string Bezeichnung, MessageBoxButtons Schaltflächen, MessageBoxDefaultButton Standard) : base(ID, Bezeichnung)
        {
            this.Schaltflächen = Schaltflächen;
            this.Standard = Standard;
        }

        public MessageBoxButtons Schaltflächen { get; }

        public MessageBoxDefaultButton Standard { get; }

        /// <summary>
        /// Die Optionen zu den Schaltflächen einer MessageBox (für die _OBSOLETE-Aufrufe).
        /// </summary>
        public static MessageOptions Von(MessageBoxButtons Schaltflächen, MessageBoxDefaultButton Standard = MessageBoxDefaultButton.Button1)
        {
            // The first pass requires both the buttons and the default button to match; for
            // example, (YesNoCancel, Button3) gives CancelYesNo.
            foreach (var o in GetValues<MessageOptions>())
                if (o.Schaltflächen == Schaltflächen && o.Standard == Standard)
                    return o;
            // The second pass ignores the default button, so (OKCancel, Button3) gives whichever
            // OKCancel instance GetValues yields first.
            foreach (var o in GetValues<MessageOptions>())
                if (o.Schaltflächen == Schaltflächen)
                    return o;
            // A button set with no instance, such as AbortRetryIgnore, falls back to Ok.
            return Ok;
        }
    }
}
