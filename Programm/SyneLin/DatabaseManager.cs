/*
 * Generates, runs and manages MySQL scripts for tenant (Mandant) databases: backups, exports and
 * dumps, database upgrades, rebuilding grants, and creating or deleting tenants. CreateScript
 * writes a header, then appends script parts produced by the Add* helpers, some of which capture
 * mysqldump output. RunScript parses that header back, opens connections, runs the file through
 * mysql.exe (RunMysqlScript) and then refreshes the tenant list. DbUpdate can call CreateScript
 * for a backup first and, if a later step fails, RunScript to restore it. Every step reports
 * progress through the shared progress dialog and asks the user through message dialogs.
 */
using DatabaseLibrary;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Linq;
using System.Threading;
using WindowsControlLibrary.Mandanten;
using CallaTia.Basis;
using Tools;
using Tools.Database;
using Tools.Security;
using UpdateLibrary;
using Daten;
using WindowsControlLibrary.Benutzerverwaltung;
using Logik;
using Daten.Wartung.MandantenWartung;
using Daten.Basis.Adminstuff;
using Daten.Basis.Formulare;
using Tools.ProcessHelper;
using static Tools.ZephirPaket;

namespace SyneLin
{
	/// <summary>
	/// Holds the tenant list and the progress dialog given to the constructor. Every public
	/// operation uses both: the admin settings on the tenant list supply the backup, package and
	/// binary folders. The only other state is a fallback password that is asked for at most once
	/// per instance.
	/// </summary>
	public class DatabaseManager
	{
		private MandantenListe mandantenListe;
		private IProgressDialog progressManager;

		/// <summary>
		/// Password used for application users that have no existing MySQL account.
		/// CreateGrantsForUser fills it on first need, from a dialog or, if that returns null, from
		/// random bytes. It is kept for the life of this instance, so one prompt covers every user
		/// in a run.
		/// </summary>
		private String fallbackZephirPassword;

		#region Instanz

		public DatabaseManager(IProgressDialog ProgressManager, MandantenListe mandantenListe)
		{
			this.progressManager = ProgressManager;
			this.mandantenListe = mandantenListe;
		}

		#endregion Instanz

		#region Scriptfile erstellen

		/// <summary>
		/// Erstellt ein Datenbank-Skript bzw. ein Export oder Backup aus der Datenbank des ausgewählten Mandanten,
		/// um es mit mysqldump und mysql lokal durchzuführen.
		/// </summary>
		/// <param name="MeSource">Mandant, der als Basis des Backups oder Exports fungieren soll.</param>
		/// <param name="Backup">True, wenn ein Backup gemacht werden soll, False, wenn ein Export gemacht werden soll.</param>
		/// <returns>Gibt True bei Erfolg zurück, im Fehlerfall wird eine Exception geworfen oder False bei Abbruch.</returns>
		public bool CreateScript(MandantEntry MeSource, bool Backup = false, string FilePath = null)
		{
			ScriptType scriptType;
			HashSet<ScriptPart> scriptParts;
			MandantEntry meTarget = null;
			string exportZephirPassword = null;

			using (progressManager.UseIndefinit("Skript wird vorbereitet"))
			{
				// A backup goes back into the same tenant, so the source doubles as the target and
				// the script carries every part.
				if (Backup)
				{
					scriptType = ScriptType.Backup;
					meTarget = MeSource;
					scriptParts = new HashSet<ScriptPart>()
					{
						ScriptPart.CreateDatabase,
						ScriptPart.DumpStructure,
						ScriptPart.DumpData,
						ScriptPart.Grants,
						ScriptPart.MandantEntry
					};
				}
				else
				{
					// The dialog supplies the target tenant and the password for regenerated
					// accounts. Returning false means the user cancelled, and the method reports
					// that as false rather than throwing.
					if (!Daten.VerweisManager.Instanz.ShowNeuerMandantDialog("Mandant exportieren...", MeSource, out meTarget, out exportZephirPassword, true, false)) return false;

					// With no target, only structure and data are written. The script then has no
					// CREATE DATABASE, grants or tenant entry and is typed as a dump, which
					// RunScript later completes for whatever target is picked on import.
					if (meTarget == null)
					{
						scriptType = ScriptType.Dump;
						scriptParts = new HashSet<ScriptPart>()
						{
							ScriptPart.DumpStructure,
							ScriptPart.DumpData,
						};
					}
					else
					{
						scriptType = ScriptType.Export;
						scriptParts = new HashSet<ScriptPart>()
						{
							ScriptPart.CreateDatabase,
							ScriptPart.DumpStructure,
							ScriptPart.DumpData,
							ScriptPart.Grants,
							ScriptPart.MandantEntry
						};
					}
				}
			}

			using (progressManager.UseIndefinit(scriptType.Bezeichnung + "-Skript wird generiert"))
			{
				// One timestamp feeds both the file name and the TIME header line, so the two
				// always match.
				var now = DateTime.Now;
				var created = false;

				// The source connection opened here is shared by both dump passes and by
				// AddGrants. AddGrants closes it itself.
				if (!MeSource.VerifyDatabase(out DbConnectionRaw dbcSource, false, true))
				{
					return false;
				}

				try
				{
					if (String.IsNullOrEmpty(FilePath))
					{
						var filePath = mandantenListe.AdminEinstellungen.BackupDirectory;
						// The default name has the form "<database>@<host>(<port>) ~ <version with
						// dashes> ~ <yyyyMMdd-HHmmss><extension>", built from the target if there
						// is one, else the source. RunScript later searches for backups with the
						// pattern "<database>@*<extension>".
						filePath += "\\" + $"{(meTarget ?? MeSource).Datenbank}@{(meTarget ?? MeSource).Host}({(meTarget ?? MeSource).Port}) ~ {MeSource.DatenbankVersion.Format(false, '-')} ~ {now:yyyyMMdd-HHmmss}{scriptType.Dateiendung}";
						FilePath = filePath;
					}
					// The existence check comes before created is set, so the catch block deletes
					// only a file this call started writing, never one that was already there.
					if (File.Exists(FilePath)) throw new Exception($"Die Skript-Datei '{FilePath}' existiert bereits.");
					created = true;

					//Datei generieren
					CreateFile(sw =>
					{
						sw.WriteLine("-- ZEPHIR-Database Script");
						sw.WriteLine("-- ****************************************");
						sw.WriteLine("-- VERSION=1.0");
						sw.WriteLine($"-- TIME={now:yyyyMMdd-HHmmss}");
						sw.WriteLine($"-- TYPE={scriptType.Key}");
						sw.WriteLine($"-- PARTS={String.Join("|", scriptParts.Select(s => s.Key))}");
						sw.WriteLine($"-- DB-VERSION={MeSource.DatenbankVersion.Format(false, '.')}");
						// Six quoted fields separated by ';' must remain; characters that would
						// break splitting are replaced. In TARGET the same characters are
						// replaced as in SOURCE.
						sw.WriteLine($"-- SOURCE=\"{MeSource.Host}\";\"{MeSource.Port}\";\"{MeSource.Interface.ToString()}\";\"{MeSource.Datenbank}\";\"{MeSource.Bezeichnung?.Replace(';', ' ').Replace('"', ' ').Replace('\n', ' ').Replace("\r", "")}\";\"{MeSource.Beschreibung?.Replace(';', ' ').Replace('"', ' ').Replace('\n', ' ').Replace("\r", "")}\"");
						if (meTarget != null) sw.WriteLine($"-- TARGET=\"{meTarget.Host}\";\"{meTarget.Port}\";\"{meTarget.Interface.ToString()}\";\"{meTarget.Datenbank}\";\"{meTarget.Bezeichnung?.Replace(';', ' ').Replace('"', ' ').Replace('\n', ' ').Replace("\r", "")}\";\"{meTarget.Beschreibung?.Replace(';', ' ').Replace('"', ' ').Replace('\n', ' ').Replace("\r", "")}\"");
						else sw.WriteLine($"-- TARGET=UNKNOWN");

						// The CreateDatabase, Grants and MandantEntry parts all need a target. For
						// a dump the target is null, so these blocks are skipped even if the part
						// were listed.
						if (scriptParts.Contains(ScriptPart.CreateDatabase) && meTarget != null)
						{
							AddCreateDatabase(sw, meTarget);
						}
						if (scriptParts.Contains(ScriptPart.DumpStructure))
						{
							// Structure is dumped before data because the data pass runs mysqldump
							// with --no-create-info and relies on the tables created by the
							// preceding statements.
							AddDump(sw, MeSource, dbcSource, FilePath, ScriptPart.DumpStructure);
						}
						if (scriptParts.Contains(ScriptPart.DumpData))
						{
							AddDump(sw, MeSource, dbcSource, FilePath, ScriptPart.DumpData);
						}
						if (scriptParts.Contains(ScriptPart.Grants) && meTarget != null)
						{
							// Grants must come after both dump passes, because AddGrants closes
							// dbcSource when it finishes. The grants keep existing accounts only
							// for a backup. For an export the chosen password is passed on, which
							// forces new accounts.
							AddGrants(sw, meTarget, dbcSource, scriptType == ScriptType.Backup, exportZephirPassword);
						}
						if (scriptParts.Contains(ScriptPart.MandantEntry) && meTarget != null)
						{
							AddMandantEntry(sw, meTarget);
						}
					}, FilePath);

					// Recording the file and time lets DbUpdate report how old the last backup is
					// and restore from it after a failed update.
					if (scriptType == ScriptType.Backup)
					{
						MeSource.LastBackupFile = FilePath;
						MeSource.LastBackupTime = now;
					}

					Daten.VerweisManager.SendMessage($"Das {scriptType.Bezeichnung}-Skript wurde erfolgreich für Mandant {MeSource.ToStringConnection()} generiert.\n\nDateipfad: {FilePath}{(scriptType == ScriptType.Export ? $"\n\nZiel-Mandant{meTarget.ToStringConnection(true)}" : null)}");
					return true;
				}
				catch (Exception ex)
				{
					// Removes a partly written file so that a retry with the same name does not
					// fail on the existence check. A failing delete is ignored so the original
					// error is not hidden.
					try { if (created) File.Delete(FilePath); } catch { }
					throw new Exception($"Generierung des {scriptType.Bezeichnung}-Skripts für Mandant {MeSource.ToStringConnection()} fehlgeschlagen. {ex.Message}", ex);
				}
				finally
				{
					// The source connection may already be closed by AddGrants, so a second close
					// is wrapped and any error from it is ignored.
					try { dbcSource?.Close(); } catch { }
				}
			}
		}


		#endregion Scriptfile erstellen

		#region Scriptfile laden

		/// <summary>
		/// Läd, deserialisiert und führt ein zuvor generiertes Backup, Export oder Dump.
		/// </summary>
		/// <param name="MeRestore">Wenn es sich um ein Backup handelt, wird hier der ausgewählte Mandant übergeben, in dessen Datenbank das Backup eingespielt werden soll. Dieser muss mit dem Mandanten übereinstimmen, der im Backup enthalten ist. Bei anderen Skriptarten ist config null.</param>
		/// <param name="FilePath">Pfad der Datei, die auszuführen ist. Wenn diese null ist, wird ein Datei-Öffnen-Dialog angezeigt.</param>
		/// <param name="Confirm">True, wenn vor dem Wiederherstellen, Import, unwiderruflichen Überschreiben Sicherheitsabfragen angezeigt werden sollen.</param>
		/// <param name="NewMandant">True, wenn es sich um das Wiederherstellen einer Datenbank eines bisher nicht vorhandenen, neuen Mandanten handelt. MeRestore muss in diesem Fall trotzdem angegeben werden, da dort die Verbindungsparameter drinstehen müssen.</param>
		/// <returns>Gibt True bei Erfolg zurück, im Fehlerfall wird eine Exception geworfen oder False bei Abbruch.</returns>
		public bool RunScript(MandantEntry MeRestore = null, string FilePath = null, bool Confirm = true, bool NewMandant = false)
		{
			// These are filled from the script header below. ScriptType stays null until a valid
			// TYPE line is read, which the format check relies on.
			ScriptType ScriptType = null;
			HashSet<ScriptPart> ScriptParts = null;
			MandantEntry MeSource = null;
			MandantEntry meTarget = null;
			Version ImportVersion = null;

			using (progressManager.UseIndefinit("Skript wird geladen"))
			{

				try
				{
					// Without a path, a file dialog opens in the backup folder. For a restore it
					// preselects the backup filter and a name pattern for the selected tenant's
					// database. A cancelled dialog returns false.
					if (String.IsNullOrEmpty(FilePath))
					{
						var sFilter = $@"Alle Skripte (*{ScriptType.Backup.Dateiendung};*{ScriptType.Export.Dateiendung};*{ScriptType.Dump.Dateiendung})|*{ScriptType.Backup.Dateiendung};*{ScriptType.Export.Dateiendung};*{ScriptType.Dump.Dateiendung}";
						FilePath = Daten.VerweisManager.Instanz.ShowFileDialog(MeRestore != null ? "Wiederherstellung öffnen" : "Skript öffnen", null, MeRestore != null ? ScriptType.Backup.Bezeichnung + " (*" + ScriptType.Backup.Dateiendung + $")|*{ScriptType.Backup.Dateiendung}|{sFilter}" : ScriptType.Export.Bezeichnung + "/" + ScriptType.Dump.Bezeichnung + " (*" + ScriptType.Export.Dateiendung + ";*" + ScriptType.Dump.Dateiendung + $")|*{ScriptType.Export.Dateiendung};*{ScriptType.Dump.Dateiendung}|{sFilter}", MeRestore != null ? MeRestore.Datenbank + "*" + ScriptType.Backup.Dateiendung : null, mandantenListe.AdminEinstellungen.BackupDirectory);
						if (FilePath == null) return false;
					}
					if (!File.Exists(FilePath)) throw new Exception($"Die Sicherungsdatei '{FilePath}' konnte nicht gefunden werden.");

					// Finds the newest backup of this tenant whose write time is not older than
					// the chosen file, searching all subfolders. If that newest file is not the
					// chosen one, the user is warned and can stop before restoring an outdated
					// backup.
					if (MeRestore != null)
					{
						string newerFile = Directory.GetFiles(mandantenListe.AdminEinstellungen.BackupDirectory, MeRestore.Datenbank + "@*" + ScriptType.Backup.Dateiendung, SearchOption.AllDirectories)
													.Where(w => File.GetLastWriteTime(w) >= File.GetLastWriteTime(FilePath))
													.OrderBy(o => File.GetLastWriteTime(o))
													.LastOrDefault();
						if (newerFile != FilePath && Daten.VerweisManager.SendMessage($"Es liegt ein neueres Backup-Skript '{Path.GetFileName(newerFile)}' für den Mandanten vor. Dennoch fortfahren?", null, MessageType.Warning, MessageOptions.NoYes) == MessageOption.No)
						{
							return false;
						}
					}

					using (StreamReader reader = new StreamReader(FilePath))
					{
						// Only the first ten lines are scanned. The header written by CreateScript
						// has nine lines (title, separator, VERSION, TIME, TYPE, PARTS,
						// DB-VERSION, SOURCE, TARGET), so all of them fall inside this window.
						for (int i = 0; i < 10; i++)
						{
							string line = reader.ReadLine();
							if (line == null) break;
							if (line.StartsWith("-- TYPE="))
							{
								// "-- TYPE=" is eight characters long, so Substring(8) is the type
								// key, for example the text after "-- TYPE=". An unknown key
								// throws instead of leaving the type null.
								ScriptType = WindowsControlLibrary.Base.EnumWrapper.GetValues<ScriptType>().FirstOrDefault(w => w.Key == line.Substring(8)) ?? throw new Exception("Die 'TYPE='-Zeile ist fehlerhaft.");
							}
							else if (line.StartsWith("-- PARTS="))
							{
								// Keys are split on '|' and joined with the known parts. Unknown
								// keys drop out and repeated keys collapse, so "A|A|X" yields only
								// part A if X is unknown.
								ScriptParts = WindowsControlLibrary.Base.EnumWrapper.GetValues<ScriptPart>().Join(line.Substring(9).Split('|'), p => p.Key, l => l, (p, l) => p).Distinct().ToHashSet();
							}
							else if (line.StartsWith("-- DB-VERSION="))
							{
								// DB-VERSION is stored on the parsed entries below as their target
								// version. It is later written into the tenant entry and used by
								// the dialogs.
								ImportVersion = Tools.VersionHelper.TryParse(line.Substring(14), true);
							}
							else if (line.StartsWith("-- SOURCE=") || (line.StartsWith("-- TARGET=") && !line.StartsWith("-- TARGET=UNKNOWN")))
							{
								// "-- SOURCE=" and "-- TARGET=" are both ten characters long, so
								// Substring(10) leaves the six quoted fields. Each field is
								// trimmed of spaces and quotes: host, port, interface, database,
								// name, description.
								var values = line.Substring(10).Split(';').Select(s => s.Trim(' ', '"')).ToList();
								// Substring(3, 7) yields "SOURCE=" or "TARGET=" for the message. A
								// name or description containing ';' would change the count, which
								// is why CreateScript replaces that character.
								if (values.Count != 6) throw new Exception($"Die '{line.Substring(3, 7)}'-Zeile ist fehlerhaft.");

								// A port that does not parse falls back to 3306 and an unknown
								// interface to the enum default. The header holds no credentials,
								// so the entry gets fixed placeholder values that are overwritten
								// later from a real entry or dialog.
								var me = new MandantEntry(values[0], UInt32.TryParse(values[1], out uint tmpPort) ? tmpPort : 3306, Enum.TryParse(values[2], true, out DB_INTERFACE tmpInterface) ? tmpInterface : default, values[3], values[4], "root", "", false)
								{
									Beschreibung = values[5],
									IsChecked = true
								};

								if (line.StartsWith("-- SOURCE="))
								{
									// For a new tenant the source becomes an empty entry, so the
									// import dialog does not start with the connection data from
									// the script.
									if (NewMandant) me = new MandantEntry();
									MeSource = me;
								}
								else meTarget = me;
							}
						}
					}

					// Type, parts and source are always required. A target is required unless the
					// script is a dump, whose target is chosen during import.
					if (ScriptType == null || ScriptParts == null || MeSource == null || ((meTarget == null) && ScriptType != ScriptType.Dump))
					{
						throw new Exception($"Diese Datei hat ein ungültiges Format und kann nicht für den Import bzw. Wiederherstellung eines Mandanten über SyneLin verwendet werden.");
					}

					// Both entries inherit the script's database version so that the tenant entry
					// written later records the version the imported data has.
					MeSource.AvenueZielVersion = ImportVersion;
					if (meTarget != null) meTarget.AvenueZielVersion = ImportVersion;
				}
				catch (Exception ex)
				{
					throw new Exception($"Laden des Skripts fehlgeschlagen. {ex.Message}", ex);
				}
			}

			using (progressManager.UseIndefinit(ScriptType.Bezeichnung + "-Skript wird ausgeführt"))
			{
				try
				{
					var dumpZephirPassword = null as string;
					// With MeRestore set, the script overwrites that tenant. Without it, the
					// script is imported as a new or replaced tenant.
					if (MeRestore != null)
					{
						// Overwriting a tenant from an export or dump needs an explicit Yes. No
						// and Cancel both end the restore with false.
						if (ScriptType != ScriptType.Backup && Daten.VerweisManager.SendMessage($"ACHTUNG\nDas vorliegende Skript ist ein {ScriptType.Bezeichnung}-Skript. Wenn Sie fortfahren, wird der Mandant überschrieben.\nFortfahren?", "Wiederherstellung", MessageType.Warning, MessageOptions.YesNoCancel) != MessageOption.Yes)
						{
							return false;
						}

						// A dump has no target of its own, so the selected tenant becomes the
						// target and the connection check below then passes by construction.
						if (ScriptType == ScriptType.Dump) meTarget = MeRestore;

						// An export or backup may only be restored into the tenant named in its
						// TARGET line. Any other selection throws with both connections listed.
						if (!meTarget.EqualsConnection(MeRestore))
						{
							throw new Exception("Die Sicherungsdatei ist nicht für den ausgewählten, sondern einen anderen Mandanten vorgesehen.\nWählen Sie den korrekten Mandanten in der Mandantenliste aus oder führen Sie einen Import durch.\n\nAusgewählter Mandant:\t" + MeRestore.ToStringConnection() + "\nSicherungsmandant:   \t" + meTarget.ToStringConnection());
						}

						// The credentials come from the selected tenant, since the parsed target
						// carries only the placeholder values.
						meTarget.Username = MeRestore.Username;
						meTarget.Password = MeRestore.Password;

						if (!meTarget.VerifyDatabase(out DbConnectionRaw dbcTarget, true, true)) return false;
						// When Confirm is false, as in DbUpdate's rollback, this question is
						// skipped.
						if (Confirm && Daten.VerweisManager.SendMessage("Möchten sie den Mandanten '" + meTarget.ToStringConnection() + "' wirklich wiederherstellen?", null, MessageType.Question, MessageOptions.YesNoCancel) != MessageOption.Yes)
						{
							return false;
						}
					}
					else
					{
						if (ScriptType == ScriptType.Dump)
						{
							// For a dump, the dialog builds the target from the header source and
							// returns the password for regenerated accounts. It is then tagged
							// with the script's version, like the header entries.
							if (!Daten.VerweisManager.Instanz.ShowNeuerMandantDialog("Mandant importieren...", MeSource, out meTarget, out dumpZephirPassword, false, false)) return false;
							meTarget.AvenueZielVersion = ImportVersion;
						}
						else
						{
							// For an export the target already comes from the header. The dialog
							// is shown only for confirmation, and its outputs are discarded.
							if (Confirm && !Daten.VerweisManager.Instanz.ShowNeuerMandantDialog("Mandant importieren...", meTarget, out _, out _, false, true))
							{
								return false;
							}
						}

						// Checked before any database work, so a clash in the tenant list stops
						// the import before anything is changed.
						mandantenListe.CheckUnique(meTarget);

						//Datenbankverbindung testen
						var meOther = meTarget.Clone();
						// The target database may not exist yet, so the check connects to the
						// server's "mysql" database through a clone. The target entry itself stays
						// unchanged.
						meOther.Datenbank = "mysql";
						if (!meOther.VerifyDatabase(out DbConnectionRaw dbcTarget, false, true))
						{
							return false;
						}

						// Credentials confirmed on the clone are copied back, since VerifyDatabase
						// may have changed them on the clone only, and mysql.exe later uses the
						// target's.
						meTarget.Username = meOther.Username;
						meTarget.Password = meOther.Password;


						//Ist die zu erstellende Datenbank bereits vorhanden?
						try
						{
							// A non-empty result of SHOW DATABASES LIKE means a database with that
							// name exists. Continuing replaces it, so anything but Yes ends the
							// import.
							if (dbcTarget.getScalar("SHOW DATABASES LIKE " + DbTools.ValueToDBValue(meTarget.Datenbank))?.ToString().Length > 0
													 && Daten.VerweisManager.SendMessage($"ACHTUNG\nDie zu importierende Datenbank '" + meTarget.ToStringConnection() + "' ist bereits vorhanden.\nMöchten Sie den Import trotzdem fortsetzen und die vorhandene Datenbank ersetzen? Dieser Vorgang kann nicht rückgängig gemacht werden!\n\nMandant: " + meTarget.ToStringConnection(), "Import", MessageType.Warning, MessageOptions.YesNoCancel) != MessageOption.Yes)
							{
								return false;
							}
						}
						finally
						{
							try { dbcTarget.Close(); } catch { }
						}
					}

					// A dump holds only structure and data, so the missing parts are generated
					// here in temporary files and run in order: create the database, load the dump
					// into it with -D, write grants read from the new database, then add the
					// tenant entry.
					if (ScriptType == ScriptType.Dump)
					{
						//Datenbank erstellen
						RunMysqlScript(meTarget, CreateFile(sw => AddCreateDatabase(sw, meTarget)), false);

						//Struktur laden
						RunMysqlScript(meTarget, FilePath, true);

						//Grants reaktivieren
						if (!meTarget.VerifyDatabase(out DbConnectionRaw dbcTarget, false, true)) return false;
						// A fresh connection to the loaded target supplies the user table for the
						// grants. AddGrants closes it, and the finally block closes it again with
						// any error ignored.
						try
						{
							RunMysqlScript(meTarget, CreateFile(sw => AddGrants(sw, meTarget, dbcTarget, MeRestore != null, dumpZephirPassword)), true);
						}
						finally
						{
							try { dbcTarget.Close(); } catch { }
						}

						//Mandantentabelle
						RunMysqlScript(meTarget, CreateFile(sw => AddMandantEntry(sw, meTarget)), false);
					}
					else
					{
						//mysql laden
						RunMysqlScript(meTarget, FilePath);
					}


					//Verknüpfungen zu externen Komponenten ggf. zurücksetzen
					if ((MeRestore == null && !NewMandant)||
						(MeRestore != null && ScriptType != ScriptType.Backup))
					{
						// Asked only when a script lands in a tenant other than the one it was
						// made from: an import of an existing tenant, or a restore from an export
						// or dump. Plain backups and freshly created tenants are not asked.
						if (Daten.VerweisManager.SendMessage($"Sollen die Verknüpfungen zu externen Komponenten (z. B. Ralvenor-Server, ecoDMS-Server, ZEPHIR Services) in der importierten Datenbank zurückgesetzt werden?", null, MessageType.Question, MessageOptions.YesNo) == MessageOption.Yes)
						{
							try
							{
								// The reset script is loaded from the folder of the running
								// assembly and executed inside the target database.
								RunMysqlScript(meTarget, Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "reset_mandantcopy.sql"), true);
							}
							catch (Exception ex)
							{
								// A failing reset is reported but not rethrown, so the import
								// still counts as successful.
								Daten.VerweisManager.SendException(ex, "Zurücksetzen der Verknüpfungen teilweise fehlgeschlagen, Import dennoch erfolgreich. Möglicherweise handelt es sich um eine ältere Datenbank.\n\n" + ex.Message, null, null, null, null, false, MessageOutput.MessagePopup | MessageOutput.MessageDialog);
							}
						}

					}


					try
					{
						// When an export is restored over a tenant, the tenant row may have been
						// replaced with the export's data. Answering Yes writes the selected
						// tenant's data back to the main server and keeps that tenant as the
						// result.
						if (MeRestore != null && ScriptType == ScriptType.Export && Daten.VerweisManager.SendMessage("Möchten Sie den ursprünglichen Mandanten-Eintrag beibehalten?\n\nAnsonsten wird der Mandanten-Eintrag gemäß dem Export-Skript überschrieben.", null, MessageType.Question, MessageOptions.YesNo) == MessageOption.Yes)
						{
							//Mandantentabellen Eintrag restaurieren
							RunMysqlScript(mandantenListe.MainEntry, CreateFile(sw => AddMandantEntry(sw, MeRestore)));
							// From here on, the reload and messages use the restored tenant's own
							// entry instead of the one parsed from the script.
							meTarget = MeRestore;
						}
						else if (MeRestore == null)
						{
							// The tenant row is written to mandanten.mandanten on the server the
							// script ran on. Only if the target is on another host, port or
							// interface than the main entry is it written again to the main
							// server.
							if (mandantenListe.MainEntry.Host != meTarget.Host || mandantenListe.MainEntry.Port != meTarget.Port || mandantenListe.MainEntry.Interface != meTarget.Interface)
							{
								RunMysqlScript(mandantenListe.MainEntry, CreateFile(sw => AddMandantEntry(sw, meTarget)));
							}
						}


						//Mandantentabellen in Liste laden
						if (mandantenListe.MainEntry.VerifyDatabase(out DbConnectionRaw dbcMain, false, true))
						{
							try
							{
								// Reloads the target from the main server's tenant table, replaces
								// it in the list and marks it modified and checked.
								meTarget.ReloadByConnection(dbcMain);
								mandantenListe.AddOrReplace(meTarget);
								meTarget.Modified = true;
								meTarget.IsChecked = true;
							}
							finally
							{
								dbcMain.Close();
							}
						}

						// Reconnecting to the target refreshes its details, such as the database
						// version, after the import.
						meTarget.VerifyDatabase(out _, true, true);
					}
					catch (Exception ex)
					{
						// The data is already in place at this point, so the message tells the
						// user that only the tenant entry failed.
						throw new Exception($"Das Skript wurde erfolgreich ausgeführt, jedoch ist die Erstellung/Aktualisierung des Mandanten-Eintrags fehlgeschlagen. Es wird empfohlen, die Mandanten-Liste neu zu öffnen. {ex.Message}", ex);
					}


					// After a restore, the restored file counts as the tenant's last backup, with
					// the current time.
					if (MeRestore != null)
					{
						MeRestore.LastBackupFile = FilePath;
						MeRestore.LastBackupTime = DateTime.Now;
					}

					Daten.VerweisManager.SendMessage($"Das {ScriptType.Bezeichnung}-Skript wurde erfolgreich für Mandant {meTarget.ToStringConnection()} ausgeführt.");
					return true;

				}
				catch (Exception ex)
				{
					throw new Exception($"Ausführung des {ScriptType.Bezeichnung}-Skripts fehlgeschlagen. {ex.Message}", ex);
				}
			}
		}

		#endregion Scriptfile laden

		#region Datenbank-Update

		/// <summary>
		/// Aktualisiert die Datenbank des Mandanten auf die angegebene Version.
		/// Dazu wird das SQL-Paket des Targetversion verwendet und tabula Rasa hergestellt.
		/// </summary>
		public void DbUpdate(MandantEntry MandantEntry, Version TargetVersion)
		{
			// Set only once the updates start. The catch block offers a rollback only in that
			// case, since earlier failures leave the database unchanged.
			var created = false;
			DbConnectionRaw dbConn = null;

			try
			{
				List<Version> updates;

				using (progressManager.UseIndefinit("Datenbankstrukturen werden gelesen"))
				{
					// The connection opened here serves the user check and every update pass. It
					// is closed in the outer finally block.
					if (!MandantEntry.VerifyDatabase(out dbConn, false, true))
					{
						throw new Exception("Update wurde abgebrochen.");
					}

					//Benutzer suchen
					List<CallaTia.Lizenzen.AktiverUser> users = CallaTia.Lizenzen.GetAktiveUsers(MandantEntry.Datenbank, dbConn);
					// Any user still logged in blocks the update. The message lists name, machine
					// and Windows user, one per line.
					if (users.Count > 0)
					{
						throw new Exception("Einige Benutzer sind noch an der Datenbank angemeldet. Datenbank-Update derzeit nicht möglich. Angemeldete Benutzer:\n\n" + String.Join("\n", users.Select(s => s.UserName + " \t" + s.Machine + " (" + s.WindowsUser + ")")));
					}

					// TargetVersion is normalised before it names the package folder and is
					// compared with the versions in history.txt.
					TargetVersion = Tools.VersionHelper.Convert(TargetVersion, 0);

					//wenn die history.txt nicht vorhanden ist dann tschaui
					var relFile = Path.Combine(mandantenListe.AdminEinstellungen.DatenbankOrdner, TargetVersion.LadePaketName(), "history.txt");
					// history.txt in the target package folder lists the versions that updates can
					// pass through. Lines that do not parse as versions are dropped.
					if (!File.Exists(relFile)) throw new Exception($"Die Datei '{relFile}' konnte nicht gefunden werden. Möglicherweise wurde das Paket nicht vollständig heruntergeladen.");

					//alle versionen raussuchen
					updates = File.ReadAllLines(relFile).Select(s => Tools.VersionHelper.TryParse(s.Trim(), false)).Where(w => w != null && w <= TargetVersion).OrderBy(o => o).ToList();

					//ist aktuelle Version gelistet
					if (!updates.Contains(MandantEntry.DatenbankVersion))
					{
						// The versions are sorted and capped at the target, and the current
						// version must be among them. For example, history 1.0, 1.1, 1.2, 2.0 with
						// current 1.1 and target 1.2 leaves updates = [1.2] after the next filter.
						// Current 1.05 would throw here.
						throw new Exception($"Der Mandant '{MandantEntry.Bezeichnung}' kann nicht aktualisiert werden, da seine Version {MandantEntry.DatenbankVersion.Format(false, '.')} nicht gelistet ist.\n\nBitte wenden Sie sich an Ihren Händler oder Hersteller");
					}

					//aktuelle älter entfernen
					updates = updates.Where(w => w > MandantEntry.DatenbankVersion).ToList();

					//gibt es noch einen update?
					if (updates.Count == 0)
					{
						// Nothing newer than the current version up to the target means the tenant
						// is already current. The method returns without a backup or any change.
						Daten.VerweisManager.SendMessage($"Der Mandant '{MandantEntry.Bezeichnung}' ist bereits auf Version {MandantEntry.DatenbankVersion.Format(false, '.')}, es ist kein Datenbank-Update nötig.");
						return;
					}

					//Prüfen, ob die Update-Dateien vorhanden sind, ansonsten abbrechen
					foreach (Version ver in updates)
					{
						// Every update file is checked before anything runs, so a missing package
						// stops the update before the backup and the first change.
						if (!File.Exists(UpdateLibrary.Toolz.LadeUpdateDatei(ver, "N")))
						{
							throw new Exception($"Das Update-Paket für Version {ver.Format(false, '.')} konnte nicht gefunden werden.");
						}
					}
				}


				//Backup Abfrage
				bool doBackup;
				// With a known last backup, the user sees its age in whole minutes, for example 90
				// for a backup an hour and a half old. Cancel aborts, and No skips the backup.
				if (MandantEntry.LastBackupTime != null)
				{
					switch (Daten.VerweisManager.SendMessage($"Die letzte Sicherung dieses Mandanten liegt {Convert.ToInt32((DateTime.Now - MandantEntry.LastBackupTime.Value).TotalMinutes)} Minuten zurück.\nMöchten Sie eine neue Sicherung durchführen?", null, MessageType.Question, MessageOptions.YesNoCancel))
					{
						case MessageOption.Yes: doBackup = true; break;
						case MessageOption.Cancel: throw new Exception("Update wurde abgebrochen.");
						default: doBackup = false; break;
					}
				}
				else if (!MandantEntry.AutoBackup)
				{
					switch (Daten.VerweisManager.SendMessage("Die automatische Datensicherung ist inaktiv. Mandant dennoch vor dem Datenbank-Update sichern?", null, MessageType.Question, MessageOptions.YesNoCancel))
					{
						case MessageOption.Yes: doBackup = true; break;
						case MessageOption.Cancel: throw new Exception("Update wurde abgebrochen.");
						default: doBackup = false; break;
					}
				}
				else
				{
					// Automatic backup on and no recorded backup: a backup is made without asking.
					doBackup = true;
				}

				//Backup erstellen
				if (doBackup && !new DatabaseManager(progressManager, mandantenListe).CreateScript(MandantEntry, true))
				{
					// A fresh instance makes the backup, so its password cache is separate from
					// this one. False from CreateScript means the user cancelled, and the whole
					// update stops.
					throw new Exception("Sicherung des Mandanten abgebrochen.");
				}



				using (var increment = progressManager.UseIncrement(updates.Count, "Updates", "werden durchgeführt"))
				{
					created = true;
					// The abort flag is reset before the loop, so an abort from an earlier run
					// does not end this one at once.
					Generator.Abbrechen = false;

					// Passed from each DatabasePair to the next, so later versions reuse what
					// earlier passes stored in slx_optimized.
					SortedList<string, object> slx_optimized = null;

					//Updates durchgehen
					for (int i = 0; i < updates.Count; i++)
					{
						Version ver = updates[i];
						increment.BeginIncrement("Version " + ver.Format(false, '.'));

						// Each pass wraps the same connection. The argument written as (i > 0) is
						// false only for the first version in the list.
						DatabasePair dbp = new DatabasePair(null, new DbConnection(dbConn), null, ver, true, true, false, (i > 0), false);
						if (slx_optimized != null)
							dbp.slx_optimized = slx_optimized;

						dbp.Scipts_n_Mapping_LoadStream();

						//erstmal checken ob datenbank ungleich
						if (dbp.TabulaRasa(progressManager, true))
						{
							// A true result from TabulaRasa means both structures already match.
							// The loop then stops, and any later versions in the list are not
							// applied.
							VerweisManager.SendMessage("Beide Datenbankstrukturen sind gleich, es ist kein Update nötig.", "Datenbankvergleich");
							break;
						}

						//merge datenbanken
						dbp.DoUpdateDatabase(progressManager);

						// When Update_OldDbStruct returns 0, the structure of this version is
						// saved as the "A" stream for the next run.
						if (dbp.Update_OldDbStruct() == 0)
						{
							dbp.dbDefA.SaveStream(ver, "A"); //Rückabwicklungsdatei für nächstes mal
						}

						slx_optimized = dbp.slx_optimized;

						//Bei Abbruch:
						if (Generator.Abbrechen)
						{
							// Throwing sends control to the catch block, which offers to restore
							// the backup because created is already true.
							throw new Exception("Generator Aborted");
						}
					}
				}

				//Nachher Datenbankversion neu einlesen
				MandantEntry.VerifyDatabase(out _, true, true);
				// The tenant is reconnected first, so these assignments take the new database
				// version. Clearing the minimum version and setting the target version to the
				// current one mark the entry as up to date.
				MandantEntry.Modified = true;
				MandantEntry.AvenueMinVersion = null;
				MandantEntry.AvenueZielVersion = MandantEntry.DatenbankVersion;

				Daten.VerweisManager.SendMessage($"Die Datenbank '{MandantEntry.Datenbank}' des Mandanten '{MandantEntry.Bezeichnung}' wurde erfolgreich aktualisiert auf Version {MandantEntry.DatenbankVersion.Format(false, '.')}.", "Datenbank-Update");
			}
			catch (Exception ex)
			{
				// Rollback is offered only when the updates had started and a backup file is
				// recorded, either from this run's backup or from an earlier one.
				if (created)
				{
					if (!String.IsNullOrEmpty(MandantEntry.LastBackupFile))
					{
						//Rücklage
						if (Daten.VerweisManager.SendMessage($"Das Update des Mandanten '{MandantEntry.Bezeichnung}' wurde aufgrund eines Fehlers abgebrochen.\n\nMöchten sie die letzte Datenbanksicherung wiederherstellen?", null, MessageType.Question, MessageOptions.YesNo) == MessageOption.Yes)
						{
							try
							{
								// A new instance restores the last backup without confirmation.
								// Its errors are shown but not rethrown, so the update error below
								// is still thrown.
								new DatabaseManager(progressManager, mandantenListe).RunScript(MandantEntry, MandantEntry.LastBackupFile, false);
								Daten.VerweisManager.SendMessage("Datenbanksicherung erfolgreich wiederhergestellt.", null, null, null, null, MessageOutput.MessagePopup | MessageOutput.MessageDialog);
							}
							catch (Exception exi)
							{
								Daten.VerweisManager.SendException(exi, null);
							}
						}
					}
					else
					{
						Daten.VerweisManager.SendMessage($"Das Update des Mandanten '{MandantEntry.Bezeichnung}' wurde aufgrund eines Fehlers abgebrochen.\n\nEs liegt keine Information über die letzte Datenbanksicherung vor, der vorherige Datenbestand kann nicht automatisch wiederhergestellt werden.\nBitte spielen sie ggf. im Anschluss ein passendes Backup ein.", null, null, null, null, MessageOutput.MessagePopup | MessageOutput.MessageDialog);
					}
				}

				throw new Exception($"Beim Aktualisieren der Datenbank '{MandantEntry.Datenbank}' des Mandanten '{MandantEntry.Bezeichnung}' ist ein Fehler aufgetreten:\n\n{ex.Message}", ex);
			}
			finally
			{
				// dbConn stays null if the connection check fails, so the null-conditional close
				// covers early exits.
				try { dbConn?.Close(); } catch { }
			}
		}

		#endregion Update

		#region Grants reaparieren

		/// <summary>
		/// Rebuilds MySQL accounts and grants for every user of the tenant without touching data.
		/// Existing password hashes are reused where SHOW GRANTS shows them, otherwise the fallback
		/// password is used.
		/// </summary>
		public bool RecreateGrants(MandantEntry MandantEntry)
		{
			if (!MandantEntry.VerifyDatabase(out DbConnectionRaw dbc, false, true)) return false;
			if (Daten.VerweisManager.SendMessage($"Datenbank-Berechtigungen für {MandantEntry.ToStringConnection()} wiederherstellen?", null, MessageType.Question, MessageOptions.YesNoCancel) != MessageOption.Yes) return false;

			try
			{
				// The grant statements go to a temporary file and run inside the tenant's
				// database. AddGrants closes dbc when it is done.
				RunMysqlScript(MandantEntry, CreateFile(sw => AddGrants(sw, MandantEntry, dbc, false)), true);

				Daten.VerweisManager.SendMessage($"Datenbank-Berechtigungen erfolgreich für '{MandantEntry.ToStringConnection()}' wiederhergestellt.");
				return true;
			}
			finally
			{
				// Closes dbc even when cancellation or an error ends the method, ignoring errors
				// from a second close after AddGrants.
				try { dbc.Close(); } catch { }
			}
		}

		#endregion Grants reaparieren

		#region Neuer Mandant

		/// <summary>
		/// Erstellt einen neuen, leeren Mandanten
		/// </summary>
		public bool CreateMandant(Version TargetVersion)
		{
			// The version is normalised and then names both the package folder and the
			// empty-database dump inside it, for example "empty_<version with dashes>" plus the
			// dump extension.
			TargetVersion = TargetVersion.Convert(0);
			var filePath = Path.Combine(mandantenListe.AdminEinstellungen.DatenbankOrdner, TargetVersion.LadePaketName(), $"empty_{TargetVersion.Format(false, '-')}" + ScriptType.Dump.Dateiendung);
			if (!File.Exists(filePath)) throw new Exception($"Die Datei '{filePath}' konnte nicht gefunden werden. Möglicherweise wurde das Paket nicht vollständig heruntergeladen.");
			// Passes no tenant and sets NewMandant, so RunScript takes the import path: the empty
			// source leads to a new-tenant dialog, and the reset question is skipped.
			return RunScript(null, filePath, true, true);
		}

		#endregion Neuer Mandant

		#region Mandant löschen

		/// <summary>
		/// Löscht die Datenbank des Mandanten.
		/// </summary>
		public bool DeleteMandant(MandantEntry MandantEntry)
		{
			// Both this question and the second one must be answered positively. Anything else
			// ends with false and nothing dropped.
			if (Daten.VerweisManager.SendMessage("!!! ACHTUNG !!!\n\nMöchten Sie den Mandanten '" + MandantEntry.ToStringConnection() + "' einschließlich der Datenbank UNWIDERRUFLICH LÖSCHEN?", "Mandant löschen?", MessageType.Warning, MessageOptions.NoYesCancel) == MessageOption.Yes)
			{
				var pwd = MandantEntry.Password;
				// The stored password is removed before verification. If verification fails, the
				// old value is put back before returning.
				MandantEntry.Password = null;
				if (!MandantEntry.VerifyDatabase(out DbConnectionRaw dbc, false, true))
				{
					MandantEntry.Password = pwd;
					return false;
				}

				try
				{
					if (Daten.VerweisManager.SendMessage("Der Mandant '" + MandantEntry.ToStringConnection() + "' wird jetzt gelöscht!", null, MessageType.Information, MessageOptions.CancelOk) == MessageOption.OK)
					{
						// The database name is quoted with DbConnection.Quote before it goes into
						// DROP DATABASE. The list entry is removed only after the drop succeeds.
						dbc.nonquery("DROP DATABASE " + DbConnection.Quote(MandantEntry.Datenbank));
						mandantenListe.Remove(MandantEntry);
						Daten.VerweisManager.SendMessage($"Mandant '{MandantEntry.ToStringConnection()}' erfolgreich gelöscht.");
						return true;
					}
				}
				finally
				{
					try { dbc?.Close(); } catch { }
				}
			}
			// Reached on every cancellation path.
			return false;
		}

		#endregion Mandant löschen

		#region mysql.exe ausführen

		/// <summary>
		/// Führt Befehle in einem ausgeführten MySQL-Skript aus.
		/// </summary>
		public void RunMysqlScript(MandantEntry MeTarget, string FilePath, bool UseDatabase = false)
		{
			// Runs a script file through mysql.exe and waits for it. Any output on standard error
			// is turned into an exception.
			Process process = null;
			try
			{
				// Only the MySQL interface is handled, because the command line below is specific
				// to mysql.exe.
				if (MeTarget.Interface != DB_INTERFACE.MySQL)
					throw new Exception($"Das Datenbankinterface '{MeTarget.Interface.ToString()}' wird noch nicht unterstützt.");

				// mysql.exe is expected in the binary folder from the admin settings.
				var mysqlApp = Path.Combine(mandantenListe.AdminEinstellungen.BinaryDirectory, "mysql.exe");
				if (!File.Exists(mysqlApp))
				{
					throw new Exception($"Die Datei '{mysqlApp}' konnte nicht gefunden werden,\nbitte überprüfen sie die Voreinstellungen.");
				}

				// Values are wrapped in double quotes without escaping, so a quote inside user
				// name or host breaks the argument list.
				string parameters = $"-u\"{MeTarget.Username}\" -P{MeTarget.Port} -h\"{MeTarget.Host}\" ";
				if (UseDatabase)
				{
					parameters += $"-D\"{MeTarget.Datenbank}\" ";
				}
				parameters += @"--default-character-set=utf8 --max_allowed_packet=4M -C -e""\. " + FilePath + "\"";


				ProcessStartInfo info = new ProcessStartInfo()
				{
					FileName = mysqlApp,
					Arguments = parameters,
					UseShellExecute = false,
					RedirectStandardError = true,
					CreateNoWindow = true
				};

				// The password goes in through the MYSQL_PWD environment variable rather than the
				// command line. An empty password is not set at all.
				if (!String.IsNullOrEmpty(MeTarget.Password)) info.EnvironmentVariables["MYSQL_PWD"] = MeTarget.Password;

				process = new Process() { StartInfo = info };

				try
				{
					process.Start();
					// The state is polled every 100 ms until mysql.exe exits.
					while (!process.HasExited)
					{
						Thread.Sleep(100);
					}
				}
				catch (Exception ex)
				{
					throw new Exception($"Fehler bei mysql.exe. {ex.Message}", ex);
				}
				// Any text on standard error counts as failure and is thrown as is, including
				// warnings.
				var error = process.StandardError.ReadToEnd();
				if (!String.IsNullOrEmpty(error)) throw new Exception(error);
			}
			finally
			{
				try
				{
					// If the process is still running after an error, it is killed and given up to
					// three seconds to exit before its handle is closed.
					if (process?.HasExited == false)
					{
						process.Kill();
						process.WaitForExit(3000);
					}
					process?.Close();
				}
				catch (Exception ex)
				{
					Trace.WriteLine(ex, "mysql.exe");
				}
			}
		}

		#endregion mysql.exe ausführen

		#region Skriptdatei erstellen

		/// <summary>
		/// Runs Action against a StreamWriter on the given path, or on a new temporary file when
		/// none is given, and returns the path. The file is overwritten, not appended, and uses the
		/// system's default encoding.
		/// </summary>
		private string CreateFile(Action<StreamWriter> Action, string FilePath = null)
		{
			FilePath = FilePath ?? Path.GetTempFileName();
			using (StreamWriter sw = new StreamWriter(FilePath, false, Encoding.Default, 1024))
			{
				Action(sw);
			}
			return FilePath;
		}

		#endregion Skriptdatei erstellen

		#region Skript-Teile schreiben

		private void AddCreateDatabase(StreamWriter SW, MandantEntry MeTarget)
		{
			SW.WriteLine();
			SW.WriteLine();
			SW.WriteLine("-- " + ScriptPart.CreateDatabase.Key);
			SW.WriteLine("-- ****************************************");
			SW.WriteLine("/*!40000 DROP DATABASE IF EXISTS " + DbConnection.Quote(MeTarget.Datenbank) + "*/;");
			SW.WriteLine("CREATE DATABASE /*!32312 IF NOT EXISTS*/ " + DbConnection.Quote(MeTarget.Datenbank) + " /*!40100 DEFAULT CHARACTER SET latin1 */;");
			SW.WriteLine("USE " + DbConnection.Quote(MeTarget.Datenbank) + ";");
		}

		/// <summary>
		/// Appends mysqldump output for one pass: structure or data. For data it also estimates the
		/// dump size for the progress bar and afterwards refines the stored estimate factor in the
		/// tenant's mandant table.
		/// </summary>
		private void AddDump(StreamWriter SW, MandantEntry MeSource, DbConnectionRaw DbcSource, string FilePath, ScriptPart ScriptPart)
		{
			if (ScriptPart != ScriptPart.DumpStructure && ScriptPart != ScriptPart.DumpData) throw new Exception($"ScriptPart '{ScriptPart}' wird nicht unterstützt.");

			SW.WriteLine();
			SW.WriteLine();
			SW.WriteLine("-- " + ScriptPart.Key);
			SW.WriteLine("-- ****************************************");

			Process process = null;
			try
			{
				//datenbankgröße berechnen für backup-faktor

				long datenbankgroesse = 0;
				long finalDBSize = 0;
				bool hasMandant = false;
				// This factor is used whenever the mandant table has no fpBackupFaktor field.
				float backupFaktor = 0.537f;
				ZephirDataTable mandantTable = null;

				if (ScriptPart == ScriptPart.DumpData)
				{
					// Sums Avg_row_length × Rows over all tables from SHOW TABLE STATUS. A row
					// that fails is logged and skipped.
					ZephirDataTable zdt = new ZephirDataTable(new DbConnection(DbcSource) { }, "SHOW TABLE STATUS");
					if (zdt != null)
					{
						while (!zdt.EOF)
						{
							try { datenbankgroesse += zdt.GetNullsafeInt("Avg_row_length", 0) * zdt.GetNullsafeInt("Rows", 0); }
							catch (Exception ex) { VerweisManager.SendException(ex, null, null, null, null, null, false, MessageOutput.Log); }
							zdt.Next();
						}
					}
					// When the fpBackupFaktor field exists, its value replaces the default and
					// hasMandant allows the refined value to be written back after the dump.
					mandantTable = new ZephirDataTable(new DbConnection(DbcSource), "mandant", "SELECT * FROM mandant", null, "MandID");
					if (mandantTable != null)
					{
						if (mandantTable.HasField("fpBackupFaktor"))
						{
							backupFaktor = mandantTable.GetFloat("fpBackupFaktor");
							hasMandant = true;
						}
					}

					// Expected file size = sum × factor. For example, 200,000,000 × 0.537 =
					// 107,400,000, which the progress bar below shows as 102 increments
					// (107,400,000 / 1024 / 1024).
					finalDBSize = Convert.ToInt64((float)datenbankgroesse * backupFaktor);
					VerweisManager.SendMessage($"Summe von ('Avr_row_length' * 'Rows') = {datenbankgroesse:N0}\nAvg. Filesize = {finalDBSize:N0} MB", null, null, null, null, MessageOutput.Log);
				}

				//Dump starten
				if (MeSource.Interface != DB_INTERFACE.MySQL)
					throw new Exception($"Das Datenbankinterface '{MeSource.Interface.ToString()}' wird noch nicht unterstützt.");

				var mysqldump = Path.Combine(mandantenListe.AdminEinstellungen.BinaryDirectory, "mysqldump.exe");

				if (!File.Exists(mysqldump))
				{
					throw new Exception($"Die Datei '{mysqldump}' konnte nicht gefunden werden. Bitte überprüfen sie die Voreinstellungen.");
				}

				string parameters = $"-u\"{ MeSource.Username}\" -P{MeSource.Port} -h\"{ MeSource.Host}\" ";
				// The two passes differ only in --no-data or --no-create-info. --no-create-db and
				// the disabled drop, lock and comment options leave database creation to the
				// CreateDatabase part.
				int netbuff = 4096;
				parameters += @" --default-character-set=latin1 --max_allowed_packet=1024M --add-drop-table=false --add-locks=false " +
										 @" --comments=false --disable-keys=false --net_buffer_length=" + netbuff + " --single-transaction --extended-insert --complete-insert --compress" +
										 (ScriptPart == ScriptPart.DumpStructure ? " --no-data" : " --no-create-info") + @" --no-create-db " + "\"" + MeSource.Datenbank + "\"";

				ProcessStartInfo info = new ProcessStartInfo()
				{
					FileName = mysqldump,
					Arguments = parameters,
					UseShellExecute = false,
					RedirectStandardOutput = true,
					RedirectStandardError = true,
					CreateNoWindow = true
				};

				// As in RunMysqlScript, a non-empty password goes through MYSQL_PWD.
				if (!String.IsNullOrEmpty(MeSource.Password)) info.EnvironmentVariables["MYSQL_PWD"] = MeSource.Password;

				process = new Process() { StartInfo = info };

				// Unique checks are turned off only around the data inserts and restored
				// afterwards with the saved value.
				if (ScriptPart == ScriptPart.DumpData)
				{
					SW.WriteLine("/*!40014 SET @OLD_UNIQUE_CHECKS=@@UNIQUE_CHECKS, UNIQUE_CHECKS=0 */;");
				}

				//Vorgang mit einem IDisposable-Using laufen lassen, damit die Steuerelemente später nach dem Fertigstellen
				//automatisch versteckt werden.
				using (IDisposable progress = ScriptPart == ScriptPart.DumpData
												? progressManager.UseIncrement((int)(finalDBSize / 1024 / 1024), "MB", "werden geschrieben nach " + FilePath)
												: progressManager.UseIndefinit(ScriptPart.Bezeichnung + " exportieren"))
				{
					//Prozess starten
					try
					{
						// The data pass uses a countable progress bar in MB. The structure pass
						// uses an indefinite one, so the cast to IProgressIncrement happens only
						// for data.
						process.Start();

						long writenBlocks = 0;

						char[] buff = new char[16384];
						// Standard output is copied in blocks of up to 16,384 characters while
						// mysqldump runs. Reading here keeps mysqldump from stalling on a full
						// output pipe.
						while (!process.HasExited)
						{
							int size = process.StandardOutput.Read(buff, 0, buff.Length);
							writenBlocks += size;
							if (ScriptPart == ScriptPart.DumpData)
							{
								// The count is in characters read, divided down to MB. For
								// example, 5,242,880 characters give progress value 5.
								int progMB = (int)(writenBlocks / 1024 / 1024);
								((IProgressIncrement)progress).SetIncrementValue(progMB, null);
							}

							SW.Write(buff, 0, size);
						}
						//Letzte Ausgabe noch in die Datei schreiben
						SW.Write(process.StandardOutput.ReadToEnd());
					}
					catch (Exception ex)
					{
						throw new Exception($"Fehler bei mysqldump.exe. {ex.Message}", ex);
					}
				}

				// The closing statement is written after all dump output, so unique checks stay
				// off for every insert.
				if (ScriptPart == ScriptPart.DumpData)
				{
					SW.WriteLine("/*!40014 SET UNIQUE_CHECKS=@OLD_UNIQUE_CHECKS */;");
				}

				// Standard error is read only after the output has been fully copied. Any text on
				// it fails the whole script generation.
				var error = process.StandardError.ReadToEnd();
				if (!String.IsNullOrEmpty(error)) throw new Exception(error);

				//dumpfilegröße ermitteln, faktor berechnen und mit vorhandenen vergleichen
				if (ScriptPart == ScriptPart.DumpData)
				{
					try
					{
						long filesize = new FileInfo(FilePath).Length;
						// The factor actually achieved is file length / summed size. The stored
						// factor becomes the mean of old and new, rounded to five places: old
						// 0.537 and new 0.6 give 0.5685.
						float siste = (float)filesize / (datenbankgroesse * 1.0f);

						if (hasMandant)
						{
							mandantTable["fpBackupFaktor"] = Math.Round((backupFaktor + siste) / 2.0f, 5);
							mandantTable.Update();
						}

						VerweisManager.SendMessage($"True Filesize = {filesize:N0} MB" + "\r\n" +
													$"Faktor = {filesize / (finalDBSize * 1d):N3}" + "\r\n" +
													$"Faktor2 = {siste:N5}", null, null, null, null, MessageOutput.Log);
					}
					catch
					{ }
				}
			}
			finally
			{
				try
				{
					if (process?.HasExited == false)
					{
						process.Kill();
						process.WaitForExit(3000);
					}
					process?.Close();
				}
				catch (Exception ex)
				{
					Trace.WriteLine(ex, "mysqldump.exe");
				}
			}
		}

		/// <summary>
		/// Writes an upsert of the tenant row into mandanten.mandanten on whatever server the
		/// script later runs on. MandID NULL lets the server assign a key for a new row, and a
		/// duplicate key updates all other columns.
		/// </summary>
		private void AddMandantEntry(StreamWriter SW, MandantEntry MeTarget)
		{
			SW.WriteLine();
			SW.WriteLine();
			SW.WriteLine("-- " + ScriptPart.MandantEntry.Key);
			SW.WriteLine("-- ****************************************");
			SW.WriteLine("/*!40101 SET NAMES latin1 */;");
			SW.WriteLine();

			SW.WriteLine($"INSERT IGNORE INTO mandanten.mandanten (MandID,aName,aDbName,aHostname_IP,{DbConnection.Quote("Port")}, aBeschreibung,bSperre,eInterface,aZephirVersion, aClientVersion, aUpdatePfad, bUpdates, ePatchStadium)");
			// Text values go through DbTools.Escape. A missing target or minimum version becomes
			// an empty string, and bUpdates is always written as 1.
			SW.WriteLine($"VALUES(NULL,'{DbTools.Escape(MeTarget.Bezeichnung)}','{DbTools.Escape(MeTarget.Datenbank)}','{DbTools.Escape(MeTarget.Host)}',{MeTarget.Port},'{DbTools.Escape(MeTarget.Beschreibung)}',{(MeTarget.AvenueSperre ? 1 : 0)},'{MeTarget.Interface.ToString()}','{MeTarget.AvenueZielVersion?.Format(true, '.')}','{MeTarget.AvenueMinVersion?.Format(true, '.')}','{DbTools.Escape(MeTarget.AvenueUpdatePfad)}',1,{MeTarget.PatchKanal.ID})");
			SW.WriteLine($"ON DUPLICATE KEY UPDATE aName=VALUES(aName),aDbName=VALUES(aDbName),aHostname_IP=VALUES(aHostname_IP),{DbConnection.Quote("Port")}=VALUES({DbConnection.Quote("Port")}),aBeschreibung=VALUES(aBeschreibung),bSperre=VALUES(bSperre),eInterface=VALUES(eInterface),aZephirVersion=VALUES(aZephirVersion),aClientVersion=VALUES(aClientVersion),aUpdatePfad=VALUES(aUpdatePfad),bUpdates=VALUES(bUpdates),ePatchStadium=VALUES(ePatchStadium);");
			SW.WriteLine();
		}

		/// <summary>
		/// Writes the MySQL account statements for every row of the source's user table, in UserID
		/// order. It closes DbcSource when done, so callers must not use that connection
		/// afterwards.
		/// </summary>
		private void AddGrants(StreamWriter SW, MandantEntry MeTarget, DbConnectionRaw DbcSource, bool GrantsBeibehalten, String NewZephirPassword = null)
		{
			SW.WriteLine();
			SW.WriteLine();
			SW.WriteLine("-- " + ScriptPart.Grants.Key);
			SW.WriteLine("-- ****************************************");

			try
			{
				// Each application user maps to one MySQL account, named by CryptoClass.Crypt of
				// "user@database". The same user therefore gets a different account in each
				// database.
				using (DataReaderEx rd = DbcSource.getResultReaderEx("SELECT" +
												" aUsername," +
												" Rechte_UsrGrpMnd" +
												" FROM user ORDER BY UserID"))
				{
					while (rd.Read())
					{
						String user = rd.GetString("aUsername");
						RechteAccess rechte = (RechteAccess)rd.GetInt32("Rechte_UsrGrpMnd");

						SW.WriteLine("-- USER '" + user + "'");

						try
						{
							var mithash = CryptoClass.Crypt(user + "@" + MeTarget.Datenbank);
							RecreateUser(SW, mithash);
							CreateGrantsForUser(SW, MeTarget, DbcSource, user, mithash, rechte, GrantsBeibehalten, NewZephirPassword);
						}
						catch (Exception ex)
						{
							// A failure for one user is shown as a popup and skipped, so the
							// remaining users still get their statements.
							Daten.VerweisManager.SendException(ex, $"Generierung der Berechtigungen für ZEPHIR-Benutzer '{user}' fehlgeschlagen. {ex.Message}", null, null, null, null, false, MessageOutput.MessagePopup);
						}

						SW.WriteLine();
					}
				}

				// Written once after all users so the server reloads the grant tables.
				SW.WriteLine("FLUSH PRIVILEGES;");
				SW.Flush();
			}
			finally { try { DbcSource?.Close(); } catch { } }
		}

		private void RecreateUser(StreamWriter SW, String MysqlUser)
		{
			//Bestehende Benutzer und Berechtigungen löschen
			SW.WriteLine($"/*!50002 DROP USER IF EXISTS '{MysqlUser}'@'%' */;");

			SW.WriteLine($"DELETE FROM mysql.db WHERE User='{MysqlUser}' AND Host='%';");
			SW.WriteLine($"DELETE FROM mysql.user WHERE User='{MysqlUser}' AND Host='%';");
			SW.WriteLine($"DELETE FROM mysql.tables_priv WHERE User='{MysqlUser}' AND Host='%';");
			SW.WriteLine($"DELETE FROM mysql.columns_priv WHERE User='{MysqlUser}' AND Host='%';");
			SW.WriteLine($"/*!50002 DELETE FROM mysql.procs_priv WHERE User='{MysqlUser}' AND Host='%' */;");
			SW.WriteLine($"FLUSH PRIVILEGES;");

			SW.WriteLine($"/*!50002 CREATE USER '{MysqlUser}'@'%' */;");
		}

		/// <summary>
		/// Erstellt aus den Rechten eines Desktop-Benutzers die passenden Grants für ein MySQL/MariaDB-Benutzerkonto.
		/// </summary>
		private void CreateGrantsForUser(StreamWriter SW, MandantEntry MeTarget, DbConnectionRaw DbcSource, String ZephirUser, String MysqlUser, RechteAccess RechteAccess, bool GrantsBeibehalten, String NewZephirPassword = null)
		{
			// The existing account is read only when the source connection is on the target
			// database itself, no new password was given and the MySQL account exists. Otherwise
			// new grants are always generated.
			var pass = null as string;

			//Wenn die Datenbankverbindung zum Quellmandanten und zur Mandanten-Datenbank zeitgleich besteht und der die Grants nicht neu erzeugt werden sollen, 
			//können die Original-Grants des jeweiligen Datenbank-Benutzers per "SHOW GRANTS" abgefragt werden.
			if (DbcSource.Database == MeTarget.Datenbank && NewZephirPassword == null && Convert.ToBoolean(DbcSource.getScalar("SELECT EXISTS(SELECT 1 FROM mysql.user WHERE user = " + DbTools.ValueToDBValue(MysqlUser) + ")")))
			{
				try
				{
					ZephirDataTable zdt = new ZephirDataTable(new DbConnection(DbcSource), $"SHOW GRANTS FOR '{DbTools.Escape(MysqlUser)}'@'%'");
					zdt.First();
					while (!zdt.EOF)
					{
						//Wenn die Grants beibehalten werden sollen, schreiben wir die originalen Grants ins Skript.
						var str = zdt.GetString(0);
						// Keeping grants means the SHOW GRANTS lines are copied verbatim and the
						// method returns without generating any.
						if(GrantsBeibehalten)
						{
							SW.WriteLine(str + ";");
						}
						//Sonst wird das MySQL-Passwort nur herausgefischt.
						else if (str.Contains("IDENTIFIED BY PASSWORD"))
						{
							// Extracts the existing hash. For a line ending in PASSWORD '*AB' with
							// i at "PASSWORD", l is the closing quote at i+13, and Substring(i+9,
							// 5) yields '*AB' with both quotes.
							int i = str.IndexOf("PASSWORD '");
							int l = str.IndexOf("'", i + 10);

							if (i == -1 || l == -1)
								break;

							pass = str.Substring(i + 9, l - i - 8);
							break;
						}
						zdt.Next();
					}

					// In keep mode the method ends here, even if SHOW GRANTS returned no line to
					// copy.
					if (GrantsBeibehalten)
						return;
				}
				catch (Exception ex)
				{
					throw new Exception($"Abfrage der GRANTS für ZEPHIR-Benutzer '{ZephirUser}' fehlgeschlagen. {ex.Message}", ex);
				}
			}
			//Etwaige neue Zephir-Passwörter aufsetzen...
			if (pass == null)
			{
				if (NewZephirPassword == null)
				{
					// The fallback password is asked for only once per instance. A cancelled
					// dialog gives 16 random bytes, which are 24 characters in Base64.
					if (fallbackZephirPassword == null)
					{
						VerweisManager.SendMessage($"Einige Datenbank-Benutzer existieren nicht (u. a. '{ZephirUser}'). Geben Sie ein ZEPHIR-Passwort für diese Benutzer an.", null, null, null, null, MessageOutput.MessageDialog);
						fallbackZephirPassword = VerweisManager.Instanz.ShowPasswordEingabeDialog("ZEPHIR-Passwort");
						if (fallbackZephirPassword == null)
						{
							var randomBytes = new byte[16];
							using (var rng = new System.Security.Cryptography.RNGCryptoServiceProvider()) rng.GetBytes(randomBytes);
							fallbackZephirPassword = Convert.ToBase64String(randomBytes);
						}
					}
					NewZephirPassword = fallbackZephirPassword;
				}

				// The hash is built from "user:password@database", so the same password yields a
				// different hash for each user and database.
				pass = CryptoClass.MySqlHashPassword(CryptoClass.Crypt(ZephirUser + ":" + NewZephirPassword + "@" + MeTarget.Datenbank));
			}

			//...und die Grants ins Skript schreiben.
			foreach (var grant in Rechte.GetGrants(RechteAccess, ZephirUser, MysqlUser, MeTarget.Datenbank, pass))
			{
				// Rechte.GetGrants turns the user's permission flags, account name, database and
				// password hash into the statements written here.
				SW.WriteLine(grant);
			}
		}

		#endregion Skript-Teile schreiben
	}
}
