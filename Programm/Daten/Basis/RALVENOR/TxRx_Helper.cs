using System;
using System.Collections.Generic;
using System.IO;
using Daten.Basis.IPC;

namespace Daten.Basis.RALVENOR
{
    /// <summary>
    /// Basis der Datensätze, die als Listen in Blöcken übertragen werden. Ein Block: Int32 Index des
    /// nächsten Datensatzes (-1 am Ende), Int32 Anzahl, je Datensatz Int32 Länge und die Bytes.
    /// </summary>
    public abstract class TxRx_Helper<T> : Protocol_Base, IHeaderProperties where T : TxRx_Helper<T>
    {
        System.Text.Encoding IHeaderProperties.encoding { get => encoding; set => encoding = value; }

        public static byte[] EncodeBlock(IList<T> Records, int Start, int Anzahl)
        {
            using var ms = new MemoryStream();
            var bw = new BinaryWriter(ms);
            int ende = Start + Anzahl;
            bw.Write(ende < Records.Count ? ende : -1);
            bw.Write(Anzahl);
            for (int i = Start; i < ende; i++)
            {
                byte[] ba = Records[i].Serialize(false);
                bw.Write(ba.Length);
                bw.Write(ba);
            }
            return ms.ToArray();
        }

        /// <summary>
        /// Schickt die Liste in Blöcken zu höchstens MaxPerBlock Datensätzen: ein einzelner Block als SendData,
        /// mehrere als SendDataFragment … SendDataLastFrgmnt; jeder Block wird von der Gegenseite quittiert.
        /// </summary>
        public static bool SendRecords(Instruction Instruction, NamedPipeSupportWrapper Wrapper, List<T> Records, int MaxPerBlock)
        {
            try
            {
                if (MaxPerBlock < 1) MaxPerBlock = 1;
                int start = 0;
                do
                {
                    int anzahl = Math.Min(MaxPerBlock, Records.Count - start);
                    bool letzter = start + anzahl >= Records.Count;
                    KVP art = start == 0 && letzter ? IpcStatus.SendData : letzter ? IpcStatus.SendDataLastFrgmnt : IpcStatus.SendDataFragment;
                    Instruction block = Instruction.Next(art);
                    block.SetParamsPayload_PB(EncodeBlock(Records, start, anzahl));
                    if (Wrapper.Send_Cmd_Stat(block, out string _, Wrapper.Logging) != NamedPipe_KVP.Status.OK) return false;
                    start += anzahl;
                } while (start < Records.Count);
                return true;
            }
            catch (Exception ex)
            {
                NamedPipeSupport.Catch_Method(nameof(SendRecords), ex);
                return false;
            }
        }
    }
}
