/*
 * Builds a registry of access roles, each a number plus a translated name, and converts
 * role-to-access maps to and from byte blobs. Every static Rolle field calls Create while the type
 * initializes, and the constructor adds the new role to a shared static list and to lookup
 * dictionaries by number, by name and by an optional two-character legacy code. A blob starts with
 * a magic UInt16 and a version byte, followed by 3-byte entries of role number and access byte.
 * Blobs without the magic header are first rebuilt by AlterRechteBlob, and versions 2 and 3 are
 * decrypted into a fresh stream before the shared entry loop reads them. The readers resolve
 * numbers through Value2Rolle, so they only find roles whose fields have already been initialized.
 */
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.Globalization;
using System.Windows.Forms;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace WindowsControlLibrary.Benutzerverwaltung
{
	/// <summary>
	/// Roles are identified by Value alone: CompareTo orders by it and Equals compares it.
	/// Instances are only made through the static Create overloads.
	/// </summary>
	public class Rolle : IComparable<Rolle>, IEquatable<Rolle>
	{
		public readonly string Name;
		public readonly ushort Value;

		/// <summary>
		/// Holds every constructed role in declaration order, including roles whose number or name
		/// was rejected as a duplicate. It backs Count and GetEnumerator. It must stay above the
		/// role fields, because static initializers run in textual order and Create would otherwise
		/// add to a null list.
		/// </summary>
		private static List<Rolle> listRolle = new List<Rolle>();
		/// <summary>
		/// Maps a number to the first role registered with it. Value2Rolle reads it, so every blob
		/// reader depends on it.
		/// </summary>
		private static Dictionary<ushort, Rolle> dictNrRolle = new Dictionary<ushort, Rolle>();
		/// <summary>
		/// Keyed by the translated name, not the source text, so two names that translate to the
		/// same text collide at start-up.
		/// </summary>
		private static Dictionary<string, Rolle> dictNameRolle = new Dictionary<string, Rolle>();
		/// <summary>
		/// Maps the two-character legacy codes, such as "C9", to roles. Only Converter reads it,
		/// and AlterRechteBlob reaches it through Converter.
		/// </summary>
		[Obsolete("nur noch zugunsten Kompatibilität zu 3.3.07")]
		private static Dictionary<string, Rolle> dictLegacyRolle = new Dictionary<string, Rolle>();

		//Rollen-Header-Gruppen (HG)
		private static int hgNull = 0;
		/// <summary>
		/// Group bases are 128 apart, from 256 to 1664, and a role number is its base plus an
		/// offset. These are plain statics set in textual order, so moving them below the role
		/// fields would make every role read 0 here. Personal offsets above 127 reach into the
		/// Management range, and Personal + 136 = 776 shares that range with Management + 10 = 778.
		/// A new number must therefore be checked against all groups, although the constructor
		/// reports clashes.
		/// </summary>
		private static int hgSystem = 256;
		private static int hgWaWi = 384;
		private static int hgPPS = 512;
		private static int hgPersonal = 640;
		private static int hgManagement = 768;
		private static int hgLogistik = 896;
		private static int hgFibu = 1024;
		private static int hgPostbuch = 1152;
		private static int hgTerminal = 1280;
		private static int hgProjekte = 1408;
		private static int hgStamdaten = 1536;
		private static int hgService = 1664;

		/// <summary>
		/// This is written as the first UInt16 of every blob this class produces. A reader that
		/// does not find it treats the whole array as the legacy pair format.
		/// </summary>
		internal static readonly ushort magicHeader = 0xDCAC;
		/// <summary>
		/// Version 1 holds plain entries directly after the 3-byte header, and it is the only
		/// version that RollenToBlob and AlterRechteBlob write. Versions 2 and 3 carry an encrypted
		/// payload, and after decryption a version 3 payload starts with an Int32 ID.
		/// </summary>
		internal static readonly byte RechteBlobVersion1 = 1;
		internal static readonly byte RechteBlobVersion2 = 2;
		internal static readonly byte RechteBlobVersion3 = 3;

		#region Deklaration ALLER Rollen aus v3.3.x

		#region 00 Null

		/// <summary>
		/// Null gets number 0 and legacy code "00". Converter and GetValidRolle return it as their
		/// fallback.
		/// </summary>
		public static Rolle Null = Create(Sprachtools.Translate("Null"), hgNull, "00");

		#endregion

		#region 02 Logistik

		/// <summary>
		/// Example: Logistik_Versand = 896 + 15 = 911, or 0x038F. The legacy code is the two-digit
		/// uppercase hex form of the byte an old blob stores, so "C9" matches byte 0xC9 in
		/// AlterRechteBlob.
		/// </summary>
		public static Rolle Logistik = Create(Sprachtools.Translate("Logistik"), hgLogistik, "02");
		public static Rolle Logistik_Berichte = Create(Sprachtools.Translate("Logistik / Berichte"), hgLogistik + 10, "AE");
		public static Rolle Logistik_Einrichtung = Create(Sprachtools.Translate("Logistik / Einrichtung"), hgLogistik + 11, "03");
		public static Rolle Logistik_Fahrtenbuch = Create(Sprachtools.Translate("Logistik / Fahrtenbuch"), hgLogistik + 12, "A0");
		public static Rolle Logistik_Fuhrpark = Create(Sprachtools.Translate("Logistik / Fuhrpark"), hgLogistik + 13, "A1");
		public static Rolle Logistik_Intrastat = Create(Sprachtools.Translate("Logistik / Intrastat"), hgLogistik + 14, "04");
		public static Rolle Logistik_Versand = Create(Sprachtools.Translate("Logistik / Versand"), hgLogistik + 15, "C9");

		#endregion

		#region 01 WaWi/Verkauf

		public static Rolle WaWi = Create(Sprachtools.Translate("WaWi"), hgWaWi, "01");
		public static Rolle WaWi_Admin = Create(Sprachtools.Translate("WaWi / Admin"), hgWaWi + 1, "48");
		/// <summary>
		/// This role has no legacy code, so old pair-format blobs can never grant it, but numbered
		/// blobs can.
		/// </summary>
		public static Rolle Wawi_Einrichtung = Create(Sprachtools.Translate("WaWi / Einrichtung"), hgWaWi + 2);

		public static Rolle WaWi_Einkauf                      = Create(Sprachtools.Translate("WaWi / Einkauf"), hgWaWi + 10, "05");
		public static Rolle WaWi_Einkauf_Bedarfsliste         = Create(Sprachtools.Translate("WaWi / Einkauf / Bedarfsliste"), hgWaWi + 11, "06");
		public static Rolle WaWi_Einkauf_Belege               = Create(Sprachtools.Translate("WaWi / Einkauf / Belege"), hgWaWi + 12, "0B");
		public static Rolle WaWi_Einkauf_Berichte             = Create(Sprachtools.Translate("WaWi / Einkauf / Berichte"), hgWaWi + 13, "2D");
		public static Rolle WaWi_Einkauf_Einrichtung          = Create(Sprachtools.Translate("WaWi / Einkauf / Einrichtung"), hgWaWi + 14, "0C");
		public static Rolle WaWi_Einkauf_Hersteller           = Create(Sprachtools.Translate("WaWi / Einkauf / Hersteller"), hgWaWi + 15, "09");
		public static Rolle WaWi_Einkauf_Hersteller_Faktura   = Create(Sprachtools.Translate("WaWi / Einkauf / Hersteller / Faktura"), hgWaWi + 16, "C8");
		public static Rolle WaWi_Einkauf_Lieferanten          = Create(Sprachtools.Translate("WaWi / Einkauf / Lieferanten"), hgWaWi + 17, "08");
		public static Rolle WaWi_Einkauf_Lieferanten_Faktura  = Create(Sprachtools.Translate("WaWi / Einkauf / Lieferanten / Faktura"), hgWaWi + 18, "C7");
		public static Rolle WaWi_Einkauf_Preisvergleich       = Create(Sprachtools.Translate("WaWi / Einkauf / Preisvergleich"), hgWaWi + 19, "07");
		public static Rolle WaWi_Einkauf_VerträgeGenerieren   = Create(Sprachtools.Translate("WaWi / Einkauf / Verträge generieren"), hgWaWi + 20, "0D");

		/// <summary>
		/// The Verkauf offsets start at 31, which leaves the numbers after Einkauf (+20) free. The
		/// values, not the declaration order, are what blobs store.
		/// </summary>
		public static Rolle WaWi_Verkauf                      = Create(Sprachtools.Translate("WaWi / Verkauf"), hgWaWi + 31, "0E");
		public static Rolle WaWi_Verkauf_Belege               = Create(Sprachtools.Translate("WaWi / Verkauf / Belege"), hgWaWi + 32, "11");
		public static Rolle WaWi_Verkauf_Berichte             = Create(Sprachtools.Translate("WaWi / Verkauf / Berichte"), hgWaWi + 33, "2E");
		public static Rolle WaWi_Verkauf_Einrichtung          = Create(Sprachtools.Translate("WaWi / Verkauf / Einrichtung"), hgWaWi + 34, "12");
		public static Rolle WaWi_Verkauf_Kunden               = Create(Sprachtools.Translate("WaWi / Verkauf / Kunden"), hgWaWi + 35, "10");
		public static Rolle WaWi_Verkauf_Kunden_Faktura       = Create(Sprachtools.Translate("WaWi / Verkauf / Kunden / Faktura"), hgWaWi + 36, "C6");
		public static Rolle WaWi_Verkauf_Verkaufsgebiete      = Create(Sprachtools.Translate("WaWi / Verkauf / Verkaufsgebiete"), hgWaWi + 37, "0F");
		public static Rolle WaWi_Verkauf_VerträgeGenerieren   = Create(Sprachtools.Translate("WaWi / Verkauf / Verträge generieren"), hgWaWi + 38, "13");

		public static Rolle WaWi_Lager_Artikel                = Create(Sprachtools.Translate("WaWi / Lager / Artikel"), hgWaWi + 50, "16");
		public static Rolle WaWi_Lager_Artikel_Faktura        = Create(Sprachtools.Translate("WaWi / Lager / Artikel / Faktura"), hgWaWi + 51, "3F");
		public static Rolle WaWi_Lager_Berichte               = Create(Sprachtools.Translate("WaWi / Lager / Berichte"), hgWaWi + 52, "2F");
		public static Rolle WaWi_Lager_Einrichtung            = Create(Sprachtools.Translate("WaWi / Lager / Einrichtung"), hgWaWi + 53, "19");
		public static Rolle WaWi_Lager_erweiterte_Lagerpflege = Create(Sprachtools.Translate("WaWi / Lager / erweiterte Lagerpflege"), hgWaWi + 54, "1A");
		public static Rolle WaWi_Lager_Inventur               = Create(Sprachtools.Translate("WaWi / Lager / Inventur"), hgWaWi + 55, "17");
		public static Rolle WaWi_Lager_Katalogartikel         = Create(Sprachtools.Translate("WaWi / Lager / Katalogartikel"), hgWaWi + 56, "0A");
		public static Rolle WaWi_Lager_Serien_Chargen         = Create(Sprachtools.Translate("WaWi / Lager / Serien / Chargen"), hgWaWi + 57, "15");
		public static Rolle WaWi_Lager_Stücklisten            = Create(Sprachtools.Translate("WaWi / Lager / Stücklisten"), hgWaWi + 58, "18");

		/// <summary>
		/// Offset 74 in this group is taken by Marketing further down, which is why WaWi_Webshop
		/// jumps from 73 to 75. A new WaWi role must skip it as well.
		/// </summary>
		public static Rolle WaWi_Beistellungen                = Create(Sprachtools.Translate("WaWi / Beistellungen"), hgWaWi + 70, "CB");
		public static Rolle WaWi_EK_Preise_sichtbar           = Create(Sprachtools.Translate("WaWi / EK / Preise sichtbar"), hgWaWi + 71, "14");
		public static Rolle WaWi_Gebindeverwaltung            = Create(Sprachtools.Translate("WaWi / Gebindeverwaltung"), hgWaWi + 72, "CA");
		public static Rolle WaWi_Kasse                        = Create(Sprachtools.Translate("WaWi / Kasse"), hgWaWi + 73, "1F");
		public static Rolle WaWi_Webshop                      = Create(Sprachtools.Translate("WaWi / Webshop"), hgWaWi + 75, "92");
		public static Rolle WaWi_Verkauf_Lizenzen             = Create(Sprachtools.Translate("WaWi / Verkauf / Lizenzen"), hgWaWi + 76, "FF");
		public static Rolle WaWi_Vertreter                    = Create(Sprachtools.Translate("WaWi / Vertreter"), hgWaWi + 78, "1B");
		public static Rolle WaWi_Vertreter_Provisionsgruppen  = Create(Sprachtools.Translate("WaWi / Vertreter / Provisionsgruppen"), hgWaWi + 79, "1C");

		#endregion

		#region Fibu

		/// <summary>
		/// Offsets in this group do not follow declaration order; for example,
		/// Anlagenbuchhaltung_Admin is +23 and Kassenbeleg is +26. BlobToUserRollen treats
		/// Kassenbuch, Kassenblatt, Kassenbeleg and Sitzung specially.
		/// </summary>
		public static Rolle Fibu = Create(Sprachtools.Translate("Fibu"), hgFibu, "20");
		public static Rolle FiBu_Admin = Create(Sprachtools.Translate("Fibu / Admin"), hgFibu + 1, "47");
		public static Rolle Fibu_Anlagenbuchhaltung = Create(Sprachtools.Translate("Fibu / Anlagenbuchhaltung"), hgFibu + 10, "2B");
		public static Rolle Fibu_Anlagenbuchhaltung_Admin = Create(Sprachtools.Translate("Fibu / Anlagenbuchhaltung / Admin"), hgFibu + 23, "4B");
		public static Rolle Fibu_Auswertung = Create(Sprachtools.Translate("Fibu / Auswertung"), hgFibu + 11, "26");
		public static Rolle Fibu_Belegverbuchung = Create(Sprachtools.Translate("Fibu / Belegverbuchung"), hgFibu + 12, "23");
		public static Rolle Fibu_Berichte = Create(Sprachtools.Translate("Fibu / Berichte"), hgFibu + 13, "2C");
		public static Rolle Fibu_Dokumente = Create(Sprachtools.Translate("Fibu / Dokumente"), hgFibu + 14, "4E");
		public static Rolle Fibu_Einrichtung = Create(Sprachtools.Translate("Fibu / Einrichtung"), hgFibu + 15, "27");
		public static Rolle Fibu_Kassenbeleg = Create(Sprachtools.Translate("Fibu / Kassenbeleg"), hgFibu + 26, "7F");
		public static Rolle Fibu_Kassenblatt = Create(Sprachtools.Translate("Fibu / Kassenblatt"), hgFibu + 25, "7E");
		public static Rolle Fibu_Kassenbuch = Create(Sprachtools.Translate("Fibu / Kassenbuch"), hgFibu + 16, "2A");
		public static Rolle Fibu_Kassenbuch_Admin = Create(Sprachtools.Translate("Fibu / Kassenbuch / Admin"), hgFibu + 24, "49");
		public static Rolle Fibu_Mahnwesen = Create(Sprachtools.Translate("Fibu / Mahnwesen"), hgFibu + 17, "24");
		public static Rolle Fibu_OP_Buchung = Create(Sprachtools.Translate("Fibu / OP-Buchung"), hgFibu + 18, "22");
		public static Rolle Fibu_Periodenabschluss = Create(Sprachtools.Translate("Fibu / Periodenabschluss"), hgFibu + 19, "28");
		public static Rolle Fibu_Sitzung = Create(Sprachtools.Translate("Fibu / Sitzung"), hgFibu + 27, "7D");
		public static Rolle Fibu_Stammdaten = Create(Sprachtools.Translate("Fibu / Stammdaten"), hgFibu + 20, "29");
		public static Rolle Fibu_Standardbuchung = Create(Sprachtools.Translate("Fibu / Standardbuchung"), hgFibu + 21, "21");
		public static Rolle Fibu_Zahlungsverkehr = Create(Sprachtools.Translate("Fibu / Zahlungsverkehr"), hgFibu + 22, "25");

		#endregion

		#region 03 Personal

		/// <summary>
		/// Personal uses offsets up to 159, well past the 128-wide block, so these numbers lie in
		/// the range that also holds the Management numbers.
		/// </summary>
		public static Rolle Personal = Create(Sprachtools.Translate("Personal"), hgPersonal, "30");
		public static Rolle Personal_Admin = Create(Sprachtools.Translate("Personal / Admin"), hgPersonal + 1, "1D");
		public static Rolle Personal_Arbeitsplatz = Create(Sprachtools.Translate("Personal / Arbeitsplatz"), hgPersonal + 10, "3A");
		public static Rolle Personal_Arbeitsplatz_Anlagegüter = Create(Sprachtools.Translate("Personal / Arbeitsplatz / Anlagegüter"), hgPersonal + 11, "B1");
		public static Rolle Personal_Arbeitsplatz_Arbeitsplatz = Create(Sprachtools.Translate("Personal / Arbeitsplatz / Arbeitsplatz"), hgPersonal + 12, "B0");
		public static Rolle Personal_Ausstattung = Create(Sprachtools.Translate("Personal / Ausstattung"), hgPersonal + 30, "34");
		public static Rolle Personal_Ausstattung_Ausleihe = Create(Sprachtools.Translate("Personal / Ausstattung / Ausleihe"), hgPersonal + 31, "BF");
		public static Rolle Personal_Ausstattung_Ausstattung = Create(Sprachtools.Translate("Personal / Ausstattung / Ausstattung"), hgPersonal + 32, "BE");
		public static Rolle Personal_Berichte = Create(Sprachtools.Translate("Personal / Berichte"), hgPersonal + 50, "37");
		public static Rolle Personal_Bewerber = Create(Sprachtools.Translate("Personal / Bewerber"), hgPersonal + 51, "E0");
		public static Rolle Personal_Bewerber_Bewerber = Create(Sprachtools.Translate("Personal / Bewerber / Bewerber"), hgPersonal + 52, "A8");
		public static Rolle Personal_Bewerber_Dokumente = Create(Sprachtools.Translate("Personal / Bewerber / Dokumente"), hgPersonal + 53, "E5");
		public static Rolle Personal_Bewerber_Kontakte = Create(Sprachtools.Translate("Personal / Bewerber / Kontakte"), hgPersonal + 54, "E4");
		public static Rolle Personal_Bewerber_Zeitwirtschaft = Create(Sprachtools.Translate("Personal / Bewerber / Zeitwirtschaft"), hgPersonal + 55, "E3");
		public static Rolle Personal_Bewerber_Vertrauliches = Create(Sprachtools.Translate("Personal / Bewerber / Vertrauliches"), hgPersonal + 56, "E1");
		public static Rolle Personal_Einrichtung = Create(Sprachtools.Translate("Personal / Einrichtung"), hgPersonal + 70, "35");
		public static Rolle Personal_Einrichtung_Datenbank = Create(Sprachtools.Translate("Personal / Einrichtung / Datenbank"), hgPersonal + 71, "C5");
		public static Rolle Personal_Einrichtung_Fehlzeit             = Create(Sprachtools.Translate("Personal / Einrichtung / Fehlzeiteinrichtung"), hgPersonal + 72, "C4");
		public static Rolle Personal_Einrichtung_Feiertage            = Create(Sprachtools.Translate("Personal / Einrichtung / Feiertage"), hgPersonal + 73, "C3");
		public static Rolle Personal_Einrichtung_Personalabschluss    = Create(Sprachtools.Translate("Personal / Einrichtung / Personalabschluss"), hgPersonal + 74, "C1");
		public static Rolle Personal_Einrichtung_Urlaub               = Create(Sprachtools.Translate("Personal / Einrichtung / Urlaubseinrichtung"), hgPersonal + 75, "C2");
		public static Rolle Personal_Einrichtung_Zeiterfassung        = Create(Sprachtools.Translate("Personal / Einrichtung / Zeiterfassung"), hgPersonal + 76, "F3");
		/// <summary>
		/// These roles have no legacy code, so they can only arrive through numbered blobs.
		/// </summary>
		public static Rolle Personal_Einrichtung_Ralvenor                 = Create(Sprachtools.Translate("Personal / Einrichtung / Ralvenor"), hgPersonal + 77);
		public static Rolle Personal_Einrichtung_Krankmeldung         = Create(Sprachtools.Translate("Personal / Einrichtung / Krankmeldungseinrichtung"), hgPersonal + 87);
		public static Rolle Personal_Einrichtung_Lohnprogramm         = Create(Sprachtools.Translate("Personal / Einrichtung / Lohnprogrammseinrichtung"), hgPersonal + 89);
		public static Rolle Personal_Fremdpersonal                    = Create(Sprachtools.Translate("Personal / Fremdpersonal"), hgPersonal + 90, "32");
		public static Rolle Personal_Fremdpersonal_Dokumente          = Create(Sprachtools.Translate("Personal / Fremdpersonal / Dokumente"), hgPersonal + 91, "AF");
		public static Rolle Personal_Fremdpersonal_Faktura            = Create(Sprachtools.Translate("Personal / Fremdpersonal / Faktura"), hgPersonal + 92, "AB");
		public static Rolle Personal_Fremdpersonal_Fremdpersonal      = Create(Sprachtools.Translate("Personal / Fremdpersonal / Fremdpersonal"), hgPersonal + 93, "A9");
		public static Rolle Personal_Fremdpersonal_Kontakte           = Create(Sprachtools.Translate("Personal / Fremdpersonal / Kontakte"), hgPersonal + 94, "AC");
		public static Rolle Personal_Fremdpersonal_Zeitwirtschaft     = Create(Sprachtools.Translate("Personal / Fremdpersonal / Zeitwirtschaft"), hgPersonal + 95, "AA");
		public static Rolle Personal_Fremdpersonal_Vertrauliches      = Create(Sprachtools.Translate("Personal / Fremdpersonal / Vertrauliches"), hgPersonal + 96, "AD");
		public static Rolle Personal_Mitarbeiter                      = Create(Sprachtools.Translate("Personal / Mitarbeiter"), hgPersonal + 110, "31");
		public static Rolle Personal_Mitarbeiter_Dokumente            = Create(Sprachtools.Translate("Personal / Mitarbeiter / Dokumente"), hgPersonal + 111, "A7");
		public static Rolle Personal_Mitarbeiter_Faktura              = Create(Sprachtools.Translate("Personal / Mitarbeiter / Faktura"), hgPersonal + 112, "A5");
		public static Rolle Personal_Mitarbeiter_Kontakte             = Create(Sprachtools.Translate("Personal / Mitarbeiter / Kontakte"), hgPersonal + 113, "A4");
		public static Rolle Personal_Mitarbeiter_Personal             = Create(Sprachtools.Translate("Personal / Mitarbeiter / Personal"), hgPersonal + 114, "A2");
		public static Rolle Personal_Mitarbeiter_Zeitwirtschaft       = Create(Sprachtools.Translate("Personal / Mitarbeiter / Zeitwirtschaft"), hgPersonal + 115, "A3");
		public static Rolle Personal_Mitarbeiter_Vertrauliches        = Create(Sprachtools.Translate("Personal / Mitarbeiter / Vertrauliches"), hgPersonal + 116, "A6");
		public static Rolle Personal_Schichten                        = Create(Sprachtools.Translate("Personal / Schichten"), hgPersonal + 131, "B8");
		public static Rolle Personal_Schichten_Allgemein              = Create(Sprachtools.Translate("Personal / Schichten / Allgemein"), hgPersonal + 133, "BB");
		/// <summary>
		/// Abweichungen (+132) is declared after Allgemein (+133). listRolle follows declaration
		/// order, while CompareTo sorts by number.
		/// </summary>
		public static Rolle Personal_Schichten_Abweichungen           = Create(Sprachtools.Translate("Personal / Schichten / Abweichungen"), hgPersonal + 132, "BC");
		public static Rolle Personal_Schichten_Auswertung             = Create(Sprachtools.Translate("Personal / Schichten / Auswertung"), hgPersonal + 134, "BD");
		public static Rolle Personal_Schichtpläne                     = Create(Sprachtools.Translate("Personal / Schichtpläne"), hgPersonal + 135, "B9");
		public static Rolle Personal_Zeitwirtschaft                   = Create(Sprachtools.Translate("Personal / Zeitwirtschaft"), hgPersonal + 150, "33");
		public static Rolle Personal_Zeitwirtschaft_Zeiterfassung     = Create(Sprachtools.Translate("Personal / Zeitwirtschaft / Zeiterfassung"), hgPersonal + 151, "B2");
		public static Rolle Personal_Zeitwirtschaft_Fehlzeiten        = Create(Sprachtools.Translate("Personal / Zeitwirtschaft / Fehlzeiten"), hgPersonal + 152, "B5");
		public static Rolle Personal_Zeitwirtschaft_Krankmeldungen    = Create(Sprachtools.Translate("Personal / Zeitwirtschaft / Krankmeldungen"), hgPersonal + 157, "F2");
		public static Rolle Personal_Zeitwirtschaft_Projektstunden    = Create(Sprachtools.Translate("Personal / Zeitwirtschaft / Projektstunden"), hgPersonal + 153, "B3");
		public static Rolle Personal_Zeitwirtschaft_Urlaub            = Create(Sprachtools.Translate("Personal / Zeitwirtschaft / Urlaub"), hgPersonal + 154, "B4");
		public static Rolle Personal_Zeitwirtschaft_Vortrag           = Create(Sprachtools.Translate("Personal / Zeitwirtschaft / Vortrag"), hgPersonal + 155, "B7");
		public static Rolle Personal_Zeitwirtschaft_Zeitkonto         = Create(Sprachtools.Translate("Personal / Zeitwirtschaft / Zeitkonto"), hgPersonal + 156, "B6");
		public static Rolle Personal_Zeitwirtschaft_Korrektur         = Create(Sprachtools.Translate("Personal / Zeitwirtschaft / Korrektur"), hgPersonal + 158);
		public static Rolle Personal_Zeitwirtschaft_Übersicht         = Create(Sprachtools.Translate("Personal / Zeitwirtschaft / Übersicht"), hgPersonal + 159);
		public static Rolle Personal_Einsatzplanung                   = Create(Sprachtools.Translate("Personal / Einsatzplanung"), hgPersonal + 136, "BA");


		#endregion

		#region 4x Stammdaten

		/// <summary>
		/// The Stammdaten base 1536 itself is not registered as a role; only base + 1, + 11 and +
		/// 12 exist.
		/// </summary>
		public static Rolle Stammdaten_Admin = Create(Sprachtools.Translate("Stammdaten / Admin"), hgStamdaten + 1, "44");
		public static Rolle Stammdaten_Einheiten_Admin = Create(Sprachtools.Translate("Stammdaten / Einheiten / Admin"), hgStamdaten + 11, "93");
		public static Rolle Stammdaten_Sprachen_Admin = Create(Sprachtools.Translate("Stammdaten / Sprachen / Admin"), hgStamdaten + 12, "4C");
		#endregion

		#region 5x Produktion

		public static Rolle PPS = Create(Sprachtools.Translate("PPS"), hgPPS, "50");
		public static Rolle PPS_Admin = Create(Sprachtools.Translate("PPS / Admin"), hgPPS + 1, "56");
		public static Rolle PPS_Berichte = Create(Sprachtools.Translate("PPS / Berichte"), hgPPS + 10, "55");
		public static Rolle PPS_Einrichtung = Create(Sprachtools.Translate("PPS / Einrichtung"), hgPPS + 11, "54");
		public static Rolle PPS_Planung = Create(Sprachtools.Translate("PPS / Planung"), hgPPS + 12, "53");
		public static Rolle PPS_Ressourcen = Create(Sprachtools.Translate("PPS / Ressourcen"), hgPPS + 13, "51");
		public static Rolle PPS_Ressourcen_Arbeitskräfte = Create(Sprachtools.Translate("PPS / Ressourcen / Arbeitskräfte"), hgPPS + 14, "59");
		public static Rolle PPS_Ressourcen_Maschinen = Create(Sprachtools.Translate("PPS / Ressourcen / Maschinen"), hgPPS + 15, "57");
		public static Rolle PPS_Ressourcen_Werkbereiche = Create(Sprachtools.Translate("PPS / Ressourcen / Werkbereiche"), hgPPS + 16, "5A");
		public static Rolle PPS_Ressourcen_Werkzeuge = Create(Sprachtools.Translate("PPS / Ressourcen / Werkzeuge"), hgPPS + 17, "58");
		public static Rolle PPS_Stammdaten = Create(Sprachtools.Translate("PPS / Stammdaten"), hgPPS + 18, "52");

		/// <summary>
		/// Management has no role at its base number 768. Intercompany is numbered in this group
		/// even though its name text starts differently, and dictNameRolle keys on that text.
		/// </summary>
		public static Rolle Management_Einrichtung = Create(Sprachtools.Translate("Management / Einrichtung"), hgManagement + 10, "63");
		public static Rolle Management_Berichte = Create(Sprachtools.Translate("Management / Berichte"), hgManagement + 11, "62");
		public static Rolle Management_Werkbereiche = Create(Sprachtools.Translate("Management / Werkbereiche"), hgManagement + 12, "64");
		public static Rolle Management_Intercompany = Create(Sprachtools.Translate("WaWi PRO / Intercompany"), hgManagement + 13, "65");
		public static Rolle Management_Schlüsselverwaltung = Create(Sprachtools.Translate("Management / Schlüsselverwaltung"), hgManagement + 18);

		/// <summary>
		/// The number decides the group, not the name. Marketing sits in the WaWi range at 384 + 74
		/// = 458, Marketing_Projekte_Admin in the Projekte range, and the other Marketing roles in
		/// the Management range.
		/// </summary>
		public static Rolle Marketing = Create(Sprachtools.Translate("Marketing"), hgWaWi + 74, "1E");
		public static Rolle Marketing_Projekte_Admin = Create(Sprachtools.Translate("Marketing / Projekte / Admin"), hgProjekte + 1, "90");

		public static Rolle Marketing_Projekte = Create(Sprachtools.Translate("Marketing / Projekte"), hgManagement + 14, "60");
		public static Rolle Marketing_Aufgaben = Create(Sprachtools.Translate("Marketing / Aufgaben"), hgManagement + 16, "61");
		public static Rolle Marketing_Projektplan = Create(Sprachtools.Translate("Marketing / Projektplan"), hgManagement + 17);
		#endregion

		#region 6x Terminal

		/// <summary>
		/// Postbuch, Service and Terminal roles share this region but use their own group bases:
		/// 1152, 1664 and 1280.
		/// </summary>
		public static Rolle Postbuch_Admin = Create(Sprachtools.Translate("Postbuch / Admin"), hgPostbuch + 1, "46");
		public static Rolle Postbuch_Briefdokumente_User = Create(Sprachtools.Translate("Postbuch / Briefdokumente / User"), hgPostbuch + 10, "71");
		public static Rolle Postbuch_User = Create(Sprachtools.Translate("Postbuch / User"), hgPostbuch + 11, "70");

		public static Rolle Service_Systemzeit      = Create(Sprachtools.Translate("Service / Systemzeit"), hgService + 11, "F1");

		public static Rolle Terminal_PPS = Create(Sprachtools.Translate("Terminal / PPS"), hgTerminal + 10, "80");
		public static Rolle Terminal_WaWi = Create(Sprachtools.Translate("Terminal / WaWi"), hgTerminal + 11, "82");
		public static Rolle Terminal_Zeiterfassung = Create(Sprachtools.Translate("Terminal / Zeiterfassung"), hgTerminal + 12, "81");
		#endregion

		#region System

		/// <summary>
		/// These are at 256 + 1 up to 256 + 16. The System base 256 itself is not a role.
		/// </summary>
		public static Rolle System_Admin = Create(Sprachtools.Translate("System / Admin"), hgSystem + 1, "40");
		public static Rolle System_Benutzer_Admin = Create(Sprachtools.Translate("System / Benutzer / Admin"), hgSystem + 10, "41");
		public static Rolle System_Gruppen_Admin = Create(Sprachtools.Translate("System / Gruppen / Admin"), hgSystem + 11, "42");
		public static Rolle System_Mandant_Admin = Create(Sprachtools.Translate("System / Mandant / Admin"), hgSystem + 12, "43");
		public static Rolle System_Customizing_Admin = Create(Sprachtools.Translate("System / Customizing / Admin"), hgSystem + 13, "4D");
		public static Rolle System_Formulare_Admin = Create(Sprachtools.Translate("System / Formulare / Admin"), hgSystem + 14, "45");
		public static Rolle System_Spezialberichte_Admin = Create(Sprachtools.Translate("System / Spezialberichte / Admin"), hgSystem + 15, "4F");
		public static Rolle System_Admin_Termine_Admin = Create(Sprachtools.Translate("System / Termine / Admin"), hgSystem + 16, "4A");
		#endregion

		#endregion

		/// <summary>
		/// Counts list entries, so a role rejected as a duplicate number or name still adds one.
		/// </summary>
		public static int Count => listRolle.Count;
		/// <summary>
		/// This is always four uppercase hex digits; for example, Fibu with 1024 gives "0400".
		/// </summary>
		public string ValueHex => this.Value.ToString("X4");

		#region Create

		/// <summary>
		/// The parameter Value is an int so that callers can pass base + offset. The range check
		/// turns anything outside 0..65535 into a translated ArgumentOutOfRangeException before the
		/// narrowing conversion.
		/// </summary>
		private Rolle(string Name, int Value, string Legacy)
		{
			if (Value < 0 || Value > ushort.MaxValue)
				throw new ArgumentOutOfRangeException(Sprachtools.Translate("Rollen-Nr"));

			this.Name = Name;
			this.Value = Convert.ToUInt16(Value);

			// The role joins the list before the dictionary checks, so it is counted and
			// enumerated even when those checks reject it.
			listRolle.Add(this);

			// Duplicates are reported by message box instead of an exception. An exception inside
			// a static field initializer would surface as a TypeInitializationException and leave
			// the whole class unusable. The dictionary keeps the first role with that number.
			try
			{
				dictNrRolle.Add(this.Value, this);
			}
			catch
			{
				// Example: for 1035 (Fibu + 11, 0x040B), hi = 0x0400 gives "0400" and lo = 0x0B
				// gives "11", so the message reads 0x0400 + 11.
				string hi = (this.Value & 0xFF80).ToString("X4");
				string lo = (this.Value & 0x003F).ToString();
				Daten.VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Eine Rolle mit der Nummer '0x{0} + {1}' ist schon registriert!", hi, lo), Sprachtools.S_Fehler, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			try
			{
				dictNameRolle.Add(this.Name, this);
			}
			catch
			{
				Daten.VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Die Rolle '{0}' ist schon registriert!", this.Name), Sprachtools.S_Fehler, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			// An empty or null legacy code registers nothing here; that is what the two-argument
			// Create passes.
			if (!String.IsNullOrEmpty(Legacy))
			{
				try
				{
					dictLegacyRolle.Add(Legacy, this);
				}
				catch
				{
					// The message shows the role number, not the legacy code that clashed.
					Daten.VerweisManager.SendeNachricht_OBSOLETE(Sprachtools.Translate("Eine Legacy-Rolle mit der Nummer '{0}' ist schon registriert!", this.Value), Sprachtools.S_Fehler, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		#endregion

		/// <summary>
		/// Ordering is by Value only; any role compares greater than null, so null sorts first.
		/// </summary>
		public int CompareTo(Rolle Other)
		{
			if (Other == null)
				return 1;

			if (this.Value != Other.Value)
			{
				if (this.Value > Other.Value)
					return 1;
				else
					return -1;
			}
			else
				return 0;
		}

		/// <summary>
		/// A null Other makes the lifted comparison false; otherwise two roles are equal exactly
		/// when their numbers match.
		/// </summary>
		public bool Equals(Rolle Other)
		{
			return Other?.Value == this.Value;
		}

		/// <summary>
		/// This ignores the instance and returns an enumerator over every registered role, so
		/// foreach over any Rolle walks the whole registry in declaration order.
		/// </summary>
		public List<Rolle>.Enumerator GetEnumerator()
		{
			return Rolle.listRolle.GetEnumerator();
		}

		#region Static

		/// <summary>
		/// Looks up a two-character legacy code. Both null and an unknown code give Rolle.Null
		/// rather than null.
		/// </summary>
		[Obsolete("nur noch zugunsten Kompatibilität zu 3.3.07")]
		public static Rolle Converter(string LegacyRole)
		{
			if (LegacyRole == null)
				return Rolle.Null;

			if (!dictLegacyRolle.TryGetValue(LegacyRole, out Rolle R))
				return Rolle.Null;

			return R;
		}

		/// <summary>
		/// Registers a role without a legacy code, so Converter and AlterRechteBlob can never
		/// return it.
		/// </summary>
		public static Rolle Create(string Name, int Value)
		{
			return new Rolle(Name, Value, null);
		}

		/// <summary>
		/// Also registers the legacy code so that old pair-format blobs can map to this role.
		/// </summary>
		[Obsolete("nur noch zugunsten Kompatibilität zu 3.3.07; für neue Rollen keine Legacy mehr angeben")]
		public static Rolle Create(string Name, int Value, string Legacy)
		{
			return new Rolle(Name, Value, Legacy);
		}

		/// <summary>
		/// Returns the first role, in argument order, that the current user holds, and Rolle.Null
		/// when none matches or the array is null. User.Current is read only when the array is not
		/// null.
		/// </summary>
		public static Rolle GetValidRolle(params Rolle[] Rollen)
		{
			if (Rollen != null)
			{
				User U = User.Current;

				foreach (Rolle R in Rollen)
				{
					if (U.IsInRolle(R))
						return R;
				}
				new SecurityExceptionEx(Rollen);
			}

			return Rolle.Null;
		}

		#endregion

		//und hier ist das ganze bitflipping...
		#region Nch Besser denn Je...

		internal static List<KeyValuePair<Rolle, RolleAccess>> Unroll(byte[] BARechte, int DatensatzID)
		{
			// Returns (role, access) pairs in blob order. Unknown numbers are dropped, and a
			// truncated tail ends the loop through the caught EndOfStreamException. A null or
			// empty array yields an empty list. Unknown versions and an ID mismatch throw
			// InvalidDataException to the caller.
			List<KeyValuePair<Rolle, RolleAccess>> rv = new List<KeyValuePair<Rolle, RolleAccess>>();
			if (BARechte != null && BARechte.Length != 0)
			{
				MemoryStreamEx msx = new MemoryStreamEx(BARechte);

				// Reading the UInt16 consumes the first two bytes. If they are not the magic
				// value, the entire original array is treated as legacy pairs.
				if (msx.ReadUInt16() != Rolle.magicHeader)
				{//verstößt gegen den gerechten Zorn der alten Rechtgeister und muss umgewandelt werden
					// The rebuilt stream is left at its end, so it is rewound and its magic is
					// skipped so that the next read returns the version byte 1.
					msx = Rolle.AlterRechteBlob(BARechte);
					msx.Seek(0, SeekOrigin.Begin);
					msx.ReadUInt16();
				}

				try
				{
					// Bytes before the first entry: 7 for version 3, and 3 for versions 1 and 2.
					int hdrLen = 7;
					byte version = msx.ReadByte();
					if (version == RechteBlobVersion3)
					{
						msx = Rolle.Decrypt_V3(msx, out int SafeUserID);
						// A stored ID of 0 matches any DatensatzID. Any other ID must equal it
						// exactly.
						if (DatensatzID != SafeUserID && SafeUserID != 0)
							throw new InvalidDataException("Gruppenrechte #2");
					}
					else if (version == RechteBlobVersion2)
					{
						msx = Rolle.Decrypt_V2(msx);
						hdrLen = 3;
					}
					else if (version == RechteBlobVersion1)
					{
						hdrLen = 3;
					}
					else
						throw new InvalidDataException("Gruppenrechte");

					// Example: a version 1 blob of 9 bytes gives 9 - 3 = 6, so two entries are
					// read. A version 3 stream whose decrypted part is 4 + 6 bytes has length 13,
					// and 13 - 7 = 6 also gives two entries.
					int restLen = (int)msx.Length - hdrLen;
					while (restLen >= 3)
					{
						Rolle r = Rolle.Value2Rolle(msx.ReadUInt16());
						RolleAccess ra = (RolleAccess)msx.ReadByte();
						if (r != null)
						{
							// The access byte is read for every entry, keeping the stream aligned.
							rv.Add(new KeyValuePair<Rolle, RolleAccess>(r, ra));
						}
						restLen -= 3;
					}
				}
				catch (EndOfStreamException)
				{ }
			}
			return rv;
		}

		/// <summary>
		/// Returns null for a number with no registered role. The blob readers rely on this to skip
		/// unknown entries.
		/// </summary>
		public static Rolle Value2Rolle(UInt16 RollenNr)
		{
			dictNrRolle.TryGetValue(RollenNr, out Rolle R);
			return R;
		}

		/// <summary>
		/// Always writes version 1 in plain form: the magic, byte 1, then per key its UInt16 number
		/// and its access as one byte, in dictionary enumeration order. Example: two roles give 3 +
		/// 2 * 3 = 9 bytes.
		/// </summary>
		public static byte[] RollenToBlob(Dictionary<Rolle, RolleAccess> Rollen)
		{
			// The initial capacity fits a header plus one entry per registered role; the stream
			// grows if more are written.
			using (MemoryStreamEx msx = new MemoryStreamEx((Rolle.Count + 1) * 3))
			{
				msx.WriteUInt16(magicHeader);
				msx.WriteByte(RechteBlobVersion1);
				foreach (Rolle R in Rollen.Keys)
				{
					msx.WriteUInt16(R.Value);
					msx.WriteByte((byte)Rollen[R]);
				}
				msx.Flush();
				return msx.ToArray();
			}
		}

		/// <summary>
		/// Builds a dictionary instead of a list. Duplicate numbers keep the first access read, and
		/// unknown numbers are dropped. Unlike the other readers, this one performs no ID check for
		/// version 3.
		/// </summary>
		public static Dictionary<Rolle, RolleAccess> BlobToGruppenRollen(byte[] Blob)
		{
			Dictionary<Rolle, RolleAccess> Liste = new Dictionary<Rolle, RolleAccess>();
			MemoryStreamEx MSX = new MemoryStreamEx(Blob);

			// An empty array also takes the legacy path; AlterRechteBlob then returns just the
			// 3-byte version 1 header, so the result is an empty dictionary.
			if (MSX.Length == 0 || MSX.ReadUInt16() != Rolle.magicHeader)
			{//verstößt gegen den gerechten Zorn der alten Rechtgeister und muss umgewandelt werden
				MSX = Rolle.AlterRechteBlob(Blob);
				MSX.Seek(0, SeekOrigin.Begin);
				MSX.ReadUInt16();
			}

			try
			{
				byte version = MSX.ReadByte();
				if (version == RechteBlobVersion3)
				{
					// The ID read from the decrypted stream is not compared with anything here.
					MSX = Rolle.Decrypt_V3(MSX, out int SafeGroupLink);
				}
				else if (version == RechteBlobVersion2)
				{
					MSX = Rolle.Decrypt_V2(MSX);
				}
				else if (version != RechteBlobVersion1)
					throw new InvalidDataException("Gruppenrechte");

				// Subtracts 3 for every version; the loop then also stops when a read hits end of
				// stream, which is caught, and the entries read so far are returned.
				int restLen = (int)MSX.Length - 3;
				while (restLen > 0)
				{
					Rolle key = Rolle.Value2Rolle(MSX.ReadUInt16());
					byte value = MSX.ReadByte();
					try
					{
						// Value2Rolle gives null for unknown numbers, and Dictionary.Add throws
						// ArgumentNullException for a null key or ArgumentException for a repeated
						// key. Both derive from ArgumentException, so both are ignored silently.
						Liste.Add(key, (RolleAccess)value);
					}
					catch (ArgumentException)
					{ }
					catch (Exception ex)
					{
						Trace.WriteLine(ex);
					}
					restLen -= 3;
				}
			}
			catch (EndOfStreamException)
			{ }

			return Liste;
		}

		/// <summary>
		/// Fills the caller's dictionary from a user blob, then derives the Kassenblatt and
		/// Kassenbeleg rights and limits POS users. The version 3 ID must equal User.ID exactly,
		/// with no zero exception as in Unroll.
		/// </summary>
		public static void BlobToUserRollen(User User, byte[] Blob, ref ZDictionary<Rolle, RolleAccess> rollen)
		{
			// The dictionary is cleared first, so an InvalidDataException thrown before the entry
			// loop leaves it empty rather than holding stale rights.
			rollen.Clear();
			if (Blob != null && Blob.Length != 0)
			{
				MemoryStreamEx msx = new MemoryStreamEx(Blob);

				if (msx.ReadUInt16() != Rolle.magicHeader)
				{//verstößt gegen den gerechten Zorn der alten Rechtgeister und muss umgewandelt werden
					msx = Rolle.AlterRechteBlob(Blob);
					msx.Seek(0, SeekOrigin.Begin);
					msx.ReadUInt16();
				}

				try
				{
					// Header length for version 3. It is reused below as the remaining byte
					// count.
					int restLen = 7;
					//Version bestimmen
					byte version = msx.ReadByte();
					Rolle r;
					if (version == RechteBlobVersion3)
					{
						msx = Rolle.Decrypt_V3(msx, out int safeUserID);
						// Here a stored ID of 0 is rejected unless User.ID is also 0.
						if (safeUserID != User.ID)
							throw new InvalidDataException("Rollen-Rechte-BLOB / Falsche UserID");
					}
					else if (version == RechteBlobVersion2)
					{
						msx = Rolle.Decrypt_V2(msx);
						restLen = 3;
					}
					else if (version == RechteBlobVersion1)
					{
						restLen = 3;
					}
					else
						throw new InvalidDataException("Rollen-Rechte-BLOB");

					// Example: a version 2 blob whose decrypted entries total 12 bytes yields a
					// stream of length 15, and 15 - 3 = 12 gives four entries.
					restLen = (int)msx.Length - restLen;
					while (restLen >= 3)
					{
						r = Rolle.Value2Rolle(msx.ReadUInt16());
						byte access = msx.ReadByte();
						if (r != null)
						{
							rollen.Add_Update(r, (RolleAccess)access);
						}
						restLen -= 3;
					}
				}
				catch (EndOfStreamException)
				{ }

				//Kassenbuch-Recht automatisch auf Kassenblatt und Kassenbeleg übertragen
				RolleAccess ra;
				// Kassenblatt inherits Kassenbuch's access only if it is absent. Kassenbeleg, if
				// absent, then gets Kassenblatt's access when Kassenblatt was already present,
				// otherwise Kassenbuch's. Example: Kassenbuch = X and Kassenblatt = Y give
				// Kassenbeleg Y.
				if (rollen.ContainsKey(Rolle.Fibu_Kassenbuch))
				{
					ra = rollen[Rolle.Fibu_Kassenbuch];
					if (rollen.ContainsKey(Rolle.Fibu_Kassenblatt))//schon drin? dann dessen Recht weitergeben
						ra = rollen[Rolle.Fibu_Kassenblatt];
					else
						rollen.Add(Rolle.Fibu_Kassenblatt, ra);
					if (!rollen.ContainsKey(Rolle.Fibu_Kassenbeleg))
						rollen.Add(Rolle.Fibu_Kassenbeleg, ra);
				}

				//Usertyp POS: Stammdaten und Kassenbuch nur lesend
				if (User.Benutzertyp == Benutzertyp.Kasse_POS)
				{
					// This runs after the Kassenbuch propagation above, so the values just copied
					// into Kassenblatt are restricted as well. Roles the user does not hold are
					// not added.
					foreach (Rolle r in new List<Rolle>()
						{
							Rolle.WaWi_Verkauf_Kunden,
							Rolle.WaWi_Einkauf_Hersteller,
							Rolle.WaWi_Einkauf_Lieferanten,
							Rolle.WaWi_Lager_Katalogartikel,
							Rolle.WaWi_Lager_Artikel,
							Rolle.Fibu_Kassenblatt,
							Rolle.Fibu_Kassenbuch
						})
					{
						if (rollen.ContainsKey(r))
						{
							ra = rollen[r];
							// A bitwise AND keeps only the bits set in RolleAccess.Lesen, so this
							// can remove rights but never grant any.
							ra = (RolleAccess)(byte)((byte)ra & (byte)RolleAccess.Lesen);
							rollen[r] = ra;
						}
					}
					//Ausnahme: Sitzung und Kassenbeleg
					foreach (Rolle r in new List<Rolle>()
						{
							Rolle.Fibu_Sitzung,
							Rolle.Fibu_Kassenbeleg
						})
					{
						// Sitzung and Kassenbeleg are masked with RolleAccess.Schreiben instead,
						// so they keep whichever of their bits Schreiben contains.
						if (rollen.ContainsKey(r))
						{
							ra = rollen[r];
							ra = (RolleAccess)(byte)((byte)ra & (byte)RolleAccess.Schreiben);
							rollen[r] = ra;
						}
					}
				}

			}
		}

		/// <summary>
		/// Converts the legacy format, a sequence of (legacy code byte, access byte) pairs, into a
		/// version 1 stream. Example: bytes 0x20, 0x05 give code "20", which is Fibu, so 0x0400 is
		/// written followed by 0x05. The stream is returned positioned at its end.
		/// </summary>
		[Obsolete("nur noch zugunsten Kompatibilität zu 3.3.07")]
		public static Misc.MemoryStreamEx AlterRechteBlob(byte[] Rore)
		{
			Misc.MemoryStreamEx rv = new Misc.MemoryStreamEx((Rolle.Count + 1) * 3);
			rv.WriteUInt16(magicHeader);
			rv.WriteByte(RechteBlobVersion1);

			// The loop steps two bytes at a time. An exception inside a pair is caught and the
			// loop moves on to the next pair.
			for (int i = 0; i < Rore.Length; i += 2)
			{
				try
				{
					byte r = Rore[i];
					// Converter never returns null, so a code that is not registered is written
					// with Rolle.Null's number 0. The readers then see an entry for Rolle.Null.
					Rolle Rolle = Rolle.Converter(r.ToString("X2"));
					if (Rolle != null)
					{
						rv.WriteInt16((Int16)Rolle.Value);
						rv.WriteByte(Rore[i + 1]);
					}
				}
				catch (Exception ex)
				{
					string m = ex.Message;
				}
			}
			return rv;
		}

		#endregion

		internal static Misc.MemoryStreamEx Crypt_V2(MemoryStreamEx MSX)
		{
			return null;
		}

		internal static Misc.MemoryStreamEx Crypt_V3(MemoryStreamEx MSX)
		{
			return null;
		}

		/// <summary>
		/// Rebuilds a stream headed by the magic and version byte 1, followed by the decrypted
		/// payload. It then seeks to offset 3 so that callers continue at the first entry, as with
		/// a plain version 1 blob.
		/// </summary>
		internal static Misc.MemoryStreamEx Decrypt_V2(MemoryStreamEx MSX)
		{
			MemoryStreamEx rv = new MemoryStreamEx(1024);
			rv.WriteUInt16(magicHeader);
			rv.WriteByte(RechteBlobVersion1);
			// The input stream must already be positioned after its 3-byte header; everything from
			// there to the end is decrypted.
			int cLen = (int)MSX.Length - 3;
			byte[] crypten = CallaTia.Basis.PublicCryptoClass.Decrypt(MSX.ReadBytes(cLen), null, 2);
			rv.Write(crypten, 0, crypten.Length);
			rv.Flush();
			rv.Seek(3, SeekOrigin.Begin);
			return rv;
		}

		/// <summary>
		/// Works like Decrypt_V2 but keeps version byte 3 in the rebuilt header. It also reads the
		/// leading Int32 of the decrypted payload into UserID, which leaves the stream at offset 7,
		/// the first entry.
		/// </summary>
		internal static Misc.MemoryStreamEx Decrypt_V3(MemoryStreamEx MSX, out int UserID)
		{
			MemoryStreamEx rv = new MemoryStreamEx(1024);
			rv.WriteUInt16(magicHeader);
			rv.WriteByte(RechteBlobVersion3);
			int cLen = (int)MSX.Length - 3;
			byte[] crypten = CallaTia.Basis.PublicCryptoClass.Decrypt(MSX.ReadBytes(cLen), null, 2);
			rv.Write(crypten, 0, crypten.Length);
			rv.Flush();
			rv.Seek(3, SeekOrigin.Begin);
			// The ID comes from the decrypted bytes. The callers decide how to check it: Unroll,
			// BlobToUserRollen and BlobToGruppenRollen each treat it differently.
			UserID = rv.ReadInt32();
			return rv;
		}
	}
}
