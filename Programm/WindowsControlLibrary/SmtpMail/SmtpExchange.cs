/*
 * Sends mail with System.Net.Mail through the SMTP server and port of the current Mandant. Logon
 * builds the SmtpClient and an empty MailMessage, which AddRecip and Attach fill and Send submits.
 * Both stay null until Logon and again after Logoff. Reset clears recipients, attachments and body
 * for the next message but keeps sender, subject, client and credentials. Send failures are
 * caught, and their message is returned by Error.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Text;
using WindowsControlLibrary.Mandanten;
using MapiSupport.Mapi;

namespace WindowsControlLibrary.SmtpMail
{
	internal class SmtpExchange : I_MAPI
	{
        private SmtpClient client = null;
        private MailMessage msg = null;

        private string username;
        private string password;
        private string errormsg;

        public bool AddRecip(string Name, string Addr, MAPIBase.RcpType Type)
        {
            // The MailAddress constructor throws for a malformed address, and that exception is
            // not caught here.
            var mailadress = new MailAddress(Addr, Name);
            if (Type == MAPIBase.RcpType.Originator)
            {
                msg.From = mailadress;
            }
            else
                if (Type == MAPIBase.RcpType.TO)
            {
                msg.To.Add(mailadress);
            }
            else if (Type == MAPIBase.RcpType.CC)
            {
                msg.CC.Add(mailadress);
            }
            else if (Type == MAPIBase.RcpType.BCC)
            {
                msg.Bcc.Add(mailadress);
            }
            else
            {
                return false;
            }

            return true;
        }

        public void Attach(string FilePath)
        {
            msg.Attachments.Add(new System.Net.Mail.Attachment(FilePath));
        }

        public string Error()
        {
            return errormsg;
        }

        public bool Logon(string UserProfile, string Password, IntPtr hwnd)
        {
            Mandant mandant = Mandant.Current;

            // server:port
            client = new SmtpClient(mandant.SMTP_Server, mandant.SMTP_Port);

            client.DeliveryMethod = SmtpDeliveryMethod.Network;

            username = UserProfile.Trim('\\');
            password = Password;

            client.UseDefaultCredentials = string.IsNullOrEmpty(username);

            if (!client.UseDefaultCredentials)
            {
                // Benutzername ggf. als Domäne\Benutzer
                int pos = username.IndexOf('\\');
                if (pos == -1)
                {
                    client.Credentials = new NetworkCredential(username, password);
                }
                else
                {
                    client.Credentials = new NetworkCredential(username.Remove(0, pos + 1), password, username.Substring(0, pos));
                }
            }

            msg = new MailMessage();
            return true;
        }
        
        public bool Logoff()
        {
            this.msg = null;
            this.client = null;

            return true;
        }

        public bool Send(string Subject, string Body, int Priority)
        {
            bool result = true;

            try
            {
                // Only 1 and 2 map to Low; every other value, 4 and 5 included, gives Normal.
                switch (Priority)
                {
                    case 1:
                    case 2:
                        msg.Priority = MailPriority.Low;
                        break;
                    case 4:
                    case 5:
                        msg.Priority = MailPriority.Normal;
                        break;
                    default:
                        msg.Priority = MailPriority.Normal;
                        break;
                }

                msg.Subject = Subject;
                msg.SubjectEncoding = Encoding.Default;
                msg.IsBodyHtml = true;                

                msg.Body = Body;
                msg.BodyEncoding = Encoding.Default;

                client.Send(msg);
            }
            catch (Exception exc)
            {
                // Any exception, including a null client or message before Logon, becomes a false
                // result with its message stored for Error.
                result = false;
                errormsg = exc.Message;
            }

            return result;
        }
        
        public bool SendDocuments(string Files)
        {
            return false;
        }
        
        public void Reset()
		{
			// Without a prior Logon there is no message and nothing is cleared.
			if (msg != null)
			{
                msg.To.Clear();
                msg.CC.Clear();
                msg.Bcc.Clear();
                msg.Attachments.Clear();

                msg.Priority = MailPriority.Normal;
                
                msg.Body = null;
			}
		}
	}
}
