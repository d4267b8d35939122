/*
 * Represents the single mandant row of the connected database as a live object. LoadMandant reads
 * the row into zdtMandant through the user's connection, and nearly every property reads or writes
 * a column of that row directly. Some values are encrypted, reduced to a time of day or resolved
 * into lookup objects on the way. Address, bank details and credit cards are created lazily from
 * IDs held in the row or in fields. Save stores the address and bank details first, copies their
 * IDs and the image into the row, pushes tariff, address and currency into the head office subtree
 * of bereiche, and then updates the row, all in one transaction. Discard and ReloadMandantSprache
 * reload the row, and Refresh_Offline_Timespan swaps in a freshly synced copy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.PowerManagement;

using DatabaseLibrary;
using DatabaseLibrary.Base;
using DatabaseLibrary.JSON;
using DatabaseLibrary.Tools;

using WindowsControlLibrary;
using WindowsControlLibrary.Änderungsverfolgung;
using WindowsControlLibrary.AnschriftControls;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.BankenControls.KontenControls;
using WindowsControlLibrary.BankenControls.KreditkartenControls;
using WindowsControlLibrary.Währungen;
using WindowsControlLibrary.SmtpMail;

using CallaTia.Basis;

using CallaTia.Benutzerverwaltung;

using Daten.WebShop;
using System.Threading;
using Tools;

namespace WindowsControlLibrary.Mandanten
{
  /// <summary>
  /// Die Klasse Mandant stellt die Merkmle und Methoden des Mandanten dar
  /// </summary>
  /// <remarks>
  /// Der aktuelle Mandant wird statisch in der Property Current abgelegt.
  /// </remarks>
  public class Mandant : IDatensatz, IDatenbankZeile, IMandant
  {
    /// <summary>
    /// Its date is the same day onto which Offline_BeginTime, Offline_EndTime and MandantOffline
    /// project a time of day.
    /// </summary>
    public static readonly DateTime OfflineTime = new DateTime( 2000, 1, 1 );

    #region Membervariable

    /// <summary>
    /// Derived from user on every access, so LoadMandant has to assign user before it touches
    /// dbConn.
    /// </summary>
    DbConnection dbConn { get { return user.Datenbankverbindung; } }

    /// <summary>
    /// Starts at 1 and is replaced by the MandID read in LoadMandant, which the constructor always
    /// runs.
    /// </summary>
    public int ID { get; private set; } = 1;

    Währung währung;
    Anschrift anschrift;
    /// <summary>
    /// Holds the loaded mandant row that almost all properties read and write;
    /// Refresh_Offline_Timespan may replace it with a resynced copy, so a reference taken earlier
    /// can point at the replaced table.
    /// </summary>
    internal ZephirDataTable zdtMandant;
    User user;
    Bankverbindungen bankverbindungen;
    Kreditkarten kreditkarten;
    /// <summary>
    /// Raw image bytes, filled by LoadMandant when blBild is not empty and written back by Save
    /// only when bildTag is 1 or 2.
    /// </summary>
    public byte[] ImageData;
    bool modified;
    /// <summary>
    /// -1 when the row's BankverbindungenID is null; passed to Bankverbindungen when that object is
    /// first created.
    /// </summary>
    int bankverbindungenID;
    /// <summary>
    /// Decides how Save treats blBild: 1 or 2 write ImageData, 3 stores null, and any other value,
    /// including the 4 set by LoadMandant after reading an image, leaves the column alone.
    /// </summary>
    internal int bildTag;
    /// <summary>
    /// -1 when KredID is null; used only when Kreditkarten is first created.
    /// </summary>
    int kreditkartenID;

    /// <summary>
    /// Loaded by LoadMandant from sprache for the SprachID at load time; changing SprachID does not
    /// update it until the row is loaded again.
    /// </summary>
    string sprache;

    #endregion

    #region Ctor

    /// <summary>
    /// Loads the row immediately, so the given user must already have a working database
    /// connection.
    /// </summary>
    public Mandant( User User )
    {
      LoadMandant( User );
    }

    #endregion

    #region Properties

    /// <summary>
    /// Static and shared by all callers; only code in this assembly can replace it.
    /// </summary>
    public static Mandant Current { get; internal set; }

    /// <summary>
    /// Created on first access from the AnschriftID column at that moment; later changes to the
    /// column do not replace the cached object.
    /// </summary>
    public Anschrift Anschrift => anschrift ?? ( anschrift = new Anschrift( AnschriftID ) );

    public AuthenticationType SMTP_Auth
    {
      get
      {
        try
        {
          // The stored int is cast and range-checked: values below 0 or above ESMTPA, and any
          // failing read, all yield None.
          AuthenticationType auth = (AuthenticationType)zdtMandant.GetInt32( "SMTP_Auth" );
          return ( 0 <= auth && auth <= AuthenticationType.ESMTPA ) ? auth : AuthenticationType.None;
        }
        catch
        {
          return AuthenticationType.None;
        }
      }
      set { zdtMandant[ "SMTP_Auth" ] = (int)value; }
    }

    /// <summary>
    /// The object captures user, bankverbindungenID and Firma when first accessed; later changes to
    /// these are not seen by the existing instance.
    /// </summary>
    public Bankverbindungen Bankverbindungen { get { return bankverbindungen ?? ( bankverbindungen = new Bankverbindungen( user, bankverbindungenID, this.Firma ) ); } }

    public Kreditkarten Kreditkarten { get { return kreditkarten ?? ( kreditkarten = new Kreditkarten( kreditkartenID ) ); } }

    public DbConnection DBConn { get { return dbConn; } }

    public Währung Währung
    {
      get
      {
        // Re-resolves when nothing is cached or the row's WaehrungID differs from the cached one,
        // for example after the row was reloaded.
        if ( währung == null || währung.ID != WährungID )
          währung = Währung.GetByID( WährungID );
        return währung;
      }
      set
      {
        // Null is ignored, leaving both the cache and the column unchanged.
        if ( value != null ) {
          währung = value;
          zdtMandant[ "WaehrungID" ] = währung.ID;
        }
      }
    }

    public Steuerregelung Steuerregelung
    {
      // A null column reads as 0 and is resolved through GetByID like any other ID.
      get => Steuerregelung.GetByID( zdtMandant.GetNullsafeInt( "eSteuerregelung", 0 ) );
      set
      {
        if ( Steuerregelung != value )
        {
          // IDs of 0 or less clear the column to null instead of being stored; an unchanged value
          // writes nothing. SteuerzahlerTyp below follows the same rule.
          if ( value.ID <= 0 )
            zdtMandant[ "eSteuerregelung" ] = null;
          else
            zdtMandant[ "eSteuerregelung" ] = value.ID;
        }
      }
    }

    public SteuerzahlerTyp SteuerzahlerTyp
    {
      get => SteuerzahlerTyp.GetByID( zdtMandant.GetNullsafeInt( "eSteuerzahlerTyp", 0 ) );
      set
      {
        if ( SteuerzahlerTyp != value )
        {
          if ( value.ID <= 0 )
            zdtMandant[ "eSteuerzahlerTyp" ] = null;
          else
            zdtMandant[ "eSteuerzahlerTyp" ] = value.ID;
        }
      }
    }

    public UmsatzsteuerIDArt UStIDArt
    {
      // Unlike Steuerregelung, the column is read without a null fallback and any ID, including 0,
      // is stored as given.
      get => UmsatzsteuerIDArt.GetByID( zdtMandant.GetInt32( "eUStIDArt" ) );
      set
      {
        if ( UStIDArt != value )
          zdtMandant[ "eUStIDArt" ] = value.ID;
      }
    }

    public SteuerNrArt SteuernummerArt
    {
      get => SteuerNrArt.GetByID( zdtMandant.GetNullsafeInt( "eSteuerNrArt", 0 ) );
      set
      {
        if ( SteuernummerArt != value )
        {
          zdtMandant[ "eSteuerNrArt" ] = value.ID;
        }
      }
    }

    public DateTime Offline_BeginTime
    {
      get
      {
        var time = zdtMandant.GetDateTime( "timeOfflineBegin" );
        // Keeps only the time of day: subtracting the date leaves the ticks since midnight, which
        // become a DateTime on the earliest representable day, and AddYears(1999) moves that onto
        // the day of OfflineTime. A stored 22:30 on any date reads back as 22:30 on that day.
        return new DateTime( time.Subtract( time.Date ).Ticks ).AddYears( 1999 );
      }
      set
      {
        // The value is reduced in the same way before comparing, so a value with a different date
        // but the same time of day writes nothing.
        var begin = new DateTime( value.Subtract( value.Date ).Ticks ).AddYears( 1999 );
        if ( begin != Offline_BeginTime )
          zdtMandant[ "timeOfflineBegin" ] = begin;
      }
    }

    public DateTime Offline_EndTime
    {
      get
      {
        var time = zdtMandant.GetDateTime( "timeOfflineEnd" );
        return new DateTime( time.Subtract( time.Date ).Ticks ).AddYears( 1999 );
      }
      set
      {
        var end = new DateTime( value.Subtract( value.Date ).Ticks ).AddYears( 1999 );
        if ( end != Offline_EndTime )
          zdtMandant[ "timeOfflineEnd" ] = end;
      }
    }

    public DateTime? ShopwareErstelldatumBestellung
    {
      get
      {
        // A DB null maps to a null result rather than to a default date.
        return zdtMandant.IsDBNull( "dateShopwareErstelldatumBestellung" ) ? null : zdtMandant.GetDateTime( "dateShopwareErstelldatumBestellung" );
      }
      set
      {
        if ( ShopwareErstelldatumBestellung != value )
          zdtMandant[ "dateShopwareErstelldatumBestellung" ] = value;
      }
    }

    public ShopwareVersion ShopwareVersion
    {
      get => ShopwareVersion.GetByID( zdtMandant.GetInt32( "eShopwareVersion" ) );
      set
      {
        // Null is ignored; only a changed version is written.
        if ( value != null )
          if ( ShopwareVersion != value )
            zdtMandant[ "eShopwareVersion" ] = value.ID;
      }
    }

    public bool Editiermodus => true;

    public bool FirmenKurzbezAnzeigen
    {
      get { return zdtMandant.GetBoolean( "bFirmenKurzbezAnzeigen" ); }
      set
      {
        if ( FirmenKurzbezAnzeigen != value )
          zdtMandant[ "bFirmenKurzbezAnzeigen" ] = value;
      }
    }

    public bool MandantOffline
    {
      get
      {
        // When PowerMonitor.ResumedEx is false, the mandant counts as offline without looking at
        // the window.
        if ( !PowerMonitor.ResumedEx )
          return true;

        DateTime offlineerfassungZeitspanneEndeDatum = Offline_EndTime;
        DateTime offlineerfassungZeitspanneBeginnDatum = Offline_BeginTime;
        // Equal begin and end mean no window, so the mandant is never offline by time.
        if ( offlineerfassungZeitspanneBeginnDatum == offlineerfassungZeitspanneEndeDatum )
          return false;

        // A window crossing midnight has its begin after its end, so the end is moved to the next
        // day: 22:00 to 06:00 becomes 22:00 to 06:00 of the following day.
        while ( offlineerfassungZeitspanneBeginnDatum > offlineerfassungZeitspanneEndeDatum )
          offlineerfassungZeitspanneEndeDatum = offlineerfassungZeitspanneEndeDatum.AddDays( 1 );

        DateTime dtNow = DateTime.Now;
        DateTime zeitNow = new DateTime( dtNow.Subtract( dtNow.Date ).Ticks ).AddYears( 1999 );
        // A current time before the begin belongs to the part after midnight and also moves a day
        // forward. With 22:00 to 06:00, 03:00 becomes 03:00 of the next day and lies inside the
        // window, while 12:00 becomes 12:00 of the next day, after 06:00, so the result is false.
        if ( zeitNow < offlineerfassungZeitspanneBeginnDatum )
          zeitNow = zeitNow.AddDays( 1 );
        return offlineerfassungZeitspanneBeginnDatum <= zeitNow && zeitNow <= offlineerfassungZeitspanneEndeDatum;
      }
    }

    /// <summary>
    /// Set only by SetModified and by the BankverbindungenID setter, and cleared by SetUnmodified,
    /// Save and Discard; the column setters in this class never touch it.
    /// </summary>
    public bool Modified { get { return modified; } private set { modified = value; } }

    public bool QStGewinnBefreit
    {
      get { return zdtMandant.GetBoolean( "bQStGewinnBefreit" ); }
      set { if ( QStGewinnBefreit != value ) zdtMandant[ "bQStGewinnBefreit" ] = value; }
    }

    public bool QStMwStBefreit
    {
      get { return zdtMandant.GetBoolean( "bQStMwStBefreit" ); }
      set { if ( QStMwStBefreit != value ) zdtMandant[ "bQStMwStBefreit" ] = value; }
    }

    public bool QStGwStBefreit
    {
      get { return zdtMandant.GetBoolean( "bQStGwStBefreit" ); }
      set { if ( QStGwStBefreit != value ) zdtMandant[ "bQStGwStBefreit" ] = value; }
    }

    public bool ShopwareAktiv
    {
      get { return zdtMandant.GetBoolean( "bShopwareAktiv" ); }
      set
      {
        if ( ShopwareAktiv != value )
          zdtMandant[ "bShopwareAktiv" ] = value;
      }
    }

    public bool Sperre
    {
      get { return zdtMandant.GetBoolean( "bSperre" ); }
      set { if ( Sperre != value ) zdtMandant[ "bSperre" ] = value; }
    }

    public decimal EnergieTarif
    {
      get => zdtMandant.GetDecimal( "fpEnergieTarif" );
      // Unlike most setters here, this one writes even when the value is unchanged.
      set => zdtMandant[ "fpEnergieTarif" ] = value;
    }

    public decimal ShopwareImportIntervallMinuten
    {
      get { return zdtMandant.GetDecimal( "fpShopwareImportIntervallMinuten" ); }
      set { if ( ShopwareImportIntervallMinuten != value ) zdtMandant[ "fpShopwareImportIntervallMinuten" ] = value; }
    }

    public string ShopwareAccessKey
    {
      get
      {
        // The column holds Base64 text of the encrypted bytes; a null or empty column reads as an
        // empty string without decrypting. The other encrypted Shopware credentials below use the
        // same scheme.
        var value = zdtMandant.GetNullsafeString( "aShopwareAccessKey" );
        if ( string.IsNullOrEmpty( value ) )
          return "";
        return PublicCryptoClass.DecryptString( Convert.FromBase64String( value ) );
      }
      set
      {
        // An empty value clears the column to null; any other value is encrypted, Base64-encoded
        // and written even when unchanged.
        zdtMandant[ "aShopwareAccessKey" ] = string.IsNullOrEmpty( value ) ? null : Convert.ToBase64String( PublicCryptoClass.EncryptString( value ) );
      }
    }

    public decimal ShopwareZeitabweichungSekunden
    {
      get { return zdtMandant.GetDecimal( "fpShopwareZeitabweichungSekunden" ); }
      set { if ( ShopwareZeitabweichungSekunden != value ) zdtMandant[ "fpShopwareZeitabweichungSekunden" ] = value; }
    }

    public int AnschriftID => zdtMandant.GetInt32( "AnschriftID" );

    internal int BankverbindungenID
    {
      get { return bankverbindungenID; }
      set
      {
        // Only a real change marks the mandant as modified.
        if ( bankverbindungenID != value )
        {
          bankverbindungenID = value;
          modified = true;
        }
      }
    }
    public int BUFA_Nr => zdtMandant.GetInt32( "BUFA_Nr" );

    public int? DefaultBundID => Anschrift.BundeslandID;

    public int DefaultLandID => Anschrift.LandID;

    public int Einrichtungsstatus
    {
      get
      {
        // In RalvenorStandloneModus the getter clears these flags and writes the result back into the
        // row. Reading the property therefore changes the row.
        var flags = zdtMandant.GetInt32( "Einrichtungsstatus" );
        if ( CurrentAnwendung.RalvenorStandloneModus )
        {
          flags &= ~16;
          flags &= ~512;
          flags &= ~128;
          flags &= ~2;
          zdtMandant[ "Einrichtungsstatus" ] = flags;
        }
        return flags;
      }
      set { if ( Einrichtungsstatus != value ) zdtMandant[ "Einrichtungsstatus" ] = value; }
    }

    public int Finanzamt_ID
    {
      get { return zdtMandant.GetNullsafeInt( "FinanzamtID", 0 ); }
      set
      {
        // A value of 0 or less clears FinanzamtID and sets BUFA_Nr to -1. A positive value also
        // copies BUFA_Nr from the matching finanzaemter row, so both columns change together.
        if ( Finanzamt_ID != value )
          if ( value <= 0 )
          {
            zdtMandant[ "FinanzamtID" ] = null;
            zdtMandant[ "BUFA_Nr" ] = -1;
          }
          else
          {
            zdtMandant[ "FinanzamtID" ] = value;
            zdtMandant[ "BUFA_Nr" ] = Convert.ToInt32( dbConn.getScalar( "SELECT BUFA_Nr FROM finanzaemter WHERE FinanzamtID=" + value ) );
          }
      }
    }

    public int KonfiguratorID
    {
      // A null column reads as 0; the setter writes without a change check.
      get { return zdtMandant.GetNullableInt( "KonfiguratorID" ) ?? 0; }
      set { zdtMandant[ "KonfiguratorID" ] = value; }
    }

    public int MandantNr => ID;

    public int MandantenspracheID { get; private set; }

    public int LandID
    {
      get
      {
        try
        {
          return Anschrift.LandID;
        }
        catch
        {
          // Any exception while reading the address gives the fixed fallback 4.
          return 4;
        }
      }
    }

    public int? ShopwarePort
    {
      // A DB null reads as null instead of 0.
      get { return zdtMandant.IsDBNull( "ShopwarePort" ) ? null : zdtMandant.GetInt32( "ShopwarePort" ); }
      set
      {
        if ( ShopwarePort != value )
          zdtMandant[ "ShopwarePort" ] = value;
      }
    }

    public int SMTP_Port
    {
      // A stored 0 reads as 25. The setter writes only changed values from 1 to 32767 and silently
      // ignores all others.
      get { int port = zdtMandant.GetInt32( "SMTP_Port" ); return port != 0 ? port : 25; }
      set { if ( SMTP_Port != value && 0 < value && value <= 32767 ) zdtMandant[ "SMTP_Port" ] = value; }
    }

    public int SprachID
    {
      get { return zdtMandant.GetInt32( "SprachID" ); }
      set
      {
        if ( SprachID != value )
          zdtMandant[ "SprachID" ] = value < 0 ? 0 : value;
      }
    }

    /// <summary>
    /// Looks up the ID in transportversicherung by matching the raw JSON text of
    /// aTransportversicherung, using the IsoCode of the user this mandant was loaded with.
    /// </summary>
    public int TransportversicherungID => ZJson.FindID( dbConn, user.IsoCode, "transportversicherung", "TransportversicherungID", "aTransportversicherung", zdtMandant.GetString( "aTransportversicherung" ) );

    public int Wirtschaftstätigkeit
    {
      get { return zdtMandant.GetNullsafeInt( "Wirtschaftstaetigkeit", 0 ); }
      set
      {
        if ( Wirtschaftstätigkeit != value )
        {
          if ( value <= 0 )
            zdtMandant[ "Wirtschaftstaetigkeit" ] = null;
          else
            zdtMandant[ "Wirtschaftstaetigkeit" ] = value;
        }
      }
    }

    public int WährungID
    {
      get { return zdtMandant.GetInt32( "WaehrungID" ); }
      set
      {
        // Writes without a change check and resolves the currency object straight away, so the
        // Währung getter finds it already matching.
        zdtMandant[ "WaehrungID" ] = value;
        währung = Währung.GetByID( value );
      }
    }

    public string Datenbank => dbConn.Database;
    public string Database => Datenbank;

    public string Email
    {
      get => zdtMandant.GetString( "aEMail" );
      set { if ( Email != value ) zdtMandant[ "aEMail" ] = value; }
    }

    public string EORI
    {
      get => zdtMandant.GetNullsafeString( "aEORI" );
      set { if ( EORI != value ) zdtMandant[ "aEORI" ] = value; }
    }

    public string Fax
    {
      get => zdtMandant.GetString( "aFax" );
      set { if ( Fax != value ) zdtMandant[ "aFax" ] = value; }
    }

    /// <summary>
    /// Joins both lines with a space and trims, so an empty Firma2 yields just Firma1, and two
    /// empty lines yield an empty string.
    /// </summary>
    public string Firma => ( Firma1 + " " + Firma2 ).Trim();

    public string Firma1
    {
      get => zdtMandant.GetString( "aFirm1" );
      set { if ( Firma1 != value ) zdtMandant[ "aFirm1" ] = value; }
    }

    public string Firma2
    {
      get => zdtMandant.GetString( "aFirm2" );
      set { if ( Firma2 != value ) zdtMandant[ "aFirm2" ] = value; }
    }

    public string Firmenkurzbez
    {
      get => zdtMandant.GetString( "aFirmenkurzbez" );
      set { if ( Firmenkurzbez != value ) zdtMandant[ "aFirmenkurzbez" ] = value; }
    }

    public string Handelsregister
    {
      get => zdtMandant.GetString( "aHandelsregister" );
      set { if ( Handelsregister != value ) zdtMandant[ "aHandelsregister" ] = value; }
    }

    public string Homepage
    {
      get => zdtMandant.GetString( "aWeb" );
      set { if ( Homepage != value ) zdtMandant[ "aWeb" ] = value; }
    }

    public string GläubigerID
    {
      get { return zdtMandant.GetString( "aGlaeubigerID" ); }
      set { if ( GläubigerID != value ) zdtMandant[ "aGlaeubigerID" ] = value; }
    }

    public string Notizen
    {
      get { return zdtMandant.GetString( "aNotizen" ); }
      set { if ( Notizen != value ) zdtMandant[ "aNotizen" ] = value; }
    }

    public string pConBasketClientID
    {
      // The basket values are stored as encrypted bytes in a blob rather than as Base64 text like
      // the Shopware credentials; a null blob reads as an empty string.
      get => zdtMandant.GetBlob( "aClientIDBasket" ) == null ? "" : PublicCryptoClass.DecryptString( zdtMandant.GetBlob( "aClientIDBasket" ) );
      set
      {
        // An empty value stores an empty string instead of encrypted bytes. The three basket
        // properties below follow the same scheme.
        zdtMandant[ "aClientIDBasket" ] = string.IsNullOrEmpty( value ) ? "" : PublicCryptoClass.EncryptString( value );
      }
    }

    public string pConBasketEmail
    {
      get => zdtMandant.GetBlob( "aEmailBasket" ) == null ? "" : PublicCryptoClass.DecryptString( zdtMandant.GetBlob( "aEmailBasket" ) );
      set
      {
        zdtMandant[ "aEmailBasket" ] = string.IsNullOrEmpty( value ) ? "" : PublicCryptoClass.EncryptString( value );
      }
    }

    public string pConBasketGatekeeperID
    {
      get => zdtMandant.GetBlob( "aGatekeeperIDBasket" ) == null ? "" : PublicCryptoClass.DecryptString( zdtMandant.GetBlob( "aGatekeeperIDBasket" ) );
      set
      {
        zdtMandant[ "aGatekeeperIDBasket" ] = string.IsNullOrEmpty( value ) ? "" : PublicCryptoClass.EncryptString( value );
      }
    }

    public string pConBasketPasswort
    {
      get => zdtMandant.GetBlob( "aPasswortBasket" ) == null ? "" : PublicCryptoClass.DecryptString( zdtMandant.GetBlob( "aPasswortBasket" ) );
      set
      {
        zdtMandant[ "aPasswortBasket" ] = string.IsNullOrEmpty( value ) ? "" : PublicCryptoClass.EncryptString( value );
      }
    }

    public string ShopwareClientID
    {
      get
      {
        var value = zdtMandant.GetNullsafeString( "aShopwareClientID" );
        if ( string.IsNullOrEmpty( value ) )
          return "";
        return PublicCryptoClass.DecryptString( Convert.FromBase64String( value ) );
      }
      set
      {
        zdtMandant[ "aShopwareClientID" ] = string.IsNullOrEmpty( value ) ? null : Convert.ToBase64String( PublicCryptoClass.EncryptString( value ) );
      }
    }

    public string ShopwareClientSecret
    {
      get
      {
        var value = zdtMandant.GetNullsafeString( "aShopwareClientSecret" );
        if ( string.IsNullOrEmpty( value ) )
          return "";
        return PublicCryptoClass.DecryptString( Convert.FromBase64String( value ) );
      }
      set
      {
        zdtMandant[ "aShopwareClientSecret" ] = string.IsNullOrEmpty( value ) ? null : Convert.ToBase64String( PublicCryptoClass.EncryptString( value ) );
      }
    }

    public string ShopwareBenutzer
    {
      get
      {
        var value = zdtMandant.GetNullsafeString( "aShopwareBenutzer" );
        if ( string.IsNullOrEmpty( value ) )
          return "";
        return PublicCryptoClass.DecryptString( Convert.FromBase64String( value ) );
      }
      set { zdtMandant[ "aShopwareBenutzer" ] = string.IsNullOrEmpty( value ) ? null : Convert.ToBase64String( PublicCryptoClass.EncryptString( value ) ); }
    }

    public string ShopwareHost
    {
      get { return zdtMandant.GetNullsafeString( "aShopwareHost" ); }
      set { if ( ShopwareHost != value ) zdtMandant[ "aShopwareHost" ] = value; }
    }

    public string ShopwarePasswort
    {
      get
      {
        var value = zdtMandant.GetNullsafeString( "aShopwarePasswort" );
        if ( string.IsNullOrEmpty( value ) )
          return "";
        return PublicCryptoClass.DecryptString( Convert.FromBase64String( value ) );
      }
      set { zdtMandant[ "aShopwarePasswort" ] = string.IsNullOrEmpty( value ) ? null : Convert.ToBase64String( PublicCryptoClass.EncryptString( value ) ); }
    }

    public string ShopwareUri
    {
      get { return zdtMandant.GetNullsafeString( "aShopwareUri" ); }
      set { if ( ShopwareUri != value ) zdtMandant[ "aShopwareUri" ] = value; }
    }

    public string SMTP_Server
    {
      get { return zdtMandant.GetString( "aSMTP_Server" ); }
      set { if ( SMTP_Server != value ) zdtMandant[ "aSMTP_Server" ] = value; }
    }

    public string Sprache
    {
      get { return sprache; }
      set { sprache = value; }
    }

    public string SteuerNr
    {
      get => zdtMandant.GetString( "aSteuerNr" );
      set { if ( SteuerNr != value ) zdtMandant[ "aSteuerNr" ] = value; }
    }

    public string Telefon
    {
      get => zdtMandant.GetString( "aTelefon" );
      set { if ( Telefon != value ) zdtMandant[ "aTelefon" ] = value; }
    }

    public string Transportversicherung
    {
      // The column holds JSON text, and ZJson picks the text for the IsoCode of User.Current, not
      // for the user this mandant was loaded with. The setter stores the raw value it is given.
      get => new ZJson( User.Current.IsoCode, zdtMandant.GetString( "aTransportversicherung" ) ).GetString();
      set => zdtMandant[ "aTransportversicherung" ] = value;
    }

    public string TransportversicherungJson => zdtMandant.GetString( "aTransportversicherung" );

    public string UST_ID
    {
      get => zdtMandant.GetString( "aUmstID" );
      set { if ( UST_ID != value ) zdtMandant[ "aUmstID" ] = value; }
    }

    public string UST_ID_OhneSonderzeichen
    {
      get
      {
        string ust_id = zdtMandant.GetString( "aUmstID" );
        // Strips dots and dashes, so DE123.456-789 becomes DE123456789; null and empty values are
        // returned unchanged.
        if ( !string.IsNullOrEmpty( ust_id ) )
          ust_id = ust_id.Replace( ".", "" ).Replace( "-", "" );
        return ust_id;
      }
    }

    public string USTElektronischeRechnung
    {
      get
      {
        // After stripping dots and dashes, the result is cut to its first nine characters:
        // DE123.456.789 becomes DE123456789 and then DE1234567.
        string ustid = zdtMandant.GetString( "aUmstID" ).Replace( ".", "" ).Replace( "-", "" );
        if ( ustid.Length > 9 )
          ustid = ustid.Substring( 0, 9 );
        return ustid;
      }
    }

    public string Vorstand1
    {
      get => zdtMandant.GetString( "aVorstand1" );
      set { if ( Vorstand1 != value ) zdtMandant[ "aVorstand1" ] = value; }
    }

    public string Vorstand2
    {
      get => zdtMandant.GetString( "aVorstand2" );
      set { if ( Vorstand2 != value ) zdtMandant[ "aVorstand2" ] = value; }
    }

    public string Vorwahl
    {
      get => zdtMandant.GetString( "aVorwahl" );
      set { if ( Vorwahl != value ) zdtMandant[ "aVorwahl" ] = value; }
    }

    public string Wirtschafts_ID
    {
      get => zdtMandant.GetNullsafeString( "aWirtschaftsID" );
      set
      {
        if ( Wirtschafts_ID != value )
        {
          zdtMandant[ "aWirtschaftsID" ] = value;
        }
      }
    }

    public string ZephirVersion => zdtMandant.GetString( "aZephirVersion" );

    #endregion

    #region Methoden

    public void LeaveEditmode()
    {
    }

    /// <summary>
    /// Rereads the row, the IDs for the lazily created bank and card objects, the language text,
    /// MandantenspracheID and the image. Objects already created for Anschrift, Bankverbindungen
    /// and Kreditkarten are kept. Called by the constructor, Discard and ReloadMandantSprache.
    /// </summary>
    private void LoadMandant( User User )
    {
      // Must come first, because dbConn takes the connection from user.
      user = User;
      zdtMandant = new ZephirDataTable( dbConn, "mandant", "SELECT * FROM mandant", null, new[] { "MandID" } );
      ID = zdtMandant.GetInt32( "MandID" );
      // Null foreign keys become -1 here, while Save writes 0 for a missing ID.
      bankverbindungenID = zdtMandant.IsDBNull( "BankverbindungenID" ) ? -1 : zdtMandant.GetInt32( "BankverbindungenID" );
      kreditkartenID = zdtMandant.IsDBNull( "KredID" ) ? -1 : zdtMandant.GetInt32( "KredID" );

      // Depends on SprachID, so it can only run after the row is loaded.
      Sprache = dbConn.gettext( "SELECT " + dbConn.Functions.SQL_Cache.ExpressionString + " aSprache FROM sprache WHERE glSprachID=" + SprachID );
      string strDBCmd = @"SELECT ms.MandantenspracheID 
FROM mandantensprache ms 
JOIN sprache sp ON sp.glSprachID = ms.SprachID OR ms.ISO639_2B = sp.ISO639_2B 
JOIN mandant md ON md.SprachID = sp.glSprachID";
      // Matches the mandant's language to a mandantensprache row either by SprachID or by the
      // ISO639_2B code.
      MandantenspracheID = Convert.ToInt32( dbConn.getScalar( strDBCmd ) );
      // If no usable ID comes back, the lowest existing MandantenspracheID is taken instead.
      if ( !DatensatzToolkit.IsValidID( MandantenspracheID ) )
      {
        strDBCmd = @"SELECT ms.MandantenspracheID 
FROM mandantensprache ms 
ORDER BY ms.MandantenspracheID ASC 
LIMIT 1";
        MandantenspracheID = Convert.ToInt32( dbConn.getScalar( strDBCmd ) );
      }

      // The first call passes no buffer, and its result serves only as the length to allocate. A
      // length of 0 leaves ImageData and bildTag as they were.
      long lngImageLength = zdtMandant.GetBytes( "blBild", 0, null, 0, 0 );
      if ( 0 != lngImageLength )
      {
        ImageData = new byte[ lngImageLength ];
        zdtMandant.GetBytes( "blBild", 0, ImageData, 0, (int)lngImageLength );
        bildTag = 4;
      }
    }

    public bool QueryEditmode()
    {
      return true;
    }

    public void Refresh_Offline_Timespan()
    {
      try
      {
        // Die Zeitraumsuche muss auf jeder Station aktuell sein, hier wird der Zeitraum jedesmal nach einem Wakeup neu geholt.
        if ( PowerMonitor.ResumedEx )
        {
          // impossible to spawn a thread and update zdtMandant they maybe in use at the Thread.Run or at the calling thread
          var dt = zdtMandant.Clone();
          Measure.WithOmit( () => dt.Resync() );
          // An empty resync keeps the current table, and any exception is swallowed, which leaves
          // that table in place as well.
          if ( dt.RowCount > 0 )
            zdtMandant = dt;
        }
      }
      catch { }
    }

    public void ReloadMandantSprache( User User )
    {
      // Reloads the whole row, not only the language, through the same path as the constructor.
      LoadMandant( User );
    }

    /// <summary>
    /// Setzt den Mandant auf Modifiziert
    /// </summary>
    public void SetModified()
    {
      modified = true;
    }

    public void SetUnmodified()
    {
      modified = false;
    }

    /// <summary>
    /// Writes the address, the bank details, the image, the head office and branch rows and the
    /// mandant row in one transaction. Any exception is traced, rolled back and passed on to the
    /// caller, and Modifiziert then stays as it was.
    /// </summary>
    public void Save()
    {
      try
      {
        // Opened before the dependent rows are saved, so a failure in any of them rolls all of
        // them back.
        dbConn.BeginTransaction();
        Anschrift.Save();
        // The address is saved first so that its ID, which may be new, can go into the row; an ID
        // of -1 is stored as 0.
        int intID = Anschrift.ID;
        intID = intID == -1 ? 0 : intID;
        if ( zdtMandant.GetNullsafeInt( "AnschriftID", 0 ) != intID )
          zdtMandant[ "AnschriftID" ] = intID;

        Bankverbindungen.Save();
        // The bank details follow the same pattern: save first, then store the ID, with -1 written
        // as 0.
        intID = Bankverbindungen.BankverbindungenID;
        intID = intID == -1 ? 0 : intID;
        if ( zdtMandant.GetNullsafeInt( "BankVerbindungenID", 0 ) != intID )
          zdtMandant[ "BankVerbindungenID" ] = intID;

        if ( bildTag == 1 || bildTag == 2 )
          zdtMandant[ "blBild" ] = ImageData;
        else if ( bildTag == 3 )
          zdtMandant[ "blBild" ] = null;

        string hklft, hkrgt;
        // Finds the head office row; its lft and rgt bound a subtree of bereiche, and the two
        // later updates reach the head office itself and every row nested below it.
        IList ls = dbConn.getSingleRow( "SELECT lft,rgt FROM bereiche WHERE eNiederlassungstyp=" + NiederlassungsTyp.Hauptniederlassung.ID );
        // Without a head office row, bereiche is left untouched and only the mandant row is
        // written.
        if ( ls != null && ls.Count == 2 )
        {
          hklft = ls[ 0 ].ToString();
          hkrgt = ls[ 1 ].ToString();
          // The head office also takes Firmenkurzbez as its name.
          dbConn.UpdateValues(
            "bereiche",
            "eNiederlassungstyp=" + NiederlassungsTyp.Hauptniederlassung.ID,
            new Parameter( "fpEnergietarif", EnergieTarif ),
            new Parameter( "AnschriftID", AnschriftID ),
            new Parameter( "WaehrungID", WährungID ),
            new Parameter( "aBez", Firmenkurzbez ) );
          // Rows without their own address take over the mandant's address along with tariff and
          // currency.
          dbConn.UpdateValues(
            "bereiche",
            "lft >= " + hklft + " AND rgt <= " + hkrgt + " AND bEigeneAnschrift=0",
            new Parameter( "fpEnergietarif", EnergieTarif ),
            new Parameter( "AnschriftID", AnschriftID ),
            new Parameter( "WaehrungID", WährungID ) );
          // Rows with their own address keep it and receive only tariff and currency.
          dbConn.UpdateValues(
            "bereiche",
            "lft >= " + hklft + " AND rgt <= " + hkrgt + " AND bEigeneAnschrift=1",
            new Parameter( "fpEnergietarif", EnergieTarif ),
            new Parameter( "WaehrungID", WährungID ) );
        }
        zdtMandant.Update();

        // Commits only while a transaction is still open.
        if ( dbConn.InTransaction )
          dbConn.Commit();

        modified = false;
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.WriteLine( "Mandant:Save " + ex.Message );
        if ( dbConn.InTransaction ) dbConn.Rollback();
        throw;
      }
    }

    public void Discard()
    {
      // Reloads the row, which drops unsaved column changes, and then clears the flag.
      LoadMandant( user );
      modified = false;
    }

    /// <summary>
    /// Der Mandant wird immer aus seiner vorhandenen Zeile geladen, nie neu angelegt.
    /// </summary>
    bool IDatensatz.IsNew => false;

    /// <summary>
    /// Die Mandantenzeile bleibt, solange es die Mandantendatenbank gibt; gelöscht wird der ganze Mandant in der Verwaltung.
    /// </summary>
    void IDatensatz.Delete() => throw new ZephirIllegalOperationException("Der Mandant kann nicht gelöscht werden.");

    #endregion
  }
}
