using System;
using System.Text;
using System.IO;
using Daten.Basis.IPC;
using System.Windows.Forms;
using Daten.Basis.NamedPipe;

namespace MapiSupport.Mapi
{
    public class MapiDecoder : NamedPipeSupport
    {
        public MapiDecoder(char TermSnd, char TermRcv) : base(TermSnd, TermRcv, System.Text.Encoding.UTF8)
        {

        }
        protected new object DecodePayload(KVP PlType, byte[] PayLoad)
        {
            object Ergebnis;
            if (this.DecodePayload(PlType, PayLoad, out Ergebnis))
            {
                return Ergebnis;
            }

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

            throw new ArgumentException($"Unknown payload-type: {PlType.ID}");
        }
    }
}
