/*
 * Loads, edits, saves, copies, deletes, exports and imports one row of the profiles table together
 * with the child rows that belong to that profile. Laden1 reads the row into a ZephirDataTable and
 * caches each column's ordinal, and every property accessor then uses those ordinals. Speichern
 * writes the row back; once a new row has its ID, Speichern also takes a DataRowLocker and enters
 * edit mode. Changing an existing profile therefore means calling QueryEditmode, then Speichern,
 * then LeaveEditmode. ErstelleDataSet turns the profile into a DataSet, and ErstelleVonDataSet
 * reads those same tables back inside one transaction, either into a new profile or merged into
 * the current user's profile. SprachCheck compares the profile's language with the licensed
 * language counts and may set a language override.
 */
using Daten._Enumerationen.Benutzer;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.Dal.Schema;
using DatabaseLibrary.JSON;
using DatabaseLibrary.Misc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Notifications;
using Fenvito.Dal.Schema;
using CallaTia;
using CallaTia.Basis;

namespace WindowsControlLibrary.ZephirEinrichtung
{
	/// <summary>
	/// Proviles Datenbankzugriff.
	/// </summary>
	public class Profile : ILockableDatensatz
	{
		public const int DefaultSuchIntervalverzögerung = 100;

		/// <summary>
		/// JSON texts that hold one value per language for the name and the description; Speichern
		/// copies their JSON into the aBezeichnung and aBeschreibung columns.
		/// </summary>
		private ZJson zjBezeichnung;
		private ZJson zjBeschreibung;
		/// <summary>
		/// Row lock for a stored profile. It is null for an unsaved one, so Editiermodus and
		/// QueryEditmode then return false.
		/// </summary>
		private DataRowLocker drlock;
		/// <summary>
		/// Holds the single profiles row; every property reads and writes it through the ordinals
		/// below.
		/// </summary>
		private ZephirDataTable zdt;
		private Sprache sprache;
		/// <summary>
		/// Colour set of the profile. Speichern saves it, or deletes the stored colours for this
		/// profile when it is null.
		/// </summary>
		private ZephirColorSet colorSet;

		/// <summary>
		/// Set by the static constructor to the protected profile with the lowest ProfileID.
		/// </summary>
		public static Profile StandardProfile;
		private User profilUser;
		/// <summary>
		/// True after SetModified until Speichern, LeaveEditmode, Delete or Discard clears it. It
		/// is independent of the row's own change tracking.
		/// </summary>
		private bool modifiziert;

		#region ProfileVersion

		/// <summary>
		/// Written into every exported header. ErstelleVonDataSet rejects a DataSet whose
		/// DatasetVersion differs from this value at all, so changing it makes earlier exports
		/// unreadable.
		/// </summary>
		public static decimal DatensatzVersion = 1.01M;

		#endregion

		#region DbColumns

		/// <summary>
		/// Column ordinals in the profiles row. Laden1 resolves them once by name so that the
		/// accessors index the row by number; each stays 0 until Laden1 has run.
		/// </summary>
		private int iAllgText;
		private int iAutoDocking;
		private int iAutoEmailAnhang;
		private int iBasketEmail;
		private int iBasketPasswort;
		private int iBasketClientID;
		private int iBasketGatekeeperID;
		private int iBasketSessionID;
		private int iBasketServiceUrl;
		private int iBeschreibung;
		private int iBezeichnung;
		private int id;
		private int iDockAbstand;
		private int iDockSeiteID;
		private int iElekronischeRechnungExportPfad;
		private int iEmailSignatur;
		private int iHintergrundFarbe;
		private int iHintergrundBildID;
		private int iLogoTransparenz;
		private int iKonfiguratorID;
		private int iMandSprachID;
		private int iNotizOrt;
		private int iOFML;
		private int iPcIdentifier;
		private int iProtected;
		private int iRechtschrKommunikation;
		private int iRechtschrBeschreibungen;
		private int iScannerID;
		private int iSearchDelay;
		private int iShopwareClientID;
		private int iShopwareClientSecret;
		private int iShopwareBenutzer;
		private int iShopwarePasswort;
		private int iStandard;
		private int iTapiExternModifizierer;
		private int iTapiPopupEnabled;
		private int iTapiServiceProvider;
		private int iTaskgröße;
		private int iUserID;
		private int iWebshop;

		/// <summary>
		/// Values written to bDefault: NULL for not default and 1 for default. GetNullsafeBoolean
		/// reads NULL as false, and Speichern clears another profile's flag to NULL the same way.
		/// </summary>
		private static int? standard_0 = null;
		private static int? standard_1 = 1;

		#endregion

		#region DbProperties

		/// <summary>
		/// Ordinal of bArAuswahlDialogErweitert, resolved in Laden1 like the ordinals above.
		/// </summary>
		private int iAuswahldialogStandardErweitert;
		#endregion

		#region Properties

		/// <summary>
		/// Liefert das aktuelle Datenbankverbindungsobjekt.
		/// </summary>
		protected DbConnection dbConn { get { return DbConnection.Current; } }

		#endregion

		/// <summary>
		/// Runs once before the first use of Profile and queries DbConnection.Current, so that
		/// connection must already be usable. ORDER BY 1 sorts by ProfileID. If the scalar is null,
		/// Convert.ToInt32 gives 0 and StandardProfile becomes an unsaved profile.
		/// </summary>
		static Profile()
		{
			int ProfileID = Convert.ToInt32(DbConnection.Current.getScalar("SELECT ProfileID FROM profiles WHERE bProtected=1 ORDER BY 1 LIMIT 1"));
			StandardProfile = new Profile(ProfileID);
		}
		/// <summary>
		/// -1 means no override. SprachCheck sets it to a MandantenspracheID, and MandSprachID
		/// returns it for a primary user.
		/// </summary>
		private int override_sprachID = -1;
		/// <summary>
		/// Builds an unsaved profile. With id 0, Laden1 finds no row, adds one and sets
		/// MandSprachID to 1; the defaults below then fill the remaining columns.
		/// </summary>
		public Profile()
		{
			id = 0;
			Laden(true);

			// The colour 140,140,140 is opaque, so HintergrundFarbeNotSet is false for a new
			// profile.
			this.HintergrundFarbe = Color.FromArgb(140, 140, 140);
			this.LogoTransparenz = 70;
			zdt[iAllgText] = "";
			zdt[iElekronischeRechnungExportPfad] = "";
			zdt[iProtected] = 0;
			zdt["VersionHash"] = 0;
			zdt[iRechtschrKommunikation] = false;
			zdt[iRechtschrBeschreibungen] = false;
			// Takes over the language of the current user's loaded profile; otherwise the 1 set by
			// Laden1 stays.
			if (User.Current.ProfileLoaded)
				zdt[iMandSprachID] = User.Current.Profile.MandSprachID;
			zdt[iUserID] = User.Current.ID;
			zdt[iEmailSignatur] = "";
			// The 1000 is written directly and bypasses the 0..3000 clamp of Suchverzögerung, but
			// it lies within that range.
			zdt[iSearchDelay] = 1000;
			zdt[iTaskgröße] = 0;
			zdt[iPcIdentifier] = string.Empty;
			zdt[iTapiServiceProvider] = string.Empty;
			zdt[iTapiExternModifizierer] = string.Empty;
			zdt[iTapiPopupEnabled] = true;
			zdt[iAutoDocking] = false;
			zdt[iDockSeiteID] = 3;
			zdt[iDockAbstand] = 5;
			zdt[iScannerID] = null;
			zdt[iAutoEmailAnhang] = false;
			zdt[iAuswahldialogStandardErweitert] = false;
		}

		/// <summary>
		/// Loads the stored row for ID. Passing ProfileUser spares the lazy user load in the
		/// ProfileUser getter.
		/// </summary>
		public Profile(int ID, User ProfileUser = null)
		{
			profilUser = ProfileUser;
			id = ID;
			Laden(true);
		}

		#region Properties

		[ZephirNonSerialisable]
		public DbConnection Datenbankverbindung { get { return dbConn; } }

		/// <summary>
		/// Loads the user lazily from UserID without rights and caches it. The value stays null
		/// while UserID is null.
		/// </summary>
		public User ProfileUser
		{
			get
			{
				if (profilUser == null)
				{
					if (UserID.HasValue)
						profilUser = new User(UserID.Value, Rechteladen: false);
				}
				return profilUser;
			}
			// Setting UserID clears profilUser, so the user has to be assigned after it or the
			// cache would be lost again.
			set 
			{
				UserID = value?.ID;
				profilUser = value;
			}
		}

		/// <summary>
		/// Liefert das aktuelle DataRowLocker-Objekt (oder hier NULL).
		/// </summary>
		public DataRowLocker Datawolocker
		{
			get { return drlock; }
			set { drlock = value; }
		}

		public Color HintergrundFarbe
		{
			get 
			{
				// A stored value whose alpha is not 255 is returned opaque with the same RGB. For
				// example, a stored alpha of 0 with RGB 140,140,140 yields 255,140,140,140.
				Color c = Color.FromArgb(zdt.GetInt32(iHintergrundFarbe));
				if (c.A != 255)
					return Color.FromArgb(c.R, c.G, c.B);
				return c;
			}
			set { zdt[iHintergrundFarbe] = value.ToArgb(); }
		}

		public ZephirColorSet ZephirColorSet
		{
			// Created on first access from the profile ID if Laden1 did not set one.
			get { return colorSet ?? (colorSet = new ZephirColorSet(id)); }
			set { colorSet = value; }
		}

		/// <summary>
		/// Liefert das Datum, an dem der Datensatz zuletzt modifiziert wurde.
		/// </summary>
		public ZephirDate DatumBearbeitet { get { return zdt.GetZephirDate("dateModified"); } }

		/// <summary>
		/// Liefert das Datum, an dem der Datensatz erstellt wurde.
		/// </summary>
		public DateTime DatumErstellt	{
			get
			{
				var zDate = zdt.GetZephirDate("dateCreated");
				// A row that has not been saved yet has no dateCreated, so the current database
				// time is returned instead.
				return zDate == null ? dbConn.GetDate() : zDate.Datum;
			}
		}

		/// <summary>
		/// Liefert den Datensatz der Umgebungssprache.
		/// </summary>
		public Sprache Sprache {
			get {
				// Cached, and recreated from MandSprachID on first access and whenever
				// MandSprachID is set. Assigning null is ignored.
				return sprache
					?? (sprache = new Sprache(this.MandSprachID));
			}
			set {
				if (value != null)
					sprache = value;
			}
		}

		public DockingBorder DockSeite
		{
			// Casts the stored integer to the enum; the default for a new profile is 3.
			get { return (DockingBorder)zdt.GetInt32(iDockSeiteID); }
			set { zdt[iDockSeiteID] = (int)value; }
		}

		public MeldungsPosition NotizOrt
		{
			get
			{
				// A NULL column gives null; otherwise the enum entry is looked up by its ID.
				int? val = zdt.GetNullableInt(iNotizOrt);
				return val != null ? EnumWrapper.GetByID<MeldungsPosition>(val.Value) : null;
			}
			set {
				zdt[iNotizOrt] = value?.ID;
			}
		}

		[ZephirNonSerialisable]
		public bool Editiermodus { get { return drlock?.Editiermodus ?? false; } }

		public bool HintergrundFarbeNotSet
		{
			// True only when the stored alpha is 0. The opaque default from the constructor counts
			// as set.
			get { return Color.FromArgb(zdt.GetInt32(iHintergrundFarbe)).A == 0; }
		}

		public bool IstAutoDocking
		{
			get { return zdt.GetBoolean(iAutoDocking); }
			set { zdt[iAutoDocking] = value; }
		}

		public bool IstAutoEmailAnhang
		{
			get { return zdt.GetBoolean(iAutoEmailAnhang); }
			set { zdt[iAutoEmailAnhang] = value; }
		}

		[ZephirNonSerialisable]
		public bool IsNew { get { return id == 0; } }

		public bool Machine
		{
			get
			{
				return false;
			}
			set
			{
				// Es gibt keine maschinengebundenen Profile in v4.
			}
		}

		/// <summary>
		/// Liefert einen Wert, der angibt, ob der Datensatz noch nicht gespeichert wurde. Die Modifikation von Datenbankfeldern ist dabei unerheblich.
		/// </summary>
		[ZephirNonSerialisable]
		public bool Modified { get { return modifiziert; } }

		public bool Protected
		{
			get { return zdt.GetBoolean(iProtected); }
			set { zdt[iProtected] = value; }
		}

		public bool RechtschrKommunikation
		{
			// NULL reads as false here and in the three properties that follow.
			get { return zdt.GetNullsafeBoolean(iRechtschrKommunikation); }
			set { zdt[iRechtschrKommunikation] = value; }
		}

		public bool RechtschrBeschreibungen
		{
			get { return zdt.GetNullsafeBoolean(iRechtschrBeschreibungen); }
			set { zdt[iRechtschrBeschreibungen] = value; }
		}

		public bool OFML
		{
			get { return zdt.GetNullsafeBoolean(iOFML); }
			set { zdt[iOFML] = value; }
		}

		public bool Webshop
		{
			get { return zdt.GetNullsafeBoolean(iWebshop); }
			set { zdt[iWebshop] = value; }
		}

		public string pConBasketEmail
		{
			get
			{
				// Stored as encrypted bytes. An empty or null value clears the column, and an
				// empty column reads as null.
				if (zdt.GetBlob(iBasketEmail) != null)
					return PublicCryptoClass.DecryptString(zdt.GetBlob(iBasketEmail));
				return null;
			}
			set
			{
				zdt[iBasketEmail] = 
					string.IsNullOrEmpty(value) 
					? null 
					: PublicCryptoClass.EncryptString(value);
			}
		}

		public string pConBasketPasswort
		{
			get
			{
				if (zdt.GetBlob(iBasketPasswort) != null)
					return PublicCryptoClass.DecryptString(
						zdt.GetBlob(iBasketPasswort));
				return null;
			}
			set
			{
				zdt[iBasketPasswort] = 
					string.IsNullOrEmpty(value) 
					? null 
					: PublicCryptoClass.EncryptString(value);
			}
		}

		/// <summary>
		/// Not stored in the profile: both values come from the current Mandant.
		/// </summary>
		public string pConBasketClientID => WindowsControlLibrary.Mandanten.Mandant.Current.pConBasketClientID;

		public string pConBasketGatekeeperID => WindowsControlLibrary.Mandanten.Mandant.Current.pConBasketGatekeeperID;

		public int KonfiguratorID
		{
			// NULL reads as 0. Speichern also turns NULL into 0 before writing the row.
			get => (zdt.GetNullableInt(iKonfiguratorID) ?? 0);
			set => zdt[iKonfiguratorID] = value;
		}

		public string pConBasketSessionID
		{
			get { return zdt.GetString(iBasketSessionID); }
			set { zdt[iBasketSessionID] = value; }
		}

		public string pConBasketServiceUrl
		{
			get { return zdt.GetString(iBasketServiceUrl); }
			set { zdt[iBasketServiceUrl] = value; }
		}

		public bool Standard
		{
			get
			{
				return (zdt.GetNullsafeBoolean(iStandard));
			}
			set
			{
				zdt[iStandard] = value ? standard_1 : standard_0;
			}
		}

		public bool TapiPopupEnabled
		{
			get { return zdt.GetBoolean(iTapiPopupEnabled); }
			set { zdt[iTapiPopupEnabled] = value; }
		}

		public byte LogoTransparenz
		{
			get { return zdt.GetByte(iLogoTransparenz); }
			set { zdt[iLogoTransparenz] = value; }
		}

		public int DockAbstand
		{
			get { return zdt.GetInt32(iDockAbstand); }
			set { zdt[iDockAbstand] = value; }
		}

		public int? HintergrundBildID
		{
			get { return zdt.GetNullableInt(iHintergrundBildID); }
			set { zdt[iHintergrundBildID] = value; }
		}

		public int ID{ get{return id;} }

		public int MandSprachID
		{
			get 
			{
				// For a primary user, the override chosen in SprachCheck wins over the column. For
				// any other user, or when ProfileUser is null, Sprache.overrideMandSprachID wins
				// when it is greater than 0. Otherwise the column value is returned.
				if (ProfileUser?.PrimaryUser ?? false)
				{
					if (override_sprachID == -1)
						return zdt.GetInt32(iMandSprachID);
					else
						return override_sprachID;
				}
				
				if (Sprache.overrideMandSprachID > 0)
					return Sprache.overrideMandSprachID;
				else
					return zdt.GetInt32(iMandSprachID);
			}
			set 
			{ 
				// Writes the column and replaces the cached Sprache, so the Sprache property
				// matches the new ID.
				zdt[iMandSprachID] = value;
				sprache = new Sprache(value);
			}
		}

		public int? ScannerID
		{
			get { return zdt.GetNullableInt(iScannerID); }
			set { zdt[iScannerID] = value; }
		}

		public int Suchverzögerung
		{
			get { return zdt.GetInt32(iSearchDelay); }
			// Clamped to 0..3000, so 5000 is stored as 3000 and -10 as 0.
			set { zdt[iSearchDelay] = FMath.Clamp(value, 0, 3000); }
		}

		public int Taskgröße
		{
			get { return zdt.GetInt32(iTaskgröße); }
			// Clamped to 0..2, so 7 is stored as 2.
			set { zdt[iTaskgröße] = FMath.Clamp(value, 0, 2); }
		}

		public int? UserID
		{
			// Any stored value that is not a boxed int, DBNull included, reads as null.
			get { return zdt.GetValue(iUserID) as int?; }
			set 
			{ 
				zdt[iUserID] = value;
				// Makes ProfileUser load the user for the new ID on its next access.
				profilUser = null;
			}
		}

		public string AllgText
		{
			get { return zdt.GetString(iAllgText); }
			set { zdt[iAllgText] = value; }
		}

		public string Beschreibung	{
			// Goes through the ZJson object rather than the column; Speichern copies the JSON into
			// aBeschreibung.
			get{return zjBeschreibung.GetString();}
			set{zjBeschreibung.SetString(value);}
		}

		public string Bezeichnung	{
			get{return zjBezeichnung.GetString();}
			set{zjBezeichnung.SetString(value);}
		}

		public string ElekronischeRechnungExportPfad
		{
			get { return zdt.GetString(iElekronischeRechnungExportPfad); }
			set { zdt[iElekronischeRechnungExportPfad] = value; }
		}

		/// <summary>
		/// Liefert bzw. setzt die Mail-Signatur
		/// </summary>
		public string EmailSignatur
		{
			get { return zdt.GetString(iEmailSignatur); }
			set { zdt[iEmailSignatur] = value; }
		}

		public string PcIdentifier
		{
			get { return zdt.GetString(iPcIdentifier); }
			set { zdt[iPcIdentifier] = value; }
		}

		public string ShopwareBenutzer
		{
			get
			{
				// Stored as Base64 text of the encrypted bytes, and the three properties below
				// work the same way. An empty column reads as an empty string, and an empty value
				// clears the column to NULL.
				string str = zdt.GetNullsafeString(iShopwareBenutzer);
				return string.IsNullOrEmpty(str) 
					? "" 
					: PublicCryptoClass.DecryptString(Convert.FromBase64String(str));
			}
			set
			{
				zdt[iShopwareBenutzer] = 
					string.IsNullOrEmpty(value) 
					? null 
					: Convert.ToBase64String(PublicCryptoClass.EncryptString(value));
			}
		}
		public string ShopwareClientID
		{
			get
			{
				string str = zdt.GetNullsafeString(iShopwareClientID);
				return string.IsNullOrEmpty(str) 
					? "" 
					: PublicCryptoClass.DecryptString(Convert.FromBase64String(str));
			}
			set
			{
				zdt[iShopwareClientID] = 
					string.IsNullOrEmpty(value) 
					? null 
					: Convert.ToBase64String(PublicCryptoClass.EncryptString(value));
			}
		}

		public string ShopwareClientSecret
		{
			get
			{
				string str = zdt.GetNullsafeString(iShopwareClientSecret);
				return string.IsNullOrEmpty(str) 
					? "" 
					: PublicCryptoClass.DecryptString(Convert.FromBase64String(str));
			}
			set
			{
				zdt[iShopwareClientSecret] = 
					string.IsNullOrEmpty(value) 
					? null 
					: Convert.ToBase64String(PublicCryptoClass.EncryptString(value));
			}
		}

		public string ShopwarePasswort
		{
			get
			{
				string str = zdt.GetNullsafeString(iShopwarePasswort);
				return string.IsNullOrEmpty(str) 
					? "" 
					: PublicCryptoClass.DecryptString(Convert.FromBase64String(str));
			}
			set
			{
				zdt[iShopwarePasswort] = 
					string.IsNullOrEmpty(value) 
					? null 
					: Convert.ToBase64String(PublicCryptoClass.EncryptString(value));
			}
		}

		public string TapiServiceProvider
		{
			get { return zdt.GetString(iTapiServiceProvider); }
			set { zdt[iTapiServiceProvider] = value; }
		}

		public string TapiExternModifizierer
		{
			get { return zdt.GetString(iTapiExternModifizierer); }
			set { zdt[iTapiExternModifizierer] = value; }
		}

		public bool ArtikelauswahldialogStandardErweitert
		{
			get { return zdt.GetBoolean(iAuswahldialogStandardErweitert); }
			set { zdt[iAuswahldialogStandardErweitert] = value; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Returns false when there is no locker; otherwise it returns the locker's answer to the
		/// edit-mode request.
		/// </summary>
		public bool QueryEditmode()
		{
			return drlock?.QueryEditmode() ?? false;
		}

		/// <summary>
		/// Builds the export DataSet: a Header table with one row, plus one table for each flag set
		/// in ProfilKategorien (FT, LVCI, LVCS, TCO, UE). ErstelleVonDataSet reads the same table
		/// and column names, so a rename here must be made there as well.
		/// </summary>
		internal DataSet ErstelleDataSet(ProfilKategorien ProfilKategorien)
		{
			#region Header

			DataSet ds = new DataSet("Profil");
			DataRow dr;
			DataTable dt = ds.Tables.Add("Header");
			dt.Columns.Add("Name");
			dt.Columns.Add("Username");
			dt.Columns.Add("ISO639_2B");
			dt.Columns.Add("Signature");
			dt.Columns.Add("Description");
			dt.Columns.Add("GeneralText");
			dt.Columns.Add("ZephirAvenueVersion");
			dt.Columns.Add("DatasetVersion", typeof(decimal));
			dt.Columns.Add("bRechtschrKommunikation", typeof(bool));
			dt.Columns.Add("bRechtschrBeschreibungen", typeof(bool));
			dt.Columns.Add("bOFML", typeof(bool));
			dt.Columns.Add("bWebshop", typeof(bool));
			dt.Columns.Add("aPcIdHash", typeof(string));
			dt.Columns.Add("aTSP", typeof(string));
			dt.Columns.Add("aTapiExternModifizierer", typeof(string));
			dt.Columns.Add("bEnableTapiPopup", typeof(bool));
			dt.Columns.Add("SearchDelay", typeof(int));
			dt.Columns.Add("eTaskgroesse", typeof(int));
			dt.Columns.Add("Protected", typeof(bool));
			dt.Columns.Add("Created", typeof(DateTime));
			dt.Columns.Add("ExportPfadERechnung", typeof(string));

			dr = dt.NewRow();
			// Name and Description carry the whole ZJson text with all its languages, not only the
			// current one.
			dr["Name"] = zjBezeichnung.JSON;
			dr["Username"] = this.ProfileUser != null ? this.ProfileUser.Username : "";
			dr["ZephirAvenueVersion"] = Tools.VersionHelper.Format(Tools.CurrentAnwendung.Version, true);
			dr["bRechtschrBeschreibungen"] = RechtschrBeschreibungen;
			dr["bRechtschrKommunikation"] = RechtschrKommunikation;
			dr["aPcIdHash"] = PcIdentifier;
			dr["aTSP"] = TapiServiceProvider;
			dr["aTapiExternModifizierer"] = TapiExternModifizierer;
			dr["bEnableTapiPopup"] = TapiPopupEnabled;
			dr["DatasetVersion"] = DatensatzVersion;
			dr["Description"] = zjBeschreibung.JSON;
			dr["SearchDelay"] = Suchverzögerung;
			dr["eTaskgroesse"] = Taskgröße;
			// The language is exported as an ISO 639-2B code; the import maps it back to a
			// MandantenspracheID in the target database.
			dr["ISO639_2B"] = this.Sprache.IsoCode.Code;
			dr["Protected"] = Protected;
			dr["Created"] = DatumErstellt;
			// Without the Signatur flag, Signature and GeneralText stay DBNull.
			if ((ProfilKategorien & ProfilKategorien.Signatur) == ProfilKategorien.Signatur)
			{
				dr["Signature"] = EmailSignatur;
				dr["GeneralText"] = AllgText;
			}
			dr["ExportPfadERechnung"] = ElekronischeRechnungExportPfad;
			dr["bWebshop"] = Webshop;
			dt.Rows.Add(dr);

			#endregion

			#region Farbtabelle

			if ((ProfilKategorien & ProfilKategorien.Farbtabelle) == ProfilKategorien.Farbtabelle)
				ErstelleFarbtabelle(ds);
			#endregion

			#region ListviewcolumnIndices

			if ((ProfilKategorien & ProfilKategorien.ListviewcolumnIndices) == ProfilKategorien.ListviewcolumnIndices)
				ErstelleListviewSpaltenIndizes(ds);
			#endregion

			#region ListViewColumnSort

			if ((ProfilKategorien & ProfilKategorien.ListViewColumnSort) == ProfilKategorien.ListViewColumnSort)
				ErstelleListviewSpaltenSortierung(ds);
			#endregion

			#region TabcontrolOrder

			if ((ProfilKategorien & ProfilKategorien.TabcontrolOrder) == ProfilKategorien.TabcontrolOrder)
				ErstelleTabcontrolReihenfolge(ds);
			#endregion

			#region Usereinstellungen

			if ((ProfilKategorien & ProfilKategorien.UserEinstellungen) == ProfilKategorien.UserEinstellungen)
				ErstelleUsereinstellungen(ds);
			#endregion
			return ds;
		}

		/// <summary>
		/// Writes the stored window positions of this profile into a UW table, naming each program
		/// module by aModul instead of its ID.
		/// </summary>
		private void ErstelleUserwindowEinstellungen(DataSet DataSet)
		{
			DataTable dt = DataSet.Tables.Add("UW");
			dt.Columns.Add("ProgrammModul");
			dt.Columns.Add("SuchDialog", typeof(int));
			dt.Columns.Add("XPos", typeof(int));
			dt.Columns.Add("YPos", typeof(int));
			dt.Columns.Add("Width", typeof(int));
			dt.Columns.Add("Height", typeof(int));
			dt.Columns.Add("WindowState", typeof(int));

			String sqlList = "SELECT uw.*, pm.aModul "
				+ "FROM userwindows uw "
				+ "JOIN programmmodul pm ON uw.ProgrammModulID=pm.ProgrammModulID "
				+ "WHERE uw.ProfileID = ?;"
				;

			using(DataReaderEx dre = dbConn.getResultReaderEx(sqlList, new Parameter("ProfileID", id)))
			{
				while (dre.Read())
				{
					DataRow dr = dt.NewRow();
					dr[0] = dre.GetString("aModul");
					dr[1] = dre.GetInt32("SuchDialog");
					dr[2] = dre.GetInt32("XPos");
					dr[3] = dre.GetInt32("YPos");
					dr[4] = dre.GetInt32("Width");
					dr[5] = dre.GetInt32("Height");
					dr[6] = dre.GetInt32("WindowState");
					dt.Rows.Add(dr);
				}
			}
		}

		private void ErstelleFarbtabelle(DataSet DataSet)
		{
			DataTable dt = DataSet.Tables.Add("FT");
			dt.Columns.Add("ID", typeof(int));
			dt.Columns.Add("eBezeichnung");
			dt.Columns.Add("Farbe", typeof(int));

			foreach(eZephirColors ft in Enum.GetValues(typeof(eZephirColors)))
			{
				// Uses the field directly, so it relies on Laden1 having set colorSet. It writes
				// one row per eZephirColors value, with the colour as a signed ARGB int.
				Color c = colorSet[ft];
				DataRow dr = dt.NewRow();
				dr[0] = (int)ft;
				dr[1] = ft.ToString();
				dr[2] = c.ToArgb();
				dt.Rows.Add(dr);
			}
		}

		/// <summary>
		/// Joins listviews to export each listview's name rather than its ID. The import maps the
		/// names back to IDs and inserts any listviews that are missing.
		/// </summary>
		private void ErstelleListviewSpaltenIndizes(DataSet DataSet)
		{
			DataTable dt = DataSet.Tables.Add("LVCI");
			dt.Columns.Add("Listview");
			dt.Columns.Add("Name");
			dt.Columns.Add("PhysicalIndex", typeof(int));
			dt.Columns.Add("Virtualindex", typeof(int));
			dt.Columns.Add("Width", typeof(int));
			dt.Columns.Add("Visible", typeof(bool));

			String sqlList = "SELECT lvci.*, lv.aName as LvName "
				+ "FROM listviewcolumnindices lvci "
				+ "JOIN listviews lv ON lvci.ListViewID=lv.ListViewID "
				+ "WHERE lvci.ProfileID = ?;"
				;

			using (DataReaderEx dre = dbConn.getResultReaderEx(sqlList, new Parameter("ProfileID", id)))
			{
				while (dre.Read())
				{
					DataRow dr = dt.NewRow();
					dr[0] = dre.GetString("LvName");
					dr[1] = dre.GetString("aName");
					dr[2] = dre.GetInt32("PhysicalIndex");
					dr[3] = dre.GetInt32("Virtualindex");
					dr[4] = dre.GetInt32("Width");
					dr[5] = dre.GetBoolean("bVisible");
					dt.Rows.Add(dr);
				}
			}
		}

		private void ErstelleListviewSpaltenSortierung(DataSet DataSet)
		{
			DataTable dt = DataSet.Tables.Add("LVCS");
			dt.Columns.Add("Listview");
			dt.Columns.Add("SortColumnIdx", typeof(int));
			dt.Columns.Add("Asc", typeof(bool));

			String sqlList = "SELECT lvcs.*, lv.aName "
				+ "FROM listviewcolumnsort lvcs "
				+ "JOIN listviews lv ON lvcs.ListViewID = lv.ListViewID "
				+ "WHERE lvcs.ProfileID = ?;"
				;

			using (DataReaderEx dre = dbConn.getResultReaderEx(sqlList, new Parameter("ProfileID", id)))
			{
				while (dre.Read())
				{
					DataRow dr = dt.NewRow();
					dr[0] = dre.GetString("aName");
					dr[1] = dre.GetInt32("SortColumnIdx");
					dr[2] = dre.GetBoolean("bAsc");
					dt.Rows.Add(dr);
				}
			}
		}

		private void ErstelleTabcontrolReihenfolge(DataSet DataSet)
		{
			DataTable dt = DataSet.Tables.Add("TCO");
			dt.Columns.Add("TabControlGuid");
			dt.Columns.Add("TabIndex", typeof(int));
			dt.Columns.Add("TabPage");

			String sqlList = "SELECT * "
				+ "FROM tabcontrolorder "
				+ "WHERE ProfileID = ?;"
				;

			using (DataReaderEx dre = dbConn.getResultReaderEx(sqlList, new Parameter("ProfileID", id)))
			{
				while (dre.Read())
				{
					DataRow dr = dt.NewRow();
					dr[0] = dre.GetString("aTabControlGuid");
					dr[1] = dre.GetInt32("Tabindex");
					dr[2] = dre.GetString("aTabPage");
					dt.Rows.Add(dr);
				}
			}
		}

		/// <summary>
		/// Exports module and key by name, resolved through programmmodul and settingskey, with the
		/// value as a long.
		/// </summary>
		private void ErstelleUsereinstellungen(DataSet DataSet)
		{
			DataTable dt = DataSet.Tables.Add("UE");
			dt.Columns.Add("Modul");
			dt.Columns.Add("Key");
			dt.Columns.Add("Value", typeof(long));

			String sqlList = "SELECT ue.Value,pm.aModul,sk.aKey "
				+ "FROM usereinstellungen ue "
				+ "JOIN programmmodul pm ON ue.ProgrammModulID=pm.ProgrammModulID "
				+ "JOIN settingskey sk ON ue.SettingsKeyID=sk.SettingsKeyID "
				+ "WHERE ue.ProfileID = ?;"
				;
			using (DataReaderEx dre = dbConn.getResultReaderEx(sqlList, new Parameter("ProfilID", id)))
			{
				while (dre.Read())
				{
					DataRow dr = dt.NewRow();
					dr[0] = dre.GetString("aModul");
					dr[1] = dre.GetString("aKey");
					dr[2] = dre.GetInt64("Value");
					dt.Rows.Add(dr);
				}
			}
		}

		/// <summary>
		/// Saves a copy of the row settings as a new non-default profile, copies the child rows in
		/// SQL, and returns the copy reloaded from the database.
		/// </summary>
		public Profile Kopiere()
		{
			Profile p = new Profile()
			{
				Standard = false,
				Protected = this.Protected,
				UserID = this.UserID,
				Machine = this.Machine,
				Bezeichnung = this.Bezeichnung,
				Beschreibung = this.Beschreibung,
				HintergrundFarbe = this.HintergrundFarbe,
				HintergrundBildID = this.HintergrundBildID,
				LogoTransparenz = this.LogoTransparenz,
				MandSprachID = this.MandSprachID,
				RechtschrKommunikation = this.RechtschrKommunikation,
				RechtschrBeschreibungen = this.RechtschrBeschreibungen,
				OFML = this.OFML,
				Webshop = this.Webshop,
				KonfiguratorID = this.KonfiguratorID
			};
			
			// Das neue Profil speichern
			p.Save();
			// Speichern puts a new profile into edit mode, so leaving it here releases the lock
			// before the copy is used further.
			p.LeaveEditmode();
			String newProfileID = p.id.ToString();

			// Each statement copies the source profile's rows of one table to the new ProfileID,
			// as built by QueryErsteller.
			dbConn.nonquery(QueryErsteller(typeof(ListviewcolumnindicesTable), null, newProfileID));
			dbConn.nonquery(QueryErsteller(typeof(ListviewcolumnsortTable), null, newProfileID));
			dbConn.nonquery(QueryErsteller(typeof(UsereinstellungenTable), null, newProfileID));
			dbConn.nonquery(QueryErsteller(typeof(TabcontrolorderTable), null, newProfileID));
			// FarbID is replaced by NULL in the copied colour rows, so the database assigns new
			// keys instead of reusing the source's.
			dbConn.nonquery(QueryErsteller(typeof(FarbtabelleTable), new FarbtabelleTable("a").FarbID.ColumnName, newProfileID));
			// Reloads the profile so the returned instance sees the copied child rows and colours.
			return new Profile(p.id);
		}

		/// <summary>
		/// Lädt die Daten des Profils neu.
		/// </summary>
		/// <param name="Komplett">Negativ werden nur die Textobjekte angelegt.</param>
		public void Laden(bool Komplett)
		{
			// Creates fresh text objects in the current user's language; loading the row refills
			// them from the stored JSON.
			IsoCode isoCode = User.Current.IsoCode;
			zjBezeichnung = new ZJson(isoCode);
			zjBeschreibung = new ZJson(isoCode);
			
			if (Komplett)
				Laden1();
		}

		/// <summary>
		/// Reads the row for id and resolves every column ordinal. It then either adds an empty
		/// row, when none is stored, or takes a row lock and loads the texts. Any exception is
		/// shown and written to debug output but not rethrown, so a constructor returns even after
		/// a failed load.
		/// </summary>
		private void Laden1()
		{
			try
			{
				dbConn.EnableExceptions();
				zdt = new ZephirDataTable(dbConn, "profiles", $"SELECT * FROM profiles WHERE ProfileID={id}", null, "ProfileID");
				iHintergrundFarbe = zdt.GetOrdinal("HintergrundFarbe");
				iHintergrundBildID = zdt.GetOrdinal("BildID");
				iLogoTransparenz = zdt.GetOrdinal("LogoTransparenz");
				iUserID = zdt.GetOrdinal("UserID");
				iStandard = zdt.GetOrdinal("bDefault");
				iAllgText = zdt.GetOrdinal("aAllgText");
				iProtected = zdt.GetOrdinal("bProtected");
				iSearchDelay = zdt.GetOrdinal("SearchDelay");
				iTaskgröße = zdt.GetOrdinal("eTaskgroesse");
				iBezeichnung = zdt.GetOrdinal("aBezeichnung");
				iElekronischeRechnungExportPfad = zdt.GetOrdinal("ExportPfadERechnung");
				iMandSprachID = zdt.GetOrdinal("MandSprachID");
				iBeschreibung = zdt.GetOrdinal("aBeschreibung");
				iEmailSignatur = zdt.GetOrdinal("aEmailSignatur");
				iRechtschrKommunikation = zdt.GetOrdinal("bRechtschrKommunikation");
				iRechtschrBeschreibungen = zdt.GetOrdinal("bRechtschrBeschreibungen");
				iOFML = zdt.GetOrdinal("bOFML");
				iBasketEmail = zdt.GetOrdinal("PConBasketEmail");
				iBasketPasswort = zdt.GetOrdinal("PConBasketPasswort");
				iBasketClientID = zdt.GetOrdinal("PConBasketClientID");
				iBasketGatekeeperID = zdt.GetOrdinal("PConBasketGatekeeperID");
				iKonfiguratorID = zdt.GetOrdinal("KonfiguratorID");
				iBasketSessionID = zdt.GetOrdinal("PConBasketSessionID");
				iBasketServiceUrl = zdt.GetOrdinal("PConBasketServiceURL");
				iWebshop = zdt.GetOrdinal("bWebshop");
				iShopwareClientID = zdt.GetOrdinal("aShopwareClientID");
				iShopwareClientSecret = zdt.GetOrdinal("aShopwareClientSecret");
				iShopwareBenutzer = zdt.GetOrdinal("aShopwareBenutzer");
				iShopwarePasswort = zdt.GetOrdinal("aShopwarePasswort");
				
				// Telekomintegration
				iPcIdentifier = zdt.GetOrdinal("aPcIdHash");
				iTapiServiceProvider = zdt.GetOrdinal("aTSP");
				iTapiExternModifizierer = zdt.GetOrdinal("aTapiExternModifizierer");
				iTapiPopupEnabled = zdt.GetOrdinal("bEnableTapiPopup");
				iAutoDocking = zdt.GetOrdinal("bAutoDocking");
				iDockSeiteID = zdt.GetOrdinal("DockSeiteID");
				iDockAbstand = zdt.GetOrdinal("DockAbstand");

				iAutoEmailAnhang = zdt.GetOrdinal("bEmailanhangAutomatik");
				iScannerID = zdt.GetOrdinal("ScannerID");

				iNotizOrt = zdt.GetOrdinal("eNotificationLocation");
				iAuswahldialogStandardErweitert = zdt.GetOrdinal("bArAuswahlDialogErweitert");
				modifiziert = false;

				// When no row exists, as for id 0, one is added with MandSprachID 1. No locker is
				// created, so the profile stays outside edit mode until Speichern.
				if (zdt.RowCount == 0)
				{
					zdt.AddRow();
					zdt[iMandSprachID] = 1;
				}
				else
				{
					drlock = new DataRowLocker(User.Current, "profiles", "ProfileID", id);
					// Sets the static spell-check switches of Rechtschreibung from this profile,
					// so loading any stored profile changes them.
					Rechtschreibung.FürKommunikationAllowed = zdt.GetBoolean("bRechtschrKommunikation");
					Rechtschreibung.FürBeschreibungenAllowed = zdt.GetBoolean("bRechtschrBeschreibungen");
					zjBezeichnung.JSON = zdt.GetString(iBezeichnung);
					zjBeschreibung.JSON = zdt.GetString(iBeschreibung);
				}
				// The set is built from the profile itself; Speichern later saves it or deletes
				// the stored colours.
				colorSet = new ZephirColorSet(this);
			}
			catch(Exception e)
			{
				Daten.VerweisManager.SendeAusnahme(e, output: Daten.MessageOutput.MessageBox | Daten.MessageOutput.DebugOutput);
			}
		}

		/// <summary>
		/// Does nothing for an unsaved profile. For a profile with a user, it refuses to delete
		/// that user's default profile, and it also refuses when the default's ID is 1000. When no
		/// default is found, the lookup yields 0.
		/// </summary>
		public void Delete()
		{
			if (id > 0)
			{
				if (UserID != null)
				{
					int defaultProfileID = System.Convert.ToInt32(dbConn.getScalar(string.Format("SELECT ProfileID FROM profiles WHERE bDefault=1 AND UserID={0}", UserID)));
					if (defaultProfileID == id || defaultProfileID == 1000)
						throw new InvalidOperationException(Sprachtools.Translate("Das Standard-Profil kann nicht gelöscht werden."));
				}

				QueryEditmode();
				dbConn.nonquery(string.Format("DELETE FROM profiles WHERE ProfileID={0}", id));
				// Dropping the locker makes Editiermodus false afterwards.
				drlock = null;
				modifiziert = false;
			}
		}

		/// <summary>
		/// Builds an INSERT IGNORE … SELECT that copies this profile's rows of one table to
		/// KopieID. The table name is the type name lowercased, minus its last five characters, so
		/// ListviewcolumnsortTable becomes listviewcolumnsort. Take source id 5, KopieID 12, and
		/// Tuple2String giving ('ProfileID','ListViewID'). The result is INSERT IGNORE INTO
		/// listviewcolumnsort (`ProfileID`,`ListViewID`) SELECT 12,`ListViewID` FROM
		/// listviewcolumnsort WHERE ProfileID=5.
		/// </summary>
		private string QueryErsteller(Type TblType, string PIdxName, string KopieID)
		{
			string tbl = TblType.Name.ToLower();
			tbl = tbl.Substring(0, tbl.Length-5);
			string cols = Support.GetFieldNames(TblType).Tuple2String().Replace('\'', '`');
			// The insert column list is appended before the replacements below, so it keeps every
			// column name.
			StringBuilder sb = new StringBuilder("INSERT IGNORE INTO ").Append(tbl).Append(' ').Append(cols).Append(" SELECT");
			// PIdxName becomes NULL in the SELECT list so that its key is generated anew.
			if (!string.IsNullOrEmpty(PIdxName))
				cols = cols.Replace("`" + PIdxName + "`", "NULL");
			// With INSERT IGNORE, the database skips rows whose keys already exist instead of
			// failing the statement.
			cols = cols.Replace("`ProfileID`", KopieID).TrimStart('(').TrimEnd(')');
			sb.Append(' ').Append(cols).Append(" FROM ").Append(tbl).Append(" WHERE ProfileID=").Append(id.ToString());
			return sb.ToString();
		}

		/// <summary>
		/// Setzt die interne Modifiziert-Membervariable auf TRUE.
		/// </summary>
		public void SetModified()
		{
			// Only the first change after a save sets the flag and notifies the locker; later
			// calls do nothing until the flag is cleared.
			if (!modifiziert)
			{
				modifiziert = true;
				if (drlock?.Editiermodus ?? false)
					drlock.Modify();
			}
		}
		
		/// <summary>
		/// ILockableDatabaseClass-Interface.
		/// </summary>
		public void Save()
		{
			// The ID of any replaced default profile is discarded here.
			int AlteID;
			Speichern(out AlteID);
		}

		/// <summary>
		/// Speichert das Profil. Dabei wird ein evtl. vorhandenes Standardprofil bei Bedarf zurückgesetzt.
		/// </summary>
		/// <param name="AlteID">Ausgabe der ID des (Alten) Profils, das zurückgesetzt werden musste.</param>
		/// <param name="SkipEditMode">Ist False und der Datensatz ist nicht NEU und nicht im Editiermodus, so wird eine IllegalOperationException geworfen.</param>
		public void Speichern(out int AlteID, bool SkipEditMode = false)
		{
			// A new profile can be saved without a lock; an existing one needs edit mode unless
			// SkipEditMode is set.
			if (!IsNew && !Editiermodus && !SkipEditMode)
				throw new DatabaseLibrary.Base.ZephirIllegalOperationException(Sprachtools.Translate("Der Datensatz war nicht im Editiermodus."));
			// Texts are written only when their JSON differs from the column, so unchanged texts
			// leave the columns untouched.
			string str = zjBezeichnung.JSON;
			if (str != zdt.GetString(iBezeichnung))
				zdt[iBezeichnung] = str;

			str = zjBeschreibung.JSON;
			if (str != zdt.GetString(iBeschreibung))
				zdt[iBeschreibung] = str;

			// Each user keeps at most one default profile. The user's other default loses bDefault
			// (set to NULL) and has 0x1000000 added to its VersionHash, and its ID is returned in
			// AlteID. A profile without a user cannot be the default, so its flag is cleared.
			if (this.Standard)
			{
				if (UserID == null) // nicht erlaubt
				{
					AlteID = 0;
					this.Standard = false;
				}
				else
				{
					AlteID = Convert.ToInt32(dbConn.getScalar(string.Format
						("SELECT ProfileID FROM profiles WHERE bDefault=1 AND UserID={0} AND ProfileID<>{1}", UserID, id)));
					if (AlteID != 0)
						dbConn.nonquery(string.Format("UPDATE profiles SET bDefault=NULL,VersionHash=VersionHash+0x1000000 WHERE ProfileID={0}", AlteID));
				}
			}
			else
				AlteID = 0;

			// dateCreated is set on the first insert, and dateModified only when an existing row
			// has changed.
			if (zdt.IsNew())
				zdt["dateCreated"] = dbConn.GetDate();
			else if (zdt.IsTableModified())
				zdt["dateModified"] = dbConn.GetDate();

			if (zdt[iKonfiguratorID] == null)
				zdt[iKonfiguratorID] = 0;
			zdt.Update();

			// After the first Update the row holds its generated ProfileID. The profile then takes
			// a lock and requests edit mode, which is why callers such as Kopiere end with
			// LeaveEditmode.
			if (id == 0)
			{
				id = zdt.GetInt32("ProfileID");
				drlock = new DataRowLocker(User.Current, "profiles", "ProfileID", id);
				drlock.QueryEditmode();
			}

			// A null colour set deletes the stored colours for this profile; otherwise the colours
			// are saved after the row.
			if (colorSet == null)
				ZephirColorSet.Delete(this);
			else
				colorSet.Save();

			modifiziert = false;
		}

		/// <summary>
		/// Überprüft die ausgewählte Sprache des Bearbeiters bzgl. Sprachlizenzmenge des Mandanten.
		/// </summary>
		public int SprachCheck(CallaTia.Lizenz MainLizenz)
		{
			// Returns 0 when the profile's language fits the licensed language count, 1 when the
			// user picks a language that is already in use, and -1 when nothing is picked and the
			// program should end. The language left out of the count is the active override term,
			// or else the profile language's CSV code.
			string sOverrideSpracheISO = Sprache.overrideMandSprachTerm;
			if (string.IsNullOrEmpty(sOverrideSpracheISO))
				sOverrideSpracheISO = sprache.CSVkürzel;

			string sOverrideSprache = string.IsNullOrEmpty(sOverrideSpracheISO) ? "" : " AND aSprache<>" + DbTools.ValueToDBValue(sOverrideSpracheISO);
			// Collects the distinct non-empty languages currently used under alive licences,
			// excluding the language above.
			IList sprachen = 
				CallaTia.Lizenzen.dbcMandanten.getSingleColumn_Raw("SELECT aSprache "
					+ "FROM mandanten.aktive_lizenzen_v4 WHERE LizenzCode=0" + sOverrideSprache
					+ " AND " + CallaTia.Lizenzen.AliveCondition((DbConnectionRaw)null) 
					+ " GROUP BY aSprache HAVING TRIM(aSprache)<>''");
			int lizMenge1 = CallaTia.Lizenzen.GetLicenseCount(CallaTia.Basis.LizenzTyp.SprachmenüPrimary);
			int lizMenge2 = CallaTia.Lizenzen.Get_LicCount(
				MainLizenz,
				CallaTia.Lizenzen.GetFeatureID(CallaTia.Basis.LizenzTyp.SprachmenüPrimary));
			// The smaller of the two licence counts decides. For example, a limit of 3 with 2
			// other languages in use gives 3 >= 2, so the profile's language may be used.
			if (Math.Min(lizMenge1, lizMenge2) >= sprachen.Count)
			{
				// Takes over any override already held by Sprache, which MandSprachID then returns
				// for a primary user.
				override_sprachID = Sprache.overrideMandSprachID;
				// Records the profile's own stored language ID for the current connection in
				// dbverbindungen.
				dbConn.UpdateValues("dbverbindungen", "ConnID=" + WindowsControlLibrary.Benutzerverwaltung.User.Current.VerbindungsID, new Parameter("MandantenspracheID", zdt.GetInt32(iMandSprachID)));
				return 0; // Sprache steht zur Verfügung
			}
			List<string> mCodes = new List<string>();
			List<string> ietfCodes = new List<string>();
			foreach (string code in sprachen)
			{
				// Codes with a hyphen or of two letters, such as de-DE or en, are matched as
				// culture names; all other codes, such as three-letter ones, are matched as ISO
				// 639-2B codes.
				if (code.Contains("-") || code.Length == 2)
					ietfCodes.Add(code);
				else
					mCodes.Add(code);
			}

			string ietfCulturesIN = ietfCodes.Tuple2String();
			string mCodesIn = mCodes.Tuple2String();

			// The two IN clauses are joined with OR, so a candidate language matches either by ISO
			// code or by culture name.
			mCodesIn = string.IsNullOrEmpty(mCodesIn) ? "" : "ms.ISO639_2B IN" + mCodesIn;
			ietfCulturesIN = string.IsNullOrEmpty(ietfCulturesIN) ? "" : "ms.aCultureName IN" + ietfCulturesIN;

			if (ietfCulturesIN != "" && mCodesIn != "")
				mCodesIn += " OR ";

			ZephirDataTable dtSprache = new ZephirDataTable(dbConn,
				"SELECT * FROM mandantensprache ms WHERE " + mCodesIn + ietfCulturesIN);
			// Messages are built in the user's own language when it is among the candidates;
			// otherwise the MandantenspracheID is looked up by the user's ISO code.
			Sprache sp = new Sprache(dtSprache.Locate("ISO639_2B", ProfileUser.IsoCode.Code)
				? dtSprache.GetInt32("MandantenspracheID")
				: Convert.ToInt32(dbConn.getScalar("SELECT msp.MandantenspracheID FROM mandantensprache msp JOIN sprache sp ON msp.SprachID=sp.glSprachID WHERE sp.ISO639_2B=" + DbTools.ValueToDBValue(ProfileUser.IsoCode.Code))));

			// Name of the profile's current language, in the user's language, for the message.
			string profilAlt = new ZJson(ProfileUser.IsoCode, dbConn.gettext("SELECT aBezeichnung FROM mandantensprache WHERE MandantenspracheID=" + zdt.GetString(iMandSprachID))).ToString();
			string sMeld = Sprachtools.Translate("Die maximale Anzahl an lizenzierten Benutzersprachen ist zur Zeit erreicht.\r\nIhre voreingestellte Sprache '{0}' steht somit aktuell nicht zur Verfügung.");
			// If formatting fails, the untranslated template is kept; the same applies to the
			// question below.
			try
			{
				sMeld = sp.GetSprachString(sMeld, profilAlt);
			}
			catch { }

			// With no candidate, the user is informed and the caller should end the program.
			if (dtSprache.RowCount == 0)
			{
				Daten.VerweisManager.Instanz.ShowKeineFreieSpracheDialog(Sprachtools.S_Achtung, sMeld);
				return -1; // Prgramm soll beendet werden
			}
			// With one candidate, the user is asked Yes/No. Yes sets the override ID and term: the
			// culture name, or the ISO code when the culture name is empty.
			if (dtSprache.RowCount == 1)
			{
				dtSprache.First();
				string sMeldFrage = Sprachtools.Translate("Möchten Sie daher zwischenzeitlich die verfügbare Sprache '{0}' verwenden?\r\n\r\nMit 'Nein' wird das Programm beendet!");
				try
				{
					sMeldFrage = sp.GetSprachString(sMeldFrage, new ZJson(ProfileUser.IsoCode, dtSprache.GetString("aBezeichnung")).GetString());
				}
				catch
				{
				}
				if (Daten.VerweisManager.SendeNachricht_OBSOLETE(sMeld + "\r\n\r\n" + sMeldFrage, sp.GetSprachString("Sprachauswahl"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					override_sprachID = dtSprache.GetInt32("MandantenspracheID");
					Sprache.overrideMandSprachID = override_sprachID;
					Sprache.overrideMandSprachTerm = string.IsNullOrEmpty(dtSprache.GetString("aCultureName")) 
						? dtSprache.GetString("ISO639_2B") 
						: dtSprache.GetString("aCultureName");
				}
				else
					return -1; // Prgramm soll beendet werden
			}
			else
			{
				// With several candidates, the user picks one. The row is then located so the
				// override term matches the picked ID.
				Daten.MessageResult<int?> res = Daten.VerweisManager.Instanz.ShowSprachwahlDialog(sMeld, dtSprache, sp, ProfileUser.IsoCode);
				if (res.Option == Daten.MessageOption.Yes && res.Value.HasValue)
				{
					override_sprachID = res.Value.Value;
					dtSprache.Locate("MandantenspracheID", override_sprachID.ToString());
					Sprache.overrideMandSprachID = override_sprachID;
					Sprache.overrideMandSprachTerm = string.IsNullOrEmpty(dtSprache.GetString("aCultureName"))
						? dtSprache.GetString("ISO639_2B")
						: dtSprache.GetString("aCultureName");
				}
				else
					return -1; // Prgramm soll beendet werden
			}

			return 1;
		}

		/// <summary>
		/// Schließt den Editiermodus (und gibt den Datensatz frei).
		/// </summary>
		public void LeaveEditmode()
		{
			// Exceptions are reported but not rethrown, so callers carry on even if the lock could
			// not be released.
			try
			{
				drlock?.LeaveEditmode();
				modifiziert = false;
			}
			catch(Exception e)
			{
				Daten.VerweisManager.SendeAusnahme(e);
			}
		}

		/// <summary>
		/// Setzt die interne Modifiziert-Membervariable zurück (kein Datenbankrollback!)
		/// </summary>
		public  void Discard()
		{
			// Only the flag is reset; the row and the lock stay as they are.
			modifiziert = false;
		}
		#endregion

		#region Static

		/// <summary>
		/// Imports an export inside one transaction. With Merge, the current user's profile is
		/// updated, and only the imported listviews, tab controls and settings replace existing
		/// rows. Without Merge, a new profile is saved first so that the child rows have a
		/// ProfileID. Header and DatasetVersion are mandatory. Each optional section drops its own
		/// errors, so a broken section is skipped while the rest is still committed; any other
		/// error rolls back and is rethrown.
		/// </summary>
		internal static Profile ErstelleVonDataSet(DataSet DS, ProfilKategorien PrfKats, bool Merge)
		{
			DbConnection Dbc = DbConnection.Current;
			DataRow dr;
			Profile result;
			IDbTransaction transaction = null;
			try
			{
				transaction = Dbc.BeginTransaction();
				if (Merge)
				{
					result = User.Current.Profile;
					if (!result.Editiermodus)
						result.QueryEditmode();
				}
				else
				{
					result = new Profile();
					// Saving gives the new profile its ID and puts it in edit mode.
					result.Save();
				}

				int Idx = DS.Tables.IndexOf("Header");
				if (Idx == -1)
					throw new ApplicationException("Fehlender Header");
				// Only the first header row is read.
				dr = DS.Tables[Idx].Rows[0];

				// The version must match exactly; an export with any other DatasetVersion is
				// rejected.
				if ((decimal)dr["DatasetVersion"] != DatensatzVersion)
					throw new ApplicationException("Falsche DatensatzVersion");

				result.zdt["dateCreated"] = (DateTime)dr["Created"];
				result.zjBezeichnung.JSON = dr["Name"].ToString();
				result.zjBeschreibung.JSON = dr["Description"].ToString();
				// Goes through the setter, so values outside 0..3000 are clamped.
				result.Suchverzögerung = (int)dr["SearchDelay"];
				// An imported profile is never the default.
				result.Standard = false;

				if ((PrfKats & ProfilKategorien.Signatur) == ProfilKategorien.Signatur)
				{
					result.AllgText = dr["GeneralText"].ToString();
					result.EmailSignatur = dr["Signature"].ToString();
				}
				result.ElekronischeRechnungExportPfad = dr["ExportPfadERechnung"].ToString();
				// Maps the exported ISO 639-2B code to this database's MandantenspracheID; an
				// unknown code yields 0 when the scalar is null.
				result.MandSprachID = Convert.ToInt32(Dbc.getScalar("SELECT MandantenspracheID FROM mandantensprache ms JOIN sprache sp ON ms.SprachID=sp.glSprachID WHERE sp.ISO639_2B=" + DbTools.ValueToDBValue(dr["ISO639_2B"].ToString())));

				try
				{
					Idx = DS.Tables.IndexOf("FT");
					if (Idx > -1 && (PrfKats & ProfilKategorien.Farbtabelle) == ProfilKategorien.Farbtabelle)
					{
						DataTable dt = DS.Tables[Idx];
						// A fresh colour set replaces the loaded one before the imported colours
						// are written into it. The final Save stores it.
						result.colorSet = new ZephirColorSet(result);
						foreach (DataRow drTabelle in dt.Rows)
						{
							// Forces alpha to 255, so for example 0x00336699 becomes 0xFF336699.
							int farbe = (int)drTabelle["Farbe"] | unchecked((int)0xff000000);
							eZephirColors ft = (eZephirColors)(int)drTabelle["ID"];
							result.colorSet[ft] = Color.FromArgb(farbe);
						}
					}
				}
				catch { }

				// Caches the mapping from listview name to ID across the LVCI and LVCS sections;
				// it is later cleared and reused for module names.
				Dictionary<String, int> ListviewNamen = new Dictionary<string, int>();
				List<string> tcos = new List<string>();
				List<int> lvids = new List<int>();
				try
				{
					Idx = DS.Tables.IndexOf("LVCI");
					if (Idx > -1 && (PrfKats & ProfilKategorien.ListviewcolumnIndices) == ProfilKategorien.ListviewcolumnIndices)
					{
						DataTable dt = DS.Tables[Idx];
						// Starts empty (WHERE FALSE) and only collects the imported rows.
						ZephirDataTable zdt = new ZephirDataTable(Dbc, "listviewcolumnindices", "SELECT * FROM listviewcolumnindices WHERE FALSE", null, "ListViewID") { AutoInc = false };
						lvids.Clear();
						foreach (DataRow drTabelle in dt.Rows)
						{
							zdt.AddRow();
							string Lv = drTabelle["Listview"].ToString();
							// Names not yet cached are looked up and inserted into listviews when
							// the lookup gives 0, so the IDs follow the target database.
							if (!ListviewNamen.TryGetValue(Lv, out Idx))
							{
								Idx = Convert.ToInt32(Dbc.getScalar("SELECT ListViewID FROM listviews WHERE aName=" + DbTools.ValueToDBValue(Lv)));
								if (Idx == 0)
									Idx = Dbc.InsertValues_ID("listviews", new Parameter("aName", Lv));
								ListviewNamen.Add(Lv, Idx);
							}
							if (!lvids.Contains(Idx))
								lvids.Add(Idx);
							zdt["ProfileID"] = result.id;
							zdt["ListViewID"] = Idx;
							zdt["PhysicalIndex"] = (int)drTabelle["PhysicalIndex"];
							zdt["Virtualindex"] = (int)drTabelle["Virtualindex"];
							zdt["bVisible"] = (bool)drTabelle["Visible"];
							zdt["aName"] = drTabelle["Name"].ToString();
							zdt["Width"] = (int)drTabelle["Width"];
						}
						// Merging replaces only the listviews present in the import. For example,
						// rows for IDs 4 and 7 delete ListViewID IN (4,7) for this profile before
						// the new rows are written, and other listviews keep their columns.
						if (Merge && lvids.Count > 0)
							Dbc.nonquery(string.Format("DELETE FROM listviewcolumnindices WHERE ProfileID={0} AND ListViewID IN{1}", result.id, lvids.Tuple2String()));
						zdt.Update();
					}
				}
				catch { }

				try
				{
					Idx = DS.Tables.IndexOf("LVCS");
					if (Idx > -1 && (PrfKats & ProfilKategorien.ListViewColumnSort) == ProfilKategorien.ListViewColumnSort)
					{
						DataTable dt = DS.Tables[Idx];
						ZephirDataTable zdt = new ZephirDataTable(Dbc, "listviewcolumnsort", "SELECT * FROM listviewcolumnsort WHERE FALSE", null, "ListViewID") { AutoInc = false };
						lvids.Clear();

						foreach (DataRow drTabelle in dt.Rows)
						{
							zdt.AddRow();
							string Lv = drTabelle["Listview"].ToString();
							if (!ListviewNamen.TryGetValue(Lv, out Idx))
							{
								Idx = Convert.ToInt32(Dbc.getScalar("SELECT ListViewID FROM listviews WHERE aName=" + DbTools.ValueToDBValue(Lv)));
								if (Idx == 0)
									Idx = Dbc.InsertValues_ID("listviews", new Parameter("aName", Lv));
								ListviewNamen.Add(Lv, Idx);
							}
							if (!lvids.Contains(Idx))
								lvids.Add(Idx);

							zdt["ProfileID"] = result.id;
							zdt["ListViewID"] = Idx;
							zdt["SortColumnIdx"] = (int)drTabelle["SortColumnIdx"];
							zdt["bAsc"] = (bool)drTabelle["Asc"];
						}
						// Same merge rule as for the column indices, applied per listview.
						if (Merge && lvids.Count > 0)
							Dbc.nonquery(string.Format
								("DELETE FROM listviewcolumnsort WHERE ProfileID={0} AND ListViewID IN{1}", result.id, lvids.Tuple2String()));
						zdt.Update();
					}
				}
				catch { }

				try
				{
					Idx = DS.Tables.IndexOf("TCO");
					if (Idx > -1 && (PrfKats & ProfilKategorien.TabcontrolOrder) == ProfilKategorien.TabcontrolOrder)
					{
						DataTable dt = DS.Tables[Idx];
						ZephirDataTable zdt = new ZephirDataTable(Dbc, "tabcontrolorder", "SELECT * FROM tabcontrolorder WHERE FALSE", null, "aTabControlGuid") { AutoInc = false };
						tcos.Clear();

						foreach (DataRow drTabelle in dt.Rows)
						{
							string tcg = drTabelle["TabControlGuid"].ToString();
							// Collects each tab-control GUID once for the merge delete below.
							if (!tcos.Contains(tcg))
								tcos.Add(tcg);

							zdt.AddRow();
							zdt["ProfileID"] = result.id;
							zdt["aTabControlGuid"] = tcg;
							zdt["aTabPage"] = drTabelle["TabPage"].ToString();
							zdt["Tabindex"] = (int)drTabelle["TabIndex"];
						}
						if (Merge && tcos.Count > 0)
							Dbc.nonquery("DELETE FROM tabcontrolorder WHERE ProfileID=" + result.id.ToString() + " AND aTabControlGuid IN" + tcos.Tuple2String());
						zdt.Update();
					}
				}
				catch { }

				// Emptied so the dictionary can map module names to ProgrammModulID in the next
				// section.
				ListviewNamen.Clear();
				try
				{
					Idx = DS.Tables.IndexOf("UE");
					if (Idx > -1 && (PrfKats & ProfilKategorien.UserEinstellungen) == ProfilKategorien.UserEinstellungen)
					{
						DataTable dt = DS.Tables[Idx];
						// When merging, the profile's existing settings are loaded so matching
						// module and key pairs are updated in place; otherwise the table starts
						// empty.
						string sql = Merge ? "ProfileID=" + result.id.ToString() : "FALSE";
						ZephirDataTable zdt = new ZephirDataTable(Dbc, "usereinstellungen", "SELECT * FROM usereinstellungen WHERE " + sql, null, new string[] { "ProfileID", "SettingsKeyID", "ProgrammModulID" }) { AutoInc = false };

						Dictionary<string, int> keys = new Dictionary<string, int>();
						foreach (DataRow drTabelle in dt.Rows)
						{
							string modul = drTabelle["Modul"].ToString();
							if (!ListviewNamen.TryGetValue(modul, out Idx))
							{
								// Unknown module names are inserted into programmmodul, and
								// unknown keys into settingskey in the same way.
								Idx = Convert.ToInt32(Dbc.getScalar("SELECT ProgrammModulID FROM programmmodul WHERE aModul=" + DbTools.ValueToDBValue(modul)));
								if (Idx == 0)
									Idx = Dbc.InsertValues_ID("programmmodul", new Parameter("aModul", modul));
								ListviewNamen.Add(modul, Idx);
							}
							string key = drTabelle["Key"].ToString();
							int keyIdx;
							if (!keys.TryGetValue(key, out keyIdx))
							{
								keyIdx = Convert.ToInt32(Dbc.getScalar("SELECT SettingsKeyID FROM settingskey WHERE aKey=" + DbTools.ValueToDBValue(key)));
								if (keyIdx == 0)
									keyIdx = Dbc.InsertValues_ID("settingskey", new Parameter("aKey", key));
								keys.Add(key, keyIdx);
							}
							// A row is added unless merging finds an existing row for the same
							// module and key; that row then becomes current and is overwritten.
							if (!Merge || (Merge && !zdt.LocateEx(new string[] { "ProgrammModulID", "SettingsKeyID" }, new string[] { Idx.ToString(), keyIdx.ToString() })))
								zdt.AddRow();
							zdt["ProfileID"] = result.id;
							zdt["SettingsKeyID"] = keyIdx;
							zdt["ProgrammModulID"] = Idx;
							zdt["Value"] = (long)drTabelle["Value"];
						}
						zdt.Update();
					}
				}
				catch { }

				// Writes the header values and the colour set, then releases the lock before
				// committing.
				result.Save();
				result.LeaveEditmode();

				transaction.Commit();
				return result;
			}
			catch
			{
				// Undoes every write made inside the transaction before the exception is rethrown.
				if (transaction!=null) transaction.Rollback();
				throw;
			}
		}

		/// <summary>
		/// Picks the user's default profile, else any profile of the user, else the first protected
		/// profile; only when none exist is a new profile created and saved as the user's default. For user 0 the loaded
		/// row is turned into an unsaved template with empty name and description.
		/// </summary>
		public static Profile Laden(int ProfileUserID, User ProfileUser = null)
		{
			object oProfileID = DbConnection.Current.getScalar("SELECT ProfileID FROM profiles WHERE bDefault=1 AND UserID=" + ProfileUserID.ToString() + " LIMIT 1");
			if (oProfileID == null) oProfileID = DbConnection.Current.getScalar("SELECT ProfileID FROM profiles WHERE UserID=" + ProfileUserID.ToString() + " LIMIT 1");
			if (oProfileID == null) oProfileID = DbConnection.Current.getScalar("SELECT ProfileID FROM profiles WHERE bProtected=1 ORDER BY ProfileID LIMIT 1");

			Profile result;
			if (oProfileID == null)
			{
				result = new Profile();
				result.UserID = ProfileUserID;
				result.Standard = true;
				result.Save();
			}
			else
				result = new Profile(Convert.ToInt32(oProfileID), ProfileUser);

			// For user 0, the loaded profile becomes a template. id 0 makes IsNew true and the
			// cloned row has no ProfileID, so a later Save inserts a new profile instead of
			// changing the source; the name and description are emptied.
			if (ProfileUserID == 0)  // Vorlage
			{
				result.id = 0;
				result.zdt = result.zdt.Clone();
				result.zdt["ProfileID"] = null;
				result.zdt.Reset_IsNew(0);
				result.zjBeschreibung.Clear();
				result.zjBezeichnung.Clear();
			}

			return result;
		}

		public static bool UserExists(int? UserID)
		{
			if (UserID == null)
				return false;
			// When no matching user exists, a null scalar converts to 0, so the method returns
			// false.
			return Convert.ToInt32(DbConnection.Current.getScalar(string.Format("SELECT UserID FROM user WHERE UserID={0}", UserID.Value))) != 0;
		}

		public void SaveBasketSessionValues(string sessionID, string serviceUrl)
		{
			this.pConBasketSessionID = sessionID;
			this.pConBasketServiceUrl = serviceUrl;

			// Saves without requiring edit mode, so the session values are stored even while the
			// profile is not locked.
			this.Speichern(out _, true);
		}

		/// <summary>
		/// Static event shared by all profiles; handlers receive the raising profile as sender.
		/// </summary>
		public static event EventHandler FensterpositionZuruecksetzen;
        public void OnFensterpositionZuruecksetzen()
        {
			FensterpositionZuruecksetzen?.Invoke(this, EventArgs.Empty);
        }
		#endregion
	}
}
