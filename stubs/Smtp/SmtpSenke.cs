// SMTP replacement (stand-in for the tenant's outgoing mail server): a small SMTP sink on 127.0.0.1
// that accepts every message (HELO/EHLO, MAIL, RCPT, DATA, RSET, NOOP, QUIT; no authentication, no
// TLS) and keeps it with its envelope, so that tests can read what the program sent.
// (netDumbster, the served package, rejects the recipients of Mono's SmtpClient.)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SmtpErsatz
{
    public class EmpfangeneMail
    {
        public string Absender;
        public List<string> Empfänger = new List<string>();
        public string Text;

        /// <summary>Erster Kopf dieses Namens (ohne Folgezeilen), sonst null.</summary>
        public string Kopf(string Name)
        {
            foreach (string zeile in Text.Split(new[] { "\r\n" }, StringSplitOptions.None))
            {
                if (zeile.Length == 0) break;
                if (zeile.StartsWith(Name + ":", StringComparison.OrdinalIgnoreCase))
                    return zeile.Substring(Name.Length + 1).Trim();
            }
            return null;
        }
    }

    public sealed class SmtpSenke : IDisposable
    {
        private TcpListener listener;
        private readonly Thread thread;
        public int Port { get; }
        public List<EmpfangeneMail> Mails { get; } = new List<EmpfangeneMail>();

        /// <summary>Lauscht auf einem freien Port unter 32768 (der Mandant nimmt als SMTP-Port höchstens 32767).</summary>
        public SmtpSenke()
        {
            var zufall = new Random();
            while (true)
            {
                listener = new TcpListener(IPAddress.Loopback, zufall.Next(20000, 32768));
                try { listener.Start(); break; }
                catch (SocketException) { }
            }
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            thread = new Thread(Annehmen) { IsBackground = true };
            thread.Start();
        }

        private void Annehmen()
        {
            try
            {
                while (true)
                    using (TcpClient client = listener.AcceptTcpClient())
                        Sitzung(client.GetStream());
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
            // Dispose während einer Sitzung: das nächste AcceptTcpClient findet den Listener gestoppt
            catch (InvalidOperationException) { }
        }

        private void Sitzung(NetworkStream stream)
        {
            var reader = new StreamReader(stream, Encoding.ASCII);
            var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
            writer.WriteLine("220 localhost SMTP-Ersatz");
            var mail = new EmpfangeneMail();
            string zeile;
            while ((zeile = reader.ReadLine()) != null)
            {
                string befehl = zeile.Length >= 4 ? zeile.Substring(0, 4).ToUpperInvariant() : zeile.ToUpperInvariant();
                switch (befehl)
                {
                    case "EHLO":
                    case "HELO":
                        writer.WriteLine("250 localhost");
                        break;
                    case "MAIL":
                        mail = new EmpfangeneMail { Absender = Adresse(zeile) };
                        writer.WriteLine("250 OK");
                        break;
                    case "RCPT":
                        mail.Empfänger.Add(Adresse(zeile));
                        writer.WriteLine("250 OK");
                        break;
                    // DATA is accepted even without an earlier MAIL or RCPT, which a standard SMTP
                    // server refuses with 503; here the message is then stored with a null sender
                    // and no recipients.
                    case "DATA":
                        writer.WriteLine("354 Ende mit <CRLF>.<CRLF>");
                        var text = new StringBuilder();
                        while ((zeile = reader.ReadLine()) != null && zeile != ".")
                            text.Append(zeile.StartsWith("..") ? zeile.Substring(1) : zeile).Append("\r\n");
                        mail.Text = text.ToString();
                        lock (Mails) Mails.Add(mail);
                        writer.WriteLine("250 OK");
                        break;
                    case "QUIT":
                        writer.WriteLine("221 Bye");
                        return;
                    case "RSET":
                        mail = new EmpfangeneMail();
                        writer.WriteLine("250 OK");
                        break;
                    default:
                        // Any other command, including unknown ones, gets 250 OK here, whereas an
                        // SMTP server following RFC 5321 answers an unrecognised command with a
                        // 500 reply.
                        writer.WriteLine("250 OK");
                        break;
                }
            }
        }

        private static string Adresse(string Zeile)
        {
            int a = Zeile.IndexOf('<'), b = Zeile.LastIndexOf('>');
            return a >= 0 && b > a ? Zeile.Substring(a + 1, b - a - 1) : Zeile.Substring(Zeile.IndexOf(':') + 1).Trim();
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
