/*
 * Runs as a Windows service that repeatedly logs in to ZEPHIR, picks a service task from the
 * stored profile, runs it and records success. Start resolves the runtime service name (WMI, or
 * "TestService" in test mode) and starts a background loop with one pass per minute. Stop signals
 * that loop, waits for a running pass, disposes the task and logs out. Two AutoResetEvents
 * coordinate this: abortEvent ends the wait between passes, and nonbusyEvent tells Stop that no
 * pass is running. Once a current user exists, Login returns at once, so the profile and task are
 * reused across passes.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using Daten;
using Daten.Services;
using DatabaseLibrary;
using DatabaseLibrary.Misc;
using Logik;
using Tools;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using CallaTia;
using CallaTia.Basis;
using SyneLin;
using VerweisManager = Daten.VerweisManager;

namespace Dienst {
  #region Public class - ServiceHost
  public class ServiceHost : ServiceBase {
    #region Fields
    /// <summary>
    /// Set by Stop. The loop's timed WaitOne then returns true and the do-while ends.
    /// </summary>
    private readonly AutoResetEvent abortEvent=new AutoResetEvent(initialState: false);
    /// <summary>
    /// Reset at the start of each pass and set in its finally block. Stop waits on it, so Stop
    /// returns immediately when the loop is idle between passes.
    /// </summary>
    private readonly AutoResetEvent nonbusyEvent=new AutoResetEvent(initialState: false);
    /// <summary>
    /// Obtained from ServiceManager.Login and handed back to ServiceManager.Logout, both on login
    /// failure and in Stop.
    /// </summary>
    private MainLizenz hauptLizenz;
    #endregion Fields

    #region Properties
    /// <summary>Service-Task, der den eigentlichen Service enthält, zum Beispiel AlphaFlow, Zeitterminal, ...</summary>
    public ServiceTask ServiceTask {get; private set;}
    /// <summary>Liefert/setzt das ZephirService-Profil zum Dienst.</summary>
    public ZephirService ZephirService {get; private set;}
    /// <summary>Liefert/setzt den Laufzeitnamen des Dienstes.</summary>
    public String ServiceNameLaufzeit {get; private set;}
    #endregion Properties

    #region Container
    private System.ComponentModel.IContainer components = null;
    #endregion Container
    #region Constructor
    /// <summary>
    /// Routes logging to this service's event log and installs the message managers before any loop
    /// pass can send messages.
    /// </summary>
    public ServiceHost(Boolean StandardnachrichtfürKonsole=false) {
      InitializeComponent();
      LogHelper.EventLog=this.EventLog;
      VerweisManager.Instanz=new LogVerweisManager(ZephirPaket.Services, StandardnachrichtfürKonsole);
      Daten.Pps.VerweisManager.Instanz=new Logik.Pps.VerweisManager();
      System.PowerManagement.PowerMonitor.Disabled=true;
      var tstPowerMonitor=new System.PowerManagement.PowerMonitor();
    }
    #endregion Constructor

    #region Methods
    /// <summary>Meldet den angegebenen Windows-User beim ZEPHIR-Server mit Ausgabe von Systemmeldungen an.</summary>
    private Boolean Login() {
      // An existing user means an earlier pass logged in, so ZephirService and ServiceTask from
      // that pass stay in use.
      if (User.Current!=null) {
        return true;
      }
      try {
        this.hauptLizenz=ServiceManager.Login(ServiceNameLaufzeit);
        // Ermitteln, welches ZephirService-Profil für den Dienst gefunden wurde
        if (ServiceManager.TestModus!=null) {
          ZephirService=new ZephirService(ServiceManager.TestModus.Value.Item1, false);
          ZephirService.ServiceName="TestService";
        }
        else {
          // Single quotes are doubled for the SQL literal, so O'Neil becomes 'O''Neil'.
          // SingleOrDefault yields null for no match, which is rejected below, and throws for
          // several matches.
          ZephirService=ZephirService.Laden("WHERE aServiceName = '"+(ServiceNameLaufzeit??"").Replace("'", "''")+"'").Values.SingleOrDefault();
          if (ZephirService==null) {
            throw new InvalidOperationException("DB-Eintrag für ZEPHIR Service '"+ServiceNameLaufzeit+"' existiert nicht. Service muss neu installiert werden.");
          }
        }
        CurrentAnwendung.ZephirServiceTyp=ZephirService.ZephirServiceTyp;
        // A profile type that requires a licence type with a count of zero aborts the login.
        if (ZephirService.ZephirServiceTyp.RequiredLizenzTyp!=null&&Lizenzen.GetLicenseCount(ZephirService.ZephirServiceTyp.RequiredLizenzTyp.Value)==0) {
          throw new Exception(Sprachtools.Translate("Sie haben keine Lizenz für '{0}' erworben.", FeatureNames.GetFriendlyName(ZephirService.ZephirServiceTyp.RequiredLizenzTyp.Value)));
        }
        // IServiceTask mit ZephirService.ZephirType abgleichen
        ServiceTask serviceTask;
        // The task class follows the profile's type. KardexServiceTask is created by reflection,
        // and Type.GetType with true throws if that type cannot be loaded.
        if (ZephirService.ZephirServiceTyp==ZephirServiceTyp.FlsService) serviceTask=new FlsServiceTask();
        else if (ZephirService.ZephirServiceTyp==ZephirServiceTyp.RalvenorService) serviceTask=new RalvenorServiceTask();
        else if (ZephirService.ZephirServiceTyp==ZephirServiceTyp.KardexService) serviceTask=(ServiceTask)Activator.CreateInstance(Type.GetType("Dienst.KardexServiceTask", true));
        else if (ZephirService.ZephirServiceTyp==ZephirServiceTyp.WartungsService) serviceTask=new WartungsServiceTask();
        else if (ZephirService.ZephirServiceTyp==ZephirServiceTyp.AppService) serviceTask=new AppServiceTask();
        else throw new Exception("Für "+ZephirService.ZephirServiceTyp.Bezeichnung+" liegt kein IServiceTask vor.");
        this.ServiceTask=serviceTask;
        // Cross-checks the type the task reports for itself against the profile's type.
        if (ZephirService.ZephirServiceTyp!=ServiceTask.ZephirServiceTyp) {
          throw new Exception("der ZephirServiceTyp stimmt nicht überein.");
        }
        VerweisManager.SendMessage("Benutzeranmeldung erfolgreich", anhaengText: "Version: "+VersionHelper.Format(CurrentAnwendung.Version, true)+", User: "+User.Current.Username+", Connection: "+DbConnection.Current.ToStringConnection());
        return true;
      }
      catch (Exception ex) {
        // Any failure clears profile and task, logs out with the licence and returns false, so the
        // loop skips this pass.
        this.ZephirService=null;
        this.ServiceTask=null;
        VerweisManager.SendException(ex, "Benutzeranmeldung fehlgeschlagen", Zusatzinfo: "Version: "+VersionHelper.Format(CurrentAnwendung.Version, true));
        ServiceManager.Logout(hauptLizenz, false);
        return false;
      }
    }
    /// <summary>Ermittelt den Namen des Windows-Dienstes (mit Ausgabe von Systemmeldungen).</summary>
    public void LadeDienstName(out String ServiceName, out String AnzeigeName) {
      var id=System.Diagnostics.Process.GetCurrentProcess().Id;
      // Looks up the Win32_Service whose ProcessId is this process; Single throws unless exactly
      // one service matches.
      var mos=new ManagementObjectSearcher(@"root\CIMV2", "SELECT Name, DisplayName FROM Win32_Service WHERE ProcessId = "+id.ToString());
      var result=mos.Get().Cast<ManagementObject>().Single();
      ServiceName=result["Name"].ToString();
      AnzeigeName=result["DisplayName"].ToString();
    }

    protected override void OnStart(String[] Args) {
      Start();
    }
    protected override void OnStop() {
      Stop();
    }
    /// <summary>Startet den Dienst.</summary>
    public void Start() {
      // Pause ermitteln
      const Double servicePauseInMinuten=1;
      try {
        // Name des Windows-Dienstes ermitteln
        if (ServiceManager.TestModus!=null) {
          ServiceNameLaufzeit="TestService";
        }
        else {
          string ServiceName, AnzeigeName;
          LadeDienstName(out ServiceName, out AnzeigeName);
          ServiceNameLaufzeit=ServiceName;
        }
        // The loop runs on a pool thread so OnStart can return. It is not awaited, and errors
        // inside a pass are caught there.
        Task.Run(() => {
          Thread.CurrentThread.Name="Task ServiceHost";
#pragma warning disable 162
          do {
            VerweisManager.SendMessage("Loop -> Start");
            try {
              this.nonbusyEvent.Reset();
              if (Login()) {
                this.ServiceTask.RunWennNötig();
                if (this.ServiceTask.LetzteAusführungErfolgreich) {
                  try {
                    ZephirService.SetzeAliveErfolg(this.ZephirService.ZephirServiceTyp, this.ServiceNameLaufzeit);
                  }
                  catch (Exception ex1) {
                    VerweisManager.SendException(ex1, Nachricht: "Ping fehlgeschlagen");
                  }
                }
                else {
                  // When the last run was not successful, no alive timestamp is written; only the
                  // database time is queried.
                  DbConnection.Current.GetDateTime(false);
                }
              }
            }
            catch {
              // nichts
            }
            finally {
              this.nonbusyEvent.Set();
            }
            VerweisManager.SendMessage("Loop -> Wait "+servicePauseInMinuten.ToString("0.###")+" min");
          } while (!this.abortEvent.WaitOne((Int32)(servicePauseInMinuten*60000)));
          VerweisManager.SendMessage("Loop -> Return");
#pragma warning restore 162
        });
      }
      catch (Exception ex) {
        VerweisManager.SendException(ex, "Starten des Dienstes '"+ServiceNameLaufzeit+"' fehlgeschlagen");
        // Rethrown so the exception leaves OnStart and the service fails to start.
        throw;
      }
      VerweisManager.SendMessage("Dienst '"+ServiceNameLaufzeit+"' gestartet", anhaengText: "SERVICE_INTERVALL_MINUTEN: "+servicePauseInMinuten.ToString());
    }
    /// <summary>Beendet den Dienst (mit Ausgabe von Systemmeldungen).</summary>
    public void Stop() {
      VerweisManager.SendMessage("Dienst wird beendet...");
      try {
        // Thread beenden
        this.abortEvent.Set();
        // Waits at most 5 minutes (300000 ms). The result is not checked, so disposal and logout
        // follow even if a pass is still running.
        this.nonbusyEvent.WaitOne((Int32)TimeSpan.FromMinutes(5).TotalMilliseconds);
        // Ressourcen freigeben
        this.ServiceTask?.Dispose();
        // Benutzer wieder abmelden
        ServiceManager.Logout(this.hauptLizenz, true);
      }
      catch (Exception ex) {
        VerweisManager.SendException(ex, "Beenden des Dienstes '"+ServiceNameLaufzeit+"' fehlgeschlagen");
        throw;
      }
      VerweisManager.SendMessage("Dienst '"+ServiceNameLaufzeit+"' beendet");
    }

    protected override void Dispose(Boolean disposing) {
      if (disposing && components!=null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
#pragma warning disable CS8618
    private void InitializeComponent() {
      this.ServiceName="ServiceManager";
    }
#pragma warning restore CS8618
    #endregion Methods
  }
  #endregion Public class - ServiceHost
}
