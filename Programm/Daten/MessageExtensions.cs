/*
 * Converts in both directions between the program's MessageOption, MessageOptions and MessageType
 * and the Windows Forms DialogResult, MessageBoxButtons, MessageBoxDefaultButton and
 * MessageBoxIcon. Callers can therefore work with the program's own types and still show a
 * MessageBox. Every conversion falls back to a fixed value instead of throwing.
 */
using System.Windows.Forms;

namespace Daten
{
    /// <summary>
    /// Umrechnung zwischen den Nachrichten-Typen und denen der Windows-Forms-MessageBox.
    /// </summary>
    public static class MessageExtensions
    {
        /// <summary>
        /// Maps the seven results that have a counterpart one to one; anything else, such as
        /// DialogResult.None, becomes MessageOption.None.
        /// </summary>
        public static MessageOption ZuNachrichtOption(this DialogResult Ergebnis)
        {
            switch (Ergebnis)
            {
                case DialogResult.OK: return MessageOption.OK;
                case DialogResult.Cancel: return MessageOption.Cancel;
                case DialogResult.Abort: return MessageOption.Abort;
                case DialogResult.Retry: return MessageOption.Retry;
                case DialogResult.Ignore: return MessageOption.Ignore;
                case DialogResult.Yes: return MessageOption.Yes;
                case DialogResult.No: return MessageOption.No;
                default: return MessageOption.None;
            }
        }

        /// <summary>
        /// The reverse of ZuNachrichtOption; an option without a counterpart gives
        /// DialogResult.None.
        /// </summary>
        public static DialogResult ZuDialogErgebnis(this MessageOption Option)
        {
            switch (Option)
            {
                case MessageOption.OK: return DialogResult.OK;
                case MessageOption.Cancel: return DialogResult.Cancel;
                case MessageOption.Abort: return DialogResult.Abort;
                case MessageOption.Retry: return DialogResult.Retry;
                case MessageOption.Ignore: return DialogResult.Ignore;
                case MessageOption.Yes: return DialogResult.Yes;
                case MessageOption.No: return DialogResult.No;
                default: return DialogResult.None;
            }
        }

        /// <summary>
        /// A null counts as MessageOptions.Ok, so passing null gives MessageBoxButtons.OK.
        /// </summary>
        public static MessageBoxButtons ZuNachrichtBoxButtons(this MessageOptions Optionen)
            => (Optionen ?? MessageOptions.Ok).Schaltflächen;

        /// <summary>
        /// The same null rule applies: a null gives Button1, the default button of Ok.
        /// </summary>
        public static MessageBoxDefaultButton ZuNachrichtBoxStandardButton(this MessageOptions Optionen)
            => (Optionen ?? MessageOptions.Ok).Standard;

        /// <summary>
        /// Only Error, Warning and Question are kept; every other type shows the Information icon.
        /// </summary>
        public static MessageBoxIcon ZuNachrichtBoxIcon(this MessageType Typ)
        {
            if (Typ == MessageType.Error) return MessageBoxIcon.Error;
            if (Typ == MessageType.Warning) return MessageBoxIcon.Warning;
            if (Typ == MessageType.Question) return MessageBoxIcon.Question;
            return MessageBoxIcon.Information;
        }

        /// <summary>
        /// Hand and Stop share the value of Error, and Exclamation shares the value of Warning, so
        /// they map the same way; None and Asterisk end up as Information.
        /// </summary>
        public static MessageType ZuNachrichtTyp(this MessageBoxIcon Symbol)
        {
            switch (Symbol)
            {
                case MessageBoxIcon.Error: return MessageType.Error;
                case MessageBoxIcon.Warning: return MessageType.Warning;
                case MessageBoxIcon.Question: return MessageType.Question;
                default: return MessageType.Information;
            }
        }
    }
}
