/*
 * Maps the one-byte payload type codes of MAPI pipe messages to shared singleton objects, and
 * defines the fixed set of MAPI status codes as key/text pairs. PayloadTypeMAPI adds the codes 13
 * to 17 on top of PayloadTypeBase. Its Convert turns a received byte back into the matching
 * instance and hands any other byte to the base class. StatusMAPI can only be constructed inside
 * itself, so its 28 static fields, keyed 1 to 28, are the complete set of its instances.
 */
using Daten.Basis.IPC;

namespace Daten.Basis.NamedPipe
{
   [MAPI_DataTypeIPCAttribute]
   public class PayloadTypeMAPI : PayloadTypeBase
   {
      const int baseVal = 10;
      /// <summary>
      /// These values double as case labels in Convert, which switches on a byte, so each must stay
      /// within 0 to 255 or the switch no longer compiles.
      /// </summary>
      const int iLogon = 13;
      const int iRecipient = 14;
      const int iAttachment = 15;
      const int iMessage = 16;
      const int iDocuments = 17;

      /// <summary>
      /// Instance Constructor
      /// </summary>
      /// <param name="ID">Command code (1 Byte).</param>
      /// <param name="Bezeichnung">Command code as Text.</param>
      public PayloadTypeMAPI(int ID, string Bezeichnung) : base(ID, Bezeichnung)
      {
      }

      /// <summary>
      /// Each code has exactly one instance, created when the type is initialized, and Convert
      /// returns these same objects, so a received type can be compared by reference with, for
      /// example, PayloadTypeMAPI.Logon.
      /// </summary>
      public static readonly PayloadTypeMAPI Logon = new PayloadTypeMAPI(iLogon, "Logon");
      public static readonly PayloadTypeMAPI Recipient = new PayloadTypeMAPI(iRecipient, "Recipient");
      public static readonly PayloadTypeMAPI Attachment = new PayloadTypeMAPI(iAttachment, "Attachment");
      public static readonly PayloadTypeMAPI Message = new PayloadTypeMAPI(iMessage, "Message");
      public static readonly PayloadTypeMAPI Documents = new PayloadTypeMAPI(iDocuments, "Documents");

      /// <summary>
      /// Returns the shared instance for a wire byte. For example, Value 16 matches iMessage and
      /// yields Message, while Value 5 matches none of 13 to 17 and is resolved by
      /// PayloadTypeBase.Convert, so the base mapping is consulted only for bytes outside 13 to 17.
      /// </summary>
      public static PayloadTypeBase Convert(byte Value)
      {
         PayloadTypeBase Return;

         switch (Value)
         {
            case iLogon:
               Return = Logon;
               break;
            case iRecipient:
               Return = Recipient;
               break;
            case iAttachment:
               Return = Attachment;
               break;
            case iMessage:
               Return = Message;
               break;
            case iDocuments:
               Return = Documents;
               break;

            default:
               Return = PayloadTypeBase.Convert(Value);
               break;
         }

         return Return;
      }
   }

   //*********************************************************************
   //***** M A P I   S T A T U S *****************************************
   //*********************************************************************

   [MAPI_StatusIPCAttribute]
   public class StatusMAPI : KVP
   {
      /// <summary>
      /// The constructor is private and passes null as the third KVP argument, so no code outside
      /// this class can add statuses beyond those listed below.
      /// </summary>
      private StatusMAPI(int Key, string Value) : base(Key, Value, null)
      {
      }

      /// <summary>
      /// Keys run consecutively from 1 to 28, one per failure kind, each paired with its display
      /// text.
      /// </summary>
      public static readonly StatusMAPI UserAbort = new StatusMAPI(1, "User abort");
      public static readonly StatusMAPI GeneralMapiFailure = new StatusMAPI(2, "General MAPI failure");
      public static readonly StatusMAPI MapiLoginFailure = new StatusMAPI(3, "MAPI login failure");
      public static readonly StatusMAPI DiskFull = new StatusMAPI(4, "Disk full");
      public static readonly StatusMAPI InsufficientMemory = new StatusMAPI(5, "Insufficient memory");
      public static readonly StatusMAPI AccessDenied = new StatusMAPI(6, "Access denied");
      public static readonly StatusMAPI Unknown = new StatusMAPI(7, "-unknown-");
      public static readonly StatusMAPI TooManySessions = new StatusMAPI(8, "Too many sessions");
      public static readonly StatusMAPI TooManyFilesWereSpecified = new StatusMAPI(9, "Too many files were specified");
      public static readonly StatusMAPI TooManyRecipientsWereSpecified = new StatusMAPI(10, "Too many recipients were specified");
      public static readonly StatusMAPI SpecifiedAttachmentWasNotFound = new StatusMAPI(11, "A specified attachment was not found");
      public static readonly StatusMAPI AttachmentOpenFailure = new StatusMAPI(12, "Attachment open failure");
      public static readonly StatusMAPI AttachmentWriteFailure = new StatusMAPI(13, "Attachment write failure");
      public static readonly StatusMAPI UnknownRecipient = new StatusMAPI(14, "Unknown recipient");
      public static readonly StatusMAPI BadRecipientType = new StatusMAPI(15, "Bad recipient type");
      public static readonly StatusMAPI NoMessages = new StatusMAPI(16, "No messages");
      public static readonly StatusMAPI InvalidMessage = new StatusMAPI(17, "Invalid message");
      public static readonly StatusMAPI TextTooLarge = new StatusMAPI(18, "Text too large");
      public static readonly StatusMAPI InvalidSession = new StatusMAPI(19, "Invalid session");
      public static readonly StatusMAPI TypeNotSupported = new StatusMAPI(20, "Type not supported");
      public static readonly StatusMAPI RecipientWasSpecifiedAmbiguously = new StatusMAPI(21, "A recipient was specified ambiguously");
      public static readonly StatusMAPI MessageInUse = new StatusMAPI(22, "Message in use]");
      public static readonly StatusMAPI NetworkFailure = new StatusMAPI(23, "Network failure");
      public static readonly StatusMAPI InvalidEditFields = new StatusMAPI(24, "Invalid edit fields");
      public static readonly StatusMAPI InvalidRecipients = new StatusMAPI(25, "Invalid recipients");
      public static readonly StatusMAPI NotSupported = new StatusMAPI(26, "Not supported");
      public static readonly StatusMAPI UnicodeNotSupported = new StatusMAPI(27, "Unicode not supported");
      public static readonly StatusMAPI AttachmentTooLarge = new StatusMAPI(28, "Attachment too large");
   }

}
