/*
 * Reads answers from the proxy's named pipe and turns their binary payloads back into objects.
 * DecodePayload first lets the inherited decoder try the payload. Only when that reports failure
 * does it compare the type with the MAPI payload kinds and deserialize the bytes, using one shared
 * BinaryFormatter, into the matching structure.
 */
using System;
using System.Text;
using System.IO;
using Daten.Basis.IPC;
using System.Windows.Forms;
using Daten.Basis.NamedPipe;

namespace MapiSupport.Mapi
{
    public class MapiDecoder : NamedPipeSupportWrapper
    {
        public MapiDecoder(char TermSnd, char TermRcv) : base(TermSnd, TermRcv)
        {

        }
        protected override System.IO.Pipes.PipeStream Stream { get; init; }
        protected NamedPipeStreamBinary BinStream { get => binStream; set => binStream = value; }
        /// <summary>
        /// One formatter is shared by every instance because it is static.
        /// </summary>
        protected static readonly System.Runtime.Serialization.Formatters.Binary.BinaryFormatter BinFrmtr = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        /// <summary>
        /// Forwards to the inherited Read_Answer_Cmd, passing its out values and the logging flag
        /// through unchanged.
        /// </summary>
        protected Instruction Read_Answer(out byte PayloadType, out byte[] PayloadData, bool Logging) => Read_Answer_Cmd(out PayloadType, out PayloadData, Logging);
        /// <summary>
        /// Declared with new, so it hides the base method: a call made through a base-typed
        /// reference does not reach this version.
        /// </summary>
        protected new object DecodePayload(KVP PlType, byte[] PayLoad)
        {
            object Ergebnis;
            // The cast with as gives null when PlType does not derive from PayloadTypeBase.
            if (this.DecodePayload(PlType as PayloadTypeBase, PayLoad, out Ergebnis))
            {
                return Ergebnis;
            }

            // Types are compared by reference against the static PayloadTypeMAPI instances. The
            // first match deserializes the whole stream and casts it to its structure.
            MemoryStream memoryStream = new MemoryStream(PayLoad);
            if (PlType == PayloadTypeMAPI.Logon)
                return (STCT_LOGON)BinFrmtr.Deserialize(memoryStream);
            if (PlType == PayloadTypeMAPI.Recipient)
                return (STCT_RECIPIENT)BinFrmtr.Deserialize(memoryStream);
            if (PlType == PayloadTypeMAPI.Attachment)
                return (STCT_ATTACHMENT)BinFrmtr.Deserialize(memoryStream);
            if (PlType == PayloadTypeMAPI.Message)
                return (STCT_MESSAGE)BinFrmtr.Deserialize(memoryStream);
            if (PlType == PayloadTypeMAPI.Documents)
                return (STCT_DOCUMENTS)BinFrmtr.Deserialize(memoryStream);

            // Reached only when neither the base decoder nor any MAPI kind matched. The message
            // includes the type's ID.
            throw new ArgumentException($"Unknown payload-type: {PlType.ID}");
        }
    }
}
