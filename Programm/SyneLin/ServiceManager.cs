/*
 * Manages one Windows service of a ZephirServiceTyp for one client database entry: installing it
 * through sc.exe, the registry and a database record, then starting, stopping, querying and
 * removing it. The constructor demands a verified database at or above the type's minimum version.
 * A null ZephirService means not installed, and only the installing PC may control the service.
 * Stopping escalates from sc stop to killing the process found via WMI. Static helpers log a
 * service account in from the registry key written at install and stop or start groups of
 * managers.
 */
using Daten;
using Daten.Services;
using DatabaseLibrary;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.Principal;
using System.ServiceProcess;
using System.Threading;
using Tools;
using Tools._Betriebssystem;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Misc;
using CallaTia;

namespace SyneLin
{
	public class ServiceManager
	{
		/// <summary>
		/// When set, Login skips the registry and connects over MySQL on port 3306 with Item2 as
		/// host, Item3 as database, Item4 as user and Item5 as password.
		/// </summary>
		public static (ZephirServiceTyp, string, string, string, string)? TestModus;

		public ServiceManager(MandantenEintrag MandantenEintrag, ZephirServiceTyp ZephirServiceTyp, ZephirService ZephirService = null)
		{
			this.MandantenEintrag = MandantenEintrag;
			this.ZephirServiceTyp = ZephirServiceTyp;
			this.ZephirService = ZephirService;
			// Verification is only attempted when the entry is not yet verified; a failed attempt
			// aborts construction, so no instance exists without a usable database.
			if (!MandantenEintrag.DatenbankVerifiziert)
			{
				if (!MandantenEintrag.VerifiziereDatenbank(out _, true, true))
				{
					throw new Exception("Anmeldung an der Datenbank fehlgeschlagen.");
				}
			}
			// Example: a database at 2.3 with a type supported from 2.4 upward throws here, naming
			// the formatted minimum version.
			if (MandantenEintrag.DatenbankVersion < ZephirServiceTyp.SupportedMinVersion)
			{
				throw new Exception("Der Service " + ZephirServiceTyp.Bezeichnung + " wird erst ab Version " + VersionHelper.Format(ZephirServiceTyp.SupportedMinVersion) + " unterstützt.");
			}
		}

		public ZephirServiceTyp ZephirServiceTyp { get; }
		public MandantenEintrag MandantenEintrag { get; }
		public ZephirService ZephirService { get; set; }

		public bool IstInstalliert
		{
			get { return ZephirService != null; }
		}

		/// <summary>
		/// Also false when nothing is installed; Start, Stop and WarteaufStop check IstInstalliert
		/// first so their message names the right cause.
		/// </summary>
		public bool IstInstallerPc
		{
			get { return ZephirService?.IstInstallerPc ?? false; }
		}

		/// <summary>
		/// Forcibly ends the service's process: WMI gives its process id, a missing service or an
		/// id of zero or less throws, and after the kill it waits for exit before recording the
		/// alive state with the flag true, whereas StarteScProzess passes false.
		/// </summary>
		private void BeendeDienstProzess()
		{
			using (ManagementObjectSearcher s = new ManagementObjectSearcher("root\\CIMV2", "SELECT ProcessId FROM Win32_Service WHERE Name='" + ZephirService.ServiceName + "'"))
			{
				ManagementObject mo = s.Get().Cast<ManagementObject>().SingleOrDefault();
				if (mo == null)
				{
					throw new InvalidOperationException("Dienst '" + ZephirService.ServiceName + "' wurde nicht gefunden.");
				}
				int pid = Convert.ToInt32(mo["ProcessId"]);
				if (pid <= 0)
				{
					throw new InvalidOperationException("Für Dienst '" + ZephirService.ServiceName + "' konnte keine gültige Prozess-ID ermittelt werden.");
				}
				using (Process proc = Process.GetProcessById(pid))
				{
					proc.Kill();
					proc.WaitForExit();
					ZephirService.SetzeAliveErfolg(ZephirService.ZephirServiceTyp, ZephirService.ServiceName, true);
				}
			}
		}

		/// <summary>
		/// Throws unless the current Windows identity is in the built-in Administrators role;
		/// install and uninstall on this PC call it before touching sc.exe or HKLM.
		/// </summary>
		private void CheckAdminRechte()
		{
			bool isAdmin;
			using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
			{
				WindowsPrincipal principal = new WindowsPrincipal(identity);
				isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);

			}
			if (!isAdmin)
			{
				throw new InvalidOperationException("Administrator-Berechtigungen erforderlich. Starten Sie das Programm neu mit Administrator-Berechtigungen.");
			}
		}

		/// <summary>
		/// Returns false when the user declines a confirmation, true once the database record is
		/// gone.
		/// </summary>
		public bool Deinstall(IProgressDialog ProgressManager)
		{
			if (!IstInstalliert)
			{
				throw new InvalidOperationException("Service not installed.");
			}
			using (ProgressManager.UseIndefinit("Deinstallation wird durchgeführt"))
			{
				// On another PC only the database record is removed after confirmation, since
				// sc.exe and the registry here do not hold that service.
				if (!IstInstallerPc)
				{
					if (VerweisManager.SendeNachricht("Der Service '" + ZephirService.AnzeigeName + "' wurde auf einem anderen PC (" + ZephirService.PcName + ") installiert.\n\nService trotzdem zurücksetzen? Der Service wird dabei auf dem anderen PC nicht deinstalliert!", null, MessageType.Question, MessageOptions.NoYesCancel) != MessageOption.Yes)
					{
						return false;
					}
				}
				else
				{
					// A running service is stopped first so it is not still running when sc delete
					// removes its entry.
					CheckAdminRechte();
					if (LadeStatus() == ServiceStatus.Running)
					{
						Stop();
					}
					try
					{
						StarteScProzess("delete", "Service deinstallieren");
					}
					catch (Exception ex)
					{
						// A failed sc delete only ends the uninstall if the user does not confirm
						// removing the database entry anyway.
						if (VerweisManager.SendeNachricht(ex.Message + "\n\nService-Eintrag trotzdem aus der Datenbank entfernen?", null, MessageType.Question, MessageOptions.NoYesCancel) != MessageOption.Yes)
						{
							return false;
						}
					}
					// Errors while removing the registry key, for example a missing key, are
					// ignored so the database cleanup still runs.
					try
					{
						Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\Valnefen\\ZEPHIR\\Services\\" + ZephirService.ServiceName);
					}
					catch
					{
					}
				}
				// The record is deleted and the property cleared before the client's service list
				// is reloaded, so IstInstalliert is false afterwards.
				ZephirService.Delete();
				ZephirService = null;
				MandantenEintrag.ZephirServices = ZephirService.Laden();
				return true;
			}
		}

		/// <summary>
		/// True when WMI finds the service with a process id above zero; a missing service counts
		/// as not running instead of throwing as BeendeDienstProzess does.
		/// </summary>
		private bool DienstprozessLäuft()
		{
			using (ManagementObjectSearcher s = new ManagementObjectSearcher("root\\CIMV2", "SELECT ProcessId FROM Win32_Service WHERE Name='" + ZephirService.ServiceName + "'"))
			{
				ManagementObject mo = s.Get().Cast<ManagementObject>().SingleOrDefault();
				if (mo == null)
				{
					return false;
				}
				return Convert.ToInt32(mo["ProcessId"]) > 0;
			}
		}

		/// <summary>
		/// Order: validate arguments and the ZEPHIR user, pick and download a package, create the
		/// service with sc.exe, write registry keys, save the record, then start. Any failure after
		/// validation clears ZephirService again, so the manager reports not installed.
		/// </summary>
		public void Installiere(IProgressDialog ProgressDialog, string AnzeigeName, string ZephirUser, string Passwort, string ServicePfad, MandantenListe MandantenListe, bool IstAdminConsole)
		{
			if (IstInstalliert)
			{
				throw new InvalidOperationException("Service already installed.");
			}
			if (string.IsNullOrEmpty(AnzeigeName))
			{
				throw new InvalidOperationException("Kein Anzeigename angegeben!");
			}
			if (string.IsNullOrEmpty(ZephirUser))
			{
				throw new InvalidOperationException("Kein Benutzer angegeben!");
			}
			using (ProgressDialog.UseIndefinit("Installation wird durchgeführt"))
			{
				CheckAdminRechte();
				try
				{
					// Resolves the database credentials belonging to the ZEPHIR user so the user's
					// type can be read over a connection made with them.
					User.GetCryptedUser(MandantenEintrag.Datenbank, ZephirUser, Passwort, out _, out string dbUser, out string dbPW);
					DbConnectionRaw con = new DbConnectionRaw(MandantenEintrag.Schnittstelle, MandantenEintrag.Datenbank, MandantenEintrag.Host, MandantenEintrag.Port, dbUser, dbPW);
					// Backslashes and single quotes are doubled so the name stays one SQL string
					// literal, e.g. a'b becomes 'a''b'.
					Benutzertyp typ = EnumWrapper.GetByID<Benutzertyp>(Convert.ToInt32(con.getScalar("SELECT eTyp FROM user WHERE aUserName='" + ZephirUser.Replace("\\", "\\\\").Replace("'", "''") + "'")));
					if (typ != Benutzertyp.Service)
					{
						throw new InvalidOperationException(string.Format("Ein Benutzer vom Typ '{0}' kann sich nicht an {1} anmelden. Der Typ muss '{2}' sein.", typ?.Bezeichnung, ZephirPaket.Services, Benutzertyp.Service.Bezeichnung));
					}
					con.Close();
					// A ZEPHIR user may back only one service: the registry key of every known
					// service is compared on this PC, and keys that do not exist are skipped via
					// the null-conditional.
					foreach (ZephirService zs in MandantenEintrag.ZephirServices.Values)
					{
						using (RegistryKey rgK = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Valnefen\\ZEPHIR\\Services\\" + zs.ServiceName))
						{
							if (ZephirUser == rgK?.GetValue("user", string.Empty).ToString())
							{
								throw new InvalidOperationException("Der Benutzer '" + ZephirUser + "' ist bereits dem Dienst '" + zs.ZephirServiceTyp.Bezeichnung + "' hinterlegt.");
							}
						}
					}
				}
				catch (Exception ex)
				{
					// Every validation error, including the type and duplicate checks, is
					// rewrapped with a common prefix and the inner exception kept.
					throw new Exception("Benutzervalidierung fehlgeschlagen.\n\n" + ex.Message, ex);
				}
				try
				{
					ZephirService = new ZephirService(ZephirServiceTyp, true);
					// The name is UniqueKey plus one more than the highest numeric suffix among
					// database records and Windows services starting with that key. Example:
					// existing X.1 and X.3 give X.4; none gives X.1 because DefaultIfEmpty yields
					// 0; a non-numeric suffix counts as 0.
					ZephirService.ServiceName = ZephirServiceTyp.UniqueKey + "." + (MandantenEintrag.ZephirServices.Values.Select(
						s => s.ServiceName).Concat(ServiceController.GetServices().Select(s => s.ServiceName)).Where(
						w => w?.StartsWith(ZephirServiceTyp.UniqueKey) ?? false).Select(s => int.TryParse(s.Substring(ZephirServiceTyp.UniqueKey.Length + 1), out int newInt) ? newInt : 0).DefaultIfEmpty().Max(
						m => m) + 1);
					ZephirService.AnzeigeName = AnzeigeName;
					// The trailing backslash is trimmed so Path.Combine and the record use one
					// form; a null path becomes an empty string.
					ZephirService.ServicePfad = ServicePfad?.TrimEnd('\\') ?? string.Empty;
					ZephirService.PcName = Environment.MachineName;
					ZephirService.PcIdentifier = UniqueComputerInfo.GetMacAddress();
					Directory.CreateDirectory(ZephirService.ServicePfad);
					PaketManager Manager = new PaketManager(ProgressDialog, ZephirPaket.Services, MandantenEintrag.PatchKanal, IstAdminConsole, true);
					// The package version must equal the database version, and LastOrDefault takes
					// the last match. If the client's own channel has none, Prärelease, Exklusiv
					// and then Test (only with TestKanalZugriff) are tried, each skipped when it
					// is the client's channel.
					Manager.AusgewähltePaket = Manager.Pakete.Where(w => VersionHelper.Convert(w.Version) == VersionHelper.Convert(MandantenEintrag.DatenbankVersion)).LastOrDefault();
					if ((Manager.AusgewähltePaket == null) && (MandantenEintrag.PatchKanal != PatchKanal.Prärelease))
					{
						Manager = new PaketManager(ProgressDialog, ZephirPaket.Services, PatchKanal.Prärelease, IstAdminConsole, true);
						Manager.AusgewähltePaket = Manager.Pakete.Where(w => VersionHelper.Convert(w.Version) == VersionHelper.Convert(MandantenEintrag.DatenbankVersion)).LastOrDefault();
					}
					if ((Manager.AusgewähltePaket == null) && (MandantenEintrag.PatchKanal != PatchKanal.Exklusiv))
					{
						Manager = new PaketManager(ProgressDialog, ZephirPaket.Services, PatchKanal.Exklusiv, IstAdminConsole, true);
						Manager.AusgewähltePaket = Manager.Pakete.Where(w => VersionHelper.Convert(w.Version) == VersionHelper.Convert(MandantenEintrag.DatenbankVersion)).LastOrDefault();
					}
					if ((Manager.AusgewähltePaket == null) && (MandantenEintrag.PatchKanal != PatchKanal.Test) && UpdHelper.TestKanalZugriff)
					{
						Manager = new PaketManager(ProgressDialog, ZephirPaket.Services, PatchKanal.Test, IstAdminConsole, true);
						Manager.AusgewähltePaket = Manager.Pakete.Where(w => VersionHelper.Convert(w.Version) == VersionHelper.Convert(MandantenEintrag.DatenbankVersion)).LastOrDefault();
					}
					if (Manager.AusgewähltePaket == null)
					{
						throw new Exception("Installation nicht möglich, da derzeit kein Paket für " + ZephirServiceTyp.Bezeichnung + " zum Download bereitgestellt wird.");
					}
					try
					{
						// Log entries are cached during the download; on failure the exception is
						// only reported when entries were cached, it is rethrown either way, and
						// EndCache always runs.
						ProtokollCache.BeginCache(false);
						PaketManager.ManageDownload(ProgressDialog, new List<MandantenEintrag>() { MandantenEintrag }, new Dictionary<ZephirPaket, PaketManager>() { { Manager.ZephirPaket, Manager } }, MandantenListe, IstAdminConsole, ZephirService);
					}
					catch (Exception ex)
					{
						if (!ProtokollCache.IsEmpty)
						{
							VerweisManager.SendeAusnahme(ex);
						}

						throw;
					}
					finally
					{
						ProtokollCache.EndCache();
					}
					string ausPfad = Path.Combine(ZephirService.ServicePfad, ZephirPaket.Services.ExeDatei);
					// Success of the download is judged by the executable being present in the
					// service path.
					if (!File.Exists(ausPfad))
					{
						throw new Exception("Die Datei '" + ausPfad + "' existiert nicht. Möglicherweise ist der Download fehlgeschlagen.");
					}
					// Produces e.g. sc.exe create "X.4" binpath= "<path>\<exe>" displayname=
					// "Name" start= delayed-auto; quotes are removed from the display name so the
					// quoted argument is not split.
					StarteScProzess("create", "Service installieren", 30, "binpath= \"" + ausPfad + "\"", "displayname= \"" + ZephirService.AnzeigeName.Replace("\"", string.Empty) + "\"", "start= delayed-auto");
					// Login reads these same value names to connect as the service user; the
					// password is stored only in its encrypted Base64 form.
					using (RegistryKey rgK = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Valnefen\\ZEPHIR\\Services\\" + ZephirService.ServiceName))
					{
						rgK.SetValue("user", ZephirUser);
						rgK.SetValue("password", CallaTia.Basis.PublicCryptoClass.EncryptStringBase64(Passwort));
						rgK.SetValue("database", MandantenEintrag.Datenbank);
						rgK.SetValue("host", MandantenEintrag.Host);
						rgK.SetValue("port", MandantenEintrag.Port);
						rgK.SetValue("interface", MandantenEintrag.Schnittstelle.ToString());
					}
					// Machine-wide connection settings are copied from the current user's key,
					// with defaults (empty server, database mandanten, MySQL, port 3306, user
					// client) where the user key lacks a value.
					using (RegistryKey rgK = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Valnefen\\ZEPHIR"))
					{
						using (RegistryKey rgKUser = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Valnefen\\ZEPHIR"))
						{
							rgK.SetValue("Server", rgKUser.GetValue("Server", ""));
							rgK.SetValue("Database", rgKUser.GetValue("Database", "mandanten"));
							rgK.SetValue("Interface", rgKUser.GetValue("Interface", DB_INTERFACE.MySql.ToString()));
							rgK.SetValue("Port", rgKUser.GetValue("Port", (uint)3306));
							rgK.SetValue("User", rgKUser.GetValue("User", "client"));
						}
					}
					// The record is saved only after sc create and the registry writes succeed;
					// the list is then reloaded and the service started, and a failing start still
					// reaches the catch that clears ZephirService.
					ZephirService.Save();
					this.MandantenEintrag.ZephirServices = Daten.Services.ZephirService.Laden();
					Start();
				}
				catch
				{
					ZephirService = null;
					throw;
				}
			}
		}

		/// <summary>
		/// Not installed and other-PC states come from the record without asking Windows; otherwise
		/// the controller status is mapped, every transitional state becoming Pending and any
		/// exception, such as a service unknown to Windows, becoming NotFound.
		/// </summary>
		public ServiceStatus LadeStatus()
		{
			if (!IstInstalliert)
			{
				return ServiceStatus.NichtInstalliert;
			}
			if (!IstInstallerPc)
			{
				return ServiceStatus.InstalledOtherPC;
			}
			try
			{
				ServiceController sc = new ServiceController(ZephirService.ServiceName);
				switch (sc.Status)
				{
					case ServiceControllerStatus.Running:
						return ServiceStatus.Running;

					case ServiceControllerStatus.Stopped:
						return ServiceStatus.Stopped;

					case ServiceControllerStatus.Paused:
						return ServiceStatus.Paused;

					default:
						return ServiceStatus.Pending;
				}
			}
			catch (Exception)
			{
				return ServiceStatus.NotFound;
			}
		}

		public void Start()
		{
			if (!IstInstalliert)
			{
				throw new InvalidOperationException("Service not installed.");
			}
			if (!IstInstallerPc)
			{
				throw new InvalidOperationException("Der Service wurde von einem anderen PC aus installiert!");
			}
			StarteScProzess("start", "Service starten");
		}

		/// <summary>
		/// Runs sc.exe &lt;command&gt; "&lt;name&gt;" &lt;args&gt; through ProcessHelper with the
		/// given timeout, then records the alive state with the flag false; an explicitly null
		/// argument array is treated as empty.
		/// </summary>
		private void StarteScProzess(string ScKommando, string AnzeigeName, int TimeoutSekunden = 30, params string[] ScArgs)
		{
			ScArgs = ScArgs ?? new string[0];
			if (ZephirService == null)
			{
				throw new InvalidOperationException("ZephirService not defined.");
			}
			ProcessHelper.RunProcess("sc.exe " + ScKommando + " \"" + ZephirService.ServiceName + "\" " + 
				string.Join(" ", ScArgs), AnzeigeName, true, TimeoutSekunden);
			ZephirService.SetzeAliveErfolg(ZephirService.ZephirServiceTyp, ZephirService.ServiceName, false);
		}

		/// <summary>
		/// Only the installing PC may stop the service; the escalation itself is in StoppeDienst.
		/// </summary>
		public void Stop(int TimeoutSekunden = 30)
		{
			if (!IstInstalliert)
			{
				throw new InvalidOperationException("Service not installed.");
			}
			if (!IstInstallerPc)
			{
				throw new InvalidOperationException("Der Service wurde von einem anderen PC aus installiert!");
			}
			StoppeDienst(TimeoutSekunden);
		}

		/// <summary>
		/// sc stop and the service are each given the Stop timeout. On a timeout, on success while
		/// the process is still running after that time, or on exit code 1061, the process is
		/// killed. Any other exit code throws.
		/// </summary>
		private void StoppeDienst(int TimeoutSekunden)
		{
			using (Process scProcess = new Process())
			{
				scProcess.StartInfo.FileName = "sc.exe";
				scProcess.StartInfo.Arguments = "stop \"" + ZephirService.ServiceName + "\"";
				scProcess.StartInfo.UseShellExecute = true;
				// sc stop is started through the shell with the runas verb, so it requests
				// elevation; the exit code checked below is that process's.
				scProcess.StartInfo.Verb = "runas";
				scProcess.Start();
				// The timeout is given in seconds and converted to milliseconds, e.g. 30 becomes
				// 30000.
				if (!scProcess.WaitForExit(TimeoutSekunden * 1000))
				{
					try
					{
						scProcess.Kill();
						scProcess.WaitForExit();
					}
					catch
					{
					}
					BeendeDienstProzess();
				}
				else if (scProcess.ExitCode == 0)
				{
					// Its TimeoutException is swallowed so the process check below decides whether
					// a kill is still needed.
					using (ServiceController sc = new ServiceController(ZephirService.ServiceName))
					{
						try
						{
							sc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(TimeoutSekunden));
						}
						catch (System.ServiceProcess.TimeoutException)
						{
						}
					}
					if (DienstprozessLäuft())
					{
						BeendeDienstProzess();
					}
				}
				else if (scProcess.ExitCode == 1061)
				{
					BeendeDienstProzess();
				}
				else
				{
					throw new Exception(string.Format("Service beenden fehlgeschlagen (Exit-Code {0})", scProcess.ExitCode));
				}
			}
		}

		/// <summary>
		/// Retries once per second until all requested checks pass; TimeoutSekunden counts
		/// attempts, so 30 allows 30 checks with 29 one-second pauses before the last failure is
		/// rethrown.
		/// </summary>
		public void WarteaufStop(bool CheckStatus, bool CheckExeDatei, int TimeoutSekunden)
		{
			if (!IstInstalliert)
			{
				throw new InvalidOperationException("Service not installed.");
			}
			if (!IstInstallerPc)
			{
				throw new InvalidOperationException("Der Service wurde von einem anderen PC aus installiert!");
			}
			string ausPfad = Path.Combine(ZephirService.ServicePfad, ZephirPaket.Services.ExeDatei);
			int count = 1;
			while (true)
			{
				try
				{
					if (CheckStatus)
					{
						ServiceStatus st = LadeStatus();
						if (st != ServiceStatus.Stopped)
						{
							throw new Exception("Der Service '" + ZephirService.AnzeigeName + "' wurde nicht ordnungsgemäß beendet (Status " + st.Bezeichnung + ").");
						}
					}
					if (CheckExeDatei)
					{
						try
						{
							// Opening the executable for writing fails while another process holds
							// it open, which marks the file as still in use.
							using (File.OpenWrite(ausPfad))
							{
							}
						}
						catch (Exception ex)
						{
							throw new Exception("Die Datei '" + ausPfad + "' des Services '" + ZephirService.AnzeigeName + "' wird derzeit noch von einem anderen Service verwendet. Stellen Sie sicher, dass jeder Mandant einen eigenen Service-Installationspfad besitzt. " + ex.Message, ex);
						}
					}
					break;
				}
				catch (Exception)
				{
					if (count >= TimeoutSekunden)
					{
						throw;
					}
				}
				Thread.Sleep(1000);
				count++;
			}
		}

		/// <summary>
		/// Returns an initialised MainLizenz for the service user. It fails when a user is already
		/// logged in, the registry key is missing, the user is not of type Service, the connection
		/// is not open or the database version differs; Logout then runs without closing the
		/// connection and the exception is rethrown.
		/// </summary>
		public static MainLizenz Login(string ServiceName)
		{
			if (User.Current != null)
			{
				throw new InvalidOperationException("Es ist bereits ein Benutzer angemeldet.");
			}

			MainLizenz MainLizenz = null;
			try
			{
				MainLizenz.OpenInitLizenz();
				User usrService;
				if (TestModus.HasValue)
				{
					usrService = new User(TestModus.Value.Item3, TestModus.Value.Item2, 3306, DB_INTERFACE.MySql, TestModus.Value.Item4, TestModus.Value.Item5, true, false);
				}
				else
				{
					using (RegistryKey rgk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Valnefen\\ZEPHIR\\Services\\" + ServiceName))
					{
						if (rgk == null)
						{
							throw new InvalidOperationException("Registry-Eintrag für Dienst '" + ServiceName + "' existiert nicht. Service muss neu installiert werden.");
						}
						// The values are those Installiere wrote; an unknown interface name
						// becomes DB_INTERFACE.None instead of throwing.
						usrService = new User(rgk.GetValue("database").ToString(), rgk.GetValue("host").ToString(), Convert.ToUInt32(rgk.GetValue("port")), Enum.TryParse<DB_INTERFACE>(rgk.GetValue("interface").ToString(), true, out DB_INTERFACE res) ? res : DB_INTERFACE.None, rgk.GetValue("user").ToString(), CallaTia.Basis.PublicCryptoClass.DecryptStringBase64(rgk.GetValue("password").ToString())
						, true, false);
					}
				}
				if (usrService.Benutzertyp != Benutzertyp.Service)
				{
					throw new InvalidOperationException(string.Format("Ein Benutzer vom Typ '{0}' kann sich nicht an Services anmelden. Der Typ muss '{1}' sein.", usrService.Benutzertyp?.Bezeichnung, Benutzertyp.Service.Bezeichnung));
				}
				if (DbConnection.Current.State != ConnectionState.Open)
				{
					throw new InvalidOperationException("Datenbankverbindung nicht geöffnet");
				}
				// The mandant table's version must equal the application version exactly; a null
				// result fails too and is shown as an empty version text.
				Version Vers = VersionHelper.TryParse(DbConnection.Current.gettext("SELECT aZephirVersion FROM mandant"));
				if (Vers != VersionHelper.Convert(CurrentAnwendung.Version))
				{
					throw new InvalidOperationException("Die Datenbank-Version '" + (Vers != null ? VersionHelper.Format(Vers) : null) + "' weicht von der Anwendungs-Version '" + VersionHelper.Format(CurrentAnwendung.Version, true) + "' ab.");
				}
				MainLizenz = new MainLizenz(usrService);
				MainLizenz.Init(false, out bool _);
			}
			catch
			{
				Logout(MainLizenz, false);
				throw;
			}
			return MainLizenz;
		}
		/// <summary>
		/// Logout vom Dienst.
		/// </summary>
		public static void Logout(MainLizenz MainLizenz, bool CloseConnection)
		{
			try
			{
				MainLizenz?.Dispose();
				MainLizenz = null;
				CallaTia.Lizenzen.Free(CloseConnection);
				User.Current?.LogoutEx(true);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Only services this PC controls that are not stopped are handled. Each is stopped with a
		/// 100-second timeout, failures being reported without ending the loop. Each is then
		/// awaited for status Stopped with 100 attempts and, if requested, for a free executable
		/// with 30 attempts; failures of these waits propagate.
		/// </summary>
		public static void StoppeAlleServices(IProgressDialog ProgressDialog, IEnumerable<ServiceManager> Services, bool ErfordertExeDateiFrei = false)
		{
			List<ServiceManager> LauffähigeServices = Services.Where(w =>
			{
				ServiceStatus st = w.LadeStatus();
				return st != ServiceStatus.Stopped && st != ServiceStatus.NichtInstalliert && st != ServiceStatus.InstalledOtherPC && st != ServiceStatus.NotFound;
			}).ToList();
			if (LauffähigeServices.Count > 0)
			{
				using (IProgressIncrement ProgressIncrement = ProgressDialog.UseIncrement(LauffähigeServices.Count, "Services", "werden beendet"))
				{
					foreach (ServiceManager svcMannager in LauffähigeServices)
					{
						ProgressIncrement.BeginIncrement(svcMannager.ZephirService.AnzeigeName);
						try
						{
							svcMannager.Stop(100);
							VerweisManager.SendeNachricht("Service '" + svcMannager.ZephirService.AnzeigeName + "' wurde beendet.");
						}
						catch (Exception ex)
						{
							VerweisManager.SendeAusnahme(ex, "Fehler beim Beenden des Services '" + svcMannager.ZephirService.AnzeigeName + "': " + ex.Message);
						}
					}
				}
				using (ProgressDialog.UseIndefinit("Warten bis Services beendet"))
				{
					foreach (ServiceManager svcMannager in LauffähigeServices)
					{
						svcMannager.WarteaufStop(true, false, 100);
					}
					if (ErfordertExeDateiFrei)
					{
						foreach (ServiceManager svcMannager in LauffähigeServices)
						{
							svcMannager.WarteaufStop(false, true, 30);
						}
					}
				}
				VerweisManager.SendeNachricht("Alle Services erfolgreich beendet.");
			}
		}

		public static void StartAlleServices(IProgressDialog ProgressDialog, IEnumerable<ServiceManager> Services)
		{
			// Only services in status Stopped are started, with a 5-second pause between starts
			// but none after the last; a failing start propagates and leaves later services
			// unstarted.
			List<ServiceManager> LauffähigeServices = Services.Where(w => w.LadeStatus() == ServiceStatus.Stopped).ToList();
			using (IProgressIncrement ProgressIncrement = ProgressDialog.UseIncrement(LauffähigeServices.Count, "Services", "werden gestartet"))
			{
				foreach (ServiceManager svcMannager in LauffähigeServices)
				{
					ProgressIncrement.BeginIncrement(svcMannager.ZephirService.AnzeigeName);
					svcMannager.Start();
					VerweisManager.SendeNachricht("Service '" + svcMannager.ZephirService.AnzeigeName + "' wurde gestartet.");
					if (svcMannager != LauffähigeServices.Last())
					{
						Thread.Sleep(5000);
					}
				}
			}
		}

	}
}
