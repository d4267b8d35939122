using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows.Forms;
using Daten;
using DatabaseLibrary;
using DatabaseLibrary.Dal;
using DatabaseLibrary.Misc;
using DatabaseLibrary.Tools;
using Forms._Helper;
using Logik;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Customizing;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using CallaTia;
using CallaTia.Basis;
using ZephirFormSplitter;

namespace WindowsControlLibrary.Base
{
	/// <summary>
	/// Stellt die Basisklasse für die Hauptformulare von Zephir bereit. Die hier aufgeführten Methoden definieren den
	/// rudimentären Funktionsumfang, der von jedem Zephir-Fenster erwartet wird.
	/// </summary>
	public class MdiBaseForm : Form, Benutzerverwaltung.IDatensatzPermSet, Customizing.ICustomizingForm, IPerfLogger
	{
		protected internal System.Windows.Forms.ToolTip toolTip;

		private System.ComponentModel.IContainer components = null;
		private Benutzerverwaltung.DatensatzPermSet permSet;
		protected ZDictionary<object, string> dictCtrlText = new ZDictionary<object, string>();

		/// <summary>Vom <see cref="FormCache"/> gesetzt: das Fenster wird beim Schließen nur versteckt und wiederverwendet.</summary>
		internal bool useFormCache;

		/// <summary>Das DialogResult, das ein gecachtes Fenster beim (abgebrochenen) Schließen hatte.</summary>
		internal DialogResult cachedDialogResult;

		/// <summary>
		/// Das zugehörige Handbuch
		/// </summary>
		public Helper.HandBuchTyp HandBuchTyp { get; set; } = Helper.HandBuchTyp.ZephirGlobal;

		/// <summary>
		/// Erstellt eine neue Instanz von <see cref="MdiBaseForm"/> im DESIGN-MODUS
		/// </summary>
		public MdiBaseForm()
		{
			// A logged-in user means runtime, where only the constructors taking a licence and a
			// role may be used.
			if (Benutzerverwaltung.User.Current != null)
				throw new InvalidOperationException("Dieser Konstruktor ist ausschließlich für den DESIGNER vorgesehen!");

			this.InitializeComponent();
		}

		/// <summary>
		/// Erstellt eine neue Instanz von <see cref="MdiBaseForm"/>
		/// </summary>
		public MdiBaseForm(LizenzTyp LizenzTyp, Benutzerverwaltung.Rolle Rolle)
			: this((Benutzerverwaltung.User)null, new LizenzTyp[] { LizenzTyp }, Rolle)
		{
		}

		/// <summary>
		/// Erstellt eine neue Instanz von <see cref="MdiBaseForm"/>
		/// </summary>
		public MdiBaseForm(Benutzerverwaltung.User a, LizenzTyp LizenzTyp, Benutzerverwaltung.Rolle Rolle)
			: this((Benutzerverwaltung.User)null, new LizenzTyp[] { LizenzTyp }, Rolle)
		{
		}

		/// <summary>
		/// Erstellt eine neue Instanz von <see cref="MdiBaseForm"/>
		/// </summary>
		public MdiBaseForm(Benutzerverwaltung.User a, LizenzTyp[] LizenzTypen, Benutzerverwaltung.Rolle Rolle)
		{
			Measure.AddInfo("FormStart", this);
			Forms.MainWindowHelper.PerfLogger(this, 'O');

			this.InitializeComponent();
			// Must follow InitializeComponent, which sets the resource icon and would otherwise
			// replace this one.
			this.Icon = Forms.MainWindowHelper.GetZephirIcon();

			// Im Designer-Modus ist kein Benutzer angemeldet; daher müssen diese Zeilen auf den Laufzeit-Code beschränkt werden.
			if (Benutzerverwaltung.User.Current != null)
			{
				this.User = Benutzerverwaltung.User.Current;
				this.DbConn = this.User.Datenbankverbindung;

				// Must be assigned before GetLizenzTyp, which reads this property and throws on an
				// empty array. Null arguments are only rejected when a user is logged in.
				this.LizenzTypen = LizenzTypen ?? throw new ArgumentNullException("LizenzTypen");
				this.FormLizenzTyp = this.GetLizenzTyp();

				this.FormRolle = Rolle ?? throw new ArgumentNullException("Rolle");
			}

			// Called from the constructor, so an override runs before the derived constructor body
			// and cannot rely on fields set there.
			this.ProfilWindowProvider = this.CreateProfilWindowProvider();
			this.DisposeHelper = new DisposeHelper(this);
		}

		#region Properties (inkl. privater Felder)

		/// <summary>
		/// Der Benutzer, der das Fenster geöffnet hat.
		/// </summary>
		protected Benutzerverwaltung.User User { get; }

		/// <summary>
		/// Fensternummer.
		/// </summary>
		public int FormNr { get; set; }

		/// <summary>
		/// Die Lizenz, die benötigt wird, um das Fenster zu öffnen.
		/// </summary>
		protected LizenzTyp FormLizenzTyp { get; }

		/// <summary>
		/// Die Rolle, die der angemeldete Benutzer benötigt, um das Fenster zu öffnen.
		/// </summary>
		protected Benutzerverwaltung.Rolle FormRolle { get; }

		/// <summary>
		/// Die Datenbankverbindung des Fensters.
		/// </summary>
		protected DbConnection DbConn { get; }

		/// <summary>
		/// Die Lizenzen, die für das Fenster in Frage kommen.
		/// </summary>
		protected LizenzTyp[] LizenzTypen { get; }

		/// <summary>
		/// Gibt das dem Objekt zugehörige <see cref="Forms._Helper.DisposeHelper"/> zurück.
		/// </summary>
		public DisposeHelper DisposeHelper { get; }

		/// <summary>
		/// Die Berechtigungen für den von diesem Fenster verwalteten Datensatz.
		/// </summary>
		public Benutzerverwaltung.DatensatzPermSet PermSet
		{
			// Created lazily with RequirePermission true on first read, but only while not
			// disposed and with a user. Otherwise the field is returned as it is, which can be
			// null.
			get => !this.IsDisposed && this.permSet == null && this.User != null ? this.permSet = new Benutzerverwaltung.DatensatzPermSet(this.FormRolle, this.LizenzTypen, this, true) : this.permSet;
		}

		/// <summary>
		/// Die vom Formular verwendete Customizing-Klasse
		/// </summary>
		public Customizing.Base Customizing { get; private set; }

		/// <summary>
		/// Der aktuelle Datensatz des Formulars; muss von abgeleiteten Klassen überschrieben werden.
		/// </summary>
		public virtual IDatenbankZeile DatabaseRow
		{
			get
			{
				if (this.DesignMode)
					return null;
				// At runtime every derived form must override this. InitializeSynapse(string)
				// reads it before Customizing is checked, so the override is needed even without
				// customizing.
				throw new NotImplementedException(Sprachtools.Translate("Überschreiben Sie diese Methode und geben Sie den aktuellen IDatensatz zurück"));
			}
		}

		/// <summary>
		/// <c>true</c> wenn das Fenster im Restriktionsmodus (nur lesen) geöffnet wurde; sonst <c>false</c>.
		/// </summary>
		public virtual bool RestrictedModus => !this.PermSet.Query_Read;

		/// <summary>
		/// Der zugehörige <see cref="ZephirFormSplitter.ProfilWindowProvider"/>.
		/// </summary>
		public ProfilWindowProvider ProfilWindowProvider { get; }

		/// <summary>
		/// Gibt an, ob <see cref="InitForm(Helper.HandBuchTyp?, bool)"/> bereits aufgerufen wurde und die Klasse ihre
		/// Anzeigebereitschaft signalisiert hat.
		/// </summary>
		public bool FormInited { get; private set; }

		#endregion

		/// <summary>
		/// Initialisiert die Form-Klasse. Bevor diese Methode nicht aufgerufen ist, ist die Klasse für eine Anzeige nicht bereit.
		/// </summary>
		protected void InitForm(Helper.HandBuchTyp? HandBuchTyp = null, bool RequirePermission = true)
		{
			// Im Dispose-Modus darf InitForm nicht aufgerufen werden.
			if (this.IsDisposed || this.Disposing)
				Daten.VerweisManager.SendeNachricht($"Formular '{this.Text}'/{this.GetType()} ist bereits verworfen!", null, Daten.MessageType.Error);

			Forms.MainWindowHelper.IncrementFormCounter(this);

			// Standard-Ergebnis für einen Click des Schließen-Knopfes ist Abbrechen.
			this.DialogResult = DialogResult.None;

			// Im Designer-Modus ist kein Benutzer angemeldet; daher müssen diese Zeilen auf den Laufzeit-Code beschränkt werden.
			if (this.User != null)
			{
				// This replaces any set built by the PermSet getter, so after InitForm the
				// RequirePermission passed here applies.
				this.permSet = new Benutzerverwaltung.DatensatzPermSet(this.FormRolle, this.LizenzTypen, this, RequirePermission);
			}

			if (HandBuchTyp != null)
				this.HandBuchTyp = HandBuchTyp.Value;
			else
			{
				// Only the upper 16 bits of the licence select the manual, so the lower 16 bits
				// never change the result. Revenue and Nevenue share one manual, and anything
				// unlisted falls back to ZephirGlobal.
				this.HandBuchTyp = (this.FormLizenzTyp & (LizenzTyp)0xFFFF0000) switch
				{
					LizenzTyp.Avenue => Helper.HandBuchTyp.Avenue,
					LizenzTyp.Venue => Helper.HandBuchTyp.Venue,
					LizenzTyp.Revenue or LizenzTyp.Nevenue => Helper.HandBuchTyp.Revenue,
					_ => Helper.HandBuchTyp.ZephirGlobal
				};

				// Import is compared on the full value after the switch and overrides whatever the
				// switch chose.
				if (this.FormLizenzTyp == LizenzTyp.Import)
					this.HandBuchTyp = Helper.HandBuchTyp.Avenue;
			}

			// Runs before FormInited is set, so overrides still see false.
			this.BenutzereinstellungenLaden();
			this.FormInited = true;
		}

		/// <summary>
		/// Entfernt das aktuelle Formular aus der Registratur. Wird beim Schließen des Formulars aufgerufen.
		/// </summary>
		public virtual void FreeForm()
		{
			// Settings are saved while the form is still registered and FormInited is still true.
			this.BenutzereinstellungenSpeichern();

			// Im Designer-Modus ist kein Benutzer angemeldet; daher müssen diese Zeilen auf den Laufzeit-Code beschränkt werden.
			if (this.User != null)
			{
				Forms.MainWindowHelper.RemoveAllInstances(this, this.LizenzTypen);
			}
			Forms.MainWindowHelper.PerfLogger(this, 'C');

			this.FormInited = false;
		}

		#region Custom Methods

		/// <summary>
		/// Gibt ein gültige <see cref="LizenzTyp"/> entsprechend der übergebenen <see cref="MdiBaseForm.LizenzTypen"/> und dem aktuellen angemeldeten <see cref="Benutzerverwaltung.User"/> zurück.
		/// </summary>
		/// <returns><see cref="LizenzTyp"/></returns>
		/// <exception cref="ArgumentNullException"></exception>
		protected LizenzTyp GetLizenzTyp()
		{
			// An empty array is rejected the same way as null.
			if (this.LizenzTypen == null || this.LizenzTypen.Length == 0)
				throw new ArgumentNullException();

			// For terminal users a licence count of zero for any listed type raises
			// LicenseException before a type is chosen.
			if (User.Benutzertyp.IsTerminalUser)
			{
				foreach (var item in this.LizenzTypen)
				{
					if (Lizenzen.GetLicenseCount(item) == 0)
						throw new CallaTia.LicenseException(item);
				}

				// false sorts before true and OrderBy keeps the given order otherwise, so a
				// terminal user gets Terminal if it is listed, else the last entry. Example:
				// [Avenue, Terminal, Venue] gives Terminal here and Avenue in the branch below.
				return this.LizenzTypen.OrderBy(o => o == LizenzTyp.Terminal).LastOrDefault();
			}
			else
			{
				// A non-terminal user gets the first non-Terminal entry, or Terminal when it is
				// the only type listed.
				return this.LizenzTypen.OrderBy(o => o == LizenzTyp.Terminal).FirstOrDefault();
			}
		}

		/// <summary>
		/// Setzt die Kindelemente der Form-Instanz je nach vom Benutzer übergebenen Parameter im Bearbeitungsmodus oder im Anzeigemodus.
		/// </summary>
		/// <param name="Editmode">Wenn <c>true</c> aktiviert diese Methode die Bearbeitung des Kindelements, andernfalls kann der Benutzer diese lediglich ansehen</param>
		protected virtual void Editiermodus(bool Editmode)
		{
			ZephirDialogHelper.SetEditable(this, Editmode);
		}

		/// <summary>
		/// Öffnet die Verlinkte Hilfe-Seite für das aufrufende Element im Handbuch.
		/// </summary>
		protected void Hilfe()
		{
			HilfeToolkit.OpenAvenueHandbuch(false, SprungMarkeAuslesen());
		}

		/// <summary>
		/// Erstellt die Sprungmarke der Form-Instanz aus der Name-Property des Form und, falls vorhanden, dem Text der durch
		/// <see cref="ZephirDialogHelper.TabPageFinden(Control)"/> gefundenen TabPage ohne die Zeichen "-" und "_". Anschließend
		/// wird sie mit <see cref="Helper.HilfeToolkit.SprungmarkeAufräumen(string)"/> bereinigt.
		/// </summary>
		/// <returns>Die erstellte Sprungmarke.</returns>
		protected virtual string SprungMarkeAuslesen()
		{
			var SprungMarkenName = ZephirDialogHelper.TabPageFinden(this);

			if (SprungMarkenName != null)
			{
				string sprungmarke = SprungMarkenName.Text;
				// The tab text loses '-' and '_' before the separator is added, so the only hyphen
				// left joins form name and page. Example: Name "Kunde" and tab "Adress_Daten" give
				// "Kunde-AdressDaten" before cleanup and lowercasing.
				return (this.Name + '-' + sprungmarke.ToString().Replace("-", "").Replace("_", "")).SprungmarkeAufräumen().ToLower();
			}
			else
				return this.Name.SprungmarkeAufräumen().ToLower();
		}

		#endregion

		protected virtual ProfilWindowProvider CreateProfilWindowProvider() =>
					new(this);


		#region Überschriebene Methoden

		/// <summary>
		/// Zeigt das Formular als modalen Dialog mit dem aktuellen besitzenden Fenster an.
		/// </summary>
		public new DialogResult ShowDialog()
			=> this.ShowDialog(owner: null);

		/// <summary>
		/// Zeigt das Formular als modalen Dialog mit dem angegebenen besitzenden Fenster an.
		/// </summary>
		public new DialogResult ShowDialog(IWin32Window owner)
		{
			Measure.AddInfo("FormShow", this);

			// An existing, undisposed Owner takes precedence and the passed owner is dropped.
			if (this.Owner?.IsDisposed == false)
				owner = null;
			else if (owner != null)
			{
				// Otherwise the passed owner is kept only if it is an undisposed Form, or a
				// ContainerControl whose parent form exists and is undisposed. Any other window is
				// dropped as well.
				if ((owner as Form)?.IsDisposed != false &&
						((owner as ContainerControl)?.ParentForm?.IsDisposed != false))     // Der Zusatz ist für Controls erforderlich.
				{
					owner = null;
				}
			}

			base.ShowDialog(owner);
			return this.DialogResult;
		}


		/// <summary>
		/// Diese Funktion wird vom <see cref="ZephirDialog"/> überschrieben, um die letztgewählten Werte der Dialogbox wiederherzustellen.
		/// Die Basisklasse enthält noch keine Implementierung.
		/// </summary>
		public virtual void BenutzereinstellungenLaden()
		{
			;
		}

		/// <summary>
		/// Diese Funktion kann überschrieben werden, um die letztgewählten Werte der Dialogbox zu speichern.
		/// Die Basisklasse enthält noch keine Implementierung.
		/// </summary>
		public virtual void BenutzereinstellungenSpeichern()
		{
			;
		}

		#endregion

		#region ICustomizingForm-Members

		/// <summary>
		/// Initialisiert das Customizing für die entsprechende Tabelle.
		/// </summary>
		/// <param name="Table"></param>
		protected void InitializeCustomizing(DatabaseLibrary.Dal.Table Table)
		{
			// Only the first call takes effect; later calls with another table keep the first
			// customizing.
			if (this.Customizing == null)
				this.Customizing = new Customizing.Base(this, Table);
		}

		/// <summary>
		/// Startet die Synapsenabfrage mit <see cref="IDatenbankZeile"/>.
		/// </summary>
		/// <param name="MethodenInfo"></param>
		/// <returns></returns>
		public bool InitializeSynapse(string MethodenInfo) => this.InitializeSynapse(MethodenInfo, this.DatabaseRow);


		/// <summary>
		/// Hiermit kann noch ein einzelnes aktuelles Objekt an die Synapse übergeben werden
		/// </summary>
		/// <param name="MethodenInfo"></param>
		/// <param name="aktuellesObjekt"></param>
		/// <returns></returns>
		public bool InitializeSynapse(string MethodenInfo, object aktuellesObjekt)
		{
			// Without customizing the synapse counts as passed.
			if (this.Customizing == null)
				return true;

			// The module name is cut at its last dot, e.g. "A.B.dll" gives "A.B". A name without a
			// dot would make Substring throw.
			var Klasse = this.GetType().Module.ToString().Substring(0, this.GetType().Module.ToString().LastIndexOf("."));
			var Oberfläche = this.GetType().Name;

			return this.Customizing.InitialisiereSynapse(Klasse, Oberfläche, MethodenInfo, aktuellesObjekt);
		}

		#endregion

		#region Neuerungen

		/// <summary>
		/// Lädt das SearchPanel neu
		/// </summary>
		public virtual void ReloadSearchPanel()
		{
		}

		#endregion

		#region Weitere Implementierungen

		protected override void OnClosed(EventArgs e)
		{
			// FreeForm runs before base.OnClosed, so settings are saved and the form is
			// unregistered before Closed handlers run.
			this.FreeForm();
			base.OnClosed(e);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Without a logged-in user the texts stay untranslated.
			if (Benutzerverwaltung.User.Current == null)
				return;

			SprachtoolsHelper.ControlÜbersetzen(this, this.dictCtrlText);
		}

		/// <summary>
		/// Form can be closed with the cancel or execute key, the help key opens a context sensitive help if possible.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			//Developer Sprungmarken Test
			if (keyData == (Keys.Q | Keys.Control))
			{
				// Checked before the configurable bindings, so Ctrl+Q always wins even if a
				// binding uses the same keys.
				HilfeToolkit.SprungMarkenTest(this.Name, this.SprungMarkeAuslesen());
				return true;
			}

			if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.OpenHelp))
			{
				this.Hilfe();
				return true;
			}
			else if ((keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.CancelForm)) || (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.DoForm)))
			{
				// Both the cancel and the execute key only close the form; no result is set here.
				this.Close();
				return true;
			}
			else if (ZephirTastenBelegung.GetTabPageSelection(keyData) is int k && k != -1)
			{
				ZephirDialogHelper.SelectTabPage(this, k);
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			// The members below are released for disposing true and false alike; DisposeHelper is
			// notified last, just before the base call.
			Forms.MainWindowHelper.PerfLogger(this, 'D');

			if (disposing && (components != null))
			{
				components.Dispose();
			}
			this.permSet?.Dispose();
			this.permSet = null;

			this.ProfilWindowProvider?.Dispose();

			this.toolTip?.RemoveAll();
			this.toolTip?.Dispose();
			this.toolTip = null;

			this.DisposeHelper?.BeforeDispose();

			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(MdiBaseForm));
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// toolTip
			// 
			this.toolTip.AutomaticDelay = 0;
			this.toolTip.ShowAlways = true;
			// 
			// MdiBaseForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(292, 273);
			this.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "MdiBaseForm";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}

		#endregion
	}
}
