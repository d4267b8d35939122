/*
 * Connects the program's TAPI telephony layer to its contact data: it finds audio-capable phone
 * lines, places outgoing calls, and looks up contacts and their pictures by phone number. Phone
 * numbers are normalised to a digits-only form with a "00" international prefix, both in C#
 * (ConvertNumberToInternational) and as SQL text (ConvertNumberToInternationalSqlFunction), so
 * stored numbers and incoming numbers can be compared. All state sits in static fields set up by
 * the static constructor: one TAPIClass, one CallNotification, the cached line list and the
 * notification registration handles. Reset unregisters, shuts TAPI down and clears that state, and
 * it also runs when the AppDomain unloads.
 */
using DatabaseLibrary;

using Daten;
using Daten.TAPI;

using FiBuModul.Base;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using TAPI3Lib;

using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Misc;

namespace WindowsControlLibrary.TAPI
{
    /// <summary>
    /// Static holder for the TAPI state of the process. The TAPI object is created and initialised
    /// with the class; nothing in this file assigns RegisteredAddress, so calls return early until
    /// it is set.
    /// </summary>
    public static class ZephirTapi
    {
        /// <summary>
        /// Taken from User.Current once, when the class is first used; the database lookups below
        /// go through this user's connection and ISO code even if the current user changes later.
        /// </summary>
        private static readonly User user;
        private static TAPIClass tapiClass;
        private static readonly CallNotification callNotification;
        /// <summary>
        /// Cache of the lines returned by EnumerateLines; null until the first call to
        /// AvailableAddresses and again after Reset.
        /// </summary>
        private static IEnumerable<ITAddress> addresses;
        /// <summary>
        /// Handles returned by RegisterCallNotifications, kept so UnregisterLines can release each
        /// one.
        /// </summary>
        private static List<int> registerNummern;
        /// <summary>
        /// International dialling prefix; a leading "+" is turned into this and every normalised
        /// number starts with it.
        /// </summary>
        public const string VERKEHRSAUSSCHEIDUNGSZIFFER_DEUTSCHLAND = "00";

        static ZephirTapi()
        {
            user=User.Current;
            tapiClass = new TAPIClass();
            tapiClass.Initialize();
            callNotification = new CallNotification();
            registerNummern = new List<int>();
            // Reset runs on unload so notification registrations are released and TAPI is shut
            // down before the domain goes away.
            AppDomain.CurrentDomain.DomainUnload += (sender, e) => Reset();
        }

        public static IEnumerable<ITAddress> AvailableAddresses
        {
            get
            {
                // The cache is refilled when it is empty as well as when it is null, so a machine
                // with no matching lines is enumerated again on every access.
                if (addresses == null || addresses.Count() <= 0)
                    addresses = EnumerateLines();
                return addresses;
            }
        }

        public static ITAddress RegisteredAddress { get; private set; }

        private static string ConvertToDialableNumber(string Nummer)
        {
            // Translation needs the ITAddressTranslation interface of the registered address;
            // calling cards come from it.
            ITAddressTranslation AddressTranslation = RegisteredAddress as ITAddressTranslation;
            IEnumCallingCard EnumeratorCallingCards;
            try
            {
                EnumeratorCallingCards = AddressTranslation.EnumerateCallingCards();
            }
            catch (Exception ex)
            {
                // The original error message is kept and a translated hint about the phone setup
                // in the Control Panel is appended.
                throw new Exception(ex.Message + " " + Sprachtools.Translate( "Stellen Sie sicher, dass das Telefon unter 'Telefon und Modem' in der Systemsteuerung korrekt konfiguriert ist."));
            }
            uint Felded = 0;
            EnumeratorCallingCards.Reset();
            List<ITCallingCard> ListCC = new List<ITCallingCard>();
            ITCallingCard Card;
            do
            {
                // Cards are fetched one at a time; the enumerator returns null once none are left,
                // which ends the loop.
                EnumeratorCallingCards.Next(1, out Card, ref Felded);
                if (Card != null)
                    ListCC.Add(Card);
            }
            while (Card != null);
            if (ListCC.Count > 0)
            {
                // Only the first calling card is used; its ID and options decide how TAPI rewrites
                // the number into a dialable string.
                ITTranslateResults TranslationResult = AddressTranslation.TranslateAddress(Nummer, ListCC[0].PermanentCardID, ListCC[0].Options);
                return TranslationResult.DialableString;
            }
            VerweisManager.SendeNachricht( Sprachtools.Translate("Die ausgewählte Rufnummer konnte nicht durch eine Calling Card übersetzt werden."), Sprachtools.Translate("Fehler"), MessageType.Error);
            // With no calling card the user has already been shown an error, and an empty string
            // is returned instead of an exception.
            return "";
        }
        /// <summary>
        /// Diese Funktion erlaubt es eine Nummer zu formatieren bevor Sie als Telefonnummer im System genutzt wird oder mit der WEG Logik zusammenhängt.
        /// </summary>
        /// <param name="Nummer">
        /// Eine beliebige eingabe die als Nummer interpretiert werden kann
        /// </param>
        /// <param name="LandID">
        /// Die LandID die benutzt werden soll, falls <paramref name="Nummer"/> sich nicht in einem bestimmten Format befindet, dass die LandID bestimmt.
        /// </param>
        /// <param name="UsePlus">
        /// Wenn <see langword="true"/> dann wird die Ländervorwahl mit +{Ländervorwahl}{Nummer} formatiert. 
        /// Wenn <see langword="false"/> dann wird die Ländervorwahl eine 00 haben das heißt 00{Ländervorwahl}{Nummer}.
        /// </param>
        /// <returns>
        /// Eine formatierte Nummer ohne Zusatzzeichen.
        /// </returns>
        public static string ConvertNumberToInternational(string Nummer, int? LandID = null, bool UsePlus = false)
        {
            // Null is treated as empty, which then fails the all-zeros check below and throws
            // InvalidOperationException.
            Nummer ??= string.Empty;
            //+49....
            //->00
            if (Nummer.StartsWith("+"))
                Nummer = Nummer.ErsetzeErstes("+", VERKEHRSAUSSCHEIDUNGSZIFFER_DEUTSCHLAND);
            //Remove non Digits
            Nummer = Regex.Replace(Nummer, "[^0-9]", "");
            //Only 0s is invalid
            if (Nummer.Replace("0", "").Length == 0)
                throw new InvalidOperationException(Sprachtools.Translate("Die Telefonnummer ist ungültig."));
            //00... 
            //bzw. already at the best case
            if (Nummer.StartsWith(VERKEHRSAUSSCHEIDUNGSZIFFER_DEUTSCHLAND))
            {
                // The number already carries the 00 prefix; with UsePlus that prefix is handed to
                // ErsetzeErstes with "+", otherwise the digits come back unchanged.
                return UsePlus switch
                {
                    false => Nummer,
                    true => Nummer.ErsetzeErstes(VERKEHRSAUSSCHEIDUNGSZIFFER_DEUTSCHLAND, "+")
                };
            }
            //0...
            //->00
            else if (Nummer.StartsWith("0"))
            {
                // A single leading zero means a national number, so the country code (aVorwahl) is
                // read for LandID, or for the current Mandant's country when LandID is null.
                var VORWAHL = DbConnection.Current.gettext
                    ("SELECT aVorwahl FROM land WHERE LandID = ?", new Parameter("LandID", LandID ?? Mandant.Current.LandID));
                // The prefix is "+" or "00" depending on UsePlus, followed by the country code
                // looked up above. Numbers with no leading zero skip this and are returned as bare
                // digits without any country code.
                return Nummer.ErsetzeErstes("0", (UsePlus ? "+" : VERKEHRSAUSSCHEIDUNGSZIFFER_DEUTSCHLAND) + VORWAHL);
            }
            else
                return Nummer;
        }

        /// <summary>
        /// Builds SQL text, not a value: both arguments are column expressions inserted as they
        /// are. Example: a stored "030 123" with country code column value "49" becomes "030123"
        /// after the REPLACE chain; it starts with 0 but not 00, so CASE yields
        /// CONCAT('00','49','30123') = "004930123".
        /// </summary>
        public static string ConvertNumberToInternationalSqlFunction(string NummerFeld, string LandvorwahlFeld)
        {
            // '+' must become '00' before the other characters are removed, so "+49 30" turns into
            // "004930" and the CASE below keeps it unchanged.
            NummerFeld = "REPLACE(" + NummerFeld + ", '+', '00')";
            NummerFeld = "REPLACE(" + NummerFeld + ", ' ', '')";
            NummerFeld = "REPLACE(" + NummerFeld + ", '-', '')";
            NummerFeld = "REPLACE(" + NummerFeld + ", '/', '')";
            NummerFeld = "REPLACE(" + NummerFeld + ", '', '')";
            NummerFeld = "REPLACE(" + NummerFeld + ", '*', '')";
            // The whole REPLACE chain is written out three times inside the CASE, so the generated
            // SQL repeats that expression.
            NummerFeld = "CASE WHEN LEFT(" + NummerFeld + ", 1) = '0' AND LEFT(" + NummerFeld + ", 2) != '00' THEN CONCAT('00', " + LandvorwahlFeld + ", SUBSTRING(" + NummerFeld + ", 2)) ELSE " + NummerFeld + " END";
            return NummerFeld;
        }

        /// <summary>
        /// Walks every TAPI address and keeps only those whose line-ID capability includes the
        /// phone-number address type and whose media modes include audio.
        /// </summary>
        private static IEnumerable<ITAddress> EnumerateLines()
        {
            List<ITAddress> ret = new List<ITAddress>();

            ITAddress Address;
            uint Fetched = 0;
            var tapi3lib = tapiClass.EnumerateAddresses();
            do
            {
                tapi3lib.Next(1, out Address, ref Fetched);
                if (Address != null)
                {
                    var tapiAddress = (ITAddressCapabilities)Address;
                    // AC_LINEID gives the address types the line supports, used in the
                    // LAT_PHONENUMBER bit test below.
                    int TA = tapiAddress.get_AddressCapability(ADDRESS_CAPABILITY.AC_LINEID);
                    int MG = tapiAddress.get_AddressCapability(ADDRESS_CAPABILITY.AC_MEDIAMODES);
                    bool BlnMatchingCall = (TA & (int)LINEADDRESSTYPE.LAT_PHONENUMBER) > 0;
                    bool BlnTapi = (MG & (int)(TAPIMEDIATYPE.TAPIMEDIATYPE_AUDIO)) > 0;
                    if (BlnMatchingCall && BlnTapi)
                        ret.Add(Address);
                }
            }
            while (Address != null);
            return ret;
        }

        /// <summary>
        /// Returns every non-archived contact whose phone or mobile number, normalised in SQL to
        /// the 00 form, equals Nummer exactly; Nummer should already be in that 00 digits-only
        /// form, otherwise nothing matches.
        /// </summary>
        public static List<TapiGeschäftspartnerData> GetAnruferFromDatensatz(string Nummer)
        {
            List<TapiGeschäftspartnerData> ret = new List<TapiGeschäftspartnerData>();

            var SQL = @$"SELECT 
	ansp.anspid,
	CONCAT(ansp.avname,' ',ansp.aname) as FullName,
	ansp.aFirmBez1, 
	k.KundenID,
	k.eTyp,
	k.nummer,
	a.aAnrede, 
	t.aTitel, 
	l.LandID, 
	l.aLandname, 
	l.aVorwahl AS Landesvorwahl, 
	{ConvertNumberToInternationalSqlFunction("CONCAT(ansp.aVorw, ansp.aTelefon)", "l.aVorwahl") } AS TelefonMitLandvorwahl,
	{ConvertNumberToInternationalSqlFunction("CONCAT(ansp.aHandyVorw, ansp.aHandy)", "l.aVorwahl") } AS HandyMitLandvorwahl
FROM ansprechpartner ansp
JOIN kunden k ON k.KundenID = ansp.KundenID
LEFT JOIN anrede a ON ansp.AnredeID = a.AnredeID
LEFT JOIN titel t ON ansp.TitelID = t.TitelID
LEFT JOIN anschrift an ON k.AnschriftID = an.AnschriftID
LEFT JOIN land l ON an.LandID = l.LandID
WHERE k.bArchiv=0
HAVING TelefonMitLandvorwahl = ?
	OR HandyMitLandvorwahl = ?";
            // Both ? placeholders receive the same number, one for the phone column and one for
            // the mobile column of the HAVING clause.
            using (var reader = user.Datenbankverbindung.getResultReaderEx(SQL, new Parameter("Telefon", Nummer ?? string.Empty), new Parameter("Handy", Nummer ?? string.Empty)))
            {
                while (reader.Read())
                {
                    // Salutations are stored as JSON and resolved for the user's ISO code with
                    // ZJson; an empty value gives an empty string.
                    var AnredeJSON = reader.GetNullsafeString("aAnrede");
                    TapiGeschäftspartnerData data = new TapiGeschäftspartnerData
                    {
                        AnsprechpartnerID = reader.GetInt32("AnspID"),
                        GeschäftspartnerID = reader.GetInt32("KundenID"),
                        GeschäftspartnerTyp = EnumWrapper.GetByID<GeschäftspartnerTyp>(reader.GetInt32("eTyp")),
                        Nummer = reader.GetString("nummer"),
                        Anrede = string.IsNullOrWhiteSpace(AnredeJSON) ? "" : new DatabaseLibrary.JSON.ZJson(user.IsoCode, AnredeJSON).GetString(),
                        Titel = reader.GetNullsafeString("aTitel"),
                        FirmenBezeichnung = reader.GetNullsafeString("aFirmBez1"),
                        FullName = reader.GetNullsafeString("FullName"),
                        TelefonNummerFull = reader.GetNullsafeString("TelefonMitLandvorwahl"),
                        HandyNummerFull = reader.GetNullsafeString("HandyMitLandvorwahl"),
                    };
                    ret.Add(data);
                }

                return ret;
            }

        }
        /// <summary>
        /// Tries the contact's own picture first, then the business partner's picture. The returned
        /// Bitmap is a new object that the caller must dispose.
        /// </summary>
        public static Image GetVorschaubildFromDatensatz(TapiGeschäftspartnerData TapiGeschäftspartnerDaten)
        {
            // 1) Check ansp_bilder for this AnspID
            using (var reader = user.Datenbankverbindung.getResultReaderEx(
                string.Format("SELECT blobBild FROM ansp_bilder WHERE AnspID = {0}", TapiGeschäftspartnerDaten.AnsprechpartnerID)))
            {
                if (reader.Read())
                {
                    byte[] blob = reader.GetBlob("blobBild");
                    using (var ms = new System.IO.MemoryStream(blob, 0, blob.Length))
                    {
                        // GDI+ normally needs its source stream for the whole life of the image,
                        // so a copy is returned that does not depend on the disposed stream.
                        using (var img = Image.FromStream(ms))
                            return new Bitmap(img);
                    }
                }
            }

            // 2) Check kunden_bilder for this KundenID
            using (var reader = user.Datenbankverbindung.getResultReaderEx(
                string.Format("SELECT blobBild FROM kunden_bilder WHERE KundenID = {0}", TapiGeschäftspartnerDaten.GeschäftspartnerID)))
            {
                if (reader.Read())
                {
                    byte[] blob = reader.GetBlob("blobBild");
                    using (var ms = new System.IO.MemoryStream(blob, 0, blob.Length))
                    {
                        using (var img = Image.FromStream(ms))
                            return new Bitmap(img);
                    }
                }
            }
            // 3) Neither table had a row → no image available
            return null;
        }
        /// <summary>
        /// Places an outgoing audio call on the registered line; every error is reported through
        /// VerweisManager rather than thrown.
        /// </summary>
        public static void MakeCall(string NummerInternational)
        {
            if (RegisteredAddress == null)
            {
                VerweisManager.SendeNachricht("Kein TAPI-Service-Provider ausgewählt.", null, MessageType.Warning);
                return;
            }
            try
            {
                // Numbers starting with "0", including those starting with "00", get the user's
                // TapiExternModifizierer in front; otherwise null is concatenated, which adds
                // nothing.
                string Nummer = ConvertToDialableNumber(
                    (NummerInternational.StartsWith("0") ? User.Current.Profile.TapiExternModifizierer : null) +
                    NummerInternational);
                ITBasicCallControl newCall = RegisteredAddress.CreateCall(Nummer, 1, (int)TAPIMEDIATYPE.TAPIMEDIATYPE_AUDIO);
                newCall.SetQOS((int)TAPIMEDIATYPE.TAPIMEDIATYPE_AUDIO, QOS_SERVICE_LEVEL.QSL_BEST_EFFORT);
                // Connect(false) asks TAPI to connect asynchronously, so this returns before the
                // call is answered.
                newCall.Connect(false);
            }
            catch (Exception ex)
            {
                VerweisManager.SendeAusnahme(ex, Sprachtools.Translate("Beim Anruf der ausgewählten Rufnummer ist ein Fehler aufgetreten. ") + ex.Message);
            }
        }

        /// <summary>
        /// Registers for call notifications on each non-null address and stores each returned
        /// handle; a null array throws, but null entries are skipped.
        /// </summary>
        private static void RegisterLines(params ITAddress[] Addressen)
        {
            if (tapiClass == null || registerNummern == null)
                throw new InvalidOperationException("Tapi nicht initialisiert");
            if (Addressen == null)
                throw new ArgumentNullException("Addressen");
            foreach (ITAddress Address in Addressen)
            {
                if (Address != null)
                {
                    // The arguments request monitor and owner rights for audio calls; 2 is passed
                    // as the callback instance value.
                    int i = tapiClass.RegisterCallNotifications(Address, true, true, (int)TAPIMEDIATYPE.TAPIMEDIATYPE_AUDIO, 2);
                    registerNummern.Add(i);
                }
            }
        }

        public static void Reset()
        {
            // Unregistering has to come before Shutdown and before tapiClass is set to null,
            // because UnregisterLines uses tapiClass and returns without doing anything once it is
            // null.
            UnregisterLines();
            tapiClass?.Shutdown();
            tapiClass = null;
            addresses = null;
            registerNummern = new List<int>();
            RegisteredAddress = null;
        }

        private static void UnregisterLines()
        {
            if (tapiClass == null || registerNummern == null)
            {
                return;
            }
            foreach (int i in registerNummern)
            {
                tapiClass.UnregisterNotifications(i);
            }
            registerNummern.Clear();
        }

        /// <summary>
        /// Subscriptions are forwarded to the single CallNotification created in the static
        /// constructor, so every subscriber shares that one source of incoming-call events.
        /// </summary>
        public static event CallNotification.CallEventHandler OnNewIncomingCall
        {
            add => callNotification.OnNewIncomingCall += value;
            remove => callNotification.OnNewIncomingCall -= value;
        }
    }
}
