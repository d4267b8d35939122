/*
 * Holds exactly one instance of each schema table type in public static readonly fields, each
 * created with a null alias, so every caller that reads Tables.Kunden and the like gets the same
 * object. Every static initializer runs as part of type initialization before the first field is
 * used, in the order written. A table needed under an alias must come from its own constructor
 * call, which creates new TableColumn objects distinct from those held here.
 */
namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Verzeichnis der Schema-Tabellen (ohne Alias); jede Tabelle wird einmal angelegt.
    /// </summary>
    public class Tables
    {
        // nur statische Felder; SprachImport legt per Reflexion eine Instanz an, um sie zu lesen
        private Tables() { }

        /// <summary>
        /// Every field here passes null as alias. Because the initializers run top to bottom, a
        /// table constructor that read a Tables field declared further down would still see null at
        /// that moment.
        /// </summary>
        public static readonly AngebotablehnungsgrundTable Angebotablehnungsgrund = new AngebotablehnungsgrundTable(null);
        public static readonly AnredeTable Anrede = new AnredeTable(null);
        public static readonly AnschriftTable Anschrift = new AnschriftTable(null);
        public static readonly AnsprechpartnerTable Ansprechpartner = new AnsprechpartnerTable(null);
        public static readonly AnsprechpartnerkategorienzuordnungTable Ansprechpartnerkategorienzuordnung = new AnsprechpartnerkategorienzuordnungTable(null);
        public static readonly ArtikelhistoryzuordnungTable Artikelhistoryzuordnung = new ArtikelhistoryzuordnungTable(null);
        public static readonly ArtikelkategorienzuordnungTable Artikelkategorienzuordnung = new ArtikelkategorienzuordnungTable(null);
        public static readonly AufgabenTable Aufgaben = new AufgabenTable(null);
        public static readonly AufgabenhistoryzuordnungTable Aufgabenhistoryzuordnung = new AufgabenhistoryzuordnungTable(null);
        public static readonly BankTable Bank = new BankTable(null);
        public static readonly BasisartikelTable Basisartikel = new BasisartikelTable(null);
        public static readonly BasisartikelBilderTable BasisartikelBilder = new BasisartikelBilderTable(null);
        public static readonly BeleghistoryzuordnungTable Beleghistoryzuordnung = new BeleghistoryzuordnungTable(null);
        public static readonly BenutzerreportTable Benutzerreport = new BenutzerreportTable(null);
        public static readonly BereicheTable Bereiche = new BereicheTable(null);
        public static readonly BestellungartikelobjektTable Bestellungartikelobjekt = new BestellungartikelobjektTable(null);
        public static readonly BestellungartikelpositionenTable Bestellungartikelpositionen = new BestellungartikelpositionenTable(null);
        public static readonly BestellunglieferanschriftenTable Bestellunglieferanschriften = new BestellunglieferanschriftenTable(null);
        public static readonly BestellungtextpositionenTable Bestellungtextpositionen = new BestellungtextpositionenTable(null);
        public static readonly BonitaetTable Bonitaet = new BonitaetTable(null);
        public static readonly BuchungTable Buchung = new BuchungTable(null);
        public static readonly BuchungsperiodeTable Buchungsperiode = new BuchungsperiodeTable(null);
        public static readonly BuchungsvorgangTable Buchungsvorgang = new BuchungsvorgangTable(null);
        public static readonly BundeslandTable Bundesland = new BundeslandTable(null);
        public static readonly DatenbankfelderTable Datenbankfelder = new DatenbankfelderTable(null);
        public static readonly EinkaufartikelpositionenTable Einkaufartikelpositionen = new EinkaufartikelpositionenTable(null);
        public static readonly EinkaufbelegTable Einkaufbeleg = new EinkaufbelegTable(null);
        public static readonly EinkauffaktorTable Einkauffaktor = new EinkauffaktorTable(null);
        public static readonly FahrtenbuchTable Fahrtenbuch = new FahrtenbuchTable(null);
        public static readonly FahrtenbuchreiseTable Fahrtenbuchreise = new FahrtenbuchreiseTable(null);
        public static readonly FahrtenbuchreisezuordnungTable Fahrtenbuchreisezuordnung = new FahrtenbuchreisezuordnungTable(null);
        public static readonly FahrzeugTable Fahrzeug = new FahrzeugTable(null);
        public static readonly FahrzeugereignisseTable Fahrzeugereignisse = new FahrzeugereignisseTable(null);
        public static readonly FertigungsauftragTable Fertigungsauftrag = new FertigungsauftragTable(null);
        public static readonly FertigungsauftragpositionzeiterfassungTable Fertigungsauftragpositionzeiterfassung = new FertigungsauftragpositionzeiterfassungTable(null);
        public static readonly FilterconditionTable Filtercondition = new FilterconditionTable(null);
        public static readonly FremdleistungTable Fremdleistung = new FremdleistungTable(null);
        public static readonly FremdleistungtechposzuoTable Fremdleistungtechposzuo = new FremdleistungtechposzuoTable(null);
        // Gebäudemanagement: die XML-Import/-Export-Klassen greifen unter dem Namen der Tabellenklasse zu
        public static readonly GebaeudeTable GebaeudeTable = new GebaeudeTable(null);
        /// <summary>
        /// These fields share their type's name, which C# permits. In new
        /// GebaeudebereicheTable(null) the name still resolves to the type, because only a type can
        /// follow new.
        /// </summary>
        public static readonly GebaeudebereicheTable GebaeudebereicheTable = new GebaeudebereicheTable(null);
        public static readonly RaeumeTable RaeumeTable = new RaeumeTable(null);
        public static readonly SchliessberechtigungenTable SchliessberechtigungenTable = new SchliessberechtigungenTable(null);
        public static readonly StandorteTable StandorteTable = new StandorteTable(null);
        public static readonly TuerenTable TuerenTable = new TuerenTable(null);
        public static readonly GeschaeftspartnerhistoriezuordnungTable Geschaeftspartnerhistoriezuordnung = new GeschaeftspartnerhistoriezuordnungTable(null);
        public static readonly HistoryTable History = new HistoryTable(null);
        public static readonly InventurTable Inventur = new InventurTable(null);
        public static readonly InventurhistoryzuordnungTable Inventurhistoryzuordnung = new InventurhistoryzuordnungTable(null);
        public static readonly KalkaggrundlagenTable Kalkaggrundlagen = new KalkaggrundlagenTable(null);
        public static readonly KalkbggrundlagenTable Kalkbggrundlagen = new KalkbggrundlagenTable(null);
        public static readonly KalkekpTable Kalkekp = new KalkekpTable(null);
        public static readonly KalkflgrundlagenTable Kalkflgrundlagen = new KalkflgrundlagenTable(null);
        public static readonly KalkmatgrundlagenTable Kalkmatgrundlagen = new KalkmatgrundlagenTable(null);
        public static readonly KalkresgrundlagenTable Kalkresgrundlagen = new KalkresgrundlagenTable(null);
        public static readonly KassenblattTable Kassenblatt = new KassenblattTable(null);
        public static readonly KategorienTable Kategorien = new KategorienTable(null);
        public static readonly KostenstelleTable Kostenstelle = new KostenstelleTable(null);
        public static readonly KundenTable Kunden = new KundenTable(null);
        public static readonly KundenartikelstammTable Kundenartikelstamm = new KundenartikelstammTable(null);
        public static readonly KundenkategorienzuordnungTable Kundenkategorienzuordnung = new KundenkategorienzuordnungTable(null);
        public static readonly LagerbereichTable Lagerbereich = new LagerbereichTable(null);
        public static readonly LagereinrichtungTable Lagereinrichtung = new LagereinrichtungTable(null);
        public static readonly LagereinzelobjekteTable Lagereinzelobjekte = new LagereinzelobjekteTable(null);
        public static readonly LagerortTable Lagerort = new LagerortTable(null);
        public static readonly LagerplanungTable Lagerplanung = new LagerplanungTable(null);
        public static readonly LagerplatzTable Lagerplatz = new LagerplatzTable(null);
        public static readonly LagervarianteTable Lagervariante = new LagervarianteTable(null);
        public static readonly LandTable Land = new LandTable(null);
        public static readonly LieferantenartikelhistoryzuordnungTable Lieferantenartikelhistoryzuordnung = new LieferantenartikelhistoryzuordnungTable(null);
        public static readonly LieferantenartikelkategorienzuordnungTable Lieferantenartikelkategorienzuordnung = new LieferantenartikelkategorienzuordnungTable(null);
        public static readonly LieferantenartikelstammTable Lieferantenartikelstamm = new LieferantenartikelstammTable(null);
        public static readonly MandantTable Mandant = new MandantTable(null);
        public static readonly MandantenspracheTable Mandantensprache = new MandantenspracheTable(null);
        public static readonly MehrfachkalkulationTable Mehrfachkalkulation = new MehrfachkalkulationTable(null);
        public static readonly OrtTable Ort = new OrtTable(null);
        public static readonly PersonalTable Personal = new PersonalTable(null);
        public static readonly PpseinheitTable Ppseinheit = new PpseinheitTable(null);
        public static readonly ProjekteTable Projekte = new ProjekteTable(null);
        public static readonly ProjekthistoriezuordnungTable Projekthistoriezuordnung = new ProjekthistoriezuordnungTable(null);
        public static readonly RabatteTable Rabatte = new RabatteTable(null);
        /// <summary>
        /// Sendung and its mapping table below come as a pair. SendunghistoryzuordnungTable
        /// declares only HistoryID and SendungID and sets neither PrimaryKey nor AutoIncrement in
        /// its constructor.
        /// </summary>
        public static readonly SendungTable Sendung = new SendungTable(null);
        public static readonly SendunghistoryzuordnungTable Sendunghistoryzuordnung = new SendunghistoryzuordnungTable(null);
        public static readonly SpracheTable Sprache = new SpracheTable(null);
        public static readonly SprachstringTable Sprachstring = new SprachstringTable(null);
        public static readonly SprachtextTable Sprachtext = new SprachtextTable(null);
        public static readonly SteuerschluesselTable Steuerschluessel = new SteuerschluesselTable(null);
        public static readonly StringkeyTable Stringkey = new StringkeyTable(null);
        public static readonly StuecklistenTable Stuecklisten = new StuecklistenTable(null);
        /// <summary>
        /// Stuecklistenhistoryzuordnung pairs HistoryID with a column spelled StuecklisteID,
        /// singular, even though the table field above is Stuecklisten. Queries must use the column
        /// name exactly as declared.
        /// </summary>
        public static readonly StuecklistenhistoryzuordnungTable Stuecklistenhistoryzuordnung = new StuecklistenhistoryzuordnungTable(null);
        public static readonly TabelleTable Tabelle = new TabelleTable(null);
        public static readonly TablejoinTable Tablejoin = new TablejoinTable(null);
        /// <summary>
        /// TechnologieTable declares only KopieNummer and aTechnologieNummer and sets no primary
        /// key in its constructor.
        /// </summary>
        public static readonly TechnologieTable Technologie = new TechnologieTable(null);
        public static readonly TechpositionTable Techposition = new TechpositionTable(null);
        /// <summary>
        /// Techposmatzuordnung pairs TechPosID with VariantenID. VariantenID has the same name as
        /// the auto-increment primary key that VariantenTable declares for the field Varianten
        /// below.
        /// </summary>
        public static readonly TechposmatzuordnungTable Techposmatzuordnung = new TechposmatzuordnungTable(null);
        public static readonly TextzuordnungTable Textzuordnung = new TextzuordnungTable(null);
        public static readonly TitelTable Titel = new TitelTable(null);
        public static readonly TransportdiensteTable Transportdienste = new TransportdiensteTable(null);
        /// <summary>
        /// The field is named User, so code reaches this table as Tables.User.
        /// </summary>
        public static readonly UserTable User = new UserTable(null);
        /// <summary>
        /// VariantenTable assigns PrimaryKey and AutoIncrement in its constructor, as WaehrungTable
        /// does for WaehrungID. Both assignments follow the creation of the key column.
        /// </summary>
        public static readonly VariantenTable Varianten = new VariantenTable(null);
        public static readonly VerladungTable Verladung = new VerladungTable(null);
        public static readonly VertreterTable Vertreter = new VertreterTable(null);
        /// <summary>
        /// Waehrung's key WaehrungID reappears under the same name in Waehrunghistoryzuordnung
        /// further down.
        /// </summary>
        public static readonly WaehrungTable Waehrung = new WaehrungTable(null);
        /// <summary>
        /// Perflog and Fibuparameter stand after Waehrung rather than in alphabetical order. Under
        /// the top-to-bottom rule, their position only decides when their constructors run relative
        /// to the other fields.
        /// </summary>
        public static readonly PerflogTable Perflog = new PerflogTable(null);
        public static readonly FibuparameterTable Fibuparameter = new FibuparameterTable(null);
        /// <summary>
        /// Waehrunghistoryzuordnung pairs HistoryID with WaehrungID. It declares no key of its own,
        /// unlike WaehrungTable.
        /// </summary>
        public static readonly WaehrunghistoryzuordnungTable Waehrunghistoryzuordnung = new WaehrunghistoryzuordnungTable(null);
        /// <summary>
        /// This is the last initializer. Once any static field of Tables has been read, all fields,
        /// this one included, have already been assigned.
        /// </summary>
        public static readonly ZahlungsbedingungenTable Zahlungsbedingungen = new ZahlungsbedingungenTable(null);
    }
}
