/*
 * Maps each module and screen of the older role scheme to a two-character string code, held as
 * constants on a struct marked Obsolete. Names join parent and child with underscores, and each
 * code appears only once in the struct, so a code identifies exactly one constant. The codes are
 * plain strings, so under ordinal equality 'A0' and 'a0' do not match. C# copies const values into
 * each caller, so changing a value here does not reach assemblies that are not rebuilt.
 */
using System;

namespace WindowsControlLibrary.Benutzerverwaltung
{
	/// <summary>
	/// Summary description for Role.
	/// </summary>
	[Obsolete("nur noch zugunsten Kompatibilität zu 3.3.07")]
	public struct Role_OBSOLETE
	{
		/// <summary>
		/// Null is the two-character code '00', not a null reference. A check for an empty role
		/// must compare against this string, because a null string matches none of the constants.
		/// </summary>
		public const string Null										= "00";
		public const string WaWi										= "01";
		public const string Logistik									= "02";
		public const string Logistik_Einrichtung						= "03";
		public const string Logistik_Intrastat							= "04";
		/// <summary>
		/// Child codes do not extend the parent code. Logistik is '02' while Fahrtenbuch, Fuhrpark
		/// and Berichte are 'A0', 'A1' and 'AE', so a child cannot be found by the prefix or range
		/// of its parent.
		/// </summary>
		public const string Logistik_Fahrtenbuch						= "A0";	
		public const string Logistik_Fuhrpark							= "A1";
		public const string Logistik_Berichte							= "AE";

		/// <summary>
		/// The Einkauf entries run from '05' to '0D' but also take 'C7', 'C8' and '2D'. New codes
		/// therefore cannot be picked by counting on from a group; the next free value must be
		/// checked against the whole struct.
		/// </summary>
		public const string WaWi_Einkauf								= "05";
		public const string WaWi_Einkauf_Bedarfsliste					= "06";	 //Berechtigung für Bedarfsliste bzw. Einkaufsliste
		public const string WaWi_Einkauf_Preisvergleich					= "07";	 //Berechtigung für Preisvergleich
		public const string WaWi_Einkauf_Lieferanten					= "08";	 
		public const string WaWi_Einkauf_Lieferanten_Faktura			= "C7";
		public const string WaWi_Einkauf_Hersteller						= "09";	 
		public const string WaWi_Einkauf_Hersteller_Faktura				= "C8";
		public const string WaWi_Einkauf_Belege							= "0B";
		public const string WaWi_Einkauf_Einrichtung					= "0C";
		public const string WaWi_Einkauf_VerträgeGenerieren				= "0D";
		public const string WaWi_Einkauf_Berichte						= "2D";
		public const string WaWi_Verkauf								= "0E";
		public const string WaWi_Verkauf_Verkaufsgebiete				= "0F";
		public const string WaWi_Verkauf_Kunden							= "10";
		public const string WaWi_Verkauf_Kunden_Faktura					= "C6";
		public const string WaWi_Verkauf_Belege							= "11";
		public const string WaWi_Verkauf_Einrichtung					= "12";
		public const string WaWi_Verkauf_VerträgeGenerieren				= "13";
		public const string WaWi_Verkauf_Berichte						= "2E";
		public const string WaWi_EK_Preise_sichtbar						= "14";
		public const string WaWi_Lager_Serien_Chargen					= "15";
		public const string WaWi_Lager_Artikel							= "16"; //Berechtigung für Artikelstamm
		public const string WaWi_Lager_Inventur							= "17";
		public const string WaWi_Lager_Stücklisten						= "18";
		public const string WaWi_Lager_Einrichtung						= "19";
		public const string WaWi_Lager_erweiterte_Lagerpflege			= "1A";
		public const string WaWi_Lager_Artikel_Faktura					= "3F";
		/// <summary>
		/// '0A' lies between Einkauf's '09' and '0B' although its name places it under Lager, so
		/// position in a code range says nothing about the module.
		/// </summary>
		public const string WaWi_Lager_Katalogartikel					= "0A";
		public const string WaWi_Lager_Berichte							= "2F";

		public const string WaWi_Gebindeverwaltung						= "CA";
		public const string WaWi_Beistellungen							= "CB";
		public const string WaWi_Vertreter								= "1B";
		public const string WaWi_Vertreter_Provisionsgruppen			= "1C";
		public const string WaWi_Marketing								= "1E";
		public const string WaWi_Kasse									= "1F";
		public const string WaWi_Verkauf_Lizenzen						= "FF";

		public const string Fibu										= "20";
		public const string Fibu_Standardbuchung						= "21";
		public const string Fibu_OP_Buchung								= "22";
		public const string Fibu_Belegverbuchung						= "23";
		public const string Fibu_Mahnwesen								= "24";
		public const string Fibu_Zahlungsverkehr						= "25";
		/// <summary>
		/// Declaration order differs from code order here: Einrichtung '27' comes before Auswertung
		/// '26'. A list sorted by code will not match this listing.
		/// </summary>
		public const string Fibu_Einrichtung							= "27";
		public const string Fibu_Auswertung								= "26";
		public const string Fibu_Periodenabschluss						= "28";
		public const string Fibu_Stammdaten								= "29";
		public const string Fibu_Kassenbuch								= "2A";
		/// <summary>
		/// Kassenblatt, Kassenbeleg and Sitzung take '7E', '7F' and '7D', outside the Fibu run of
		/// '20' to '2C'.
		/// </summary>
		public const string Fibu_Kassenblatt							= "7E";
		public const string Fibu_Kassenbeleg							= "7F";
		public const string Fibu_Sitzung								= "7D";
		public const string Fibu_Anlagenbuchhaltung						= "2B";
		public const string Fibu_Berichte								= "2C";
		public const string Fibu_Dokumente								= "4E";
		
		public const string Personal									= "30";
		public const string Personal_Berichte							= "37";
		public const string Personal_Mitarbeiter						= "31";
		public const string Personal_Mitarbeiter_Personal				= "A2";
		public const string Personal_Mitarbeiter_Planung				= "A3";
		public const string Personal_Mitarbeiter_Kontakte				= "A4";
		public const string Personal_Mitarbeiter_Faktura				= "A5";
		public const string Personal_Mitarbeiter_Vertrauliches			= "A6";
		public const string Personal_Mitarbeiter_Dokumente				= "A7";
		public const string Personal_Fremdpersonal						= "32";
		public const string Personal_Fremdpersonal_Fremdpersonal		= "A9";
		public const string Personal_Fremdpersonal_Planung				= "AA";
		public const string Personal_Fremdpersonal_Faktura				= "AB";
		public const string Personal_Fremdpersonal_Kontakte				= "AC";
		public const string Personal_Fremdpersonal_Vertrauliches		= "AD";
		public const string Personal_Fremdpersonal_Dokumente			= "AF";
		/// <summary>
		/// Bewerber is 'E0' and its sub-entries use 'E1', 'E3', 'E4' and 'E5'. The exception is
		/// Bewerber_Bewerber, which takes 'A8' from the run used by the Mitarbeiter and
		/// Fremdpersonal entries.
		/// </summary>
		public const string Personal_Bewerber							= "E0";
		public const string Personal_Bewerber_Bewerber					= "A8";
		public const string Personal_Bewerber_Planung					= "E3";
		public const string Personal_Bewerber_Kontakte					= "E4";
		public const string Personal_Bewerber_Vertrauliches				= "E1";
		public const string Personal_Bewerber_Dokumente					= "E5";

		public const string Personal_Arbeitsplatz						= "3A";
		public const string Personal_Arbeitsplatz_Arbeitsplatz			= "B0";
		public const string Personal_Arbeitsplatz_Anlagegüter			= "B1";
		public const string Personal_Zeitwirtschaft						= "33";
		public const string Personal_Zeitwirtschaft_Zeiterfassung		= "B2";
		public const string Personal_Zeitwirtschaft_Projektstunden		= "B3";
		public const string Personal_Zeitwirtschaft_Urlaub				= "B4";
		public const string Personal_Zeitwirtschaft_Fehlzeiten			= "B5";
		/// <summary>
		/// Krankmeldungen uses 'F2' while its siblings use 'B2' to 'B7'. Zeiterfassungeinrichtung
		/// further down likewise takes 'F3' among the 'C1' to 'C5' entries.
		/// </summary>
		public const string Personal_Zeitwirtschaft_Krankmeldungen		= "F2";
		public const string Personal_Zeitwirtschaft_Zeitkonto			= "B6";
		public const string Personal_Zeitwirtschaft_Vortrag				= "B7";
		public const string Personal_Schichtplanung						= "3E";
		public const string Personal_Schichtplanung_Schichten			= "B8";
		public const string Personal_Schichtplanung_Schichtpläne		= "B9";
		public const string Personal_Schichtplanung_Einsatzplanung		= "BA";
		public const string Personal_Schichtplanung_Schichten_Allgemein		= "BB";
		public const string Personal_Schichtplanung_Schichten_Abweichungen	= "BC";
		public const string Personal_Schichtplanung_Schichten_Auswertung	= "BD";
		public const string Personal_Ausstattung						= "34";
		public const string Personal_Ausstattung_Ausstattung			= "BE";
		public const string Personal_Ausstattung_Ausleihe				= "BF";
		public const string Personal_Einrichtung						= "35";		
		public const string Personal_Einrichtung_Personalabschluss		= "C1";
		public const string Personal_Einrichtung_Urlaubseinrichtung		= "C2";
		public const string Personal_Einrichtung_Zeiterfassungeinrichtung = "F3";
		public const string Personal_Einrichtung_Feiertage				= "C3";
		public const string Personal_Einrichtung_Fehlzeiteinrichtung	= "C4";
		public const string Personal_Einrichtung_Datenbank				= "C5";
		
		public const string Admin										= "40";
		public const string Admin_Benutzer								= "41";
		public const string Admin_Gruppen								= "42";
		public const string Admin_Mandanten								= "43";		
		public const string Admin_Stammdaten							= "44";
		/// <summary>
		/// Einheiten is '93', which sits next to the Admin entries '90' to '92' further down rather
		/// than in the '40' block of its parent.
		/// </summary>
		public const string Admin_Stammdaten_Einheiten					= "93";
		public const string Admin_Formulare								= "45";
		public const string Admin_Postbuch								= "46";
		public const string Admin_FiBu									= "47";
		public const string Admin_WaWi									= "48";
		public const string Admin_Kassenbuch							= "49";
		public const string Admin_Termine								= "4A";
		public const string Admin_Anlagenbuchhaltung					= "4B";
		public const string Admin_Sprachen								= "4C";
		public const string Admin_Customizing							= "4D";
		public const string Admin_Spezialberichte						= "4F";
		/// <summary>
		/// Admin_Personal is '1D', inside the WaWi run of '1B' to '1F', not in the Admin block.
		/// </summary>
		public const string Admin_Personal								= "1D";

		/// <summary>
		/// PPS is '50'. Its direct children use '51' to '56' and the Ressourcen children use '57'
		/// to '5A'.
		/// </summary>
		public const string PPS											= "50";

		public const string PPS_Ressourcen								= "51";
		public const string PPS_Stammdaten								= "52";
		public const string PPS_Planung								= "53";
		public const string PPS_Einrichtung								= "54";
		public const string PPS_Berichte								= "55";
		public const string PPS_Admin									= "56";

		public const string PPS_Ressourcen_Maschinen					= "57";
		public const string PPS_Ressourcen_Werkzeuge					= "58";
		public const string PPS_Ressourcen_Arbeitskräfte				= "59";
		public const string PPS_Ressourcen_Werkbereiche					= "5A";

		/// <summary>
		/// No constant exists for a Management parent; its six entries use '60' to '65' directly.
		/// </summary>
		public const string Management_Projekte							= "60";
		public const string Management_Aufgaben							= "61";
		public const string Management_Berichte							= "62";
		public const string Management_Einrichtung						= "63";
		public const string Management_Werkbereiche						= "64";
		public const string Management_Intercompany						= "65";
		public const string Postbuch_User								= "70";
		public const string Briefdokumente_User							= "71";

		public const string Terminal_PPS								= "80";
		public const string Terminal_Zeiterfassung						= "81";
		public const string Terminal_WaWi								= "82";

		public const string Admin_Projekte								= "90";
		public const string Admin_Aufgaben								= "91";
		public const string Admin_Webshop								= "92";

		/// <summary>
		/// Service_Systemzeit and Versand have no parent or siblings here. Their codes, 'F1' and
		/// 'C9', come from runs also used by Personal and WaWi entries.
		/// </summary>
		public const string Service_Systemzeit							= "F1";

		public const string Versand										= "C9";

	}
}
