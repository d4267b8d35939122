/*
 * Static logging sinks: an append-mode UTF-8 file opened by InitDateiLog and closed by
 * SchließeDateiLog, inserts into the messageLog and perflog tables, a timestamped file on the
 * desktop, and the Windows Application event log. Each write method catches its own exceptions,
 * reports them through VerweisManager.SendeAusnahme and returns false; it returns true on success.
 * ObjektGleich compares values recursively and appends each difference to a log string.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using Daten;
using DatabaseLibrary.Tools;
using Tools;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Misc;

namespace DatabaseLibrary.Misc
	{
	public static class LogHelper
		{
		/// <summary>
		/// Null until InitDateiLog succeeds and again after SchließeDateiLog.
		/// </summary>
		public static StreamWriter LogSchreiber { get; private set; }

		public static EventLog EventLog { get; set; }

		public static bool FügeHinzuDateiLog(string Eintrag)
			{
			try
				{
				// Without an open, writable stream it returns false without reporting anything;
				// each entry is flushed immediately.
				if (LogSchreiber != null && LogSchreiber.BaseStream != null && LogSchreiber.BaseStream.CanWrite)
					{
					LogSchreiber.WriteLine(Eintrag);
					LogSchreiber.Flush();
					return true;
					}
				}
			catch (Exception er)
				{
				VerweisManager.SendeAusnahme(er);
				}
			return false;
			}

		public static bool FügeHinzuDatenbankLog(ZephirMessage Nachricht)
			{
			try
				{
				// The check looks at User.Current's connection, but the insert itself goes through
				// DbConnection.Current.
				if (User.Current?.Datenbankverbindung == null)
					throw new Exception("Es liegt noch keine Datenbankverbindung vor.");

				Measure.WithOmit(() =>
				  {
				  DbConnection.Current.EnableExceptions();
				  // The application column stores a service type ID negated and a package ID
				  // positive, 0 if neither exists; service type 3 is stored as -3.
				  DbConnection.Current.InsertValues_ID("messageLog", new Parameter
					  (@"eZephirAnwendung", CurrentAnwendung.ZephirServiceTyp != null ? -CurrentAnwendung.ZephirServiceTyp.ID :
					  CurrentAnwendung.ZephirPaket != null ? CurrentAnwendung.ZephirPaket.ID : 0),
					  new Parameter("eMessageType", Nachricht.Typ), new Parameter("eMessageOptions", Nachricht.Optionen),
					  new Parameter("aDisplayMessage", Nachricht.AnzeigeNachricht), new Parameter("aDisplayCaption", Nachricht.AnzeigeÜberschrift),
					  new Parameter("aLogMessage", Nachricht.LogNachricht + (Nachricht.ErrorStack != null ? ("\r\nErrorStack: " + Nachricht.ErrorStack) : null) + (Nachricht.ErrorReportInfo != null ? ("\r\nErrorReportInfo:\r\n" + Nachricht.ErrorReportInfo) : null)),
					  new Parameter("aLogException", WindowsControlLibrary.Misc.ExceptionHelper.GetExceptionInfo(Nachricht.LogException)),
					  new Parameter("UserID", User.Current.ID));
				  });
				return true;
				}
			catch (Exception er)
				{
				VerweisManager.SendeAusnahme(er, "DatabaseLog nach 'messageLog' fehlgeschlagen. Ursprüngliche Message:\n" + Nachricht?.ToString());
				return false;
				}
			}

		public static bool FügeHinzuDatenbankLog(GlobalGroup Gruppe, string UnterGruppe, DateTime Datum, string aText, string aZeichen1, string aZeichen2)
			{
			try
				{
				if (User.Current?.Datenbankverbindung == null)
					throw new Exception("Es liegt noch keine Datenbankverbindung vor.");

				Measure.WithOmit(() =>
				{
				DbConnection.Current.EnableExceptions();
				// eGroup is the numeric group value plus "_" and the subgroup: group 4 with
				// subgroup "X" gives "4_X", with no subgroup just "4".
				DbConnection.Current.InsertValues_ID(Fenvito.Dal.Schema.Tables.Perflog.TableName,
				new Parameter(Fenvito.Dal.Schema.Tables.Perflog.UserID, User.Current.ID),
				new Parameter("eGroup", (int)Gruppe + (UnterGruppe != null ? "_" + UnterGruppe : null)),
				new Parameter(Fenvito.Dal.Schema.Tables.Perflog.dateZeitstempel, Datum),
				new Parameter(Fenvito.Dal.Schema.Tables.Perflog.aText, aText),
				new Parameter(Fenvito.Dal.Schema.Tables.Perflog.aSpare1, aZeichen1),
				new Parameter(Fenvito.Dal.Schema.Tables.Perflog.aSpare2, aZeichen2),
				new Parameter("Milliseconds", Datum.Millisecond));
				});
				return true;
				}
			catch (Exception er)
				{
				VerweisManager.SendeAusnahme(er, "DatabaseLog nach 'perflog' fehlgeschlagen. Ursprüngliche Message:\n" + aText);
				return false;
				}
			}

		public static bool FügeHinzuDesktopDatei(ZephirMessage Nachricht)
			{
			try
				{
				// Colons are replaced because they are not allowed in Windows file names; the rest
				// of the timestamp follows the current culture.
				string DateiName = $"ZEPHIR-Message {DateTime.Now.ToString().Replace(":", "-")}.log";
				using (StreamWriter sw = File.CreateText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), DateiName)))
					sw.WriteLine(Nachricht.ToString());
				return true;
				}
			catch (Exception er)
				{
				VerweisManager.SendeAusnahme(er, "Erstellung der Desktop-Datei fehlgeschlagen. Ursprüngliche Message:\n" + (Nachricht?.ToString()));
				return false;
				}
			}

		public static bool FügeHinzuWindowsEvent(string Nachricht, EventLogEntryType Typ, bool ErstelleEventLogWennNichtDa = true)
			{
			try
				{
				if (EventLog == null)
					{
					// Created lazily on the Application log with source ".NET Runtime" and kept
					// for later calls; with the flag false and no log yet, nothing is written.
					if (ErstelleEventLogWennNichtDa) EventLog = new EventLog("Application") { Source = ".NET Runtime" };
					else return false;
					}

				EventLog.WriteEntry(Nachricht, Typ);
				return true;
				}
			catch (Exception er)
				{
				VerweisManager.SendeAusnahme(er, "Windows-EventLog fehlgeschlagen. Ursprüngliche Message:\n" + (Nachricht?.ToString()));
				return false;
				}
			}

		/// <summary>
		/// Error and Warning map to the matching entry types; every other message type is written
		/// as Information.
		/// </summary>
		public static bool FügeHinzuWindowsEvent(ZephirMessage Nachricht, bool ErstelleEventLogWennNichtDa = true)
			=> FügeHinzuWindowsEvent(Nachricht.ToString(), Nachricht.Typ == MessageType.Error ? EventLogEntryType.Error :
				Nachricht.Typ == MessageType.Warning ? EventLogEntryType.Warning : EventLogEntryType.Information, ErstelleEventLogWennNichtDa);

		public static void InitDateiLog(string DateiPfad)
			{
			// A null path, or a directory that does not exist, including the empty directory of a
			// bare file name, throws; otherwise the file is opened for appending.
			if (DateiPfad != null && Directory.Exists(Path.GetDirectoryName(DateiPfad)))
				LogSchreiber = new StreamWriter(DateiPfad, true, System.Text.Encoding.UTF8, 1024);
			else
				throw new Exception("Verzeichnis existiert nicht.");
			}

		/// <summary>
		/// Lists are compared position by position, recursing with Level+1. All elements are
		/// compared even after a mismatch, so every difference is logged. Other values use the
		/// cached value's Equals. For List&lt;int&gt; [1,2] against [1,3] the log gains "
		/// #L0.0|List`1:2 #V1.1|Int32:2|Int32:3".
		/// </summary>
		public static bool ObjektGleich(object vGeCached, object vNeu, ref string Log, int Level = 0, int Index = 0)
			{
			if (vGeCached is IList a && vNeu is IList b)
				{
				if (a.Count != b.Count)
					{
					Log += $" #C{Level}.{Index}|{a.GetType().Name}:{a.Count}|{b.GetType().Name}:{b.Count}";
					return false;
					}
				Log += $" #L{Level}.{Index}|{a.GetType().Name}:{a.Count}";
				var isGleich = true;
				for (int i = 0; i < a.Count; i++)
					if (!ObjektGleich(a[i], b[i], ref Log, Level + 1, i)) isGleich = false;
				return isGleich;
				}
			else if (vGeCached == null && vNeu == null)
				return true;
			else if (vGeCached != null && vGeCached.Equals(vNeu))
				return true;

			Log += $" #V{Level}.{Index}|{(vGeCached?.GetType().Name ?? "nullType")}:{vGeCached}|{(vNeu?.GetType().Name ?? "nullType")}:{vNeu}";
			return false;
			}

		public static void SchließeDateiLog()
			{
			try
				{
				// Close errors are swallowed; if Close throws, LogSchreiber keeps its old
				// reference.
				LogSchreiber?.Close();
				LogSchreiber = null;
				}
			catch { }
			}
		}
	}
