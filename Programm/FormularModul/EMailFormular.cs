/*
 * Lets a user compose a rich-text e-mail with sender, To, Cc and Bcc boxes, an attachment list and
 * address suggestions, and then sends it and records it for the recipients. Attachments come from
 * several sources: the file dialog, drag and drop, a prepared header, PDFs handed in, and archive
 * documents found through DokIds, the origin Beleg and its linked Belege. AnhängeEmail maps each
 * path to its archive document and is kept in step with the Tag of each lvDateien item. Senden
 * validates the boxes, turns the RTF body into HTML, may split off personalised copies per
 * recipient and sends. It then updates empfängerListe, resolves manual recipients in the database,
 * creates contact entries and writes mail-register entries. The static emailDialogKontaktOption is
 * shared by all instances and is reset after each send, and AnhängeAusDMSHinzufügen reads
 * UrsprungsbelegID, Ursprungsbelegtyp and EcoDmsDokument, so those must be set before it runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Runtime.CompilerServices;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using DatabaseLibrary;
using DatabaseLibrary.Base;

using Daten;
using VerweisManager = Daten.VerweisManager;
using Daten.Basis.Dms;
using Daten.Basis.Dms.ecoDMS;
using Daten.Basis.Dms.ecoDms.DTOs;
using Daten.Dokumentenverwaltung;

using Forms._BaseControls.TextBox;
using Forms.Basis.Dms;

using Logik.Basis.Dms;
using Logik.Basis.Dms.ecoDMS;

using MapiSupport.SmtpMail;

using WaWi.Belege.Interfaces;
using WaWi.Geschäftspartner.MarketingModul;

using WindowsControlLibrary.AnschriftControls;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SmtpMail;
using WindowsControlLibrary.SpecialControls;
using WindowsControlLibrary.SpecialControls.Dokumentenverwaltung;
using WindowsControlLibrary.SpecialControls.ProgressDialoge;

using CallaTia;
using CallaTia.Basis;

using Cursors = System.Windows.Forms.Cursors;
using KontaktObjekt = WaWi.Aktionen.KontaktObjekt;
using User = WindowsControlLibrary.Benutzerverwaltung.User;

namespace FormularModul
{
	public class EMailFormular : MdiToolbarForm, INotifyPropertyChanged
	{
		#region Private Fields

		/// <summary>
		/// Record handed in through EmailDatensatz. After sending, its runtime type name decides
		/// the recipient type of the contact helper, and its ID becomes that helper's primary key.
		/// </summary>
		private IDatensatz datensatz;
		/// <summary>
		/// Written only through the TeilnehmerTyp setter. In the mail-register step, Manuell or
		/// ManuellPersonal here keeps a linked partner's key out of the company field.
		/// </summary>
		private TeilnehmerTyp teilnehmerTyp;
		/// <summary>
		/// Recipient contact objects. The field stays null until something assigns it or reads
		/// EmpfängerListe, which is why the contact and register methods test the field and not the
		/// property.
		/// </summary>
		private List<IKontaktObjekt> empfängerListe;
		/// <summary>
		/// One suggestion list shared by the To, Cc and Bcc boxes. Its Control property names the
		/// box it currently serves, and the hide handlers compare against it.
		/// </summary>
		private Forms._BaseControls.VervollständigüngsListBox.VervollständigüngsListBox vervollständigüngsListBox = new Forms._BaseControls.VervollständigüngsListBox.VervollständigüngsListBox();
		/// <summary>
		/// Attachment paths mapped to their archive document, or to null for plain files. A key may
		/// hold several paths separated by ';'. Adding a key that is already present throws, so the
		/// file-dialog and drag-and-drop handlers check for it first.
		/// </summary>
		public Dictionary<string, IEcoDmsDokument> AnhängeEmail = new Dictionary<string, IEcoDmsDokument>();

		/// <summary> /// Legt die zukünftige Wirkung der Umschaltung zwischen den Speicheroptionen im MessageBox-Dialog fest. /// </summary>
		private static EmailKontaktOption emailDialogKontaktOption = EmailKontaktOption.Fragen;
		/// <summary>
		/// When set, no contact entries are created after sending, and the contact only receives
		/// the attachment flag. It also keeps the register step from clearing a recipient's
		/// attachment flag.
		/// </summary>
		public IKontakt Kontakt;
		/// <summary>
		/// Contact object from the last header. It becomes the starting recipient when no list was
		/// handed in, and its BelegID is copied to a new recipient with the same full name.
		/// </summary>
		public IKontaktObjekt Kontaktobj;

		/// <summary>
		/// Context-menu entries of the attachment list, built in the constructor. Öffnen is hidden
		/// by contextMenu_Popup unless exactly one item with a Tag is selected.
		/// </summary>
		private readonly MenuItem menuNeu;
		private readonly MenuItem menuÖffnen;
		/// <summary>
		/// Archive documents offered by the archive dialog. The list is filled on the first click
		/// and reused afterwards, so later changes to DokIds do not change what the dialog offers.
		/// </summary>
		public IEnumerable<IEcoDmsDokument> Doks;
		private BelegTyp ursprungsbelegtyp;

		/// <summary>
		/// Archive folder whose ID filters documents in LadeDokumente. AnhängeAusDMSHinzufügen
		/// switches it for one call.
		/// </summary>
		public DmsOrdnerEnum DmsOrdner;

		private User user = User.Current;
		private WaWi.Belege.WaWiEinrichtung.WaWiEinrichtung einrichtung = WaWi.Belege.WaWiEinrichtung.WaWiEinrichtung.GetEinrichtung();
		/// <summary>
		/// -1 means no origin Beleg. The setter also switches archive attachments on or off.
		/// </summary>
		private int ursprungsbelegID = -1;
		/// <summary>
		/// Temp files written from archive downloads, each path listed once, kept so they can be
		/// deleted later.
		/// </summary>
		public List<string> Löschlisteemail = new List<string>();
		private IBeleg beleg;
		private IEcoDmsDokument ecoDmsDokument;
		/// <summary>
		/// Archive document ID mapped to the list item that shows it. The archive dialog leaves
		/// these IDs out, and LöscheAnhänge removes an entry when its item is deleted. A second Add
		/// with the same ID throws.
		/// </summary>
		public Dictionary<int, ListViewItem> VorhandeneEcoDokIDs = new Dictionary<int, ListViewItem>();
		/// <summary>
		/// Created only when the archive client is active. It opens archive attachments from the
		/// list.
		/// </summary>
		private DmsFormularController controller;
		/// <summary>
		/// Set from the constructor. With it set, sending with an empty attachment list first asks
		/// the user.
		/// </summary>
		private bool anhängeprüfen;
		private bool ausBelegGeöffnet;
		/// <summary>
		/// Set to true here only on the path that skips sending. CheckeUngesendeteEmailInstanz
		/// counts open forms where it is false.
		/// </summary>
		public bool gesendet { get; private set; }
		/// <summary>
		/// Enables the per-recipient copies with a salutation in Senden.
		/// </summary>
		private bool AutoAnrede;
		/// <summary>
		/// Cc and Bcc address text mapped to the salutation carried in from the header. For an
		/// address that appears twice, the first entry wins.
		/// </summary>
		private Dictionary<string, string> tempAnreden = new Dictionary<string, string>();
		/// <summary>
		/// Chooses ManuellPersonal over Manuell for manual recipients, both in the list sync and in
		/// the contact helper.
		/// </summary>
		private bool personal;
		/// <summary>
		/// Set in Senden from the marketing setting when the form came from a Beleg. Together with
		/// ausBelegGeöffnet it decides whether the recipient sync and contact steps run.
		/// </summary>
		private bool speichern;
		private int AdressID = 0;
		private List<int> dokIds = new List<int>();
		private int anspID;
		private int empfID;
		private int postbucheintragID;
		/// <summary>
		/// Addresses picked in the address dialogs that carry a contact-person ID. Senden matches
		/// To recipients against them to look up a salutation and removes each entry it uses.
		/// </summary>
		private List<EMailAdresse> cacheEmpfänger = new List<EMailAdresse>();
		private int PostbuchID;
		private int posteintragID;
		/// <summary>
		/// Taken from the header. TeilnehmerIndex + 1 is compared with the first character of the
		/// type column; example: index 0 matches a type starting with "1".
		/// </summary>
		private int TeilnehmerIndex = 0;
		/// <summary>
		/// Set to true when a file is added through the file dialog; drag and drop does not set it.
		/// It is passed to new contacts and, through AnhangevonEmail, to the register step.
		/// </summary>
		private bool isAnhang;
		/// <summary>
		/// Last mail-register entry object loaded. postbucheintragID is read from it.
		/// </summary>
		private IPostbuchEintrag pbe;

		/// <summary>
		/// True from a Tab press until two queued UI turns later. Vervollständigen hides the list
		/// while it is set.
		/// </summary>
		private bool vervollständigungDurchTabUnterdrücken = false;
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// PDFs handed in through PDF_Anhang, each mapped to an archive document or null. Senden
		/// attaches the entries that are not also in AnhängeEmail and fills missing archive
		/// documents from EcoDmsDokument.
		/// </summary>
		private Dictionary<string, IEcoDmsDokument> pdf_Anhang = new Dictionary<string, IEcoDmsDokument>();
		/// <summary>
		/// Header prolog from SetEMailHeader, put in front of every HTML body, including the
		/// personalised copies.
		/// </summary>
		private string prolog = "";

		#endregion Private Fields

		#region Public Constructors

		/// <summary>
		/// The base form is built without a licence type or role. AutoAnrede and Anhängeprüfen
		/// default to off.
		/// </summary>
		public EMailFormular(DmsOrdnerEnum DmsOrdner, bool AutoAnrede = false, bool Anhängeprüfen = false) : base(LizenzTyp.Keine, Rolle.Null)
		{
			InitializeComponent();

			// Without a logged-in user, setup stops after the designer controls are built. The
			// form then has no handlers, menus or settings.
			if (WindowsControlLibrary.Benutzerverwaltung.User.Current == null)
				return;

			this.AutoAnrede = AutoAnrede;
			this.anhängeprüfen = Anhängeprüfen;
			InitializeSchriftartRTB();

			// InitForm from the base form runs before DmsOrdner is set and before the attachment
			// dictionary is replaced.
			InitForm();
			this.DmsOrdner = DmsOrdner;
			AnhängeEmail = new Dictionary<string, IEcoDmsDokument>();

			ShowInTaskbar = true;

			// The index switch in Senden depends on this order: high, normal, low. Only the text
			// is translated, so the indexes stay fixed in every language.
			cbPriorität.Items.AddRange(new object[]
			{
				WindowsControlLibrary.Globalization.Sprachtools.Translate("Hoch"),
				WindowsControlLibrary.Globalization.Sprachtools.Translate("Normal"),
				WindowsControlLibrary.Globalization.Sprachtools.Translate("Niedrig")
			});

			// ContextMenu

			menuNeu = new MenuItem(WindowsControlLibrary.Globalization.Sprachtools.Translate("Neu"), new EventHandler(buNeu_Click));
			menuNeu.Shortcut = Shortcut.F7;
			menuÖffnen = new MenuItem(WindowsControlLibrary.Globalization.Sprachtools.Translate("Öffnen"), new EventHandler(buÖffnen_Click));

			// The two entries go in at positions 0 and 1, ahead of any entries the list view's
			// context menu already holds.
			lvDateien.ContextMenu.MenuItems.Add(0, menuNeu);
			lvDateien.ContextMenu.MenuItems.Add(1, menuÖffnen);
			lvDateien.ContextMenu.Popup += new EventHandler(contextMenu_Popup);

			if (User != null)
			{
				// The copy-to-sender choice is read per form type, with false as the default.
				// FreeForm writes it back.
				cbOwnerCopy.Checked = User.GetBoolValue(GetType(), "KopieAnAbsender", false);
				// Index 1 preselects normal priority.
				cbPriorität.SelectedIndex = 1;
			}

			// These toolbar buttons are removed so they cannot be clicked. OnToolstripItemClick
			// then handles send, save and close.
			toolStripBase.Items.Remove(tsNeu);
			toolStripBase.Items.Remove(tsBearbeiten);
			toolStripBase.Items.Remove(tsVerwerfen);
			toolStripBase.Items.Remove(tsLöschen);
			toolStripBase.Items.Remove(tsHilfe);
			// The close button gets its own handler so that it closes only this form.
			tsBeenden.Click += new EventHandler(Beenden); //Name geändert, weil sonst das Programm beendet wird

			buDmsAnhang.Enabled = false;
			// The button is shown only with an active archive client. It stays disabled until
			// EcoDmsAktiv is set to true.
			buDmsAnhang.Visible = DmsManager.EcoDmsClientAktiv;

			if (DmsManager.EcoDmsClientAktiv)
			{
				controller = new DmsFormularController(DmsManager.Instanz.GetClient<EcoDmsClient>(), this);
			}

			// tsSenden comes from the designer without a toolbar and is placed first on the base
			// toolbar here.
			toolStripBase.Items.Insert(0, tsSenden);

			// Text changes refresh the suggestions, arrow keys and F3 can move focus into the
			// list, lost focus hides it, and Tab hides it with suppression. The sender box gets
			// none of these handlers.
			itbEmpfänger.TextChangedAction = Vervollständigen;
			itbCc.TextChangedAction = Vervollständigen;
			itbBcc.TextChangedAction = Vervollständigen;

			itbEmpfänger.KeyDownAction = VervollständigenFunc;
			itbCc.KeyDownAction = VervollständigenFunc;
			itbBcc.KeyDownAction = VervollständigenFunc;

			// The list is a child of the form so it can float above the panels. Vervollständigen
			// positions it in form coordinates.
			Controls.Add(vervollständigüngsListBox);

			itbEmpfänger.LostFocusAction = VervollständigungVerstecken;
			itbCc.LostFocusAction = VervollständigungVerstecken;
			itbBcc.LostFocusAction = VervollständigungVerstecken;

			itbEmpfänger.TabAction = VervollständigungVersteckenBeiTab;
			itbCc.TabAction = VervollständigungVersteckenBeiTab;
			itbBcc.TabAction = VervollständigungVersteckenBeiTab;

			CheckeUngesendeteEmailInstanz();
		}

		/// <summary>
		/// Only the folder is passed on, so AutoAnrede and Anhängeprüfen stay off. personal is set
		/// after the main constructor has run, so it affects only later calls.
		/// </summary>
		public EMailFormular(bool Personal, DmsOrdnerEnum Ordner) : this(Ordner)
		{
			personal = Personal;
		}

		#endregion Public Constructors

		#region Public Properties

		/// <summary>
		/// Without a logged-in user the getter returns null, even when a record was set.
		/// </summary>
		public IDatensatz EmailDatensatz
		{
			get
			{
				if (User.Current != null)
					return datensatz;
				else
					return null;
			}
			set
			{
				datensatz = value;
			}
		}

		/// <summary>
		/// The base form sees no record for this form.
		/// </summary>
		protected override IDatensatz Datensatz
		{
			get { return null; }
		}

		public TeilnehmerTyp TeilnehmerTyp { set { teilnehmerTyp = value; } }

		/// <summary>
		/// Creates an empty list on first read, so reading the property leaves the field non-null.
		/// </summary>
		public List<IKontaktObjekt> EmpfängerListe
		{
			get
			{
				if (empfängerListe == null)
					empfängerListe = new List<IKontaktObjekt>();

				return empfängerListe;
			}
			set { empfängerListe = value; }
		}

		/// <summary>
		/// Values outside Abfrage to Ja fall back to Abfrage.
		/// </summary>
		public static EmailKontaktOption EmailDialogKontaktOption
		{
			set { emailDialogKontaktOption = value is >= EmailKontaktOption.Fragen and <= EmailKontaktOption.Immer ? value : EmailKontaktOption.Fragen; }
		}

		/// <summary>
		/// Assigning null gives an empty dictionary, so AnhängeEmail is never null after this
		/// setter.
		/// </summary>
		public Dictionary<string, IEcoDmsDokument> Anhänge
		{
			get
			{
				return AnhängeEmail;
			}
			set
			{
				AnhängeEmail = value ?? new Dictionary<string, IEcoDmsDokument>();
			}
		}

		public BelegTyp Ursprungsbelegtyp
		{
			get
			{
				return ursprungsbelegtyp;
			}
			set
			{
				ursprungsbelegtyp = value;
			}
		}

		/// <summary>
		/// LadeDokumente appends the origin, predecessor and successor IDs to this list. Repeated
		/// calls keep adding to it unless it is cleared.
		/// </summary>
		public List<int> DokIds
		{
			get
			{
				return dokIds;
			}
			set
			{
				dokIds = value;
			}
		}

		public IEnumerable<int> FolgebelegIds { get; set; }

		public IEnumerable<int> VorgängerbelegIds { get; set; }

		/// <summary>
		/// Each assignment adds list items for every entry of the new dictionary, and items from an
		/// earlier assignment stay. AnhängeEmail is not touched here; Senden attaches these entries
		/// through pdf_Anhang.
		/// </summary>
		public Dictionary<string, IEcoDmsDokument> PDF_Anhang
		{
			get
			{
				return pdf_Anhang;
			}
			set
			{
				this.pdf_Anhang = value;

				foreach (KeyValuePair<string, IEcoDmsDokument> kvp in pdf_Anhang)
				{
					ListViewItem lvi = new ListViewItem(Path.GetFileName(kvp.Key));
					lvi.Tag = kvp;
					lvDateien.Items.Add(lvi);
				}
			}
		}

		public IEcoDmsDokument EcoDmsDokument
		{
			get
			{
				return ecoDmsDokument;
			}
			set
			{
				ecoDmsDokument = value;
			}
		}

		public IBeleg Beleg
		{
			get
			{
				return beleg;
			}
			set
			{
				beleg = value;
			}
		}

		public bool AusBelegGeöffnet
		{
			get
			{
				return ausBelegGeöffnet;
			}
			set
			{
				ausBelegGeöffnet = value;
			}
		}

		/// <summary>
		/// The enabled state of the archive button doubles as the flag. Setting it to true has no
		/// effect without an active archive client.
		/// </summary>
		public bool EcoDmsAktiv
		{
			get
			{
				return buDmsAnhang.Enabled;
			}
			set
			{
				buDmsAnhang.Enabled = value && DmsManager.EcoDmsClientAktiv;
			}
		}

		/// <summary>
		/// Used in Senden as the contact-person ID of the contact helper when the record is a
		/// customer or supplier and the value is above 0.
		/// </summary>
		public int AnspID
		{
			set
			{
				anspID = value;
			}
		}

		/// <summary>
		/// Compared with the ID column when manual recipients are resolved. A match with the right
		/// type wins over name matches.
		/// </summary>
		public int EmpfID
		{
			set
			{
				empfID = value;
			}
		}

		/// <summary>
		/// After a send, holds the ID of the last entry recorded in the register loop. An abort
		/// breaks before the entry saved last is recorded.
		/// </summary>
		public int PostbucheintragID
		{
			get
			{
				return postbucheintragID;
			}
			set
			{
				postbucheintragID = value;
			}
		}

		public int PosteintragID
		{
			set
			{
				posteintragID = value;
			}
		}

		public int UrsprungsbelegID
		{
			get
			{
				return ursprungsbelegID;
			}
			set
			{
				ursprungsbelegID = value;
				// Archive attachments become available only for a valid origin Beleg and an active
				// archive client.
				EcoDmsAktiv = ursprungsbelegID.IsValidID();
			}
		}

		public string Betreff
		{
			get
			{
				return tbBetreff.Text;
			}
		}

		public string Nachricht
		{
			get
			{
				return rtbNachricht.Text;
			}
		}

		/// <summary>
		/// The raw RTF of the body, while Nachricht gives its plain text.
		/// </summary>
		public string RTF
		{
			get
			{
				return rtbNachricht.Rtf;
			}
		}

		/// <summary>
		/// True once a file was attached through the file dialog.
		/// </summary>
		public bool AnhangevonEmail
		{
			get
			{
				return isAnhang;
			}
		}

		#endregion Public Properties

		#region Private Methods and Functions

		/// <summary>
		/// Hides the list only when it serves the box that lost focus, so focus moving from one box
		/// to another does not hide another box's list.
		/// </summary>
		private void VervollständigungVerstecken(Control senderControl)
		{
			// return whne focused, because lostfocus event when clicking on listbox
			if (vervollständigüngsListBox.LBFocused)
				return;

			if (vervollständigüngsListBox.Control == senderControl)
				vervollständigüngsListBox.Visible = false;

		}

		/// <summary>
		/// Hides the suggestion list at once and then again after two queued UI turns. Text-changed
		/// events raised by the Tab move would otherwise reopen it before the flag is cleared.
		/// </summary>
		private void VervollständigungVersteckenBeiTab(Control senderControl)
		{

			vervollständigungDurchTabUnterdrücken = true;
			vervollständigüngsListBox.Visible = false;
			BeginInvoke(new Action(() =>
			{
				vervollständigüngsListBox.Visible = false;
				BeginInvoke(new Action(() =>
				{
					vervollständigüngsListBox.Visible = false;
					vervollständigungDurchTabUnterdrücken = false;
				}));
			}));

		}

		/// <summary>
		/// Loads attachments in two stages. First the given document, when the user profile wants
		/// automatic attachments. Then, for a valid origin Beleg, the documents set up for its
		/// Beleg type. Those come from the archive in the Beleg-setup folder, or else from files
		/// listed in the print settings. DmsOrdner is switched to Belegeinrichtung only for that
		/// call and set back to Belege afterwards.
		/// </summary>
		public void AnhängeAusDMSHinzufügen(int DokID = 0)
		{
			// Starts from an empty ID list, so IDs left from an earlier call do not count.
			DokIds.Clear();
			if (DokID.IsValidID())
			{
				DokIds.Add(DokID);
				// A valid document ID switches archive attachments on even without an origin
				// Beleg, as long as the archive client is active.
				EcoDmsAktiv = true;
			}

			// Automatic attachments depend on the user profile flag. EcoAnhängeHinzufügen(false)
			// then also adds the origin Beleg and linked Belege to DokIds through LadeDokumente.
			if (user.Profile.IstAutoEmailAnhang && EcoDmsAktiv)
			{
				EcoAnhängeHinzufügen(false);
			}

			if (UrsprungsbelegID.IsValidID())
			{
				DokIds.Clear();
				// DokIds is replaced here by the setup IDs for the Beleg type, so IDs added
				// earlier in this method are dropped.
				DokIds = einrichtung.GetParameterIDListe(Ursprungsbelegtyp);

				if (EcoDmsAktiv)
				{
					DmsOrdner = DmsOrdnerEnum.Belegeinrichtung;
					EcoAnhängeHinzufügen(true);
					DmsOrdner = DmsOrdnerEnum.Belege;
					DokIds.Clear();
				}
				else
				{
					// Without an active archive, the setup IDs select rows of the print-settings
					// document table by DOKUMENTENID.
					if (DokIds.Count > 0)
					{
						try
						{
							List<string> pfade = new List<string>();
							// The IDs are joined with commas into the IN list; example: IDs 4 and
							// 7 give "IN (4,7)".
							string sel = string.Format("SELECT * FROM belegdruckeinstellungendokumente WHERE DOKUMENTENID IN ({0})", DokIds.Join(","));
							using (IDataReaderEx rd = DbConn.getResultReaderEx(sel))
							{
								while (rd.Read())
								{
									// A DocPfad is built for each row to read the setup root
									// folder.
									DocPfad docPfad = new DocPfad(User);

									string Verzeichnis = rd.GetString("aZielVerzeichnis");
									string Dateiname = rd.GetString("aDateiname");

									string Belegeinrichtung = docPfad.Belegeinrichtung;

									// The path is built as setup root + target folder + "\" + file
									// name. Files that do not exist are skipped silently.
									pfade.Add(Belegeinrichtung + Verzeichnis + "\\" + Dateiname);
								}

								foreach (string pfad in pfade)
								{
									if (File.Exists(pfad))
									{
										// A path already in AnhängeEmail makes Add throw. The
										// catch below then shows the message, and the remaining
										// paths are not added.
										AnhängeEmail.Add(pfad, null);

										ListViewItem lvi = new ListViewItem(Path.GetFileName(pfad));
										lvi.Tag = new KeyValuePair<string, IEcoDmsDokument>(pfad, null);
										lvDateien.Items.Add(lvi);
									}
								}
							}
						}
						catch (Exception ex)
						{
							// Any failure while reading or attaching is shown as an error message.
							// Attachments added before the failure stay.
							VerweisManager.SendeNachricht_OBSOLETE(ex.Message,
								WindowsControlLibrary.Globalization.Sprachtools.S_Fehler, MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}
				}
			}
		}

		/// <summary>
		/// Downloads the matching archive documents into the client's temp folder and attaches
		/// them. Every temp path is kept in Löschlisteemail so it can be deleted later. Documents
		/// from the Beleg setup take their description and Beleg fields from EcoDmsDokument, with
		/// "&lt;ecodms&gt;" replaced by the file name.
		/// </summary>
		public void EcoAnhängeHinzufügen(bool Belegeinrichtung)
		{
			// The Beleg-setup flag is passed on, so in that case LadeDokumente leaves DokIds
			// unchanged.
			IEnumerable<IEcoDmsDokument> doks = LadeDokumente(Belegeinrichtung);
			// No documents means no downloads and no list changes.
			if (doks.Count() == 0) { return; };

			List<IEcoDmsDokument> dokumente = new List<IEcoDmsDokument>();
			foreach (IEcoDmsDokument doc in doks)
			{
				// Outside the Beleg setup, a document counts when it belongs to the origin Beleg.
				// Without a valid origin Beleg, it counts when its record ID is in DokIds.
				if (Belegeinrichtung || ((EcoDmsDokument)doc).DatensatzID == UrsprungsbelegID || (!ursprungsbelegID.IsValidID() && DokIds.Contains(((EcoDmsDokument)doc).DatensatzID)))
				{
					// Without EcoDmsDokument, setup documents keep their own description and
					// fields.
					if (Belegeinrichtung && EcoDmsDokument != null)
					{
						string beschreibung = EcoDmsDokument.Beschreibung;
						// Example: description "Attachment <ecodms>" and file name "terms.pdf"
						// give "Attachment terms.pdf".
						beschreibung = beschreibung.Replace("<ecodms>", doc.Dateiname);

						doc.Beschreibung = beschreibung;
						doc.Hauptbelegnummer = EcoDmsDokument.Hauptbelegnummer;
						doc.Ansprechpartnername = EcoDmsDokument.Ansprechpartnername;
						doc.Firma = EcoDmsDokument.Firma;
						doc.Kundennummer = EcoDmsDokument.Kundennummer;
						doc.Rechnungsnummer = EcoDmsDokument.Rechnungsnummer;
						doc.Belegnummer = EcoDmsDokument.Belegnummer;
						doc.BelegDatum = EcoDmsDokument.BelegDatum;
					}
					dokumente.Add(doc);
				}
			}

			Dictionary<string, IEcoDmsDokument> datei = new Dictionary<string, IEcoDmsDokument>();

			// Each document is cast to the concrete EcoDmsDokument to reach DokumentInfo. The
			// client returns the stored file name with its extension and the file bytes.
			foreach (EcoDmsDokument ausgewähltesDokument in dokumente)
			{
				(string DateinameMitDateiendung, byte[] TempDatei) = DmsManager.Instanz.GetClient<EcoDmsClient>().DownloadDokumentMitDateinamen(ausgewähltesDokument.DokumentInfo.ID);

				// Only these attached documents get an entry in VorhandeneEcoDokIDs, so the
				// archive dialog does not offer them again.
				if (DateinameMitDateiendung != null || TempDatei != null)
				{
					string Pfad = Path.Combine(DmsManager.Instanz.GetClient<EcoDmsClient>().TempVerzeichnispfad, DateinameMitDateiendung);
					// An existing file with the same name in the temp folder is overwritten.
					File.WriteAllBytes(Pfad, TempDatei);

					// Two documents that download to the same file name give the same path, and
					// the second Add throws.
					datei.Add(Pfad, ausgewähltesDokument);

					// for deletion....
					if (!Löschlisteemail.Contains(Pfad))
						Löschlisteemail.Add(Pfad);

					ListViewItem lvi = new ListViewItem(ausgewähltesDokument.Dateiname) { Tag = new KeyValuePair<string, IEcoDmsDokument>(Pfad, ausgewähltesDokument) };

					lvDateien.Items.Add(lvi);
					VorhandeneEcoDokIDs.Add(ausgewähltesDokument.DokumentInfo.ID, lvi);
				}
			}

			// Entries go into AnhängeEmail only after all downloads are done. A path already there
			// makes Add throw.
			foreach (KeyValuePair<string, IEcoDmsDokument> aktuellesDokument in datei)
			{
				AnhängeEmail.Add(aktuellesDokument.Key, aktuellesDokument.Value);
			}
		}

		/// <summary>
		/// Trims ';' and spaces from both ends only; example: " abc; " gives "abc", and separators
		/// inside the text stay. Null or empty gives "".
		/// </summary>
		private string Cleaner(string Adresse)
		{
			if (!string.IsNullOrEmpty(Adresse))
			{
				char[] Buchstabe = new char[2];
				Buchstabe[0] = ';';
				Buchstabe[1] = ' ';
				Adresse = Adresse.Trim(Buchstabe);
				return Adresse;
			}
			else
			{
				return "";
			}
		}

		/// <summary>
		/// Puts the addresses on the clipboard, skipping empty ones. Every 50th address ends its
		/// line instead of taking a ';'. A name is written as "Name" &lt;address&gt;.
		/// </summary>
		private void CopyToClipboard(string Text)
		{
			// Blank input returns early and leaves the clipboard as it was.
			if (Text.Trim() == "")
				return;

			List<AdressObjekt> Adressen = new List<AdressObjekt>(EmailHelper.RemoveEmptyAdresses(EmailHelper.ExtractAddresses(Text)));
			StringBuilder TextBuilder = new StringBuilder();

			int max = 1;
			foreach (AdressObjekt addresse in Adressen)
			{
				if (addresse.Name == "")
					TextBuilder.Append(addresse.Adresse);
				else
					TextBuilder.AppendFormat("\"{0}\" <{1}>", addresse.Name, addresse.Adresse);

				// Example with 51 addresses: the first 49 are followed by ';', the 50th by a line
				// break and the 51st by ';' again. The text therefore ends with ';', or with a
				// line break when the count is a multiple of 50.
				if (max < 50)
				{
					max++;
					TextBuilder.Append(';');
				}
				else
				{
					max = 1;
					TextBuilder.AppendLine();
				}
			}

			// The clipboard is cleared before the new text is set, so an empty result leaves it
			// empty.
			Clipboard.Clear();
			string Zwischenablage = TextBuilder.ToString();
			if (!string.IsNullOrEmpty(Zwischenablage))
				Clipboard.SetText(Zwischenablage);
		}

		/// <summary>
		/// Brings EmpfängerListe in line with the parsed addresses in three passes. First it drops
		/// entries with empty or invalid e-mail. Then it drops entries whose address is no longer
		/// among the recipients, updating names on matches. Last it adds new manual entries for
		/// recipients not yet listed.
		/// </summary>
		private void EmpfängerlisteSynchronisieren(List<AdressObjekt> Empfänger)
		{
			// 1. Prüfung: Gibt es leere Einträge in der aktuellen Empfängerliste?
			for (int i = 0; i < EmpfängerListe.Count; i++)
			{
				// Guards against a list emptied by removals in this pass.
				if (EmpfängerListe.Count == 0)
					break;
				else
				{
					if (i < 0)
						i = 0;

					if (string.IsNullOrEmpty(empfängerListe[i].EMail))
					{
						empfängerListe.RemoveAt(i);
						// i-- after RemoveAt keeps the element that moved into slot i from being
						// skipped. The i < 0 guard resets the index after the first element was
						// removed.
						i--;
					}
					else
					{
						// A non-null result from CheckValidAddress, including the umlaut marker
						// "true", removes the entry.
						if (EmailHelper.CheckValidAddress(empfängerListe[i].EMail) != null)
						{
							empfängerListe.RemoveAt(i);
							i--;
						}
					}
				}
			}

			// 2. Prüfung: Gibt es Einträge in der aktuellen Empfängerliste die nicht in den Empfängern vorhanden sind?
			for (int i = 0; i < empfängerListe.Count; i++)
			{
				if (empfängerListe.Count == 0)
					break;
				else
				{
					if (i < 0)
						i = 0;

					bool gefunden = false;

					for (int j = 0; j < Empfänger.Count; j++)
					{
						AdressObjekt eAdresse = Empfänger[j];
						// Addresses are compared with ==, so two addresses that differ only in
						// letter case do not match.
						if (eAdresse.Adresse == empfängerListe[i].EMail)
						{
							//hier wurde gefunden
							//check Name:
							if (eAdresse.Name != empfängerListe[i].VollName)
								empfängerListe[i].VollName = eAdresse.Name;

							gefunden = true;
							break;
						}
					}

					//hier wurde nicht gefunden
					if (!gefunden)
					{
						empfängerListe.RemoveAt(i);
						i--;
					}
				}
			}

			// 3. Prüfung: Gibt es Einträge in den Emfängern die nicht in der Empfängerliste sind?
			for (int j = 0; j < Empfänger.Count; j++)
			{
				AdressObjekt eAdresse = Empfänger[j];
				bool gefunden = false;
				for (int i = 0; i < empfängerListe.Count; i++)
				{
					if (eAdresse.Adresse == empfängerListe[i].EMail)
					{
						gefunden = true;
						break;
					}
				}

				if (!gefunden)
				{
					// New entries get the general document type and the manual type chosen by
					// personal.
					KontaktObjekt nEmpfänger = new KontaktObjekt
					{
						EMail = eAdresse.Adresse,
						DokumentTyp = DokumentTyp.Allgemein,

						EmpfängerTyp = personal ? EmpfängerTyp.ManuellPersonal : EmpfängerTyp.Manuell,
						VollName = eAdresse.Name
					};

					// A new recipient whose name equals the handed-in contact object's full name
					// takes over its BelegID. The mail register can then use that Beleg's address.
					if (Kontaktobj is not null && eAdresse.Name == Kontaktobj.VollName)
						nEmpfänger.BelegID = Kontaktobj.BelegID;

					// Example: list {a, b} and recipients {b, c}. Pass two removes a, pass three
					// adds c, and b keeps its entry with the name taken from the recipients.
					empfängerListe.Add(nEmpfänger);
				}
			}
		}

		/// <summary>
		/// Stores the copy-to-sender choice per user. The constructor reads it back.
		/// </summary>
		public override void FreeForm()
		{
			// The choice is written before base.FreeForm runs.
			if (User != null)
			{
				string tClassName = this.GetType().FullName;

				if (Modal)
					tClassName += "$Modal";

				User.SetBoolValue(this.GetType(), "KopieAnAbsender", cbOwnerCopy.Checked);
			}
			base.FreeForm();
		}

		/// <summary>
		/// Contacts are written only when the field was set. An unset list is skipped without a
		/// message.
		/// </summary>
		private void HinzufügeZuKontakteBasis()
		{
			if (empfängerListe is not null)
				HinzufügeZuKontaktePerEmpfängerliste();
		}

		/// <summary>
		/// Creates one contact entry per recipient and stores the new contact ID back on the
		/// recipient. Whether this happens depends on emailDialogKontaktOption: Ja creates without
		/// asking, Abfrage asks, Nein creates nothing. The progress dialog can stop the loop early.
		/// </summary>
		private void HinzufügeZuKontaktePerEmpfängerliste()
		{
			// Reached only through a direct call, since HinzufügeZuKontakteBasis checks for null
			// first.
			if (empfängerListe == null)
			{
				VerweisManager.SendeNachricht(WindowsControlLibrary.Globalization.Sprachtools.Translate("Die Empfängerliste ist leer."), WindowsControlLibrary.Globalization.Sprachtools.S_Achtung,
				MessageType.Warning, MessageOptions.Ok);
				return;
			}

			// Starting with Nein means that Nie, like any option other than Immer and Fragen,
			// creates nothing.
			MessageOption Ergebnis = MessageOption.Nein;

			if (emailDialogKontaktOption == EmailKontaktOption.Immer)
				Ergebnis = MessageOption.Ja;
			else if (emailDialogKontaktOption == EmailKontaktOption.Fragen)
				Ergebnis = VerweisManager.SendeNachricht(
					WindowsControlLibrary.Globalization.Sprachtools.Translate("Soll jeder Empfänger dieser E-Mail einen Eintrag in Kontakte erhalten?"),
					WindowsControlLibrary.Globalization.Sprachtools.S_Achtung, MessageType.Warning, MessageOptions.YesNo);

			if (Ergebnis == MessageOption.Ja)
			{
				// Neuer Kontakt
				TimeProgress_OBSOLETE frmProgress = new TimeProgress_OBSOLETE(true, true, false);
				frmProgress.SetDescription(WindowsControlLibrary.Globalization.Sprachtools.Translate("Bitte warten..."));
				frmProgress.SetDetailDescription(WindowsControlLibrary.Globalization.Sprachtools.Translate("Erstelle Kontakteinträge"));
				// The progress range equals the recipient count, one step per contact.
				frmProgress.SetRange(0, empfängerListe.Count);
				frmProgress.Show();


				try
				{
					for (int i = 0; i < empfängerListe.Count; i++)
					{
						IKontaktObjekt kObjekt = empfängerListe[i];
						IKontakt k;

						// A KontaktID of -1 means a new contact. Any other ID loads the existing
						// contact, which is then saved again with this mail.
						if (kObjekt.KontaktID == -1)
							k = new Kontakt();
						else
							k = new Kontakt(User, kObjekt.KontaktID);

						if (k == null)
							throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Die E-Mail kann nicht in Kontakte übernommen werden."));
						k.AnhangVonEmailForm = AnhangevonEmail;

						// Recipient types not listed here leave TeilnehmerTyp null.
						k.TeilnehmerTyp = kObjekt.EmpfängerTyp switch
						{
							EmpfängerTyp.Interessent => TeilnehmerTyp.KundeInteressent,
							EmpfängerTyp.Lieferant => TeilnehmerTyp.LieferantHersteller,
							EmpfängerTyp.Ansprechpartner => TeilnehmerTyp.Kein,
							EmpfängerTyp.Mitarbeiter => TeilnehmerTyp.MitarbeiterBewerber,
							EmpfängerTyp.Leiharbeiter => TeilnehmerTyp.Leiharbeiter,
							EmpfängerTyp.Manuell => TeilnehmerTyp.Manuell,
							EmpfängerTyp.ManuellPersonal => TeilnehmerTyp.ManuellPersonal,
							_ => null
						};

						// The linked record key and the contact-person data come from the
						// recipient object as resolved by ListeAusDBInformationenErstellen.
						k.TeilnehmerID = kObjekt.EmpfängerPrimaryKey;

						k.AnspID = kObjekt.AnsprechpartnerID;
						k.AnsprechpartnerName = kObjekt.AnsprechpartnerVollName;
						// Manual recipients have no linked record, so the company field holds
						// "Name <address>". An empty name leaves it unset.
						if (kObjekt.EmpfängerTyp == EmpfängerTyp.Manuell || kObjekt.EmpfängerTyp == EmpfängerTyp.ManuellPersonal)
						{
							if (!string.IsNullOrEmpty(kObjekt.VollName))
								k.Firma = kObjekt.VollName + " <" + kObjekt.EMail + ">";
						}


						k.Kontaktart = "E-Mail";
						k.Betreff = tbBetreff.Text;
						k.Bemerkungen = rtbNachricht.Rtf;
						// In Senden, contacts are created before register entries, so PostbuchID
						// here is whatever the recipient object held before this send.
						k.PosteintragID = kObjekt.PostbuchID;

						k.AnhangVonEmailForm = isAnhang;

						if (AnhangevonEmail)
						{
							// A new register-entry object is loaded and its ID plus one is stored;
							// example: ID 41 gives PosteintragID 42.
							pbe = (IPostbuchEintrag)ObjectSupport.ObjectLoader(WindowsControlLibrary.Interfaces.Dlls.Forms_Wawi, "WaWi.Postbuch.Postbucheintrag");
							k.PosteintragID = pbe.ID + 1;
						}

						k.SpeichereDatensatz();
						// The new contact ID goes back to the recipient. The register step links
						// it when it is above 0 and AnhangSpeichern is set.
						kObjekt.KontaktID = k.ID;

						// Marks the recipient so that the register step keeps its attachments and
						// links the contact.
						kObjekt.AnhangSpeichern = true;
						frmProgress.Increment(1);
						// An abort ends the loop after the current contact is saved. Contacts
						// already saved stay.
						if (frmProgress.IsAborting)
						{
							frmProgress.Close();
							break;
						}
					}
				}
				catch
				{
					throw;
				}
				finally
				{
					frmProgress.Close();
				}
			}
		}

		private void HinzufügeZuPostbuchBasis(Dictionary<string, IEcoDmsDokument> Dateien)
		{
			// Register entries are written only when the field was set.
			if (empfängerListe is not null)
				HinzufügeZuPostbuchPerEmpfängerliste(Dateien);
		}

		/// <summary>
		/// Writes one mail-register entry per recipient. The setting Soforteintrag of register 1
		/// decides: Alle writes visible entries, Abfrage asks and offers to keep attachments, Keine
		/// writes none. Entries may still be written hidden (Sichtbar = false) when the first
		/// recipient should keep attachments or when files were attached.
		/// </summary>
		private void HinzufügeZuPostbuchPerEmpfängerliste(Dictionary<string, IEcoDmsDokument> Dateien)
		{
			#region Prüfung nach Postbucheinstellung

			bool zuPostbuchBuchen = false;
			bool anhangSpeichern = true;

			// The setting is read from register 1 and cast to PostbuchKontaktOption. Values other
			// than the three handled below leave zuPostbuchBuchen false.
			PostbuchKontaktOption emailSendDialog = (PostbuchKontaktOption)Convert.ToInt32(DbConn.getScalar($"SELECT {DbConn.Functions.SQL_Cache.ExpressionString} Soforteintrag FROM postbuecher WHERE PostBuchID=1"));

			if (emailSendDialog == PostbuchKontaktOption.Alle)
			{
				zuPostbuchBuchen = true;
			}
			else if (emailSendDialog == PostbuchKontaktOption.Abfrage)
			{
				using ZephirCustomButtonDlg zc = new(false, WindowsControlLibrary.Globalization.Sprachtools.Translate("Soll jeder Empfänger dieser E-Mail einen Postbucheintrag erhalten?"),
					 WindowsControlLibrary.Globalization.Sprachtools.S_Achtung, MessageBoxButtons.YesNo, WindowsControlLibrary.Globalization.Sprachtools.Translate("Anhang speichern"), true);

				if (zc.ShowDialog(this) == DialogResult.Yes)
				{
					zuPostbuchBuchen = true;
					// The dialog's checkbox decides whether attachments are kept for all
					// recipients.
					anhangSpeichern = zc.IsCheckboxChecked;
				}
			}
			else if (emailSendDialog == PostbuchKontaktOption.Keine)
			{
				zuPostbuchBuchen = false;
			}

			// Checks write rights for the mail register before any entry is written. Missing
			// rights end up in the SecurityException handler of Senden.
			User.RollePermissionEx(Rolle.Postbuch_User, RolleAccess.Write);
			#endregion

			#region Wenn Postbucheintrag

			if (empfängerListe is not null)
			{
				if (zuPostbuchBuchen || (empfängerListe.Count > 0 && EmpfängerListe[0].AnhangSpeichern == true|| (AnhangevonEmail == true && zuPostbuchBuchen == false)))
				{

					TimeProgress_OBSOLETE tPrfm = new TimeProgress_OBSOLETE(true, true, false);
					tPrfm.SetDescription(WindowsControlLibrary.Globalization.Sprachtools.Translate("Bitte warten..."));
					tPrfm.SetDetailDescription(WindowsControlLibrary.Globalization.Sprachtools.Translate("Kontakte werden erstellt..."));
					tPrfm.SetRange(0, empfängerListe.Count);
					tPrfm.Show();


					try
					{
						IKontaktObjekt kOobjekt;

						// orginal starts as the manual type and is replaced only for recipients
						// with a contact-person ID.
						EmpfängerTyp orginal = personal ? EmpfängerTyp.ManuellPersonal : EmpfängerTyp.Manuell;
						for (int i = 0; i < empfängerListe.Count; i++)
						{
							kOobjekt = empfängerListe[i];

							// A recipient with a contact-person ID is recorded as a contact person
							// for this entry. Its original type is kept in orginal and restored
							// after saving.
							if (kOobjekt.AnsprechpartnerID != 0 && kOobjekt.AnsprechpartnerID != -1)
							{
								orginal = kOobjekt.EmpfängerTyp;//Übernehme Auftraggeber Adresstyp wenn Ansprechpartner
								kOobjekt.EmpfängerTyp = EmpfängerTyp.Ansprechpartner;
							}

							// One new register-entry object per recipient. A failed load stops
							// with an exception that Senden reports.
							pbe = (IPostbuchEintrag)ObjectSupport.ObjectLoader(WindowsControlLibrary.Interfaces.Dlls.Forms_Wawi, "WaWi.Postbuch.Postbucheintrag");
							if (pbe == null)
								throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Die E-Mail kann nicht in das Postbuch übernommen werden."));
							// The recipient carries the new entry's ID.
							kOobjekt.PostbuchID = pbe.ID;

							// Entries are created as confirmed outgoing mail.
							pbe.Bestätigt = true;

							switch (kOobjekt.EmpfängerTyp)
							{
								case EmpfängerTyp.Interessent:
									pbe.Adresstyp = PostAdresstyp.KundeInteressent;
									break;
								case EmpfängerTyp.Lieferant:
									pbe.Adresstyp = PostAdresstyp.LieferantHersteller;
									break;
								case EmpfängerTyp.Leiharbeiter:
									pbe.Adresstyp = PostAdresstyp.Leiharbeiter;
									break;
								case EmpfängerTyp.Ansprechpartner:
									pbe.Adresstyp = PostAdresstyp.Ansprechpartner;
									break;
								case EmpfängerTyp.Mitarbeiter:
									pbe.Adresstyp = PostAdresstyp.Personal;
									break;
								case EmpfängerTyp.Manuell:
									pbe.Adresstyp = PostAdresstyp.Sonstige;
									break;
								case EmpfängerTyp.ManuellPersonal:
									pbe.Adresstyp = PostAdresstyp.Sonstige;
									break;
							}

							if (kOobjekt.EmpfängerTyp is EmpfängerTyp.Ansprechpartner or EmpfängerTyp.Manuell or EmpfängerTyp.ManuellPersonal)
							{
								// An empty contact-person name falls back to the recipient's full
								// name.
								pbe.Ansprechpartner = kOobjekt.AnsprechpartnerVollName == "" ? kOobjekt.VollName : kOobjekt.AnsprechpartnerVollName;
							}

							// Aktuelle Anschrift des Begleitschreibens/ Ausgehangsrechnung benutzen.
							if (kOobjekt.AnschriftID == -1 && kOobjekt.BelegID != -1)
							{
								// A recipient with no address of its own but with a Beleg gets the
								// address of that purchase Beleg. A missing row leaves the address
								// unset.
								object AnschriftID = DbConn.getScalar(
									"SELECT AnschriftID FROM einkaufbeleg WHERE BelegID=" + kOobjekt.BelegID);
								if (AnschriftID != null)
								{
									pbe.Anschrift = (new Anschrift(Convert.ToInt32(AnschriftID), null)).Clone(true);
								}
							}
							// Wenn nicht: Nur das normale Kontakt-Objekt benutzen.
							else if (kOobjekt.AnschriftID == 0)
							{
								pbe.Anschrift = (new Anschrift(kOobjekt.AnschriftID, null)).Clone(true);
							}

							pbe.Dokumenttyp = 3;
							// The company field holds the record key for a linked business partner
							// and the contact-person ID for a contact person. Otherwise it holds
							// "Name <address>", or the bare address when there is no name.
							if (kOobjekt.EmpfängerPrimaryKey != -1 && kOobjekt.AnsprechpartnerID is 0 or -1
								&& (teilnehmerTyp != TeilnehmerTyp.Manuell && teilnehmerTyp != TeilnehmerTyp.ManuellPersonal))
							{
								pbe.Firma = kOobjekt.EmpfängerPrimaryKey.ToString();
							}
							else if (kOobjekt.EmpfängerPrimaryKey != -1 && kOobjekt.AnsprechpartnerID is not 0 and not -1)
							{
								pbe.Firma = kOobjekt.AnsprechpartnerID.ToString();
								pbe.Ansprechpartner = kOobjekt.AnsprechpartnerVollName == "" ? kOobjekt.VollName : kOobjekt.AnsprechpartnerVollName;
							}
							else if (!string.IsNullOrEmpty(kOobjekt.VollName))
							{
								pbe.Firma = kOobjekt.VollName + " <" + kOobjekt.EMail + ">";
							}
							else
							{
								pbe.Firma = kOobjekt.EMail;
							}

							pbe.Email = kOobjekt.EMail;
							pbe.Betreff = tbBetreff.Text;
							pbe.Inhalt = rtbNachricht.Rtf;
							pbe.Posttyp = Posttyp.Postausgang;
							// Entries are visible only when the user or the setting chose register
							// entries; otherwise they are written hidden.
							pbe.Sichtbar = zuPostbuchBuchen;

							// The contact link is set only for recipients with a saved contact
							// that keep their attachments.
							if (kOobjekt.KontaktID > 0 && kOobjekt.AnhangSpeichern)
								pbe.KontaktID = kOobjekt.KontaktID;

							// When the user declined keeping attachments and no contact was handed
							// in, this recipient's attachment flag is cleared.
							if (!anhangSpeichern && Kontakt == null && kOobjekt.AnhangSpeichern != false)
								kOobjekt.AnhangSpeichern = false;

							// A new progress dialog is created for each recipient and handed to
							// each attachment call.
							ZephirProgressDialog postbuchdialog = new ZephirProgressDialog(FindForm(), ProgressDialogTyp.PostbuchSenden);
							// While anhangSpeichern is still true, every recipient gets all files;
							// otherwise only recipients that kept their own flag do.
							if (anhangSpeichern || kOobjekt.AnhangSpeichern)
							{
								foreach (KeyValuePair<string, IEcoDmsDokument> item in Dateien)
								{
									// An attachment counts as an e-invoice only when its archive
									// document says so. Plain files with a null document never do.
									pbe.HinzufügenZumEmpfänger(item, item.Value is not null && item.Value.ERechnung == true, postbuchdialog);
								}
							}


							// The entry must be in edit mode to be saved, and it leaves edit mode
							// afterwards.
							pbe.AktiviereEditiermodus();
							pbe.SpeichereDatensatz();
							pbe.VerlasseEditiermodus();

							tPrfm.Increment(1);
							// A type changed to Ansprechpartner above is set back, so later steps
							// see the original type.
							if (empfängerListe[i].EmpfängerTyp == EmpfängerTyp.Ansprechpartner)
							{
								empfängerListe[i].EmpfängerTyp = orginal;// Übergabe wieder zurücksetzen
							}

							if (tPrfm.IsAborting)
							{
								tPrfm.Close();
								break;
							}
							// On abort the loop breaks before this line, so the ID of the entry
							// saved last is not recorded.
							postbucheintragID = pbe.ID;
						}
					}
					catch
					{
						throw;
					}
					finally
					{
						tPrfm.Close();
						// Runs after the loop, also on errors, and selects the main window.
						Forms.MainWindowHelper.MainWindow.Select();
					}
				}
			}
			#endregion

		}

		/// <summary>
		/// Collects the archive documents for DokIds in the current DmsOrdner and only in their
		/// latest version (FolgeDmsID IS NULL). Outside the Beleg setup, the origin Beleg and the
		/// predecessor and successor Belege are added to DokIds first. An empty ID list or a
		/// missing client returns an empty list.
		/// </summary>
		public List<IEcoDmsDokument> LadeDokumente(bool BelegEinrichtung = false)
		{
			// The result starts empty and is returned once it is filled.
			List<IEcoDmsDokument> dokumentListe = [];
			if (!BelegEinrichtung)
			{
				// The origin ID is added once; example: with origin 12 and DokIds {5}, the list
				// becomes {5, 12}.
				if ((UrsprungsbelegID > 0) && !(DokIds.Contains(UrsprungsbelegID)))
					DokIds.Add(UrsprungsbelegID);

				if (VorgängerbelegIds != null)
					DokIds.AddRange(VorgängerbelegIds);
				if (FolgebelegIds != null)
					DokIds.AddRange(FolgebelegIds);
			}

			// An empty ID list or a missing folder gives an empty list without contacting the
			// client.
			if ((DokIds.Count > 0) && DmsOrdner != null)
			{
				EcoDmsClient client = DmsManager.Instanz.GetClient<EcoDmsClient>();
				// A missing client gives an empty list.
				if (client == null)
				{
					return [];
				}
				// Status and type lists are fetched before the documents. The classification
				// details are fetched once and shared by every document.
				client.GetDokumentStati();
				client.GetDokumentTypen();
				EcoDmsClassificationDetails[] details = client.GetDetailierteKlassifizierteAttribute();

				// The filter combines the folder ID, the IN list of record IDs and the
				// latest-version condition.
				foreach (EcoDmsDokument doc in Daten.Basis.Dms.ecoDMS.EcoDmsDokument.DokumenteLaden($"WHERE eTabellenname = {DmsOrdner.ID} AND DatensatzID IN ({string.Join(",", DokIds)}) AND FolgeDmsID IS NULL "))
				{
					// A document already in the list is skipped, so it gets only one info request.
					if (!dokumentListe.Contains(doc))
					{
						// Each document gets its archive info by DMS ID and classification
						// document ID.
						EcoDmsDocumentInfo info = client.GetDokumentInfo(doc.DmsID, doc.KlassifizierungsdokumentID);
						doc.DokumentInfo = info;
						doc.KlassifizierungsDetails = details;
						dokumentListe.Add(doc);
					}
				}
				return dokumentListe;
			}
			return [];
		}

		/// <summary>
		/// Resolves each manual recipient through its e-mail address across contact persons,
		/// customers, staff and temporary workers. The first query column marks the source: 1 to 4.
		/// A unique match, or one matching the handed-in record ID and participant type, is taken
		/// directly. Several other matches ask the user, and cancelling leaves the recipient
		/// manual.
		/// </summary>
		private void ListeAusDBInformationenErstellen()
		{
			if (empfängerListe == null)
				return;

			// Only manual recipients with an address are looked up. Other recipients keep the data
			// they already have.
			foreach (IKontaktObjekt kObjekt in empfängerListe)
			{
				if (kObjekt.EmpfängerTyp == EmpfängerTyp.Manuell || kObjekt.EmpfängerTyp == EmpfängerTyp.ManuellPersonal)
				{
					if (!string.IsNullOrEmpty(kObjekt.EMail))
					{
						// Backslashes and single quotes are doubled before the address is put into
						// the LIKE patterns.
						string email = kObjekt.EMail.Replace("\\", "\\\\").Replace("'", "''");

						#region SELECT

						// LIKE with '%' on both sides matches substrings, so a stored field that
						// merely contains the searched address, or holds several addresses, also
						// matches. Column 2 holds the stored type for contact persons and
						// customers and "00" for staff and temporary workers. Column 5 has a name
						// only for contact persons.
						string select =
							"SELECT 1, AnspID AS ID, eTyp AS Typ, a.AnschriftID, aFirmBez1, CONCAT(aVName,' ',aName) AS aName " +
							"FROM ansprechpartner a " +
							"LEFT JOIN kunden k ON k.KundenID = a.KundenID " +
							"WHERE a.aEmail LIKE '%" + email + "%' " +
							"UNION ALL " +
							"SELECT 2, KundenID AS ID,  eTyp AS Typ, AnschriftID, aFirm1, '' AS aName " +
							"FROM kunden " +
							"WHERE aEmail LIKE '%" + email + "%' " +
							"UNION ALL " +
							"SELECT 3, PersID AS ID, '00' AS Typ, AnschriftID, CONCAT(aVName,' ',aName), '' AS aName " +
							"FROM personal " +
							"WHERE aEmail LIKE '%" + email + "%' OR aPrivEMail LIKE '%" + email + "%' " +
							"UNION ALL " +
							"SELECT 4, LeihArbID AS ID, '00' AS Typ, AnschriftID, CONCAT(aVName,' ',aName), '' AS aName " +
							"FROM leiharbeiter " +
							"WHERE aEmail LIKE '%" + email + "%'";
						#endregion

						ZephirDataTable dt = new ZephirDataTable(DbConn, select);
						// pos remembers the row of the last name match, and gefunden counts the
						// matches.
						int pos = -1;
						int gefunden = 0;
						// The scan starts at the first row.
						dt.First();
						while (!dt.EOF)
						{
							string nName = dt.GetNullsafeString(5);

							// The record ID handed in via EmpfID wins when the first character of
							// the type column equals TeilnehmerIndex + 1.
							if (empfID == dt.GetInt32(1) && (TeilnehmerIndex + 1).ToString() == dt.GetString(2).Substring(0, 1))
							{
								// A record-ID match ends the scan at once.
								pos = dt.Cursor;
								gefunden = 1;
								break;
							}

							// Only contact-person rows carry a name, so name matching applies only
							// to them.
							if (!string.IsNullOrEmpty(nName))
							{
								if (nName == kObjekt.VollName ||
									(!string.IsNullOrEmpty(kObjekt.AnsprechpartnerVollName) && nName == kObjekt.AnsprechpartnerVollName))
								{
									pos = dt.Cursor;
									gefunden++;
								}
							}
							dt.Next();
						}
						// Exactly one match moves to its row, while none or several start from the
						// first row. Example: two rows with the recipient's name give gefunden 2,
						// so the user must choose.
						if (gefunden == 1)
							dt.MoveTo(pos);
						else
							dt.First();

						// When no row is found, the recipient stays manual.
						if (dt.RowCount > 0)
						{
							bool abbruch = false;

							// The choice dialog appears only with more than one row and no unique
							// match. A single row is taken directly.
							if (dt.RowCount > 1 && gefunden != 1)
							{
								// The progress bar is suspended so that it does not cover the
								// dialog.
								ProgressDialogAsync_OBSOLETE.SuspendProgressbar();

								using EMailListe eListe = new EMailListe(WindowsControlLibrary.Globalization.Sprachtools.Translate("Es wurden mehrere Personen unter der E-Mail-Adresse '{0}' gefunden.\rBitte wählen Sie eine aus.", kObjekt.EMail), dt);
								if (eListe.ShowDialog(this) == DialogResult.Cancel)
									abbruch = true;
							}

							// The source number of the current row picks the branch below.
							int typ = dt.GetInt32(0);

							if (typ != -1 && !abbruch)
							{
								//es konnte eine Person gefunden werden
								if (typ == 1)
								{
									//es handelt sich um einen Ansprechpartner
									kObjekt.EmpfängerTyp = EmpfängerTyp.Ansprechpartner;
									kObjekt.EmpfängerPrimaryKey = dt.GetNullsafeInt("ID", 0);
									kObjekt.AnschriftID = dt.GetNullsafeInt("AnschriftID", 0);
									// For a contact person, the owning customer row decides
									// between interested party and supplier.
									ZephirDataTable dttyp = new ZephirDataTable(DbConn,
										"SELECT k.KundenID,eTyp FROM kunden k,ansprechpartner a WHERE k.KundenID=a.KundenID AND a.AnspID=" + dt.GetInt32("ID"));
									if (dttyp.RowCount > 0)
									{
										dttyp.First();
										string typStr = dttyp.GetString(1);

										// The type value 1 marks an interested party. Any other
										// value counts as a supplier, both here and in the typ ==
										// 2 branch.
										if (dttyp.GetInt32(1) == 1)
										{
											kObjekt.EmpfängerTyp = EmpfängerTyp.Interessent;
										}
										else
										{
											kObjekt.EmpfängerTyp = EmpfängerTyp.Lieferant;
										}
										// The primary key becomes the customer ID, while
										// AnsprechpartnerID keeps the contact person.
										kObjekt.EmpfängerPrimaryKey = dttyp.GetNullsafeInt(0, 0);
										kObjekt.AnschriftID = dt.GetNullsafeInt("AnschriftID", 0);
										kObjekt.AnsprechpartnerVollName = dt.GetNullsafeString("aName");
										// The table's name column gets the contact name plus a
										// translated marker for customer or supplier.
										dt["aName"] = $"{kObjekt.AnsprechpartnerVollName}/{(dttyp.GetInt32(1) == 1 ? WindowsControlLibrary.Globalization.Sprachtools.TranslateDom(WindowsControlLibrary.Globalization.Domain.Kunden, "K") : WindowsControlLibrary.Globalization.Sprachtools.TranslateDom(WindowsControlLibrary.Globalization.Domain.Kunden, "L"))}";
										kObjekt.AnsprechpartnerID = dt.GetNullsafeInt("ID", 0);
									}
									else
									{
										// A contact person without a customer row stays of type
										// Ansprechpartner, with its own ID as the key.
										kObjekt.EmpfängerTyp = EmpfängerTyp.Ansprechpartner;
									}
								}
								else if (typ == 2)
								{
									//es handelt sich um einen Kunden/Lieferant
									if (dt.GetNullsafeInt("typ", 0) == 1)
									{
										kObjekt.EmpfängerTyp = EmpfängerTyp.Interessent;
									}
									else
									{
										kObjekt.EmpfängerTyp = EmpfängerTyp.Lieferant;
									}
									kObjekt.EmpfängerPrimaryKey = dt.GetNullsafeInt("ID", 0);
									kObjekt.AnschriftID = dt.GetNullsafeInt("AnschriftID", 0);
								}
								else if (typ == 3)
								{
									//es handelt sich um einen Mitarbeiter
									kObjekt.EmpfängerTyp = EmpfängerTyp.Mitarbeiter;
									kObjekt.EmpfängerPrimaryKey = dt.GetNullsafeInt("ID", 0);
									kObjekt.AnschriftID = dt.GetNullsafeInt("AnschriftID", 0);
								}
								else if (typ == 4)
								{
									//es handelt sich um einen Leiharbeiter
									kObjekt.EmpfängerTyp = EmpfängerTyp.Leiharbeiter;
									kObjekt.EmpfängerPrimaryKey = dt.GetNullsafeInt("ID", 0);
									kObjekt.AnschriftID = dt.GetNullsafeInt("AnschriftID", 0);
								}
							}
						}
					}
				}
			}
		}

		private void InitializeSchriftartRTB()
		{
			rtbNachricht.FontVorgabe(WindowsControlLibrary.ZephirEinrichtung.SchriftartVoreinstellungen.ArtikelTexte);
		}

		/// <summary>
		/// Removes the selected items and then rebuilds AnhängeEmail from the remaining list items.
		/// Removing any PDF attachment clears all of pdf_Anhang. The selection is copied first,
		/// because deleting items changes SelectedItems.
		/// </summary>
		private void LöscheAnhänge()
		{
			foreach (ListViewItem lvi in new ArrayList(lvDateien.SelectedItems.ToList()))
			{
				if (pdf_Anhang.Count > 0)
				{
					// The Tag is cast to the path and document pair that each attachment item
					// carries.
					if ((pdf_Anhang.Keys).Contains(((KeyValuePair<string, IEcoDmsDokument>)lvi.Tag).Key))
					{
						pdf_Anhang.Clear();
					}
				}

				// DeleteItem removes the item from the list view before the ID map is updated.
				lvDateien.DeleteItem(lvi);
				if (VorhandeneEcoDokIDs.ContainsValue(lvi))
				{
					KeyValuePair<int, ListViewItem> idEcoItemKvp = VorhandeneEcoDokIDs.First(kvp => kvp.Value == lvi);
					VorhandeneEcoDokIDs.Remove(idEcoItemKvp.Key);
				}
			}

			// Entries of AnhängeEmail that have no list item are dropped by this rebuild. A path
			// repeated on two items makes Add throw.
			AnhängeEmail = new Dictionary<string, IEcoDmsDokument>();

			foreach (ListViewItem lvi in lvDateien.Items)
			{
				KeyValuePair<string, IEcoDmsDokument> kvp = (KeyValuePair<string, IEcoDmsDokument>)lvi.Tag;
				AnhängeEmail.Add(kvp.Key, kvp.Value);
			}
		}

		/// <summary>
		/// Runs the whole send flow in a fixed order: leftover-text check, sender and recipient
		/// checks, attachment and subject prompts, address cleanup and validation, building the
		/// message, sending, then writing contact and mail-register entries. It returns true only
		/// when sending succeeded or was skipped. Every early return restores the send button and
		/// cursor in the finally block.
		/// </summary>
		private bool Senden(bool EmailVersandÜberspringen)
		{
			// These checks must run before AddRemainingText. Otherwise unparsable leftover text
			// would be turned into an address item and pass the HasItems checks below.
			if (PrüfeUngültigenEmailRestText(itbAbsender, WindowsControlLibrary.Globalization.Sprachtools.Translate("Absender"))
				|| PrüfeUngültigenEmailRestText(itbEmpfänger, WindowsControlLibrary.Globalization.Sprachtools.Translate("Empfänger"))
				|| PrüfeUngültigenEmailRestText(itbCc, WindowsControlLibrary.Globalization.Sprachtools.Translate("Cc"))
				|| PrüfeUngültigenEmailRestText(itbBcc, WindowsControlLibrary.Globalization.Sprachtools.Translate("Bcc")))
			{
				return false;
			}

			// Leftover text that passed the check above is turned into an item.
			itbAbsender.AddRemainingText();
			itbEmpfänger.AddRemainingText();
			itbCc.AddRemainingText();
			itbBcc.AddRemainingText();

			if (itbAbsender.HasItems() == false)
			{
				VerweisManager.SendeNachricht(WindowsControlLibrary.Globalization.Sprachtools.Translate("Bitte geben Sie einen Absender an."));
				itbAbsender.Focus();
				return false;
			}

			if (itbEmpfänger.HasItems() == false)
			{
				VerweisManager.SendeNachricht(WindowsControlLibrary.Globalization.Sprachtools.Translate("Bitte geben Sie mindestens einen Empfänger an."));
				itbEmpfänger.Focus();
				return false;
			}

			if (anhängeprüfen && lvDateien.Items.Count == 0)
			{
				// Only a Yes answer lets sending go on without attachments.
				if (VerweisManager.SendeNachricht(WindowsControlLibrary.Globalization.Sprachtools.Translate("Möchten Sie wirklich die Anhänge leer lassen?"), "",
					MessageType.Information, MessageOptions.YesNo) != MessageOption.Ja)
				{
					lvDateien.Focus();
					return false;
				}
			}

			string Betreff;
			if (tbBetreff.Text == "")
			{
				if (VerweisManager.SendeNachricht(WindowsControlLibrary.Globalization.Sprachtools.Translate("Möchten Sie wirklich keinen Betreff angeben?"), "",
					MessageType.Information, MessageOptions.YesNo) == MessageOption.Ja)
				{
					// The placeholder goes only into the message; the subject box stays empty.
					Betreff = WindowsControlLibrary.Globalization.Sprachtools.Translate("< Kein Betreff >");
				}
				else
				{
					tbBetreff.Focus();
					return false;
				}
			}
			else
			{
				Betreff = tbBetreff.Text;
			}

			IEnumerable<string> cc;
			IEnumerable<string> bcc;
			IEnumerable<string> empf;

			string t;
			IEnumerable<string> fehler;
			string absender;
			List<string> empfänger;
			string archiv;
			string HtmlStr;
			ZephirMailMessage mailMsg;

			// The finally block always resets emailDialogKontaktOption to Abfrage. An option set
			// from the Beleg settings therefore lasts for one send only.
			try
			{
				// Bereinigen
				tsSenden.Enabled = false;
				// The send button stays disabled and the wait cursor stays on until the finally
				// block.
				Cursor = Cursors.WaitCursor;

				cc = [.. itbCc.Items.Select(adresse => Cleaner(adresse))];
				bcc = [.. itbBcc.Items.Select(adresse => Cleaner(adresse))];
				empf = [.. itbEmpfänger.Items.Select(adresse => Cleaner(adresse))];

				// The cleaned items are written back to the boxes. Bcc is set without raising its
				// change event.
				itbCc.SetItems(cc);
				itbBcc.SetItemsWithoutEvent(bcc);
				itbEmpfänger.SetItems(empf);
				// The sender box allows one item (MaxItems = 1), so First() is the only sender.
				// The HasItems check above guarantees it exists.
				itbAbsender.SetItem(Cleaner(itbAbsender.Items.First()));

				// Betreff was read above, so trimming the box here does not change it.
				tbBetreff.Text = tbBetreff.Text.Trim();

				// Prüfen
				t = EmailHelper.CheckValidAddress(itbAbsender.Items.First());

				// ValidateAddresses returns the invalid entries; an empty result means every
				// address passed.
				fehler = EmailHelper.ValidateAddresses(itbEmpfänger.Items);

				// CheckValidAddress returns null for a valid address and the string "true" when
				// the address has umlauts. Any other non-null value is the text shown as invalid.
				if (t == "true")
				{
					VerweisManager.SendeNachricht(WindowsControlLibrary.Globalization.Sprachtools.Translate("Der Absender enthält ungültige Umlaute."));
					itbAbsender.Focus();
					return false;
				}
				else if (t != null)
				{
					VerweisManager.SendeNachricht(WindowsControlLibrary.Globalization.Sprachtools.Translate("Der Absender [{0}] scheint ungültig zu sein.", t));
					itbAbsender.Focus();
					return false;
				}
				else
				{
					absender = itbAbsender.Items.First();
				}


				// Invalid To addresses stop the send before the message is built.
				if (fehler.Count() > 0)
				{
					VerweisManager.SendeNachricht(WindowsControlLibrary.Globalization.Sprachtools.Translate("Die folgenden Adressen sind ungültig:") + string.Join("\r\n\t• ", fehler));
					itbAbsender.Focus();
					return false;
				}

				fehler = EmailHelper.ValidateAddresses(itbEmpfänger.Items);

				if (t == "true")
				{
					VerweisManager.SendeNachricht(WindowsControlLibrary.Globalization.Sprachtools.Translate("Der Empfänger enthält ungültige Umlaute."));
					itbEmpfänger.Focus();
					return false;
				}
				else if (t != null)
				{
					VerweisManager.SendeNachricht(WindowsControlLibrary.Globalization.Sprachtools.Translate("Der Empfänger [{0}] scheint ungültig zu sein.", t));
					itbEmpfänger.Focus();
					return false;
				}
				else
				{
					empfänger = itbEmpfänger.Items.ToList<string>();
				}

				// The message is built only after the sender and the To addresses have passed.
				mailMsg = new ZephirMailMessage();
				mailMsg.Betreff = Betreff;
				mailMsg.Absender = new EMailAdresse(absender);

				// Each To item becomes its own EMailAdresse.
				mailMsg.Empfänger.AddRange(empfänger.Select(adresse => new EMailAdresse(adresse)));


				if (itbCc.HasItems())
				{
					fehler = EmailHelper.ValidateAddresses(itbCc.Items);

					if (fehler.Count() > 0)
					{
						VerweisManager.SendeNachricht(WindowsControlLibrary.Globalization.Sprachtools.Translate("Die folgenden Adressen sind ungültig:") + string.Join("\r\n\t• ", fehler));
						itbCc.Focus();
						return false;
					}

					if (t == "true")
					{
						VerweisManager.SendeNachricht(WindowsControlLibrary.Globalization.Sprachtools.Translate("Der Cc-Empfänger enthält ungültige Umlaute."));
						itbCc.Focus();
						return false;
					}
					else if (t != null)
					{
						VerweisManager.SendeNachricht(WindowsControlLibrary.Globalization.Sprachtools.Translate("Der Cc-Empfänger [{0}] scheint ungültig zu sein.", t));
						itbCc.Focus();
						return false;
					}
					else
					{
						// The Cc and Bcc lists are set only when their boxes have items.
						mailMsg.CC = new List<EMailAdresse>(itbCc.Items.Select(adresse => new EMailAdresse(adresse)));
					}
				}

				if (itbBcc.HasItems())
				{
					fehler = EmailHelper.ValidateAddresses(itbBcc.Items);

					if (fehler.Count() > 0)
					{
						VerweisManager.SendeNachricht(WindowsControlLibrary.Globalization.Sprachtools.Translate("Die folgenden Adressen sind ungültig:") + string.Join("\r\n\t• ", fehler));
						itbBcc.Focus();
						return false;
					}

					if (t == "true")
					{
						VerweisManager.SendeNachricht(WindowsControlLibrary.Globalization.Sprachtools.Translate("Der Bcc-Empfänger enthält ungültige Umlaute."));
						itbBcc.Focus();
						return false;
					}
					else if (t != null)
					{
						VerweisManager.SendeNachricht(WindowsControlLibrary.Globalization.Sprachtools.Translate("Der Bcc-Empfänger [{0}] scheint ungültig zu sein.", t));
						itbBcc.Focus();
						return false;
					}
					else
					{
						mailMsg.BCC = new List<EMailAdresse>(itbBcc.Items.Select(adresse => new EMailAdresse(adresse)));
					}
				}

				mailMsg.KopieAnAbsender = cbOwnerCopy.Checked;

				// Immer mit archiv und Datenbankname erzeugen

				archiv = DbConn.Database switch
				{
					"valnefen" => "jt",
					"gartera" => "gartera",
					"sybevio" => "sybevio",
					"renlafen" => "jd",
					_ => "",
				};


				// Some database names map to an archive tag. For those, an archive copy address
				// built from the tag is added to ArchivC; other databases get none.
				if (archiv != "")
				{
					mailMsg.ArchivC += "arch.avenue." + archiv + "@archiv.example";
				}


				HtmlStr = "<!DOCTYPE html><html><head></head><body>" +
					RtfPipe.Rtf.ToHtml(Regex.Replace(rtbNachricht.Rtf, @"\\ulwave", "")) +
					"</body></html>";

				// prolog is empty unless SetEMailHeader supplied a header prolog. It is placed
				// before the HTML document.
				mailMsg.Nachricht = prolog + HtmlStr;

				// The index follows the order the items were added in the constructor: 0 = high, 1
				// = normal, 2 = low. Any other index sends with normal priority.
				mailMsg.Priority = cbPriorität.SelectedIndex switch
				{
					0 => System.Net.Mail.MailPriority.High,
					1 => System.Net.Mail.MailPriority.Normal,
					2 => System.Net.Mail.MailPriority.Low,
					_ => System.Net.Mail.MailPriority.Normal,
				};

				// PDF attachments whose path is already in AnhängeEmail are skipped here, because
				// the loop below attaches them.
				if (pdf_Anhang.Count > 0)
				{
					// Archive documents built below are collected here and written back after the
					// loop.
					Dictionary<string, IEcoDmsDokument> tempDokumenteMitPfad = [];
					foreach (KeyValuePair<string, IEcoDmsDokument> kvp in pdf_Anhang)
					{
						// One dictionary per PDF, so each of these attachments carries one path.
						Dictionary<string, IEcoDmsDokument> dokument = new Dictionary<string, IEcoDmsDokument>();

						if (AnhängeEmail.ContainsKey(kvp.Key) == false)
						{
							EcoDmsDokument tempDokument = null;

							// A PDF without an archive document gets one built from
							// EcoDmsDokument. The "<ecodms>" placeholder in the description is
							// replaced by the file name after the last backslash. Example:
							// "C:\x\R1.pdf" gives "R1.pdf".
							if (EcoDmsDokument != null && kvp.Value == null)
							{
								string beschreibung = EcoDmsDokument.Beschreibung;
								int pos = kvp.Key.LastIndexOf("\\") + 1;
								beschreibung = beschreibung.Replace("<ecodms>", kvp.Key.Substring(pos, kvp.Key.Length - pos));


								tempDokument = new EcoDmsDokument
								{
									Beschreibung = beschreibung,
									Dateiname = beschreibung,
									Ansprechpartnername = EcoDmsDokument.Ansprechpartnername,
									BelegDatum = EcoDmsDokument.BelegDatum,
									Belegnummer = EcoDmsDokument.Belegnummer,
									Firma = EcoDmsDokument.Firma,
									Hauptbelegnummer = EcoDmsDokument.Hauptbelegnummer,
									Kundennummer = EcoDmsDokument.Kundennummer,
									Rechnungsnummer = EcoDmsDokument.Rechnungsnummer,
									ERechnung = EcoDmsDokument.ERechnung
								};
								if (!tempDokumenteMitPfad.ContainsKey(kvp.Key))
								{
									tempDokumenteMitPfad.Add(kvp.Key, tempDokument);
								}


							}


							// The attachment uses the built document when there is one, otherwise
							// the document handed in.
							dokument.Add(kvp.Key, tempDokument is not null ? tempDokument : kvp.Value);

							mailMsg.Anhänge.Add(new MailAttachment(dokument));
						}
					}

					// Entries are written back into pdf_Anhang after the loop, because a
					// dictionary cannot be changed while it is being enumerated.
					foreach (KeyValuePair<string, IEcoDmsDokument> item in tempDokumenteMitPfad)
					{
						pdf_Anhang[item.Key] = item.Value;
					}
				}

				// Each path in AnhängeEmail is attached together with its archive document.
				foreach (KeyValuePair<string, IEcoDmsDokument> anhaengeEmail in AnhängeEmail)
				{
					Dictionary<string, IEcoDmsDokument> datei = [];

					// A key may hold several paths separated by ';'. Each path becomes its own
					// entry.
					string[] dateinamen = anhaengeEmail.Key.Split(';');
					foreach (string dateiname in dateinamen)
					{
						datei.Add(dateiname, anhaengeEmail.Value);

						mailMsg.Anhänge.Add(new MailAttachment(datei));
					}
				}

				// Senden und in die Kontakte schreiben.

				Exception sendeException = null;
				// flag holds the send result. sendeException keeps a send failure so it can be
				// rethrown after the progress bar is closed.
				bool flag;
				// With sending skipped, the mail counts as sent. The contact and mail-register
				// entries below are still written, which makes this an archive-only path.
				if (EmailVersandÜberspringen)
				{
					flag = true;
					gesendet = true;
				}
				else
				{
					try
					{
						// A progress bar is shown during sending and closed in the finally block
						// below.
						ProgressDialogAsyncNew_OBSOLETE.Instance.StartProgressbar(this, WindowsControlLibrary.Globalization.Sprachtools.Translate("Die E-Mail wird versendet..."));

						// On the simple path emailListe stays empty.
						List<ZephirMailMessage> emailListe = [];
						// The per-recipient salutation path runs only when AutoAnrede is set and
						// SetEMailHeader collected salutations from Cc/Bcc. Otherwise one message
						// goes to all recipients.
						if (tempAnreden?.Count > 0 && AutoAnrede)
						{
							// The salutation of each Cc or Bcc address is copied from tempAnreden,
							// matched by the address text.
							foreach (MailAddress mail in mailMsg.BCC.Union(mailMsg.CC))
							{
								if (tempAnreden.ContainsKey(mail.ToString()))
								{
									((EMailAdresse)mail).Anrede = tempAnreden[mail.ToString()];
								}
							}

							// Cc and Bcc recipients that have a salutation are taken out of the
							// shared message. Each one later gets its own copy with a personalised
							// body; the others stay in the shared message.
							List<EMailAdresse> tempEmpfänger = new(mailMsg.BCC.Union(mailMsg.CC).Where(m => m.Anrede != null));
							// Removing from both lists covers an address found in either one.
							foreach (EMailAdresse adresse in tempEmpfänger)
							{
								mailMsg.BCC.Remove(adresse);
								mailMsg.CC.Remove(adresse);
							}
							cacheEmpfänger.Distinct();
							for (int i = 0; i < mailMsg.Empfänger.Count; i++)
							{
								// A To recipient is matched against the addresses picked in the
								// address dialogs by address and trimmed display name. Only
								// entries with a contact-person ID (AnspID > 0) can get a
								// salutation from the database.
								EMailAdresse mail = cacheEmpfänger.FirstOrDefault(e => e.Address == mailMsg.Empfänger[i].Address && e.DisplayName.Trim() == mailMsg.Empfänger[i].DisplayName.Trim());
								if (mail != null)
								{

									// Entries without a contact-person ID get no salutation.
									if (mail.AnspID > 0)
									{
										// Three lookups by contact-person ID: the gender value,
										// the surname and the letter salutation. Missing text
										// becomes "".
										int geschlecht = Convert.ToInt32(DbConn.getScalar(string.Format("SELECT a.eGeschlecht FROM anrede a JOIN ansprechpartner ansp ON a.AnredeID=ansp.AnredeID WHERE ansp.AnspID={0}", mail.AnspID)));
										string name = DbTools.ToNullsafeString(DbConn.getScalar(string.Format("SELECT aName FROM ansprechpartner WHERE AnspID={0}", mail.AnspID)), "");
										string briefAnrede = DbTools.ToNullsafeString(DbConn.getScalar(string.Format("SELECT a.aBriefanrede FROM ansprechpartner ansp JOIN anrede a ON a.AnredeID=ansp.AnredeID WHERE ansp.AnspID={0}", mail.AnspID)), "");

										// The matched cache entry is removed, so a duplicate To
										// address takes the next cached entry.
										cacheEmpfänger.Remove(mail);

										// Gender values 0 and 1 get the letter salutation followed
										// by the surname. Value 3 gets the salutation alone. Any
										// other value leaves Anrede null, and that recipient stays
										// in the shared message.
										if (geschlecht == 0 || geschlecht == 1)
										{
											// The salutation ends with two RTF paragraph marks.
											// Those are turned into line breaks when the
											// salutation is inserted into the body below.
											mailMsg.Empfänger[i].Anrede = $"{briefAnrede} {name},\\par\\par ";
										}
										else if (geschlecht == 3)
										{
											mailMsg.Empfänger[i].Anrede = $"{briefAnrede},\\par\\par ";
										}
									}
								}
							}

							for (int i = 0; i < mailMsg.Empfänger.Count; i++)
							{
								if (mailMsg.Empfänger[i].Anrede != null)
								{
									// To recipients with a salutation join the personalised list
									// and leave the shared message.
									tempEmpfänger.Add(mailMsg.Empfänger[i]);
									// The index is decremented after RemoveAt so that the element
									// which moves into slot i is not skipped.
									mailMsg.Empfänger.RemoveAt(i--);
								}
							}

							// The shared message is sent only if some To, Cc or Bcc recipients
							// have no salutation. Otherwise only the personalised copies go out.
							if (mailMsg.Empfänger.Count > 0 || mailMsg.CC.Count > 0 || mailMsg.BCC.Count > 0)
							{
								emailListe.Add(mailMsg);
							}
							foreach (var item in tempEmpfänger.Where(m => m.Anrede != null))
							{
								// Each copy is built from the shared message after the removals
								// and then keeps only its one recipient in To.
								var tempMail = new ZephirMailMessage(mailMsg);

								// The body is built in a throwaway RichTextBox so the editor text
								// is not changed. The saved text is then written back to
								// rtbNachricht.
								var temp = rtbNachricht.Text;

								// The throwaway RichTextBox is disposed once the HTML is built.
								using (var tempRTB = new RichTextBox())
								{
									tempRTB.Font = rtbNachricht.Font;
									tempRTB.Rtf = rtbNachricht.Rtf;
									tempRTB.Select(0, 0);
									// The salutation goes in at the start of the body. Example:
									// letter salutation B and surname N give "B N," followed by
									// two line breaks and a space, then the original text.
									tempRTB.SelectedText = item.Anrede.Replace(@"\par", "\n");
									string HtmlStrMail = "<!DOCTYPE html><html><head></head><body>" +
										RtfPipe.Rtf.ToHtml(Regex.Replace(tempRTB.Rtf, @"\\ulwave", "")) +
										"</body></html>";

									tempMail.Nachricht = prolog + HtmlStrMail;
								}
								rtbNachricht.Text = temp;

								tempMail.Empfänger.Clear();
								tempMail.CC.Clear();
								tempMail.BCC.Clear();
								tempMail.Empfänger.Add(item);
								emailListe.Add(tempMail);
							}
						}

						// Sending stops at the first failed message. flag then reports the
						// failure, even if earlier copies were already sent.
						flag = false;
						// Without personalised copies, the message goes out in a single send.
						if (emailListe.Count == 0)
							flag = mailMsg.SendMessage(true);
						else
						{
							foreach (ZephirMailMessage mailMsgAnrede in emailListe)
							{
								flag = mailMsgAnrede.SendMessage(true);
								if (!flag)
									break;
							}
						}

					}
					catch (Exception ex)
					{
						sendeException = ex;
						flag = false;
						VerweisManager.SendeAusnahme(ex);
					}
					finally
					{
						ProgressDialogAsyncNew_OBSOLETE.Instance.DisposeProgressbar();
					}

					// The send error was already reported, and it is rethrown after the progress
					// bar is closed. The general catch below then shows the send-error message and
					// returns false.
					if (sendeException != null)
					{
						throw sendeException;
					}
				}
				if (flag)
				{
					// DialogResult OK marks success for the caller before contacts and register
					// entries are written.
					DialogResult = DialogResult.OK;


					// speichern starts false. Outside a Beleg, the block below runs through
					// !ausBelegGeöffnet.
					speichern = false;
					if (ausBelegGeöffnet)
					{
						// The setting maps 0 to always create contact entries, 1 to ask, and 2 to
						// never. This applies only when the form was opened from a Beleg.
						int option = Convert.ToInt32(DbConn.gettext("SELECT BelegeInKontakteArchivieren FROM marketingEinrichtung WHERE MarketingEinrichtungID=1"));
						if (option == 0)
						{
							speichern = true;
							emailDialogKontaktOption = EmailKontaktOption.Immer;
						}
						else if (option == 1)
						{
							speichern = true;
							emailDialogKontaktOption = EmailKontaktOption.Fragen;
						}
						else if (option == 2)
						{
							speichern = false;
							emailDialogKontaktOption = EmailKontaktOption.Nie;
						}
					}

					// When no recipient list was handed in, it starts with the known contact
					// object. The header's contact object is used when no other is set.
					if (empfängerListe == null)
					{
						// Starts an empty list for the known contact object.
						empfängerListe = [];

						if (Kontaktobj is not null)
							empfängerListe.Add(Kontaktobj);
						else if (mailMsg.Kontaktobj is not null)
							empfängerListe.Add(mailMsg.Kontaktobj);
					}

					if (!ausBelegGeöffnet || speichern)
					{
						// This local string hides the field of the same name. Inside this block,
						// empfängerListe means the address text; the list field is reached through
						// EmpfängerListe.
						string empfängerListe = mailMsg.GetVolleEmpfängerListeAsString();
						if (!string.IsNullOrEmpty(empfängerListe))
						{
							KontaktHelper kontaktHelper = new KontaktHelper
							{
								DokumentTyp = DokumentTyp.Allgemein
							};

							// Address and name of the helper come from the message's To
							// recipients.
							List<AdressObjekt> empfAdressen = EmailHelper.ExtractAddresses(mailMsg.Empfänger);
							if (empfAdressen is not null && empfAdressen.Count > 0)
							{
								// The helper takes the first To address and name.
								kontaktHelper.EMail = empfAdressen[0].Adresse;
								kontaktHelper.VollName = empfAdressen[0].Name;
								Trace.WriteLine(".....OK");
								if ((EmpfängerListe != null) && kontaktHelper.KontaktID == -1)
								{
									// Only a helper without a contact ID takes the contact ID of
									// the first listed recipient; an empty list gives 0.
									kontaktHelper.KontaktID = EmpfängerListe.Select(e => e.KontaktID).FirstOrDefault();
								}
							}
							else
							{
								kontaktHelper.EMail = "";
								kontaktHelper.VollName = "";
								Trace.WriteLine(".....ERROR");
							}

							if (datensatz is not null)
							{
								// The full runtime type name, namespace included, is compared.
								string typ = datensatz.GetType().ToString();

								// The recipient type is taken from the runtime type name of the
								// record. An unknown type counts as a manual recipient, personal
								// or not according to the constructor flag.
								kontaktHelper.EmpfängerTyp = typ switch
								{
									"KundenModul.Kunden" => EmpfängerTyp.Interessent,
									"LieferantenModul.Lieferant" => EmpfängerTyp.Lieferant,
									"PersonalModul.Leiharbeiter" => EmpfängerTyp.Leiharbeiter,
									"PersonalModul.Personal" => EmpfängerTyp.Mitarbeiter,
									_ => personal ? EmpfängerTyp.ManuellPersonal : EmpfängerTyp.Manuell
								};
								kontaktHelper.EmpfängerPrimaryKey = datensatz.ID;

								if (typ == "KundenModul.Kunden" || typ == "LieferantenModul.Lieferant")
								{
									// A contact-person ID is set only for customers and suppliers.
									if (anspID > 0)
									{
										kontaktHelper.AnsprechpartnerID = anspID;
									}
								}
							}
							if (EmpfängerListe != null)
							{
								// Keyed by the helper's contact ID, so the helper is added at most
								// once, and only when a listed recipient has a different address.
								// Example: a list with one entry whose address equals the helper's
								// adds nothing.
								Dictionary<int, IKontaktObjekt> temp = [];
								foreach (var item in EmpfängerListe)
								{
									if (item.EMail != kontaktHelper.EMail)
									{
										if (!temp.ContainsKey(kontaktHelper.KontaktID))
										{
											temp.Add(kontaktHelper.KontaktID, kontaktHelper);
										}
									}
								}
								EmpfängerListe.AddRange(temp.Values);
							}
						}

						// The list is first brought into line with the actual recipients. Then
						// each manual entry is resolved against the database before contact
						// entries are created.
						EmpfängerlisteSynchronisieren(EmailHelper.ExtractAddresses(empfängerListe));
						ListeAusDBInformationenErstellen();
						// Contact entries are created only with a Marketing licence. They are
						// skipped when a contact was handed in.
						if (Lizenzen.GetLicenseCount(LizenzTyp.Marketing) > 0)
						{
							if (Kontakt == null)
							{
								if (emailDialogKontaktOption != EmailKontaktOption.Nie)
									HinzufügeZuKontakteBasis();
							}
						}
					}

					// The mail register is always handled after a successful send. Its own setting
					// decides whether entries are written.
					HinzufügeZuPostbuchBasis(mailMsg.AnhängeDateinamen);

					if (Kontakt != null)
					{
						// A handed-in contact is told whether a file was attached through the file
						// dialog.
						Kontakt.AnhangVonEmailForm = AnhangevonEmail;
					}

					return true;
				}
				return false;

			}
			catch (SecurityException se)
			{
				// SecurityException is caught separately: the permission check for the mail
				// register throws it. The user then sees a message about missing rights instead of
				// a send error.
				ProgressDialogAsync_OBSOLETE.SuspendProgressbar();
				// The rights message includes the exception text.
				VerweisManager.SendeNachricht_OBSOLETE(WindowsControlLibrary.Globalization.Sprachtools.Translate("Die E-Mail konnte auf Grund fehlender Rechte\r\nnicht im Postbuch gespeichert werden.\r\nWenden Sie sich bitte an Ihren Administrator.\r\n\r\n\r\n({0})", se.Message),
					"", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return false;
			}
			catch (Exception ex)
			{

				ProgressDialogAsync_OBSOLETE.SuspendProgressbar();
				VerweisManager.SendeNachricht_OBSOLETE(WindowsControlLibrary.Globalization.Sprachtools.Translate("Es ist ein Fehler beim Versenden der E-Mail aufgetreten.\r\n\r\n({0})", ex.Message),
					"", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return false;
			}
			finally
			{
				ProgressDialogAsync_OBSOLETE.SuspendProgressbar();
				emailDialogKontaktOption = EmailKontaktOption.Fragen;

				tsSenden.Enabled = true;
				Cursor = Cursors.Default;
			}
		}


		/// <summary>
		/// Fills the form from a prepared message: sender, To, subject, body, attachments, Cc/Bcc
		/// and the user's signature. Cc/Bcc salutations are collected here for the per-recipient
		/// sending in Senden.
		/// </summary>
		public void SetEMailHeader(ZephirMailMessage Header)
		{
			// The sender box takes the formatted address, then the caret moves behind the last
			// item.
			itbAbsender.SetItem(Header.Absender.GetFormatierteAdresse());
			itbAbsender.MoveCaretBehindLatestControl();


			// To items are added, not replaced, so addresses already in the box stay.
			foreach (EMailAdresse item in Header.Empfänger)
			{
				itbEmpfänger.AddItem(item.GetFormatierteAdresse());
			}

			tbBetreff.Text = Header.Betreff;
			rtbNachricht.Rtf = Header.Nachricht;
			foreach (KeyValuePair<string, IEcoDmsDokument> item in Header.AnhängeDateinamen)
			{
				// A path already in AnhängeEmail makes Add throw.
				AnhängeEmail.Add(item.Key, item.Value);
			}

			prolog = Header.Prolog;
			string anhang = Header.AnhängeAsString();
			int p = 0;

			// The attachment string is a ';'-separated list of paths. Each path becomes a list
			// item; the last one has no trailing ';'.
			while (anhang.Length > 0)
			{
				anhang = anhang.Trim();

				p = anhang.IndexOf(";", 0);

				if (p == -1)
				{
					// Example: "C:\a.pdf;C:\b.txt" gives the items "a.pdf" and "b.txt", each
					// tagged with its full path and no archive document. An empty string adds
					// nothing.
					ListViewItem item = new ListViewItem(new FileInfo(anhang).Name);
					item.Tag = new KeyValuePair<string, IEcoDmsDokument>(anhang, null);
					lvDateien.Items.Add(item);
					break;
				}

				ListViewItem anhangItem = new ListViewItem(new FileInfo(anhang.Substring(0, p)).Name);
				anhangItem.Tag = new KeyValuePair<string, IEcoDmsDokument>(anhang.Substring(0, p), null);
				lvDateien.Items.Add(anhangItem);
				anhang = anhang.Substring(p + 1);
			}

			// The Cc and Bcc boxes are replaced by the header's lists.
			itbCc.SetItems(Header.CC.Select(i => i.GetFormatierteAdresse()));
			itbBcc.SetItems(Header.BCC.Select(i => i.GetFormatierteAdresse()));

			#region PrüfeAnrede
			// Bcc runs before Cc, so an address in both keeps its Bcc salutation.
			if (Header.BCC is not null)
				foreach (var item in Header.BCC.Where(i => !tempAnreden.ContainsKey(i.ToString())))
					tempAnreden.Add(item.ToString(), item.Anrede);
			if (Header.CC is not null)
				foreach (var item in Header.CC.Where(i => !tempAnreden.ContainsKey(i.ToString())))
					tempAnreden.Add(item.ToString(), item.Anrede);

			#endregion PrüfeAnrede

			// The signature comes from the current user's profile.
			string signatur = User.Profile.EmailSignatur;
			FenvitoRichTextBox rtbSignatur = new FenvitoRichTextBox();

			// A plain-text signature is converted to RTF for display. The profile is then saved
			// again.
			if (!RichTextConverter.IsRichText(signatur))
			{
				rtbSignatur.Rtf = RichTextConverter.ConvertToRtfIfNot(signatur);
				User.Profile.EmailSignatur = signatur;
				User.Profile.QueryEditmode();
				User.Profile.Save();
				User.Profile.LeaveEditmode();
			}
			else
			{
				rtbSignatur.Rtf = signatur;
			}

			// The signature is appended only when the body or the signature has text.
			if (!string.IsNullOrEmpty(rtbNachricht.Text) || !string.IsNullOrEmpty(rtbSignatur.Text))
			{
				// The signature RTF is appended after the body.
				rtbNachricht.Rtf = RichTextConverter.ConcatRtf(rtbNachricht.Rtf, rtbSignatur.Rtf);
			}



			// These header values are used later: the type index in the database lookup, and the
			// contact object as the starting recipient.
			TeilnehmerIndex = Header.TeilnehmerIndex;
			PostbuchID = Header.PostbuchID;
			AdressID = Header.AdressID;
			Kontaktobj = Header.Kontaktobj;
		}

		public void SetEmpfänger(MailAddressCollection EmpfängerAdressen)
		{
			// Only the addresses are passed on; display names are dropped.
			SetEmpfänger(EmpfängerAdressen.Select(a => a.Address));
		}

		public void SetEmpfänger(IEnumerable<string> EmpfängerAdressen)
		{
			// Replaces the To items.
			itbEmpfänger.SetItems(EmpfängerAdressen);
		}

		public void SetSender(MailAddress SenderAdresse)
		{
			SetSender(SenderAdresse.Address);
		}

		public void SetSender(string SenderAdresse)
		{
			itbAbsender.SetItem(SenderAdresse);
		}

		public void SetSender(string Name, string SenderAdresse)
		{
			// Builds "Name <address>"; example: "Sales" and address A give "Sales <A>".
			itbAbsender.SetItem(Name + " <" + SenderAdresse + ">");
		}

		public new DialogResult ShowDialog()
		{
			return ShowDialog(null);
		}

		/// <summary>
		/// Any exception from the modal loop is swallowed, and the current DialogResult is
		/// returned.
		/// </summary>
		public new DialogResult ShowDialog(IWin32Window Owner)
		{
			// The minimize box is turned off for the modal run.
			MinimizeBox = false;
			try
			{
				DialogResult = base.ShowDialog(Owner);
			}
			catch (Exception)
			{
			}

			return DialogResult;
		}

		/// <summary>
		/// Saves the body as an RTF file and returns true only when the file was written. Argument
		/// and I/O errors are reported and give false.
		/// </summary>
		protected override bool Speichern()
		{
			using (SaveFileDialog saveDlg = new SaveFileDialog())
			{
				saveDlg.DefaultExt = "*.rtf";
				saveDlg.Filter = @"RTF Files|*.rtf";
				if (saveDlg.ShowDialog(this) == DialogResult.OK && saveDlg.FileName.Length > 0)
				{
					try
					{
						rtbNachricht.SaveFile(saveDlg.FileName, RichTextBoxStreamType.RichText);
						return true;
					}
					catch (ArgumentException e1)
					{
						VerweisManager.SendeAusnahme(e1);
						VerweisManager.SendeNachricht(WindowsControlLibrary.Globalization.Sprachtools.Translate("Bei diesem Vorgang ist ein Fehler aufgetreten."));
					}
					catch (IOException e2)
					{
						VerweisManager.SendeAusnahme(e2);
						VerweisManager.SendeNachricht(WindowsControlLibrary.Globalization.Sprachtools.Translate("Bei diesem Vorgang ist ein Fehler aufgetreten."));
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Left empty, so this form changes no button states here.
		/// </summary>
		protected override void UpdateButtons()
		{
		}

		/// <summary>
		/// Cancel is set before closing, so callers see the form as not sent.
		/// </summary>
		protected void Beenden(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void buAbsender_Click(object sender, EventArgs e)
		{
			using (EMailListenDialog frmEmpfänger = new EMailListenDialog(""))
			{
				frmEmpfänger.ShowDialog(this);
				if (frmEmpfänger.DialogResult == DialogResult.OK)
				{
					// Only the bare addresses go into the sender box.
					itbAbsender.AddItems(frmEmpfänger.SelectedEmails.Select(a => a.Address));
				}
			}
		}

		private void buEmpfänger_Click(object sender, EventArgs e)
		{
			using (EMailListenDialog frmEmpfänger = new EMailListenDialog(""))
			{
				frmEmpfänger.ShowDialog(this);
				if (frmEmpfänger.DialogResult == DialogResult.OK)
				{
					foreach (EMailAdresse item in frmEmpfänger.SelectedEmails)
					{
						// Entries without a display name are added as bare addresses.
						if (string.IsNullOrEmpty(item.DisplayName))
							itbEmpfänger.AddItem(item.Address);
						else
							itbEmpfänger.AddItem(item.GetFormatierteAdresse());

						// Contact-person entries are cached for the salutation matching in Senden.
						if (item.AnspID > 0)
							cacheEmpfänger.Add(item);
					}
				}
			}
		}

		private void buBCC_Click(object sender, EventArgs e)
		{
			using (EMailListenDialog frmEmpfänger = new EMailListenDialog(""))
			{
				frmEmpfänger.ShowDialog(this);
				if (frmEmpfänger.DialogResult == DialogResult.OK)
				{
					itbBcc.AddItems(frmEmpfänger.SelectedEmails.Select(a => a.GetFormatierteAdresse()));
				}
				cacheEmpfänger.AddRange(frmEmpfänger.SelectedEmails.Where(d => d.AnspID > 0));
			}
		}

		private void buCC_Click(object sender, EventArgs e)
		{
			using (EMailListenDialog frmEmpfänger = new EMailListenDialog(""))
			{
				frmEmpfänger.ShowDialog(this);
				if (frmEmpfänger.DialogResult == DialogResult.OK)
				{
					itbCc.AddItems(frmEmpfänger.SelectedEmails.Select(a => a.GetFormatierteAdresse()));
				}
				cacheEmpfänger.AddRange(frmEmpfänger.SelectedEmails.Where(d => d.AnspID > 0));
			}
		}

		private void buCopyBCC_Click(object sender, EventArgs e)
		{
			// The items are joined with ';' and parsed again by CopyToClipboard.
			CopyToClipboard(string.Join(";", itbBcc.Items));
		}

		private void buCopyCC_Click(object sender, EventArgs e)
		{
			CopyToClipboard(string.Join(";", itbCc.Items));
		}

		private void buDmsAnhang_Click(object sender, EventArgs e)
		{
			if (!DmsManager.EcoDmsClientAktiv)
				return;

			try
			{
				// Loaded once per form; later clicks reuse the list.
				if (Doks == null)
				{
					Doks = LadeDokumente();
				}

				if (Doks.Count() == 0)
				{
					VerweisManager.SendeNachricht(WindowsControlLibrary.Globalization.Sprachtools.Translate("Dieser Beleg oder verbundene Belege enthalten keine angehangenen Dokumente."),
						WindowsControlLibrary.Globalization.Sprachtools.Translate("Info"), MessageType.Information);
					return;
				}


				// Documents already attached are left out by their archive document ID.
				IEnumerable<IEcoDmsDokument> nichtVorhandeneDokumente = Doks.Where((d) => !VorhandeneEcoDokIDs.ContainsKey(((EcoDmsDokument)d).DokumentInfo.ID));


				EcoDmsClient client = DmsManager.Instanz.GetClient<EcoDmsClient>();
				EcoDmsDocumentStatus[] stati = client.GetDokumentStati();
				EcoDmsDocumentType[] types = client.GetDokumentTypen();
				// The status and type arrays become lookups by ID for the dialog.
				ReadOnlyDictionary<int, EcoDmsDocumentStatus> statusCache = new ReadOnlyDictionary<int, EcoDmsDocumentStatus>(stati.ToDictionary(s => s.ID, (s) => s));
				ReadOnlyDictionary<int, EcoDmsDocumentType> typeCache = new ReadOnlyDictionary<int, EcoDmsDocumentType>(types.ToDictionary(t => t.ID, (t) => t));

				IEnumerable<IEcoDmsDokument> selectedDocuments = null;
				IEnumerable<EcoDmsDokument> neuAnzuzeigendeDokumente = nichtVorhandeneDokumente.Select(d => (EcoDmsDokument)d);
				// Der Dialog zeigt die englische Fassung der Dokumente; gewählt werden die Dokumente des Belegs mit derselben DmsID.
				var anzeigeDokumente = neuAnzuzeigendeDokumente.Select(d => new EcoDmsDocument(d.DmsID, d.KlassifizierungsdokumentID) { Dateiname = d.Dateiname, DokumentInfo = d.DokumentInfo, KlassifizierungsDetails = d.KlassifizierungsDetails }).ToList();
				using (DmsDokumentAuswahlDialog msg = new DmsDokumentAuswahlDialog(DmsManager.Instanz.GetClient<EcoDmsClient>(), statusCache, typeCache, anzeigeDokumente))
				{
					// The selected display documents are matched back by DmsID to the Beleg's
					// documents.
					if (DialogResult.OK == msg.ShowDialog(this))
						selectedDocuments = neuAnzuzeigendeDokumente.Where(d => msg.AusgewählteDokumente.Any(a => a.DokID == d.DmsID)).ToList();
				}

				// Cancel or an empty selection changes nothing.
				if (selectedDocuments == null || selectedDocuments.Count() == 0)
					return;

				Dictionary<string, IEcoDmsDokument> datei = new Dictionary<string, IEcoDmsDokument>();

				foreach (IEcoDmsDokument ausgewähltesDokument in selectedDocuments)
				{
					(string DateinameMitDateiendung, byte[] TempDatei) = DmsManager.Instanz.GetClient<EcoDmsClient>().DownloadDokumentMitDateinamen(((EcoDmsDokument)ausgewähltesDokument).DokumentInfo.ID);

					// The same download and attach steps as in EcoAnhängeHinzufügen.
					if (DateinameMitDateiendung != null || TempDatei != null)
					{
						string Pfad = Path.Combine(DmsManager.Instanz.GetClient<EcoDmsClient>().TempVerzeichnispfad, DateinameMitDateiendung);
						File.WriteAllBytes(Pfad, TempDatei);

						datei.Add(Pfad, ausgewähltesDokument);

						// for deletion....
						if (!Löschlisteemail.Contains(Pfad))
							Löschlisteemail.Add(Pfad);

						ListViewItem lvi = new ListViewItem(ausgewähltesDokument.Dateiname) { Tag = new KeyValuePair<string, IEcoDmsDokument>(Pfad, ausgewähltesDokument) };

						lvDateien.Items.Add(lvi);
						VorhandeneEcoDokIDs.Add(((EcoDmsDokument)ausgewähltesDokument).DokumentInfo.ID, lvi);
					}
				}

				foreach (KeyValuePair<string, IEcoDmsDokument> aktuellesDokument in datei)
				{
					AnhängeEmail.Add(aktuellesDokument.Key, aktuellesDokument.Value);
				}

			}
			catch (Exception ex)
			{
				// Any failure is reported, and attachments added before it stay.
				VerweisManager.SendeAusnahme(ex);
			}
		}

		private void buLöschen_Click(object sender, EventArgs e)
		{
			LöscheAnhänge();
		}

		private void buLoad_Click(object sender, EventArgs e)
		{
			using (Form frmTM = (Form)ObjectSupport.ObjectLoader(Dlls.Forms_Basis_Text, "Textmodul.TextModulFormular", User, true))
			{
				if (frmTM.ShowDialog(this) == DialogResult.OK)
				{
					string rtf = ((ITextbausteinSuchDialog)frmTM).SelectedRtf;
					// The text module is inserted at the caret position.
					int sSelIndex = rtbNachricht.SelectionStart;

					rtbNachricht.Rtf = RichTextConverter.ConcatRtf(rtbNachricht.Rtf, rtf, null, sSelIndex);
					rtbNachricht.ScrollToCaret();
				}
			}
		}

		private void buNeu_Click(object sender, EventArgs e) //Anhang hinzufügen
		{
			using (OpenFileDialog dlg = new OpenFileDialog())
			{
				dlg.Multiselect = true;
				dlg.Title = WindowsControlLibrary.Globalization.Sprachtools.Translate(" Anlage einfügen");
				dlg.Filter = @"Alle Dateien (*.*)|*.*";

				if (dlg.ShowDialog(this) == DialogResult.OK)
				{
					foreach (string FileName in dlg.FileNames)
					{
						// A path that is already attached is skipped.
						if (AnhängeEmail.ContainsKey(FileName))
							continue;
						ListViewItem Item = new ListViewItem(new FileInfo(FileName).Name);
						KeyValuePair<string, IEcoDmsDokument> item = new KeyValuePair<string, IEcoDmsDokument>(FileName, null);
						Item.Tag = item;
						lvDateien.Items.Add(Item);
						// isAnhang records that a file came from this dialog.
						isAnhang = true;
						AnhängeEmail.Add(item.Key, item.Value);
					}
				}
			}
		}

		private void buÖffnen_Click(object sender, EventArgs e)
		{
			lvDateien_ItemActivate(sender, e);
		}

		/// <summary>
		/// Toggles bold while keeping the other styles. Green marks the style as active. A mixed
		/// selection has SelectionFont null and is treated as 9 pt Arial. Italic, underline and
		/// strikeout below follow the same scheme.
		/// </summary>
		private void butB_Click(object sender, EventArgs e)
		{
			Font currentFont = new Font("Arial", 9f);
			if (rtbNachricht.SelectionFont != null)
				currentFont = rtbNachricht.SelectionFont;

			// Bold alone has no case of its own, so it reaches default and becomes Regular, which
			// turns bold off.
			switch (currentFont.Style)
			{
				case FontStyle.Regular:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Bold);
					butB.BackColor = Color.Green;
					break;

				case FontStyle.Italic:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Bold | FontStyle.Italic);
					butB.BackColor = Color.Green;
					break;

				case FontStyle.Underline:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Bold | FontStyle.Underline);
					butB.BackColor = Color.Green;
					break;

				case FontStyle.Strikeout:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Bold | FontStyle.Strikeout);
					butB.BackColor = Color.Green;
					break;

				case FontStyle.Bold | FontStyle.Italic:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Italic);
					butB.BackColor = System.Drawing.SystemColors.Control;
					break;

				case FontStyle.Bold | FontStyle.Strikeout:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Strikeout);
					butB.BackColor = System.Drawing.SystemColors.Control;
					break;

				case FontStyle.Bold | FontStyle.Underline:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Underline);
					butB.BackColor = System.Drawing.SystemColors.Control;
					break;

				case FontStyle.Italic | FontStyle.Strikeout:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Bold | FontStyle.Italic | FontStyle.Strikeout);
					butB.BackColor = Color.Green;
					break;

				case FontStyle.Italic | FontStyle.Underline:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Bold | FontStyle.Italic | FontStyle.Underline);
					butB.BackColor = Color.Green;
					break;

				case FontStyle.Underline | FontStyle.Strikeout:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Bold | FontStyle.Underline | FontStyle.Strikeout);
					butB.BackColor = Color.Green;
					break;

				case FontStyle.Bold | FontStyle.Italic | FontStyle.Strikeout:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Italic | FontStyle.Strikeout);
					butB.BackColor = System.Drawing.SystemColors.Control;
					break;

				case FontStyle.Bold | FontStyle.Italic | FontStyle.Underline:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Italic | FontStyle.Underline);
					butB.BackColor = System.Drawing.SystemColors.Control;
					break;

				case FontStyle.Bold | FontStyle.Underline | FontStyle.Strikeout:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Underline | FontStyle.Strikeout);
					butB.BackColor = System.Drawing.SystemColors.Control;
					break;

				case FontStyle.Italic | FontStyle.Underline | FontStyle.Strikeout:
					rtbNachricht.SelectionFont = new Font(currentFont, (FontStyle.Bold | FontStyle.Italic | FontStyle.Underline | FontStyle.Strikeout));
					butB.BackColor = Color.Green;
					break;

				case FontStyle.Bold | FontStyle.Italic | FontStyle.Underline | FontStyle.Strikeout:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Italic | FontStyle.Underline | FontStyle.Strikeout);
					butB.BackColor = System.Drawing.SystemColors.Control;
					break;
				default:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Regular);
					butB.BackColor = System.Drawing.SystemColors.Control;
					break;
			}
			rtbNachricht.Focus();
		}

		private void butFarbe_Click(object sender, EventArgs e)
		{
			// The picked colour goes to the selection and to the button; cancelling changes
			// nothing.
			var newColor = Forms.Picker.ZephirColorDialog.Show(null);
			if (newColor.HasValue) // equal to newColor != null
			{
				Color x = newColor.GetValueOrDefault();
				rtbNachricht.SelectionColor = x;
				butFarbe.BackColor = x;
				rtbNachricht.Focus();
			}
		}

		private void butI_Click(object sender, EventArgs e)
		{
			Font currentFont = new Font("Arial", 9f);

			if (rtbNachricht.SelectionFont != null)
				currentFont = rtbNachricht.SelectionFont;

			// Italic alone has no case, so default turns it back to Regular.
			switch (currentFont.Style)
			{
				case FontStyle.Bold:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Bold | FontStyle.Italic);
					butI.BackColor = Color.Green;
					break;

				case FontStyle.Regular:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Italic);
					butI.BackColor = Color.Green;
					break;

				case FontStyle.Underline:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Italic | FontStyle.Underline);
					butI.BackColor = Color.Green;
					break;

				case FontStyle.Strikeout:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Italic | FontStyle.Strikeout);
					butI.BackColor = Color.Green;
					break;

				case FontStyle.Bold | FontStyle.Italic:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Bold);
					butI.BackColor = System.Drawing.SystemColors.Control;
					break;

				case FontStyle.Bold | FontStyle.Strikeout:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Bold | FontStyle.Italic | FontStyle.Strikeout);
					butI.BackColor = Color.Green;
					break;

				case FontStyle.Bold | FontStyle.Underline:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Bold | FontStyle.Italic | FontStyle.Underline);
					butI.BackColor = Color.Green;
					break;

				case FontStyle.Italic | FontStyle.Strikeout:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Strikeout);
					butI.BackColor = System.Drawing.SystemColors.Control;
					break;

				case FontStyle.Italic | FontStyle.Underline:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Underline);
					butI.BackColor = System.Drawing.SystemColors.Control;
					break;

				case FontStyle.Underline | FontStyle.Strikeout:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Italic | FontStyle.Underline | FontStyle.Strikeout);
					butI.BackColor = Color.Green;
					break;

				case FontStyle.Bold | FontStyle.Italic | FontStyle.Strikeout:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Bold | FontStyle.Strikeout);
					butI.BackColor = System.Drawing.SystemColors.Control;
					break;

				case FontStyle.Bold | FontStyle.Italic | FontStyle.Underline:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Bold | FontStyle.Underline);
					butI.BackColor = System.Drawing.SystemColors.Control;
					break;

				case FontStyle.Bold | FontStyle.Underline | FontStyle.Strikeout:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Bold | FontStyle.Italic | FontStyle.Underline | FontStyle.Strikeout);
					butI.BackColor = Color.Green;
					break;

				case FontStyle.Italic | FontStyle.Underline | FontStyle.Strikeout:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Underline | FontStyle.Strikeout);
					butI.BackColor = System.Drawing.SystemColors.Control;
					break;

				case FontStyle.Bold | FontStyle.Italic | FontStyle.Underline | FontStyle.Strikeout:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Bold | FontStyle.Underline | FontStyle.Strikeout);
					butI.BackColor = System.Drawing.SystemColors.Control;
					break;

				default:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Regular);
					butI.BackColor = System.Drawing.SystemColors.Control;
					break;
			}
			rtbNachricht.Focus();
		}

		private void butS_Click(object sender, EventArgs e)
		{
			Font currentFont = new Font("Arial", 9f);

			if (rtbNachricht.SelectionFont != null)
				currentFont = rtbNachricht.SelectionFont;

			// Strikeout alone has no case, so default turns it back to Regular.
			switch (currentFont.Style)
			{
				case FontStyle.Bold:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Bold | FontStyle.Strikeout);
					butS.BackColor = Color.Green;
					break;

				case FontStyle.Italic:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Italic | FontStyle.Strikeout);
					butS.BackColor = Color.Green;
					break;

				case FontStyle.Underline:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Underline | FontStyle.Strikeout);
					butS.BackColor = Color.Green;
					break;

				case FontStyle.Regular:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Strikeout);
					butS.BackColor = Color.Green;
					break;

				case FontStyle.Bold | FontStyle.Italic:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Bold | FontStyle.Italic | FontStyle.Strikeout);
					butS.BackColor = Color.Green;
					break;

				case FontStyle.Bold | FontStyle.Strikeout:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Bold);
					butS.BackColor = System.Drawing.SystemColors.Control;
					break;

				case FontStyle.Bold | FontStyle.Underline:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Bold | FontStyle.Underline | FontStyle.Strikeout);
					butS.BackColor = Color.Green;
					break;

				case FontStyle.Italic | FontStyle.Strikeout:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Italic);
					butS.BackColor = System.Drawing.SystemColors.Control;
					break;

				case FontStyle.Italic | FontStyle.Underline:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Italic | FontStyle.Underline | FontStyle.Strikeout);
					butS.BackColor = Color.Green;
					break;

				case FontStyle.Underline | FontStyle.Strikeout:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Underline);
					butS.BackColor = System.Drawing.SystemColors.Control;
					break;

				case FontStyle.Bold | FontStyle.Italic | FontStyle.Strikeout:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Bold | FontStyle.Italic);
					butS.BackColor = System.Drawing.SystemColors.Control;
					break;

				case FontStyle.Bold | FontStyle.Italic | FontStyle.Underline:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Bold | FontStyle.Italic | FontStyle.Underline | FontStyle.Strikeout);
					butS.BackColor = Color.Green;
					break;

				case FontStyle.Bold | FontStyle.Underline | FontStyle.Strikeout:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Bold | FontStyle.Underline);
					butS.BackColor = System.Drawing.SystemColors.Control;
					break;

				case FontStyle.Italic | FontStyle.Underline | FontStyle.Strikeout:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Italic | FontStyle.Underline);
					butS.BackColor = System.Drawing.SystemColors.Control;
					break;

				case FontStyle.Bold | FontStyle.Italic | FontStyle.Underline | FontStyle.Strikeout:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Bold | FontStyle.Italic | FontStyle.Underline);
					butS.BackColor = System.Drawing.SystemColors.Control;
					break;

				default:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Regular);
					butS.BackColor = System.Drawing.SystemColors.Control;
					break;
			}
			rtbNachricht.Focus();
		}

		private void butTextFormatieren_Click(object sender, EventArgs e)
		{
			using (FontDialog fd = new FontDialog())
			{
				fd.ShowColor = true;
				fd.ShowEffects = true;
				fd.ShowHelp = true;
				fd.ShowApply = true;

				// The chosen font and colour are applied only when the body has text.
				if ((fd.ShowDialog(this) == DialogResult.OK) && (!string.IsNullOrEmpty(rtbNachricht.Text)))
				{
					rtbNachricht.SelectionFont = fd.Font;
					rtbNachricht.SelectionColor = fd.Color;
				}

				rtbNachricht.Focus();
			}
		}

		private void butU_Click(object sender, EventArgs e)
		{
			Font currentFont = new Font("Arial", 9f);

			if (rtbNachricht.SelectionFont != null)
				currentFont = rtbNachricht.SelectionFont;

			// Underline alone has no case, so default turns it back to Regular.
			switch (currentFont.Style)
			{
				case FontStyle.Bold:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Bold | FontStyle.Underline);
					butU.BackColor = Color.Green;
					break;

				case FontStyle.Italic:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Italic | FontStyle.Underline);
					butU.BackColor = Color.Green;
					break;

				case FontStyle.Regular:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Underline);
					butU.BackColor = Color.Green;
					break;

				case FontStyle.Strikeout:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Underline | FontStyle.Strikeout);
					butU.BackColor = Color.Green;
					break;

				case FontStyle.Bold | FontStyle.Italic:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Bold | FontStyle.Italic | FontStyle.Underline);
					butU.BackColor = Color.Green;
					break;

				case FontStyle.Bold | FontStyle.Strikeout:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Bold | FontStyle.Underline | FontStyle.Strikeout);
					butU.BackColor = Color.Green;
					break;

				case FontStyle.Bold | FontStyle.Underline:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Bold);
					butU.BackColor = System.Drawing.SystemColors.Control;
					break;

				case FontStyle.Italic | FontStyle.Strikeout:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Italic | FontStyle.Underline | FontStyle.Strikeout);
					butU.BackColor = Color.Green;
					break;

				case FontStyle.Italic | FontStyle.Underline:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Italic);
					butU.BackColor = System.Drawing.SystemColors.Control;
					break;

				case FontStyle.Underline | FontStyle.Strikeout:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Strikeout);
					butU.BackColor = System.Drawing.SystemColors.Control;
					break;

				case FontStyle.Bold | FontStyle.Italic | FontStyle.Strikeout:
					rtbNachricht.SelectionFont = new Font(currentFont, (FontStyle.Bold | FontStyle.Italic | FontStyle.Underline | FontStyle.Strikeout));
					butU.BackColor = Color.Green;
					break;

				case FontStyle.Bold | FontStyle.Italic | FontStyle.Underline:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Bold | FontStyle.Italic);
					butU.BackColor = System.Drawing.SystemColors.Control;
					break;

				case FontStyle.Bold | FontStyle.Underline | FontStyle.Strikeout:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Bold | FontStyle.Strikeout);
					butU.BackColor = System.Drawing.SystemColors.Control;
					break;

				case FontStyle.Italic | FontStyle.Underline | FontStyle.Strikeout:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Italic | FontStyle.Strikeout);
					butU.BackColor = System.Drawing.SystemColors.Control;
					break;

				case FontStyle.Bold | FontStyle.Italic | FontStyle.Underline | FontStyle.Strikeout:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Bold | FontStyle.Italic | FontStyle.Strikeout);
					butU.BackColor = System.Drawing.SystemColors.Control;
					break;

				default:
					rtbNachricht.SelectionFont = new Font(currentFont, FontStyle.Regular);
					butU.BackColor = System.Drawing.SystemColors.Control;
					break;
			}
			rtbNachricht.Focus();
		}

		/// <summary>
		/// Öffnen is shown only for a single selected item with a Tag; Neu stays visible.
		/// </summary>
		private void contextMenu_Popup(object sender, EventArgs e)
		{
			bool visible;

			if ((lvDateien.SelectedItems.Count == 1) && (lvDateien.SelectedItems[0].Tag != null))
				visible = true;
			else
				visible = false;

			menuÖffnen.Visible = visible;
		}

        private void EMail_KeyDown(object sender, KeyEventArgs e)
        {

            // KeyPreview is on, so this sees Escape from any control. ProcessCmdKey consumes it
            // first while the suggestion list has focus.
            if (e.KeyCode == Keys.Escape)
            {
                DialogResult = DialogResult.Cancel;
            }
        }

        private void EMail_Shown(object sender, EventArgs e)
		{
			// Focus starts in the subject box.
			ActiveControl = tbBetreff;
		}

		private void lvDateien_DragDrop(object sender, DragEventArgs e)
		{
			// Files are accepted only while the form is enabled.
			if (e.Data.GetDataPresent(DataFormats.FileDrop) && this.Enabled)
			{
				string[] Dateien = (string[])e.Data.GetData(DataFormats.FileDrop);

				if (Dateien == null || Dateien.Length == 0)
					return;

				if (e.Effect == DragDropEffects.Copy)
				{
					foreach (string FileName in Dateien)
					{
						// Paths already attached are skipped, and isAnhang stays unchanged here.
						if (AnhängeEmail.ContainsKey(FileName))
							continue;
						ListViewItem Item = new ListViewItem(new FileInfo(FileName).Name);
						KeyValuePair<string, IEcoDmsDokument> item = new KeyValuePair<string, IEcoDmsDokument>(FileName, null);
						Item.Tag = item;
						lvDateien.Items.Add(Item);

						AnhängeEmail.Add(item.Key, item.Value);
					}
				}
			}
		}

		private void lvDateien_DragEnter(object sender, DragEventArgs e)
		{
			// Example: KeyState 1 gives Copy, 2 gives Move, and 3 gives Copy because 3 % 2 is 1.
			// Shift adds 4, so 5 also gives Copy while 6 gives Move.
			if (e.Data.GetDataPresent(DataFormats.FileDrop) && this.Enabled &&
				(e.KeyState & (1 | 2)) > 0)
			{
				// Bit 1 of KeyState is the left mouse button, bit 2 the right. Left gives Copy and
				// right alone gives Move, but DragDrop adds files only on Copy.
				e.Effect = (e.KeyState % 2 == 1) ? DragDropEffects.Copy : DragDropEffects.Move;
			}
			else
				e.Effect = DragDropEffects.None;
		}

		/// <summary>
		/// Files without an archive document open with their associated program. Archive documents
		/// open through the DMS controller. When no program is linked to the type, the user may
		/// pick one, which gets the path as its argument.
		/// </summary>
		private void lvDateien_ItemActivate(object sender, EventArgs e)
		{
			if ((lvDateien.SelectedItems.Count == 1) && (lvDateien.SelectedItems[0].Tag != null))
			{
				using (Process threadProzess = new Process())
				{
					try
					{
						KeyValuePair<string, IEcoDmsDokument> dateiKvp = (KeyValuePair<string, IEcoDmsDokument>)lvDateien.SelectedItems[0].Tag;
						if (dateiKvp.Value == null)
						{
							// The path is started directly, which opens it with its associated
							// program.
							threadProzess.StartInfo.FileName = dateiKvp.Key;
							threadProzess.Start();

						}
						else
						{
							var doc = new DokDokument((EcoDmsDokument)dateiKvp.Value);
							var l = new List<DokDokument>(1) { doc };
							// Archive attachments open through the controller, wrapped in a
							// DokDokument.
							controller.ZeigeDokument(doc);
						}



					}
					catch (Win32Exception)
					{
						if (VerweisManager.SendeNachricht_OBSOLETE(WindowsControlLibrary.Globalization.Sprachtools.Translate("Der Datei, welche geöffnet werden soll, ist keine Anwendung zugeordnet.\rMöchten sie diesem Dateityp eine Anwendung zugeordnen?"),
							"", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
						{
							return;
						}

						using (OpenFileDialog ofd = new OpenFileDialog())
						{
							if (ofd.ShowDialog(this) == DialogResult.OK)
							{
								KeyValuePair<string, IEcoDmsDokument> dateiKvp = (KeyValuePair<string, IEcoDmsDokument>)lvDateien.SelectedItems[0].Tag;

								// The chosen program gets the attachment path as its argument.
								threadProzess.StartInfo.Arguments = dateiKvp.Key;
								threadProzess.StartInfo.FileName = ofd.FileName;

								threadProzess.Start();
							}
						}
					}
					catch (Exception ex)
					{
						VerweisManager.SendeAusnahme(ex);
					}
				}
			}
		}

		private void lvDateien_ItemLöschen(object sender, ListViewEditEventArgs e)
		{
			LöscheAnhänge();
		}

		private void lvDateien_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			// Öffnen needs exactly one item with a Tag; Löschen needs any selection.
			buÖffnen.Enabled = (lvDateien.SelectedItems.Count == 1 && lvDateien.SelectedItems[0].Tag != null);
			buLöschen.Enabled = (lvDateien.SelectedItems.Count != 0);
		}

		private void lvDateien_SizeChanged(object sender, EventArgs e)
		{
			// The single column fills the client width.
			lvDateien.Columns[0].Width = lvDateien.ClientSize.Width;
		}

		/// <summary>
		/// The calling member's name fills PropertyName when none is given.
		/// </summary>
		protected void OnPropertyChanged([CallerMemberName] string PropertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName));
		}

		/// <summary>
		/// After a successful send, every open preview window is marked as e-mailed before the form
		/// closes.
		/// </summary>
		protected override void OnToolstripItemClick(ToolStripItemClickedEventArgs e)
		{
			if (e.ClickedItem == tsSenden)
			{
				// The skip-send box decides whether this run only archives.
				if (Senden(cbEmailVersandÜberspringen.Checked))
				{
					DialogResult = DialogResult.OK;
					foreach (var wn in Forms.MainWindowHelper.GetOpenForms(true))
					{
						IPreviewForm f = wn as IPreviewForm;
						if (f != null)
						{
							f.IsEmail = true;
						}
                    }
					Close();

				}
			}
			else if (e.ClickedItem == tsSpeichern)
			{
				// Save writes the body to an RTF file, and the form stays open.
				Speichern();
			}
			else if (e.ClickedItem == tsBeenden)
			{
				Beenden(this, e);
			}

		}

		/// <summary>
		/// The send shortcut first accepts a focused suggestion instead of sending. Escape in a
		/// focused suggestion list replaces the last item and does not close the form.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{

			//Strg + Enter: Antoinkomplete übernehmen
			if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.Ersetzung))
			{


				// The replace key does not return early, so the checks below and the base handler
				// still run for it.
				if ((vervollständigüngsListBox.Control as ItemTextBox) is ItemTextBox tb)
				{
					if (tb is not null)
					{
						if (vervollständigüngsListBox.LBFocused)
							tb.LetzteItemErsetzen();
					}
				}
			}


			//F3: Textmodul öffnen
			if (keyData == Keys.F3)
			{
				// F3 opens the text module only from the body; elsewhere the key goes on to the
				// base handler.
				if (rtbNachricht.Focused == true)
					buLoadText.PerformClick();
			}

			//F7: Neuer Anhang aus Datei
			else if (keyData == Keys.F7)
			{
				// F7 adds a file attachment unless the body has focus.
				if (!rtbNachricht.Focused)
					buNeu.PerformClick();
			}
			else if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.Nachricht))
			{
				//Nachrichtenbox öffnen
				rtbNachricht.Focus();
			}
			else if (keyData == ZephirTastenBelegung.GetKey(ZephirKeyActions.Speichern)) //Absenden
			{
				// While the list has focus, the send key completes the suggestion; in both cases
				// the key is consumed.
				if (vervollständigüngsListBox.LBFocused)
				{
					vervollständigüngsListBox.vervollständigen();
					return true;
				}
				else
					tsSenden.PerformClick();
				return true;
			}
			else if (keyData == Keys.Escape)
			{
				// While the list has focus, Escape is consumed here. Otherwise it goes on to the
				// base handler and the form's KeyDown.
				if (vervollständigüngsListBox.LBFocused)
				{
					if ((vervollständigüngsListBox.Control as ItemTextBox) is ItemTextBox tb)
					{
						tb.LetzteItemErsetzen();
					}
					return true;
				}
			}


			return base.ProcessCmdKey(ref msg, keyData);
		}

		private void tbNachricht_Enter(object sender, EventArgs e)
		{
			// Entering the body puts the caret at its start with nothing selected.
			rtbNachricht.SelectionStart = 0;
			rtbNachricht.SelectionLength = 0;
		}

		private void tbNachricht_SelectionChanged(object sender, EventArgs e)
		{
			butFarbe.BackColor = rtbNachricht.SelectionColor;

			// Example: black has brightness 0 and gets white text; yellow has brightness 0.5 and
			// gets black text.
			if (butFarbe.BackColor.GetBrightness() > 0.3)
			{
				butFarbe.ForeColor = Color.Black;
			}
			else
			{
				butFarbe.ForeColor = Color.White;
			}

			Font currentFont = new Font("Arial", 9f);
			if (rtbNachricht.SelectionFont != null)
				currentFont = rtbNachricht.SelectionFont;

			// Each style button turns green exactly when its style is in the selection font. A
			// mixed selection shows all four as off.
			switch (currentFont.Style)
			{
				case FontStyle.Bold:
					butB.BackColor = Color.Green;
					butI.BackColor = System.Drawing.SystemColors.Control;
					butU.BackColor = System.Drawing.SystemColors.Control;
					butS.BackColor = System.Drawing.SystemColors.Control;
					break;

				case FontStyle.Italic:
					butI.BackColor = Color.Green;
					butB.BackColor = System.Drawing.SystemColors.Control;
					butU.BackColor = System.Drawing.SystemColors.Control;
					butS.BackColor = System.Drawing.SystemColors.Control;
					break;

				case FontStyle.Underline:
					butU.BackColor = Color.Green;
					butI.BackColor = System.Drawing.SystemColors.Control;
					butB.BackColor = System.Drawing.SystemColors.Control;
					butS.BackColor = System.Drawing.SystemColors.Control;
					break;

				case FontStyle.Strikeout:
					butS.BackColor = Color.Green;
					butI.BackColor = System.Drawing.SystemColors.Control;
					butB.BackColor = System.Drawing.SystemColors.Control;
					butU.BackColor = System.Drawing.SystemColors.Control;
					break;

				case FontStyle.Bold | FontStyle.Italic:
					butB.BackColor = Color.Green;
					butI.BackColor = Color.Green;
					butS.BackColor = System.Drawing.SystemColors.Control;
					butU.BackColor = System.Drawing.SystemColors.Control;
					break;

				case FontStyle.Bold | FontStyle.Strikeout:
					butB.BackColor = Color.Green;
					butS.BackColor = Color.Green;
					butI.BackColor = System.Drawing.SystemColors.Control;
					butU.BackColor = System.Drawing.SystemColors.Control;
					break;

				case FontStyle.Bold | FontStyle.Underline:
					butB.BackColor = Color.Green;
					butU.BackColor = Color.Green;
					butI.BackColor = System.Drawing.SystemColors.Control;
					butS.BackColor = System.Drawing.SystemColors.Control;
					break;

				case FontStyle.Italic | FontStyle.Strikeout:
					butI.BackColor = Color.Green;
					butS.BackColor = Color.Green;
					butB.BackColor = System.Drawing.SystemColors.Control;
					butU.BackColor = System.Drawing.SystemColors.Control;
					break;

				case FontStyle.Italic | FontStyle.Underline:
					butI.BackColor = Color.Green;
					butU.BackColor = Color.Green;
					butB.BackColor = System.Drawing.SystemColors.Control;
					butS.BackColor = System.Drawing.SystemColors.Control;
					break;

				case FontStyle.Underline | FontStyle.Strikeout:
					butS.BackColor = Color.Green;
					butU.BackColor = Color.Green;
					butB.BackColor = System.Drawing.SystemColors.Control;
					butI.BackColor = System.Drawing.SystemColors.Control;
					break;

				case FontStyle.Bold | FontStyle.Italic | FontStyle.Strikeout:
					butB.BackColor = Color.Green;
					butI.BackColor = Color.Green;
					butS.BackColor = Color.Green;
					butU.BackColor = System.Drawing.SystemColors.Control;
					break;

				case FontStyle.Bold | FontStyle.Italic | FontStyle.Underline:
					butB.BackColor = Color.Green;
					butI.BackColor = Color.Green;
					butU.BackColor = Color.Green;
					butS.BackColor = System.Drawing.SystemColors.Control;
					break;

				case FontStyle.Bold | FontStyle.Underline | FontStyle.Strikeout:
					butB.BackColor = Color.Green;
					butS.BackColor = Color.Green;
					butU.BackColor = Color.Green;
					butI.BackColor = System.Drawing.SystemColors.Control;
					break;

				case FontStyle.Italic | FontStyle.Underline | FontStyle.Strikeout:
					butB.BackColor = System.Drawing.SystemColors.Control;
					butI.BackColor = Color.Green;
					butS.BackColor = Color.Green;
					butU.BackColor = Color.Green;
					break;

				case FontStyle.Bold | FontStyle.Italic | FontStyle.Underline | FontStyle.Strikeout:
					butB.BackColor = Color.Green;
					butI.BackColor = Color.Green;
					butS.BackColor = Color.Green;
					butU.BackColor = Color.Green;
					break;

				default:
					butB.BackColor = System.Drawing.SystemColors.Control;
					butI.BackColor = System.Drawing.SystemColors.Control;
					butS.BackColor = System.Drawing.SystemColors.Control;
					butU.BackColor = System.Drawing.SystemColors.Control;
					break;
			}
		}

		/// <summary>
		/// Shows address suggestions under the box being typed in. It is hidden while Tab
		/// suppression is on, when the text is empty, or when the box lost focus.
		/// </summary>
		private void Vervollständigen(Control senderControl)
		{
			if (vervollständigungDurchTabUnterdrücken)
			{
				vervollständigüngsListBox.Visible = false;
				return;
			}

			if ((senderControl as ItemTextBox) is not ItemTextBox tb)
				return;

			// hide when empty text
			if (string.IsNullOrWhiteSpace(tb.TextBoxText))
			{
				if (vervollständigüngsListBox.Control == tb)
					vervollständigüngsListBox.Visible = false;

				return;
			}

			// don't show if the focus is lost
			if (!tb.ContainsInputFocus)
			{
				if (vervollständigüngsListBox.Control == tb)
					vervollständigüngsListBox.Visible = false;

				return;
			}

			// The horizontal offset grows by about three pixels per typed character. Example: 10
			// characters place the list 29 pixels right of the box edge.
			Point p = tb.PointToScreen(new Point((int)(tb.TextBoxText.Length * 2.995), tb.Height));
			// The list is bound to this box before suggestions are requested, so the hide handlers
			// and completion act on this box.
			vervollständigüngsListBox.Control = tb;
			vervollständigüngsListBox.Location = PointToClient(p);
			vervollständigüngsListBox.BringToFront();

			// Suggestions use the typed text without surrounding spaces.
			vervollständigüngsListBox.EmpfehlenEmailAdresse(tb.TextBoxText.Trim());
		}

		private void VervollständigenFunc(Control senderControl, KeyEventArgs e)
		{
			if ((senderControl as ItemTextBox) is ItemTextBox tb)
			{
				if (tb is not null)
				{
					if (vervollständigüngsListBox is not null)
					{
						// F3:
						//   focus vervollständigungsListBox
						//   select first element in vervollständigungsListBox
						// Up
						//   focus vervollständigungsListBox
						//   select last element in vervollständigungsListBox
						// down
						//   focus vervollständigungsListBox
						//   select first element in vervollständigungsListBox

						if (e.KeyCode == Keys.F3 || e.KeyCode == System.Windows.Forms.Keys.Up || e.KeyCode == Keys.Down)
						{
							// Focus moves into the list only when it is not already there.
							if (!vervollständigüngsListBox.LBFocused)
							{
								vervollständigüngsListBox.FocusListBox();
							}
						}
					}
				}
			}
		}

		private bool PrüfeUngültigenEmailRestText(ItemTextBox itemTextBox, string feldName)
		{
			string _;
			// The leftover text itself is not used; only whether it exists counts.
			if (!itemTextBox.HatUngültigenRestText(out _))
				return false;

			VerweisManager.SendeNachricht(WindowsControlLibrary.Globalization.Sprachtools.Translate("Der Inhalt im Feld \"{0}\" ist keine gültige E-Mail-Adresse.", feldName));
			itemTextBox.Focus();
			return true;
		}

		/// <summary>
		/// Reports open forms of this type that have not been sent. The constructor calls it, and
		/// the new form is already open by then.
		/// </summary>
		public static bool CheckeUngesendeteEmailInstanz()
		{
			// Forms of this type whose gesendet is false count as unsent. gesendet becomes true
			// only on the skip-send path.
			bool ungesendeteEmailsVorhanden = Application.OpenForms.OfType<EMailFormular>().Any(f => f.gesendet == false);

			if (ungesendeteEmailsVorhanden)
				VerweisManager.SendeNachricht(WindowsControlLibrary.Globalization.Sprachtools.Translate("Eine begonnene E-Mail wurde noch nicht verschickt."),
					WindowsControlLibrary.Globalization.Sprachtools.Translate("Hinweis"));

			return ungesendeteEmailsVorhanden;
		}

		public static string ReturnRtfMailtext(string RTF)
		{
			// The same RTF-to-HTML conversion as in Senden, without the prolog.
			string HtmlStr = "<!DOCTYPE html><html><head></head><body>" +
				RtfPipe.Rtf.ToHtml(Regex.Replace(RTF, @"\\ulwave", "")) +
				"</body></html>";

			return HtmlStr;
		}

		#endregion Private Methods and Functions

		#region Protected Methods

		protected override void Dispose(bool disposing)
		{
			// Designer components are released together with the form.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion Protected Methods

        #region Auto-generated Code

		private System.ComponentModel.IContainer components;
		private WindowsControlLibrary.BaseControls.ZephirTextBox tbBetreff;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button buCC;
		private System.Windows.Forms.Button buEmpfänger;
		private System.Windows.Forms.Button buBCC;
		private System.Windows.Forms.Button buAbsender;
		private System.Windows.Forms.Button button3;
		private WindowsControlLibrary.BaseControls.ZephirLabel label1;
		private WindowsControlLibrary.BaseControls.ZephirComboBox cbPriorität;
		private System.Windows.Forms.CheckBox cbOwnerCopy;
		/// <summary>
		/// Its state is passed to Senden. When it is checked, nothing is sent, but contact and
		/// register entries are still written.
		/// </summary>
		private System.Windows.Forms.CheckBox cbEmailVersandÜberspringen;
		private System.Windows.Forms.Button buLoadText;
		private WindowsControlLibrary.BaseControls.ZephirPanel zephirPanel1;
		private WindowsControlLibrary.BaseControls.ZephirPanel zephirPanel2;
		private WindowsControlLibrary.BaseControls.ZephirSplitter zephirSplitter1;
		private WindowsControlLibrary.BaseControls.ZephirPanel zephirPanel3;
		/// <summary>
		/// Public, so code outside the form can reach the attachment list.
		/// </summary>
		public WindowsControlLibrary.SpecialControls.BaseEditableListView lvDateien;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripLabel toolStripLabel1;
		private System.Windows.Forms.ToolStripButton buÖffnen;
		private System.Windows.Forms.ToolStripButton buLöschen;
		private System.Windows.Forms.ToolStripButton buNeu;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.Button buCopyBCC;
		private System.Windows.Forms.Button buCopyCC;
		private System.Windows.Forms.Button butTextFormatieren;
		private System.Windows.Forms.FontDialog fontDialog1;
		private System.Windows.Forms.Button butB;
		private System.Windows.Forms.Button butI;
		private System.Windows.Forms.Button butU;
		private System.Windows.Forms.Button butS;
		private System.Windows.Forms.Button butFarbe;
		private WindowsControlLibrary.BaseControls.FenvitoRichTextBox rtbNachricht;
		/// <summary>
		/// The designer adds it to no toolbar; the constructor puts it on the base toolbar.
		/// </summary>
		private System.Windows.Forms.ToolStripButton tsSenden;
		private Forms._BaseControls.Button.FenvitoToolStripButton buDmsAnhang;
		private Forms._BaseControls.TextBox.ItemTextBox itbBcc;
		private Forms._BaseControls.TextBox.ItemTextBox itbCc;
		private Forms._BaseControls.TextBox.ItemTextBox itbEmpfänger;
		/// <summary>
		/// Holds at most one item (MaxItems 1), while To, Cc and Bcc allow 50 each.
		/// </summary>
		private Forms._BaseControls.TextBox.ItemTextBox itbAbsender;

        /// <summary>
        /// Builds the designer controls. KeyPreview lets EMail_KeyDown see keys from child
        /// controls, the base button panel is hidden, and the attachment list accepts drops.
        /// </summary>
        private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EMailFormular));
			this.tbBetreff = new WindowsControlLibrary.BaseControls.ZephirTextBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.buCC = new System.Windows.Forms.Button();
			this.buEmpfänger = new System.Windows.Forms.Button();
			this.buBCC = new System.Windows.Forms.Button();
			this.buAbsender = new System.Windows.Forms.Button();
			this.button3 = new System.Windows.Forms.Button();
			this.cbPriorität = new WindowsControlLibrary.BaseControls.ZephirComboBox();
			this.label1 = new WindowsControlLibrary.BaseControls.ZephirLabel();
			this.cbOwnerCopy = new System.Windows.Forms.CheckBox();
			this.cbEmailVersandÜberspringen = new System.Windows.Forms.CheckBox();
			this.buLoadText = new System.Windows.Forms.Button();
			this.zephirPanel1 = new WindowsControlLibrary.BaseControls.ZephirPanel();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
			this.buNeu = new System.Windows.Forms.ToolStripButton();
			this.buÖffnen = new System.Windows.Forms.ToolStripButton();
			this.buLöschen = new System.Windows.Forms.ToolStripButton();
			this.buDmsAnhang = new Forms._BaseControls.Button.FenvitoToolStripButton();
			this.lvDateien = new WindowsControlLibrary.SpecialControls.BaseEditableListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.zephirPanel2 = new WindowsControlLibrary.BaseControls.ZephirPanel();
			this.zephirPanel3 = new WindowsControlLibrary.BaseControls.ZephirPanel();
			this.itbAbsender = new Forms._BaseControls.TextBox.ItemTextBox();
			this.itbBcc = new Forms._BaseControls.TextBox.ItemTextBox();
			this.itbCc = new Forms._BaseControls.TextBox.ItemTextBox();
			this.itbEmpfänger = new Forms._BaseControls.TextBox.ItemTextBox();
			this.buCopyCC = new System.Windows.Forms.Button();
			this.buCopyBCC = new System.Windows.Forms.Button();
			this.zephirSplitter1 = new WindowsControlLibrary.BaseControls.ZephirSplitter();
			this.butTextFormatieren = new System.Windows.Forms.Button();
			this.fontDialog1 = new System.Windows.Forms.FontDialog();
			this.butB = new System.Windows.Forms.Button();
			this.butI = new System.Windows.Forms.Button();
			this.butU = new System.Windows.Forms.Button();
			this.butS = new System.Windows.Forms.Button();
			this.butFarbe = new System.Windows.Forms.Button();
			this.rtbNachricht = new WindowsControlLibrary.BaseControls.FenvitoRichTextBox();
			this.tsSenden = new System.Windows.Forms.ToolStripButton();
			this.buttonpanel.SuspendLayout();
			this.zephirPanel1.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			this.zephirPanel2.SuspendLayout();
			this.zephirPanel3.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonpanel
			// 
			this.buttonpanel.Location = new System.Drawing.Point(0, 693);
			this.buttonpanel.Size = new System.Drawing.Size(1008, 36);
			this.buttonpanel.Visible = false;
			// 
			// tbBetreff
			// 
			this.tbBetreff.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tbBetreff.BackColor = System.Drawing.SystemColors.Window;
			this.tbBetreff.ContextMenuReadOnly = false;
			this.tbBetreff.EnableProcessCmdKey = true;
			this.tbBetreff.FireDirtyOn = true;
			this.tbBetreff.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tbBetreff.Location = new System.Drawing.Point(0, 103);
			this.tbBetreff.MaxLength = 1024;
			this.tbBetreff.Name = "tbBetreff";
			this.tbBetreff.Size = new System.Drawing.Size(722, 21);
			this.tbBetreff.TabIndex = 4;
			// 
			// panel1
			// 
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel1.Enabled = false;
			this.panel1.Location = new System.Drawing.Point(7, 181);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(989, 4);
			this.panel1.TabIndex = 17;
			// 
			// buCC
			// 
			this.buCC.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.buCC.Location = new System.Drawing.Point(7, 99);
			this.buCC.Name = "buCC";
			this.buCC.Size = new System.Drawing.Size(91, 22);
			this.buCC.TabIndex = 8;
			this.buCC.Text = "Cc";
			this.buCC.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.buCC.Click += new System.EventHandler(this.buCC_Click);
			// 
			// buEmpfänger
			// 
			this.buEmpfänger.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.buEmpfänger.Location = new System.Drawing.Point(7, 73);
			this.buEmpfänger.Name = "buEmpfänger";
			this.buEmpfänger.Size = new System.Drawing.Size(91, 22);
			this.buEmpfänger.TabIndex = 7;
			this.buEmpfänger.Text = "Empfänger";
			this.buEmpfänger.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.buEmpfänger.Click += new System.EventHandler(this.buEmpfänger_Click);
			// 
			// buBCC
			// 
			this.buBCC.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.buBCC.Location = new System.Drawing.Point(7, 125);
			this.buBCC.Name = "buBCC";
			this.buBCC.Size = new System.Drawing.Size(91, 22);
			this.buBCC.TabIndex = 9;
			this.buBCC.Text = "Bcc";
			this.buBCC.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.buBCC.Click += new System.EventHandler(this.buBCC_Click);
			// 
			// buAbsender
			// 
			this.buAbsender.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.buAbsender.Location = new System.Drawing.Point(7, 48);
			this.buAbsender.Name = "buAbsender";
			this.buAbsender.Size = new System.Drawing.Size(91, 22);
			this.buAbsender.TabIndex = 6;
			this.buAbsender.Text = "Absender";
			this.buAbsender.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.buAbsender.Click += new System.EventHandler(this.buAbsender_Click);
			// 
			// button3
			// 
			this.button3.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.button3.Location = new System.Drawing.Point(7, 151);
			this.button3.Name = "button3";
			this.button3.Size = new System.Drawing.Size(91, 22);
			this.button3.TabStop = false;
			this.button3.Text = "Betreff";
			this.button3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cbPriorität
			// 
			this.cbPriorität.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cbPriorität.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbPriorität.Location = new System.Drawing.Point(909, 190);
			this.cbPriorität.Name = "cbPriorität";
			this.cbPriorität.SelectedID = 0;
			this.cbPriorität.Size = new System.Drawing.Size(87, 23);
			this.cbPriorität.Tabelle = null;
			this.cbPriorität.TabIndex = 19;
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.label1.Location = new System.Drawing.Point(842, 189);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 24);
			this.label1.TabStop = false;
			this.label1.Text = "Priorität";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// cbOwnerCopy
			// 
			this.cbOwnerCopy.Location = new System.Drawing.Point(313, 191);
			this.cbOwnerCopy.Name = "cbOwnerCopy";
			this.cbOwnerCopy.Size = new System.Drawing.Size(165, 25);
			this.cbOwnerCopy.TabIndex = 17;
			this.cbOwnerCopy.Text = "Kopie an Absender";
			// 
			// cbEmailVersandÜberspringen
			// 
			this.cbEmailVersandÜberspringen.Location = new System.Drawing.Point(484, 191);
			this.cbEmailVersandÜberspringen.Name = "cbEmailVersandÜberspringen";
			this.cbEmailVersandÜberspringen.Size = new System.Drawing.Size(164, 25);
			this.cbEmailVersandÜberspringen.TabIndex = 18;
			this.cbEmailVersandÜberspringen.Text = "Versand überspringen";
			this.toolTip.SetToolTip(this.cbEmailVersandÜberspringen, "Email nur archivieren");
			// 
			// buLoadText
			// 
			this.buLoadText.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.buLoadText.Location = new System.Drawing.Point(8, 191);
			this.buLoadText.Name = "buLoadText";
			this.buLoadText.Size = new System.Drawing.Size(57, 22);
			this.buLoadText.TabIndex = 10;
			this.buLoadText.Text = "&Texte";
			this.buLoadText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.toolTip.SetToolTip(this.buLoadText, "Textmodul suchen - F3");
			this.buLoadText.Click += new System.EventHandler(this.buLoad_Click);
			// 
			// zephirPanel1
			// 
			this.zephirPanel1.Controls.Add(this.toolStrip1);
			this.zephirPanel1.Controls.Add(this.lvDateien);
			this.zephirPanel1.Dock = System.Windows.Forms.DockStyle.Right;
			this.zephirPanel1.Location = new System.Drawing.Point(738, 0);
			this.zephirPanel1.Name = "zephirPanel1";
			this.zephirPanel1.Size = new System.Drawing.Size(154, 125);
			this.zephirPanel1.TabIndex = 0;
			// 
			// toolStrip1
			// 
			this.toolStrip1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
			this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel1,
            this.buNeu,
            this.buÖffnen,
            this.buLöschen,
            this.buDmsAnhang});
			this.toolStrip1.Location = new System.Drawing.Point(0, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.toolStrip1.Size = new System.Drawing.Size(154, 25);
			this.toolStrip1.Text = "toolStrip1";
			this.toolStrip1.TabIndex = 0;
			// 
			// toolStripLabel1
			// 
			this.toolStripLabel1.Name = "toolStripLabel1";
			this.toolStripLabel1.Size = new System.Drawing.Size(49, 22);
			this.toolStripLabel1.Text = "Anhang";
			// 
			// buNeu
			// 
			this.buNeu.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.buNeu.Image = ((System.Drawing.Image)(resources.GetObject("buNeu.Image")));
			this.buNeu.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.buNeu.Name = "buNeu";
			this.buNeu.Size = new System.Drawing.Size(23, 22);
			this.buNeu.Text = "Datei-Anhang hinzufügen- F7";
			this.buNeu.Click += new System.EventHandler(this.buNeu_Click);
			// 
			// buÖffnen
			// 
			this.buÖffnen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.buÖffnen.Enabled = false;
			this.buÖffnen.Image = ((System.Drawing.Image)(resources.GetObject("buÖffnen.Image")));
			this.buÖffnen.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.buÖffnen.Name = "buÖffnen";
			this.buÖffnen.Size = new System.Drawing.Size(23, 22);
			this.buÖffnen.Text = "Die ausgewählte Datei öffnen";
			this.buÖffnen.Click += new System.EventHandler(this.buÖffnen_Click);
			// 
			// buLöschen
			// 
			this.buLöschen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.buLöschen.Enabled = false;
			this.buLöschen.Image = ((System.Drawing.Image)(resources.GetObject("buLöschen.Image")));
			this.buLöschen.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.buLöschen.Name = "buLöschen";
			this.buLöschen.Size = new System.Drawing.Size(23, 22);
			this.buLöschen.Text = "Die ausgewählten Dateien löschen- Entf.";
			this.buLöschen.Click += new System.EventHandler(this.buLöschen_Click);
			// 
			// buDmsAnhang
			// 
			this.buDmsAnhang.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.buDmsAnhang.Image = global::FormularModul.Properties.Resources.buNeu_Image_Dms;
			this.buDmsAnhang.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.buDmsAnhang.Name = "buDmsAnhang";
			this.buDmsAnhang.Size = new System.Drawing.Size(23, 22);
			this.buDmsAnhang.Text = "Datei-Anhang aus DMS hinzufügen- F7";
			this.buDmsAnhang.Click += new System.EventHandler(this.buDmsAnhang_Click);
			// 
			// lvDateien
			// 
			this.lvDateien.AllowColumnReorder = true;
			this.lvDateien.AllowDrop = true;
			this.lvDateien.BackColor = System.Drawing.SystemColors.Window;
			this.lvDateien.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
			this.lvDateien.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.lvDateien.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lvDateien.FullRowSelect = true;
			this.lvDateien.GridLines = true;
			this.lvDateien.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.lvDateien.HideSelection = false;
			this.lvDateien.Location = new System.Drawing.Point(0, 25);
			this.lvDateien.MultiSelect = true;
			this.lvDateien.Name = "lvDateien";
			this.lvDateien.Size = new System.Drawing.Size(154, 100);
			this.lvDateien.SpalteAnpassen = true;
			this.lvDateien.TabIndex = 1;
			this.lvDateien.UseCompatibleStateImageBehavior = false;
			this.lvDateien.View = System.Windows.Forms.View.Details;
			this.lvDateien.ItemLöschen += new WindowsControlLibrary.SpecialControls.ListViewEditEventHandler(this.lvDateien_ItemLöschen);
			this.lvDateien.ItemActivate += new System.EventHandler(this.lvDateien_ItemActivate);
			this.lvDateien.SizeChanged += new System.EventHandler(this.lvDateien_SizeChanged);
			this.lvDateien.DragDrop += new System.Windows.Forms.DragEventHandler(this.lvDateien_DragDrop);
			this.lvDateien.DragEnter += new System.Windows.Forms.DragEventHandler(this.lvDateien_DragEnter);
			this.lvDateien.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.lvDateien_ItemSelectionChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Width = 148;
			// 
			// zephirPanel2
			// 
			this.zephirPanel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.zephirPanel2.Controls.Add(this.zephirPanel3);
			this.zephirPanel2.Controls.Add(this.zephirSplitter1);
			this.zephirPanel2.Controls.Add(this.zephirPanel1);
			this.zephirPanel2.Location = new System.Drawing.Point(104, 48);
			this.zephirPanel2.Name = "zephirPanel2";
			this.zephirPanel2.Size = new System.Drawing.Size(892, 125);
			this.zephirPanel2.TabIndex = 0;
			// 
			// zephirPanel3
			// 
			this.zephirPanel3.Controls.Add(this.itbAbsender);
			this.zephirPanel3.Controls.Add(this.itbBcc);
			this.zephirPanel3.Controls.Add(this.itbCc);
			this.zephirPanel3.Controls.Add(this.itbEmpfänger);
			this.zephirPanel3.Controls.Add(this.buCopyCC);
			this.zephirPanel3.Controls.Add(this.buCopyBCC);
			this.zephirPanel3.Controls.Add(this.tbBetreff);
			this.zephirPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.zephirPanel3.Location = new System.Drawing.Point(0, 0);
			this.zephirPanel3.MinimumSize = new System.Drawing.Size(50, 0);
			this.zephirPanel3.Name = "zephirPanel3";
			this.zephirPanel3.Size = new System.Drawing.Size(723, 125);
			this.zephirPanel3.TabIndex = 1;
			// 
			// itbAbsender
			// 
			this.itbAbsender.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.itbAbsender.Location = new System.Drawing.Point(0, 0);
			this.itbAbsender.MaxItems = 1;
			this.itbAbsender.Name = "itbAbsender";
			this.itbAbsender.Size = new System.Drawing.Size(723, 23);
			this.itbAbsender.TabIndex = 0;
			this.itbAbsender.TextBoxText = "";
			// 
			// itbBcc
			// 
			this.itbBcc.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.itbBcc.Location = new System.Drawing.Point(0, 77);
			this.itbBcc.MaxItems = 50;
			this.itbBcc.Name = "itbBcc";
			this.itbBcc.Size = new System.Drawing.Size(694, 23);
			this.itbBcc.TabIndex = 3;
			this.itbBcc.TextBoxText = "";
			// 
			// itbCc
			// 
			this.itbCc.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.itbCc.Location = new System.Drawing.Point(0, 51);
			this.itbCc.MaxItems = 50;
			this.itbCc.Name = "itbCc";
			this.itbCc.Size = new System.Drawing.Size(694, 23);
			this.itbCc.TabIndex = 2;
			this.itbCc.TextBoxText = "";
			// 
			// itbEmpfänger
			// 
			this.itbEmpfänger.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.itbEmpfänger.Location = new System.Drawing.Point(0, 25);
			this.itbEmpfänger.MaxItems = 50;
			this.itbEmpfänger.Name = "itbEmpfänger";
			this.itbEmpfänger.Size = new System.Drawing.Size(723, 23);
			this.itbEmpfänger.TabIndex = 1;
			this.itbEmpfänger.TextBoxText = "";
			// 
			// buCopyCC
			// 
			this.buCopyCC.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buCopyCC.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.buCopyCC.Image = global::FormularModul.Properties.Resources.Copy2Clipboard;
			this.buCopyCC.Location = new System.Drawing.Point(700, 51);
			this.buCopyCC.Name = "buCopyCC";
			this.buCopyCC.Size = new System.Drawing.Size(22, 21);
			this.buCopyCC.TabStop = false;
			this.buCopyCC.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.toolTip.SetToolTip(this.buCopyCC, "Adressen kopieren");
			this.buCopyCC.Click += new System.EventHandler(this.buCopyCC_Click);
			// 
			// buCopyBCC
			// 
			this.buCopyBCC.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buCopyBCC.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.buCopyBCC.Image = global::FormularModul.Properties.Resources.Copy2Clipboard;
			this.buCopyBCC.Location = new System.Drawing.Point(700, 77);
			this.buCopyBCC.Name = "buCopyBCC";
			this.buCopyBCC.Size = new System.Drawing.Size(22, 21);
			this.buCopyBCC.TabStop = false;
			this.buCopyBCC.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.toolTip.SetToolTip(this.buCopyBCC, "Adressen kopieren");
			this.buCopyBCC.Click += new System.EventHandler(this.buCopyBCC_Click);
			// 
			// zephirSplitter1
			// 
			this.zephirSplitter1.Dock = System.Windows.Forms.DockStyle.Right;
			this.zephirSplitter1.IsMainSplitter = false;
			this.zephirSplitter1.Location = new System.Drawing.Point(723, 0);
			this.zephirSplitter1.MinExtra = 140;
			this.zephirSplitter1.MinimumSize = new System.Drawing.Size(11, 0);
			this.zephirSplitter1.MinSize = 150;
			this.zephirSplitter1.Name = "zephirSplitter1";
			this.zephirSplitter1.Size = new System.Drawing.Size(15, 125);
			this.zephirSplitter1.TabStop = false;
			// 
			// butTextFormatieren
			// 
			this.butTextFormatieren.Location = new System.Drawing.Point(258, 190);
			this.butTextFormatieren.Name = "butTextFormatieren";
			this.butTextFormatieren.Size = new System.Drawing.Size(49, 24);
			this.butTextFormatieren.TabIndex = 16;
			this.butTextFormatieren.Text = "Mehr";
			this.butTextFormatieren.UseVisualStyleBackColor = true;
			this.butTextFormatieren.Click += new System.EventHandler(this.butTextFormatieren_Click);
			// 
			// fontDialog1
			// 
			this.fontDialog1.Color = System.Drawing.SystemColors.ControlText;
			// 
			// butB
			// 
			this.butB.Font = new System.Drawing.Font("Times New Roman", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.butB.Location = new System.Drawing.Point(70, 190);
			this.butB.Name = "butB";
			this.butB.Size = new System.Drawing.Size(28, 24);
			this.butB.TabIndex = 11;
			this.butB.Text = "B";
			this.butB.UseVisualStyleBackColor = true;
			this.butB.Click += new System.EventHandler(this.butB_Click);
			// 
			// butI
			// 
			this.butI.Font = new System.Drawing.Font("Times New Roman", 9.75F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.butI.Location = new System.Drawing.Point(104, 190);
			this.butI.Name = "butI";
			this.butI.Size = new System.Drawing.Size(27, 24);
			this.butI.TabIndex = 12;
			this.butI.Text = "I";
			this.butI.UseVisualStyleBackColor = true;
			this.butI.Click += new System.EventHandler(this.butI_Click);
			// 
			// butU
			// 
			this.butU.Font = new System.Drawing.Font("Times New Roman", 9.75F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.butU.Location = new System.Drawing.Point(137, 190);
			this.butU.Name = "butU";
			this.butU.Size = new System.Drawing.Size(27, 24);
			this.butU.TabIndex = 13;
			this.butU.Text = "U";
			this.butU.UseVisualStyleBackColor = true;
			this.butU.Click += new System.EventHandler(this.butU_Click);
			// 
			// butS
			// 
			this.butS.Font = new System.Drawing.Font("Times New Roman", 9.75F, System.Drawing.FontStyle.Strikeout, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.butS.Location = new System.Drawing.Point(170, 190);
			this.butS.Name = "butS";
			this.butS.Size = new System.Drawing.Size(27, 24);
			this.butS.TabIndex = 14;
			this.butS.Text = "S";
			this.butS.UseVisualStyleBackColor = true;
			this.butS.Click += new System.EventHandler(this.butS_Click);
			// 
			// butFarbe
			// 
			this.butFarbe.Location = new System.Drawing.Point(203, 190);
			this.butFarbe.Name = "butFarbe";
			this.butFarbe.Size = new System.Drawing.Size(49, 24);
			this.butFarbe.TabIndex = 15;
			this.butFarbe.Text = "Farbe";
			this.butFarbe.UseVisualStyleBackColor = true;
			this.butFarbe.Click += new System.EventHandler(this.butFarbe_Click);
			// 
			// rtbNachricht
			// 
			this.rtbNachricht.AcceptsTab = true;
			this.rtbNachricht.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.rtbNachricht.BilderNichtMöglich = false;
			this.rtbNachricht.IsKommunikation = true;
			this.rtbNachricht.Location = new System.Drawing.Point(8, 220);
			this.rtbNachricht.Maxspeicherplatz = 16777216;
			this.rtbNachricht.Name = "rtbNachricht";
			this.rtbNachricht.Palette = null;
			this.rtbNachricht.PreviousTextLength = 0;
			this.rtbNachricht.Protected = false;
			this.rtbNachricht.SelectionFontName = "Arial";
			this.rtbNachricht.Size = new System.Drawing.Size(988, 502);
			this.rtbNachricht.TabIndex = 5;
			this.rtbNachricht.Text = "";
			this.rtbNachricht.Voreinstellung = null;
			this.rtbNachricht.SelectionChanged += new System.EventHandler(this.tbNachricht_SelectionChanged);
			// 
			// tsSenden
			// 
			this.tsSenden.AutoSize = false;
			this.tsSenden.Image = ((System.Drawing.Image)(resources.GetObject("tsSenden.Image")));
			this.tsSenden.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
			this.tsSenden.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.tsSenden.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsSenden.Name = "tsSenden";
			this.tsSenden.Size = new System.Drawing.Size(70, 36);
			this.tsSenden.Text = "Senden";
			this.tsSenden.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			this.tsSenden.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
			// 
			// EMailFormular
			// 
			this.ClientSize = new System.Drawing.Size(1008, 729);
			this.Controls.Add(this.rtbNachricht);
			this.Controls.Add(this.cbEmailVersandÜberspringen);
			this.Controls.Add(this.cbOwnerCopy);
			this.Controls.Add(this.butFarbe);
			this.Controls.Add(this.butS);
			this.Controls.Add(this.butU);
			this.Controls.Add(this.butI);
			this.Controls.Add(this.butB);
			this.Controls.Add(this.butTextFormatieren);
			this.Controls.Add(this.zephirPanel2);
			this.Controls.Add(this.buLoadText);
			this.Controls.Add(this.cbPriorität);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.button3);
			this.Controls.Add(this.buAbsender);
			this.Controls.Add(this.buBCC);
			this.Controls.Add(this.buEmpfänger);
			this.Controls.Add(this.buCC);
			this.Controls.Add(this.panel1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.MinimumSize = new System.Drawing.Size(850, 500);
			this.Name = "EMailFormular";
			this.Text = "E-Mail versenden";
			this.Shown += new System.EventHandler(this.EMail_Shown);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.EMail_KeyDown);
			this.Controls.SetChildIndex(this.panel1, 0);
			this.Controls.SetChildIndex(this.buCC, 0);
			this.Controls.SetChildIndex(this.buEmpfänger, 0);
			this.Controls.SetChildIndex(this.buBCC, 0);
			this.Controls.SetChildIndex(this.buAbsender, 0);
			this.Controls.SetChildIndex(this.button3, 0);
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.cbPriorität, 0);
			this.Controls.SetChildIndex(this.buLoadText, 0);
			this.Controls.SetChildIndex(this.zephirPanel2, 0);
			this.Controls.SetChildIndex(this.butTextFormatieren, 0);
			this.Controls.SetChildIndex(this.butB, 0);
			this.Controls.SetChildIndex(this.butI, 0);
			this.Controls.SetChildIndex(this.butU, 0);
			this.Controls.SetChildIndex(this.butS, 0);
			this.Controls.SetChildIndex(this.butFarbe, 0);
			this.Controls.SetChildIndex(this.cbOwnerCopy, 0);
			this.Controls.SetChildIndex(this.cbEmailVersandÜberspringen, 0);
			this.Controls.SetChildIndex(this.rtbNachricht, 0);
			this.Controls.SetChildIndex(this.buttonpanel, 0);
			this.buttonpanel.ResumeLayout(false);
			this.zephirPanel1.ResumeLayout(false);
			this.zephirPanel1.PerformLayout();
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.zephirPanel2.ResumeLayout(false);
			this.zephirPanel3.ResumeLayout(false);
			this.zephirPanel3.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion
	}
}
