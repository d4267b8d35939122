/*
 * Holds one immutable message: display text, caption, type, options, and optional log text and
 * exception. The constructor defaults a missing type to Information, options to Ok, and the
 * caption to a translated word matching the type. For errors it also captures the call stack.
 * ToString joins every part that is set into one text, either plain or with Redmine markup, and
 * can append bug report info that is fetched lazily.
 */
using System;
using System.Text;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BugReporterDialoge;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;

namespace Daten
{
	public class ZephirMessage
	{
		/// <summary>
		/// Cache behind ErrorReportInfo; it is filled on the first read, and only for errors.
		/// </summary>
		private string errorReportInfo;

		public ZephirMessage(string AnzeigeNachricht = null, string AnzeigeÜberschrift = null, Exception LogException = null, string LogNachricht = null, MessageType Typ = null, MessageOptions Optionen = null)
		{
			this.AnzeigeNachricht = AnzeigeNachricht;
			this.AnzeigeÜberschrift = AnzeigeÜberschrift;
			this.LogException = LogException;
			this.LogNachricht = LogNachricht;
			this.Typ = Typ ?? MessageType.Information;
			this.Optionen = Optionen ?? MessageOptions.Ok;

			if (this.AnzeigeÜberschrift == null)
			{
				this.AnzeigeÜberschrift =
					this.Typ == MessageType.Error ? Sprachtools.S_Fehler :
					this.Typ == MessageType.Warning ? Sprachtools.S_Warnung :
					this.Typ == MessageType.Question ? Sprachtools.S_Frage : Sprachtools.S_Information;
			}
			
			
			
			if (this.Typ == MessageType.Error)
			{
				int ehebenen;
				// The stack is taken when the message is built, so it shows where the message was
				// created; non-error types leave ErrorStack null.
				ErrorStack = CodeHelper.GetStack(out ehebenen, false);
			}
		}

		public Exception LogException { get; }

		public MessageType Typ { get; }

		public MessageOptions Optionen { get; }

		public string AnzeigeÜberschrift { get; }

		public string AnzeigeNachricht { get; }

		public string ErrorReportInfo
		{
			get
			{
				// Fetched once per instance; for other types it stays null and ToString skips that
				// section.
				if (Typ == MessageType.Error && errorReportInfo == null)
					errorReportInfo = BugReporter.GetReportInfo();

				return errorReportInfo;
			}
		}

		public string ErrorStack { get; }

		public string LogNachricht { get; }



		/// <summary>
		/// Plain text, with report info included.
		/// </summary>
		public override string ToString()
		{
			return ToString(true, false);
		}

		public string ToString(bool FehlerReportInfoHinzufügen, bool RedmineSyntax = false)
		{
			StringBuilder sb = new StringBuilder();
			
			// With RedmineSyntax, headings are wrapped in ** and section bodies in ``` fenced
			// blocks; without it, all three markers are empty strings.
			string fett = RedmineSyntax ? "**" : string.Empty;
			string start = RedmineSyntax ? "```\r\n" : string.Empty;
			string ende = RedmineSyntax ? "\r\n```" : string.Empty;
			
			// The timestamp is the time of formatting in UTC, not the time the message was
			// created.
			sb.Append($"{fett}[{Typ.Bezeichnung.ToUpper()}]{fett}" + $" [UTC {DateTime.UtcNow:dd.MM.yy HH:mm:ss}]" + $" [{Optionen}]" + $" [{AnzeigeÜberschrift}]\r\n" +
					  $"{start}{AnzeigeNachricht ?? ("<keine Display-Message>")}{ende}");

			if (ErrorStack != null)
			{
				sb.Append($"\r\n{fett}ErrorStack:{fett}\r\n{start}");
				sb.Append(ErrorStack);
				sb.Append($"{ende}");
			}

			if (LogNachricht != null)
			{
				sb.Append($"\r\n{fett}LogMessage:{fett}\r\n{start}");
				sb.Append(LogNachricht);
				sb.Append($"{ende}");
			}

			if (LogException != null)
			{
				sb.Append($"\r\n{fett}LogException:{fett}\r\n{start}");
				sb.Append($"{ExceptionHelper.GetExceptionInfo(LogException)}");
				sb.Append($"{ende}");
			}

			// Reading ErrorReportInfo here triggers its lazy fetch for error messages.
			if (FehlerReportInfoHinzufügen && ErrorReportInfo != null)
			{
				sb.Append($"\r\n{fett}ErrorReportInfo:{fett}\r\n{start}");
				sb.Append(ErrorReportInfo);
				sb.Append($"{ende}");
			}

			return sb.ToString();
		}
	}
}
