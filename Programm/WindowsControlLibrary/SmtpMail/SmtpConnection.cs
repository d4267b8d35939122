/*
 * Speaks SMTP directly over a TCP socket with an ASCII reader and writer. Open must run before
 * SendCommand, SendData or GetReply, and Close releases the streams and the socket. While Logging
 * is on, client lines are logged with "C:", server lines with "S:" and code-parse errors with
 * "E:".
 */
using System;
using System.Collections;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace WindowsControlLibrary.SmtpMail
{
	internal class SmtpConnection
	{
		private bool logging = true;
		private ArrayList log = new ArrayList();

		private TcpClient socket;
		private StreamReader reader;
		private StreamWriter writer;

		private bool connected;

		public bool Connected { get { return connected; } }
		public bool Logging { get { return logging; } set { logging = value; } }
		public ArrayList Log { get { return log;} }
		public string Log_Text
		{
			get
			{
				string text = "";
				foreach (string s in log)
				{
					// Each entry is followed by CRLF, so two entries give "C: a\r\nS: b\r\n".
					text += s + "\r\n";
				}
				return text;
			}
		}

		internal SmtpConnection()
		{
			socket = new TcpClient();
		}

		internal void Open(string host)
		{
			Open(host, 25);
		}

		internal void Open(string host, int port)
		{
			if (host == null || host.Trim().Length == 0 || port <= 0)
			{
				throw new ArgumentException("Invalid Argument found.");
			}

			socket.Connect(host, port);
			reader = new StreamReader(socket.GetStream(), Encoding.ASCII);
			writer = new StreamWriter(socket.GetStream(), Encoding.ASCII);

			connected = true;
		}


		internal void Close()
		{
			reader.Close();
			writer.Flush();
			writer.Close();
			reader = null;
			writer = null;
			socket.Close();
			connected = false;
		}

		internal void SendCommand(string cmd)
		{
			if (logging) log.Add("C: " + cmd);

			writer.WriteLine(cmd);
			writer.Flush();
		}

		/// <summary>
		/// Unlike SendCommand this does not flush, so the data stays buffered until the next
		/// SendCommand or Close.
		/// </summary>
		internal void SendData(char[] buf, int start, int length)
		{
			if (logging) log.Add("C: [DATA:" + length.ToString() + "]");
			writer.Write(buf, start, length);
		}

		/// <summary>
		/// Keeps reading while the fourth character is "-", which marks a continued reply. For
		/// example, "250-a" then "250 b" gives reply "250-a250 b\r\n" and code 250. An ended stream
		/// gives a null reply and code -1.
		/// </summary>
		internal void GetReply(out string reply, out int code)
		{
			string line = reader.ReadLine();

			if (logging) log.Add("S: " + line);

			reply = line;

			while (line != null && line.Substring(3,1).Equals("-"))
			{
				line = reader.ReadLine();

				if (line != null)
				{
					if (logging) log.Add("S: " + line);
					reply += line + "\r\n";
				}
			}

			code = (reply == null) ? -1 : int.Parse(reply.Substring(0,3));
		}

		/// <summary>
		/// Each line becomes a Reply holding its code and the text after the fourth character.
		/// Reading stops at a line whose fourth character is a space, and code is the last line's
		/// code; "250 OK" gives Code 250 and Text "OK".
		/// </summary>
		internal void GetReply(out ArrayList reply, out int code)
		{
			Reply r = new Reply();
			reply = new ArrayList();
			string line = reader.ReadLine();
			while (line != null)
			{
				if (logging) log.Add("S: " + line);

				r = new Reply();
				try
				{
					r.Code = Convert.ToInt32(line.Substring(0,3));
				}
				catch (Exception x)
				{
					if (logging) log.Add("E: " + x.Message);
					r.Code = -1;
				}
				r.Text = (line.Length > 4) ? line.Substring(4) : "";
				reply.Add(r);
				if (line.Length > 3 && line.Substring(3, 1).Equals(" "))
					break;
				line = reader.ReadLine();
			}
			code = (reply.Count == 0) ? -1 : r.Code;
		}
	}
}
