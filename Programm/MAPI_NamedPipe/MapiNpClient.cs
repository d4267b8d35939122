/*
 * Drives the client side of a named-pipe MAPI session. It answers the server's greeting, then
 * sends logon, recipients, attachments and the message or document list as serialized structures,
 * each tagged with a PayloadTypeMAPI code. Every request goes through Send_Cmd_Stat and stores the
 * returned status in errorcode, which ErrorCode exposes afterwards. A bit in statusFlags records
 * each step that succeeded; the Logon and Logoff bits decide whether Logon first logs off and
 * whether Logoff sends anything at all.
 */
using Daten.Basis.IPC;
using Daten.Basis.IPC.IO;
using Daten.Basis.NamedPipe;
using MapiSupport.Mapi;
using System.IO;
using System.Text;

namespace MAPI_NamedPipe
{
   public class MapiNpClient : MapiDecoder
   {
      /// <summary>
      /// One bit per completed step, so several can be set at once; Logon resets them all to 0 when
      /// it starts over after an earlier logon.
      /// </summary>
      [System.Flags]
      public enum StatusFlags
      { Hello = 0x01, Logon = 0x02, Originator = 0x04, TO = 0x08, CC = 0x10, BCC = 0x20, Body = 0x40, Attachment = 0x80, Logoff = 0x100 };

      /// <summary>
      /// Holds the status of the most recent request; it starts as OK, so ErrorCode reads OK before
      /// any call.
      /// </summary>
      private KVP errorcode = NamedPipe_KVP.Status.OK;
      private string protoVersion = "";
      private StatusFlags statusFlags = 0;
      /// <summary>
      /// Reading a static field of StatusMAPI makes that class run its static initializers and
      /// build its status instances once this type is initialized.
      /// </summary>
      static MapiNpClient()
      {
         var v = StatusMAPI.NoMessages;    // Only for static constructor
      }

      readonly System.IO.Pipes.NamedPipeClientStream pipeClient;

      /// <summary>
      /// Instance constructor.
      /// </summary>
      /// <param name="PipeClient"> An indefinite duplex <see cref="System.IO.Pipes.NamedPipeClientStream"/> stream.</param>
      public MapiNpClient(System.IO.Pipes.NamedPipeClientStream PipeClient) : base('«', '»')
      {
         pipeClient = PipeClient;
         BinStream = new NamedPipeStreamBinary(PipeClient);
      }
      //***************************************************************
      /// <summary>
      /// Wait for Hello, check the protocol and answer with Hello.
      /// </summary>
      /// <returns>
      /// -1: Protocol incompatibility
      ///  0: Otherwise
      /// </returns>
      public int Handshake()
      {
         protoVersion = null;
         byte pb; byte[] Payload;     // Pass through variable

         // Answers are read one after another; any command other than Hello or Exit is ignored and
         // the loop reads again until one of those two arrives.
         do
         {
            string Command = Read_Answer(out pb, out Payload, NamedPipeSupport.Logging)?.C_Command?.Value;

            var Pb = PayloadTypeMAPI.Convert(pb);
            if (Command == MapiCmd.Hello.Value)
            { // Now there is a «PROT» and «version» KVP
               // The payload is split on '»'. The element after "PROT" is the version, and the ++i
               // moves past it so that value is not itself tested as a key.
               string[] Par = DecodePayloadAsString(Pb, Payload).Split('»');
               for (int i = 0; i < Par.Length; i++)
                  if (Par[i] == "PROT")
                     if (NamedPipeSupport.CheckProtocol(Par[++i], out _))
                     { // Wrong protocol
                        return -1;
                     }

               // The reply text carries the second comma-separated part of the assembly full name,
               // which is its " Version=..." element.
               errorcode = Send_Cmd_Stat(new Instruction(MapiCmd.Hello),
                  "from ZEPHIR Avenue (" + System.Reflection.Assembly.GetExecutingAssembly().FullName.Split(',')[1] + " )",
                  NamedPipeSupport.Logging);
               if (errorcode != NamedPipe_KVP.Status.OK)     // Not OK
                  break;

               // Hello is flagged only after the reply was accepted. A failed reply leaves the
               // flag clear but still returns 0, so the status must be read from ErrorCode.
               statusFlags |= StatusFlags.Hello;
               break;
            }

            if (Command == MapiCmd.Exit.Value)
               break;
         } while (true);
         return 0;
      }
      //***************************************************************
      public KVP Logon(string User, string Password)
      {
         // A second Logon first closes the running session and clears every flag. Example: Logon
         // succeeds, then Logoff sets the Logoff bit. A further Logon sees the Logon bit still set
         // and calls Logoff, which returns OK at once because the Logoff bit is set. The flags
         // then reset to 0, so the next Logoff sends again.
         if ((statusFlags & StatusFlags.Logon) == StatusFlags.Logon)
         {
            Logoff();
            statusFlags = 0;
         }

         STCT_LOGON logon = new STCT_LOGON
         { UserProfile = User, Password = Password, Hwnd = System.IntPtr.Zero };
         bool ok = false;
         using (MemoryStream ms = new MemoryStream())
         {
            BinFrmtr.Serialize(ms, logon);
            Instruction instr = new Instruction(MapiCmd.Logon);
            // Tags the serialized bytes with code 13, which PayloadTypeMAPI.Convert maps back to
            // Logon.
            instr.SetParamsPayload_PB(ms.ToArray(), PayloadTypeMAPI.Logon);
            errorcode = Send_Cmd_Stat(instr, NamedPipeSupport.Logging);
            ok = errorcode == NamedPipe_KVP.Status.OK;
         }

         // errorcode holds the status of this logon.
         if (ok)
            statusFlags |= StatusFlags.Logon;

         return errorcode;
      }
      //***************************************************************
      public KVP Logoff()
      {
         // A repeated Logoff after a successful one returns OK without using the pipe; the bit is
         // cleared only by Logon's reset.
         if ((statusFlags & StatusFlags.Logoff) == StatusFlags.Logoff)
            return NamedPipe_KVP.Status.OK;
         errorcode = Send_Cmd_Stat(new Instruction(MapiCmd.Logoff), null, NamedPipeSupport.Logging);
         if (errorcode == NamedPipe_KVP.Status.OK)
            statusFlags |= StatusFlags.Logoff;

         return errorcode;
      }
      //***************************************************************
      public KVP AddRecipient(string Name, string Addr, MAPIBase.RcpType Type)
      {
         STCT_RECIPIENT recipient = new STCT_RECIPIENT
         { Name = Name, Addr = Addr, Type = Type };
         using (MemoryStream ms = new MemoryStream())
         {
            BinFrmtr.Serialize(ms, recipient);
            Instruction instr = new Instruction(MapiCmd.AddRecipient);
            instr.SetParamsPayload_PB(ms.ToArray(), PayloadTypeMAPI.Recipient);
            errorcode = Send_Cmd_Stat(instr, NamedPipeSupport.Logging);
         }
         // A flag is set only when the request succeeded, and only for the four recipient kinds
         // listed; any other type sets none.
         if (errorcode == NamedPipe_KVP.Status.OK)
            switch (Type)
            {
               case MAPIBase.RcpType.Originator: statusFlags |= StatusFlags.Originator; break;
               case MAPIBase.RcpType.TO: statusFlags |= StatusFlags.TO; break;
               case MAPIBase.RcpType.CC: statusFlags |= StatusFlags.CC; break;
               case MAPIBase.RcpType.BCC: statusFlags |= StatusFlags.BCC; break;
            }
         return errorcode;
      }
      //***************************************************************
      /// <summary>
      /// Add File as attachment
      /// </summary>
      /// <param name="Filename">Full path + File name; No <see cref="MapiCmd"/> or <see cref="KVP"/></param>
      /// <returns>NamedPipe_KVP.Status</returns>
      public KVP AttachFile(string Filename)
      {
         STCT_ATTACHMENT attachment = new STCT_ATTACHMENT
         { Filename = Filename };
         using (MemoryStream ms = new MemoryStream())
         {
            BinFrmtr.Serialize(ms, attachment);
            Instruction instr = new Instruction(MapiCmd.AddAttachment);
            instr.SetParamsPayload_PB(ms.ToArray(), PayloadTypeMAPI.Attachment);
            errorcode = Send_Cmd_Stat(instr, NamedPipeSupport.Logging);
         }
         if (errorcode == NamedPipe_KVP.Status.OK)
            statusFlags |= StatusFlags.Attachment;
         return errorcode;
      }
      //***************************************************************
      /// <param name="Priority"> 0: Low Priority
      ///	                        1: Normal Priority
      ///	                        2: High Priority
      /// </param>
      public KVP SendMessage(string Subject, string Body, int Priority)
      {
         STCT_MESSAGE mail = new STCT_MESSAGE
         { Priority = Priority, Subject = Subject, Body = Body };
         using (MemoryStream ms = new MemoryStream())
         {
            BinFrmtr.Serialize(ms, mail);
            Instruction instr = new Instruction(MapiCmd.SendMessage);
            instr.SetParamsPayload_PB(ms.ToArray(), PayloadTypeMAPI.Message);
            errorcode = Send_Cmd_Stat(instr, NamedPipeSupport.Logging);
         }
         // SendMessage and SendDocuments both set the Body bit, so the flags cannot tell which of
         // the two succeeded.
         if (errorcode == NamedPipe_KVP.Status.OK)
            statusFlags |= StatusFlags.Body;
         return errorcode;
      }
      //***************************************************************
      //***************************************************************
      public KVP SendDocuments(string Files)
      {
         // Files holds several paths in one string, such as "a.pdf;b.pdf", and Separator states
         // that they are split on ';'.
         STCT_DOCUMENTS documents = new STCT_DOCUMENTS
         { Files = Files, Separator = ';' };

         using (MemoryStream ms = new MemoryStream())
         {
            BinFrmtr.Serialize(ms, documents);
            Instruction instr = new Instruction(MapiCmd.SendDocuments);
            instr.SetParamsPayload_PB(ms.ToArray(), PayloadTypeMAPI.Documents);
            errorcode = Send_Cmd_Stat(instr, NamedPipeSupport.Logging);
         }

         if (errorcode == NamedPipe_KVP.Status.OK)
            statusFlags |= StatusFlags.Body;
         return errorcode;
      }

      /// <summary>
      /// True from a successful Logon until Logon's next reset; Logoff sets its own bit and leaves
      /// this one set.
      /// </summary>
      public bool IsLoggedOn { get => (statusFlags & StatusFlags.Logon) == StatusFlags.Logon; }
      public KVP ErrorCode { get => errorcode; }
   }
}
