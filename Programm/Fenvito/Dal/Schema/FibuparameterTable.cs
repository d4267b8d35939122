/*
 * Describes the fibuparameter table as one readonly TableColumn field per database column, giving
 * other code a typed handle for each column instead of a bare name. The constructor hands the
 * fixed table name and the caller's alias to the Table base. It then creates every column with
 * this instance as owner and the exact column name as a string. FiBuParameterID is assigned to
 * PrimaryKey and the table is flagged AutoIncrement. The doc notes on the coded fields list which
 * stored numbers mean what; the column objects themselves hold no row values.
 */
using DatabaseLibrary.Dal;

namespace Fenvito.Dal.Schema
{
    /// <summary>
    /// Sealed and made only of readonly fields, so the column set is fixed once the constructor
    /// finishes. A new column needs both a field here and a matching assignment in the constructor,
    /// or the field stays null.
    /// </summary>
    public sealed class FibuparameterTable : Table
    {
        /// <summary>
        /// Key column; the constructor creates it first so that PrimaryKey can be set to a non-null
        /// object right after.
        /// </summary>
        public readonly TableColumn FiBuParameterID;
        public readonly TableColumn bKSTRechnung;
        public readonly TableColumn bKTRRechnung;
        /// <summary>0 - DTVF
        /// 1 - ADS-Finanz
        /// </summary>
        public readonly TableColumn eDatevSchnittstelle;
        /// <summary>0 - kein Standard (Mandant)
        /// 1 - Unternehmen (LuG)
        /// 2 - Privat (LuV)
        /// </summary>
        public readonly TableColumn eMaske;
        /// <summary>0 - keine Konten
        /// 1 - manuelle Konten
        /// 2 - automatische Konten
        /// </summary>
        public readonly TableColumn eAufteilung;
        public readonly TableColumn Nachkomma;
        /// <summary>0 - monatlich
        /// 1 - vierteljährlich
        /// </summary>
        public readonly TableColumn eUSTVoranmeldung;
        /// <summary>4 - Skr04
        /// 5 - Skr05
        /// 8 - Skr2008
        /// </summary>
        public readonly TableColumn eSKR;
        public readonly TableColumn KontoErloese;
        public readonly TableColumn KontoForderungen;
        public readonly TableColumn KontoHauptkasse;
        public readonly TableColumn KontoKasse;
        public readonly TableColumn KontoKosten;
        /// <summary>Kunden Skonti Konto</summary>
        public readonly TableColumn KontoKuSkonti;
        /// <summary>Liferanten Skontie Konto</summary>
        public readonly TableColumn KontoLiSkonti;
        public readonly TableColumn KontoMwSt;
        public readonly TableColumn KontoPosten;
        public readonly TableColumn KontoVerbindlichkeiten;
        public readonly TableColumn KontoVorsteuer;

        /// <summary>
        /// Three Saldenvortrag accounts differing only by the suffixes Ku, Li and SK; Ku and Li
        /// match the suffixes of KontoKuSkonti and KontoLiSkonti, which are documented as customer
        /// and supplier accounts.
        /// </summary>
        public readonly TableColumn KontoSaldenvortragKu;
        public readonly TableColumn KontoSaldenvortragLi;
        public readonly TableColumn KontoSaldenvortragSK;

        public readonly TableColumn KontoErtraegeKursdiff;
        public readonly TableColumn KontoAufwendungenKursdiff;

        // Mahnung
        public readonly TableColumn dateFristSetzung;
        /// <summary>Mindestbetrag in Cent</summary>
        public readonly TableColumn fpMinBetrag;
        public readonly TableColumn MaxMahnStufe;
        public readonly TableColumn ZinsenMahnStufe;
        public readonly TableColumn MahnRhythmus;
        /// <summary>in Tagen</summary>
        public readonly TableColumn Zahlungsfrist;

        public readonly TableColumn bSollbesteuerung;
        /// <summary>0 = wöchentlich
        /// 1 = monatlich
        /// 2 = vierteljährlich
        /// 3 = halbjährlich
        /// 4 = Jahr
        /// </summary>
        public readonly TableColumn eBuchungPeriodik;
        public readonly TableColumn bBelegeEinzeln;
        /// <summary>
        /// Like the other ID-suffixed columns here, this is declared as a plain column; the
        /// constructor sets no key or relation for it, only PrimaryKey.
        /// </summary>
        public readonly TableColumn StSchlVerkaufID;
        public readonly TableColumn StSchlEinkaufID;
        public readonly TableColumn GeschaeftsJahrID;
        /// <summary>0 - sachlich
        /// 1 - amtlich
        /// 2 - individuell
        /// </summary>
        public readonly TableColumn eKennzeichen;
        public readonly TableColumn VersionHash;

        public readonly TableColumn bNullBelegeVerbuchen;

        /// <summary>0 - 8-stellig
        /// 1 - 6-stellig
        /// </summary>
        public readonly TableColumn eKontonummern;

        public readonly TableColumn bEingerichtet;

        public readonly TableColumn KreditlimitJahre;

        /// <summary>Stichtag Übernahme FiBu-Daten</summary>
        public readonly TableColumn dateStartFiBu;
        /// <summary>0 - Gesamt
        /// 1 - Einzeln
        /// </summary>
        public readonly TableColumn ZMOption;

        /// <summary>
        /// Service variants of three account columns declared above: KontoKuSkonti, KontoMwSt and
        /// KontoVorsteuer.
        /// </summary>
        public readonly TableColumn KontoKuSkontiService;
        public readonly TableColumn KontoMwStService;
        public readonly TableColumn KontoVorsteuerService;

        /// <summary>
        /// The QSt account columns come in Verkauf/Einkauf pairs for GwSt, Gewinn and MwSt, and
        /// each of these three has one QStSchl...ID column below; the GwSt pair is split, with its
        /// Einkauf column placed after the MwSt pair.
        /// </summary>
        public readonly TableColumn KontoQStGwStVerkauf;
        /// <summary>Konto Quellensteuer Gewinn mit Verkauf</summary>
        public readonly TableColumn KontoQStGewinnVerkauf;
        /// <summary>Konto Quellensteuer Gewinn mit Einkauf</summary>
        public readonly TableColumn KontoQStGewinnEinkauf;
        /// <summary>Konto Quellensteuer MwSt.-Steuersatz mit Verkauf</summary>
        public readonly TableColumn KontoQStMwStVerkauf;
        /// <summary>Konto Quellensteuer MwSt.-Steuersatz mit Einkauf</summary>
        public readonly TableColumn KontoQStMwStEinkauf;
        public readonly TableColumn KontoQStGwStEinkauf;
        /// <summary>Steuerschlüssel Quellensteuer MwSt.-Steuersatz</summary>
        public readonly TableColumn QStSchlMwStID;
        /// <summary>Steuerschlüssel Quellensteuer Gewinn</summary>
        public readonly TableColumn QStSchlGewinnID;
        public readonly TableColumn QStSchlGwStID;
        /// <summary>0 - halbjährlich
        /// 1 - jährlich
        /// </summary>
        public readonly TableColumn ePeriodenintervallQSt;

        public readonly TableColumn KontoTransitKasse;
        /// <summary>Bei mehr oder weniger Vorsteuerbeträgen in der Monatsabrechnung Verprobung vornehmen</summary>
        public readonly TableColumn bVorsteuervortrag;
        /// <summary>Zugelassene Toleranz Abweichung bei Vorsteuer-Monatsabrechnung</summary>
        public readonly TableColumn fpVorsteuervortragBetrag;

        /// <summary>Bei Differenz von Postenkasse versuchen mit diesem Konto auszugleichen</summary>
        public readonly TableColumn KontoPostenKasse;

        /// <summary>
        /// The table name is fixed to fibuparameter while the alias comes from the caller, so
        /// separate instances of this class can carry different aliases for the same table.
        /// </summary>
        public FibuparameterTable(string alias)
            : base("fibuparameter", alias)
        {
            FiBuParameterID = new TableColumn(this, "FiBuParameterID");
            // Must follow the line above: before it, the readonly field still holds null and
            // PrimaryKey would be set to null.
            PrimaryKey = FiBuParameterID;
            // Sets the inherited AutoIncrement flag right after the key, keeping all key setup
            // together at the start of the constructor.
            AutoIncrement = true;
            // From here on each string matches its field name exactly, so the database column can
            // be found by searching for the field name.
            bKSTRechnung = new TableColumn(this, "bKSTRechnung");
            bKTRRechnung = new TableColumn(this, "bKTRRechnung");
            eDatevSchnittstelle = new TableColumn(this, "eDatevSchnittstelle");
            eMaske = new TableColumn(this, "eMaske");
            eAufteilung = new TableColumn(this, "eAufteilung");
            Nachkomma = new TableColumn(this, "Nachkomma");
            eUSTVoranmeldung = new TableColumn(this, "eUSTVoranmeldung");
            // The documented codes 4, 5 and 8 are not contiguous, so a range check from 4 to 8
            // would also admit the undocumented 6 and 7.
            eSKR = new TableColumn(this, "eSKR");
            KontoErloese = new TableColumn(this, "KontoErloese");
            KontoForderungen = new TableColumn(this, "KontoForderungen");
            KontoHauptkasse = new TableColumn(this, "KontoHauptkasse");
            KontoKasse = new TableColumn(this, "KontoKasse");
            KontoKosten = new TableColumn(this, "KontoKosten");
            KontoKuSkonti = new TableColumn(this, "KontoKuSkonti");
            KontoLiSkonti = new TableColumn(this, "KontoLiSkonti");
            KontoMwSt = new TableColumn(this, "KontoMwSt");
            KontoPosten = new TableColumn(this, "KontoPosten");
            KontoVerbindlichkeiten = new TableColumn(this, "KontoVerbindlichkeiten");
            KontoVorsteuer = new TableColumn(this, "KontoVorsteuer");
            KontoSaldenvortragKu = new TableColumn(this, "KontoSaldenvortragKu");
            KontoSaldenvortragLi = new TableColumn(this, "KontoSaldenvortragLi");
            KontoSaldenvortragSK = new TableColumn(this, "KontoSaldenvortragSK");
            KontoErtraegeKursdiff = new TableColumn(this, "KontoErtraegeKursdiff");
            KontoAufwendungenKursdiff = new TableColumn(this, "KontoAufwendungenKursdiff");
            dateFristSetzung = new TableColumn(this, "dateFristSetzung");
            // The note gives cents, so a minimum of 12.50 is stored as 1250 and must be divided by
            // 100 to show it in currency units.
            fpMinBetrag = new TableColumn(this, "fpMinBetrag");
            MaxMahnStufe = new TableColumn(this, "MaxMahnStufe");
            ZinsenMahnStufe = new TableColumn(this, "ZinsenMahnStufe");
            MahnRhythmus = new TableColumn(this, "MahnRhythmus");
            // Counted in days per the field's note; for example, 14 gives a two-week deadline.
            Zahlungsfrist = new TableColumn(this, "Zahlungsfrist");
            bSollbesteuerung = new TableColumn(this, "bSollbesteuerung");
            // Codes 0 to 4 run from the shortest period (weekly) to the longest (yearly), so a
            // larger code always means a longer period.
            eBuchungPeriodik = new TableColumn(this, "eBuchungPeriodik");
            bBelegeEinzeln = new TableColumn(this, "bBelegeEinzeln");
            StSchlVerkaufID = new TableColumn(this, "StSchlVerkaufID");
            StSchlEinkaufID = new TableColumn(this, "StSchlEinkaufID");
            GeschaeftsJahrID = new TableColumn(this, "GeschaeftsJahrID");
            eKennzeichen = new TableColumn(this, "eKennzeichen");
            VersionHash = new TableColumn(this, "VersionHash");
            bNullBelegeVerbuchen = new TableColumn(this, "bNullBelegeVerbuchen");
            // Code 0 means 8 digits and code 1 means 6, so the code falls as the digit count
            // falls; the length cannot be derived from the code arithmetically.
            eKontonummern = new TableColumn(this, "eKontonummern");
            bEingerichtet = new TableColumn(this, "bEingerichtet");
            KreditlimitJahre = new TableColumn(this, "KreditlimitJahre");
            dateStartFiBu = new TableColumn(this, "dateStartFiBu");
            // Holds a 0/1 code like the e-prefixed columns (0 total, 1 individual), although its
            // name lacks the e prefix.
            ZMOption = new TableColumn(this, "ZMOption");
            KontoKuSkontiService = new TableColumn(this, "KontoKuSkontiService");
            KontoMwStService = new TableColumn(this, "KontoMwStService");
            KontoVorsteuerService = new TableColumn(this, "KontoVorsteuerService");
            KontoQStGwStVerkauf = new TableColumn(this, "KontoQStGwStVerkauf");
            KontoQStGewinnVerkauf = new TableColumn(this, "KontoQStGewinnVerkauf");
            KontoQStGewinnEinkauf = new TableColumn(this, "KontoQStGewinnEinkauf");
            KontoQStMwStVerkauf = new TableColumn(this, "KontoQStMwStVerkauf");
            KontoQStMwStEinkauf = new TableColumn(this, "KontoQStMwStEinkauf");
            KontoQStGwStEinkauf = new TableColumn(this, "KontoQStGwStEinkauf");
            QStSchlMwStID = new TableColumn(this, "QStSchlMwStID");
            QStSchlGewinnID = new TableColumn(this, "QStSchlGewinnID");
            QStSchlGwStID = new TableColumn(this, "QStSchlGwStID");
            // Here 0 is half-yearly and 1 yearly, whereas in eUSTVoranmeldung 0 is monthly and 1
            // quarterly, so the same stored code means different intervals depending on the
            // column.
            ePeriodenintervallQSt = new TableColumn(this, "ePeriodenintervallQSt");
            KontoTransitKasse = new TableColumn(this, "KontoTransitKasse");
            bVorsteuervortrag = new TableColumn(this, "bVorsteuervortrag");
            // Tolerance for the check switched by bVorsteuervortrag on the line above; per its
            // note, deviations within this amount are allowed.
            fpVorsteuervortragBetrag = new TableColumn(this, "fpVorsteuervortragBetrag");
            KontoPostenKasse = new TableColumn(this, "KontoPostenKasse");

        }
    }
}
