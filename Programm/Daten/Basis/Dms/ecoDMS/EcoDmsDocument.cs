namespace Daten.Basis.Dms.ecoDMS
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.ExceptionServices;
    using Daten.Basis.Dms.ecoDms.DTOs;
    using Daten.Dokumentenverwaltung;
    using DatabaseLibrary;
    using DatabaseLibrary.Base;
    using Tools._Datentypen;
    using WindowsControlLibrary.Base;
    using WindowsControlLibrary.Benutzerverwaltung;
    using WindowsControlLibrary.Interfaces;

    /// <summary>
    /// ecoDMS-spezifisches Dokument, für eine Klasse die nicht an ein DMS-Objekt gebunden sein soll; z.B. Thumbnailprovider
    /// </summary>
    /// <seealso cref="DmsDocument" />
    /// <seealso cref="WindowsControlLibrary.Interfaces.IEcoDmsDocument" />
    public partial class EcoDmsDocument : DmsDocument, IEcoDmsDokument
    {
        #region Fields

        private String dokumentart;
        private String dokumentstatus;
        private DbConnection dbConn = User.Current.Datenbankverbindung;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EcoDmsDocument"/> class.
        /// </summary>
        public EcoDmsDocument() : base("") { }

        /// <summary>
        /// Initializes a new instance of the <see cref="EcoDmsDocument"/> class.
        /// </summary>
        /// <param name="DMSID">The dmsid.</param>
        /// <param name="KlassifizierungsdokumentID">The classdocid.</param>
        public EcoDmsDocument(Int32 DMSID, Int32 KlassifizierungsdokumentID) : base("")
        {
            this.DokID = DMSID;
            this.KlassifizierungsdokumentID = KlassifizierungsdokumentID;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EcoDmsDocument"/> class.
        /// </summary>
        /// <param name="DMSID">The dmsid.</param>
        /// <param name="ClassDocID">The classdocid.</param>
        /// <param name="Ordner">The eTabellenname.</param>
        /// <param name="ObjektID">The objektid.</param>
        /// <param name="Dateiname">The adateiname.</param>
        /// <param name="Dateigröße">The dateigroesse.</param>
        /// <param name="DateiTyp">The adateityp.</param>
        /// <param name="DatumGeändert">The dategeaendert.</param>
        /// <param name="DatumArchiv">The datearchiviert.</param>
        /// <param name="ComputerName">Name of the computer.</param>
        /// <param name="GültigAbDatum">The dategueltigab.</param>
        /// <param name="GültigBisDatum">The dategueltigbis.</param>
        /// <param name="WiedervorlageDatum">The datewiedervorlage.</param>
        /// <param name="Beschreibung">The abeschreibung.</param>
        /// <param name="DokartID">The dokartid.</param>
        /// <param name="BelegDatum">The datebelegdatum.</param>
        /// <param name="Original">The boriginal.</param>
        /// <param name="DokstatusID">The dokstatusid.</param>
        /// <param name="Belegnummer">The abelegnummer.</param>
        /// <param name="Firma">The afirma.</param>
        /// <param name="Kundennummer">The akundennr.</param>
        /// <param name="Name">The aname.</param>
        /// <param name="Rechnungsnummer">The arechnungsnr.</param>
        /// <param name="Revision">The arevision.</param>
        /// <param name="Hauptbelegnummer">The hauptbelegnr.</param>
        /// <param name="Dokart">The dokbez.</param>
        /// <param name="DokStatus">The dokstatusbez</param>
        public EcoDmsDocument(Int32 DMSID, Int32 KlassifizierungsdokumentID, DmsOrdner? Ordner, Int32? ObjektID, String Dateiname, Int64 Dateigröße, String DateiTyp, DateTime DatumGeändert, DateTime DatumArchiv, String? ComputerName, DateTime? GültigAbDatum, DateTime? GültigBisDatum, DateTime? WiedervorlageDatum, String? Beschreibung, Int32 DokartID, DateTime? BelegDatum, Boolean Original, Int32 DokstatusID, String? Belegnummer, String? Firma, String? Kundennummer, String? Name, String? Rechnungsnummer, String? Revision, String? Hauptbelegnummer, String? Dokart, String? DokStatus) : base(Dateiname)
        {
            this.DokID = DMSID;
            this.KlassifizierungsdokumentID = KlassifizierungsdokumentID;
            // ObjektID must not be null here or Value throws; DokumenteLaden passes 0 for a null
            // column.
            this.ObjektID = ObjektID.Value;
            this.Dateiname = Dateiname;
            this.DatumGeändert = DatumGeändert;
            this.DatumArchiv = DatumArchiv;
            this.ComputerName = ComputerName;
            this.DateiTyp = DateiTyp;
            this.Dateigröße = Dateigröße;
            this.GültigAbDatum = GültigAbDatum;
            this.GültigBisDatum = GültigBisDatum;
            this.Ordner = Ordner;
            this.WiedervorlageDatum = WiedervorlageDatum;
            this.Beschreibung = Beschreibung;
            this.DokartID = DokartID;
            this.BelegDatum = BelegDatum;
            this.Original = Original;
            this.DokstatusID = DokstatusID;
            this.Belegnummer = Belegnummer;
            this.Firma = Firma;
            this.Kundennummer = Kundennummer;
            this.Ansprechpartnername = Name;
            this.Rechnungsnummer = Rechnungsnummer;
            this.Revision = Revision;
            this.Hauptbelegnummer = Hauptbelegnummer;
            this.Dokumentart = Dokart; // setter macht cleanup
            this.Dokumentstatus = DokStatus;
        }

        #endregion

        #region Properties

        public EcoDmsDocumentInfo DokumentInfo { get; set; }

        public IEnumerable<EcoDmsClassificationDetails> KlassifizierungsDetails { get; set; }

        /// <summary>
        /// Physischer Ordner (child of tablename)
        /// </summary>
        public DmsOrdner Ordner { get; set; }

        /// <summary>
        /// Datum der Archivierung
        /// </summary>
        public DateTime DatumArchiv { get; set; }

        /// <summary>
        /// Das Datum, an dem das Dokument geändert wurde
        /// </summary>
        public DateTime DatumGeändert { get; set; }

        /// <summary>
        /// Optionales Belegdatum
        /// </summary>
        public DateTime? BelegDatum { get; set; }

        /// <summary>
        /// Optionales Gültig-von-Datum
        /// </summary>
        public DateTime? GültigAbDatum { get; set; }

        /// <summary>
        /// Optionales Gültig-bis-Datum
        /// </summary>
        public DateTime? GültigBisDatum { get; set; }

        /// <summary>
        /// Optionales Wiedervorlage-Datum
        /// </summary>
        public DateTime? WiedervorlageDatum { get; set; }

        /// <summary>
        /// Gibt an, ob dieses Dokument schon einmal vollständig geladen wurde (z.B. dynamische KLassifizierungswerte)
        /// </summary>
        public Boolean Geladen { get; set; }

        /// <summary>
        /// Gibt an, ob GültigAbDatum und GültigBisDatum in Ordnung sind
        /// </summary>
        public Boolean Gültig
        {
            get
            {
                // A date whose day is DateTime.MinValue counts as unset, like null, because
                // DokumenteLaden stores null columns as MinValue. Both bounds are inclusive, so a
                // document valid until today is still valid today.
                return (!GültigBisDatum.HasValue || GültigBisDatum.Value.Date == DateTime.MinValue || GültigBisDatum.Value.Date >= DateTime.Now.Date)
                    && (!GültigAbDatum.HasValue || GültigAbDatum.Value.Date == DateTime.MinValue || GültigAbDatum.Value.Date <= DateTime.Now.Date);
            }
        }

        /// <summary>
        /// Gibt an, ob das Gültig-von-Datum in der Zukunft liegt
        /// </summary>
        public Boolean GültigAbInZukunft => GültigAbDatum.GetValueOrDefault().Date > DateTime.Now.Date;

        /// <summary>
        /// Gibt an, dass das Dokument nicht im DMS zu finden war, weil inkonsistente Daten im Fremdsystem angelegt sind
        /// </summary>
        public Boolean Inkonsistent { get; set; }

        /// <summary>
        /// Gibt an, ob es sich um das Original handelt
        /// </summary>
        public Boolean Original { get; set; }

        /// <summary>
        /// FK Dokumentenart
        /// </summary>
        public Int32 DokartID { get; set; }

        /// <summary>
        /// FK Dokumentenstatus
        /// </summary>
        public Int32 DokstatusID { get; set; }

        /// <summary>
        /// FK Klassifizierungsdokument
        /// </summary>
        public Int32 KlassifizierungsdokumentID { get; set; }

        /// <summary>
        /// Dateigröße in Bytes
        /// </summary>
        public Int64 Dateigröße { get; set; }

        /// <summary>
        /// Ansprechpartnername (vom Sachbearbeiter eingegeben)
        /// </summary>
        public String Ansprechpartnername { get; set; }

        /// <summary>
        /// Optionale Belegnummer
        /// </summary>
        public String Belegnummer { get; set; }

        /// <summary>
        /// Optionale Beschreibung vom Sachbearbeiter
        /// </summary>
        public String Beschreibung { get; set; }

        /// <summary>
        /// Archivierender Computer
        /// </summary>
        public String ComputerName { get; set; }

        /// <summary>
        /// Dateiname (ohne Pfad) des Dokuments
        /// Wird für für die Thumbnail-Provider benötigt
        /// </summary>
        public String Dateiname { get; set; }

        /// <summary>
        /// Dateityp des Dokuments
        /// </summary>
        public String DateiTyp { get; set; }

        /// <summary>
        /// Dokumentenart laut Zeichenkette vom jeweiligen Hersteller
        /// </summary>
        public String Dokumentart
        {
            get { return this.dokumentart; }
            // "ZA-" is removed anywhere in the name, not only at the start, so "ZA-Rechnung" is
            // stored as "Rechnung". A null value stays null.
            set { this.dokumentart = value?.Replace("ZA-", ""); }
        }

        /// <summary>
        /// Dokumentstatus laut Zeichenkette vom jeweiligen Hersteller
        /// </summary>
        public String Dokumentstatus
        {
            get { return dokumentstatus; }
            set { dokumentstatus = value; }
        }

        /// <summary>
        /// Firma
        /// </summary>
        public String Firma { get; set; }

        /// <summary>
        /// Optionale Hauptbelegnummer
        /// </summary>
        public String Hauptbelegnummer { get; set; }

        /// <summary>
        /// Kundennummer
        /// </summary>
        public String Kundennummer { get; set; }

        /// <summary>
        /// Rechnungsnummer
        /// </summary>
        public String Rechnungsnummer { get; set; }

        /// <summary>
        /// Optionale Revision (Hardware)
        /// </summary>
        public String Revision { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// aktualisiert die Daten in der 'ecodmsKlassifizierung' und die Dokumentart
        /// </summary>
        /// <param name="DokumentInfo"></param>
        public void AktualisiereKlassifizierung(EcoDmsDocumentInfo DokumentInfo)
        {
            // Only information about the same document ID replaces the current one; anything else
            // is ignored. DokumentInfo must already be set, or this line throws.
            if (DokumentInfo.ID != this.DokumentInfo.ID)
                return;

            this.DokumentInfo = DokumentInfo;
        }

        /// <summary>
        /// Ruft einen dynamischen Wert für das angegebene Klassifizierungsfeld ab
        /// </summary>
        /// <param name="Name">Name des Klassifizierungsfeldes (Attribut)</param>
        /// <returns></returns>
        public Object LadeDynamischenKlassifizierungswert(String Name)
        {
            // SingleOrDefault throws when two details share the name; KlassifizierungsDetails must
            // be set before the call.
            EcoDmsClassificationDetails v = KlassifizierungsDetails.SingleOrDefault(k => k.Name == Name);

            if (v == null) 
                return null;

            // Values are looked up by the detail's ID, not by its name. An unknown name and a
            // missing value both return null.
            if (this.DokumentInfo.KlassifizierungsWerte.TryGetValue(v.ID, out Object name))
                return name;

            return null;
        }

        /// <summary>
        /// Löscht dieses Dokument
        /// </summary>
        public void Löschen()
        {
            // Without a valid KlassifizierungsdokumentID the filter is DmsID alone, so every local
            // row with that DmsID is deleted, whatever its clDocID.
            this.dbConn.DeleteRow("ecodmsdokumente", "DmsID = " + this.DokID.ToString() + (this.KlassifizierungsdokumentID.IsValidID() ? " AND clDocID = " + this.KlassifizierungsdokumentID.ToString() : ""));
        }

        /// <summary>
        /// ändert die Revision am Document-Objekt bzw. erhöht die Revision um 1
        /// </summary>
        public void RevisionErhöhen()
        {
            this.Revision = Dokumentenverwaltung.DokDokument.Revisionerhöhen(Revision);
        }
        /// <summary>
        /// speichert einen dyn. Wert für das angegebene Klassifizierungsfeld ab (Attribut) und aktualisiert die KlassifizierungsWerte des DokumentInfo Objekts
        /// </summary>
        /// <param name="Name">Name des Attributs</param>
        /// <param name="Wert">der zu speicherende Wert</param>
        public void SetzeDynamischenKlassifizierungswert(String Name, Object Wert)
        {
            EcoDmsClassificationDetails v = KlassifizierungsDetails.SingleOrDefault(k => k.Name == Name);

            if (v == null)
                return;

            // The value is stored as a string, so a later read returns a string, not the original
            // type. A null Wert throws here, and an unknown name is ignored without notice.
            DokumentInfo.KlassifizierungsWerte[v.ID] = Wert.ToString();
        }

        /// <summary>
        /// Speichert das Dokument in der DB
        /// </summary>
        /// <param name="Neu">True, wenn dieses Dokument neu ist</param>
        public void Speichern(Boolean Neu)
        {
            // Insert and update each run in their own transaction; on failure it is rolled back
            // and the exception is rethrown with its original stack trace.
            try
            {
                dbConn.BeginTransaction_OBSOLETE();

                // Neu decides between insert and update; the update leaves DmsID and clDocID
                // unchanged because they form its filter.
                if (Neu)
                {
                    dbConn.InsertValues("ecodmsdokumente",

                        new Parameter("DmsID", DokID),
                        new Parameter("clDocID", KlassifizierungsdokumentID),
                        new Parameter("eTabellenname", Ordner),
                        new Parameter("DatensatzID", ObjektID),
                        new Parameter("aDateiname", Dateiname),
                        new Parameter("DateigroesseBytes", Dateigröße),
                        new Parameter("aDateityp", DateiTyp),
                        new Parameter("dateGeaendert", DatumGeändert),
                        new Parameter("dateArchiviert", DatumArchiv),
                        new Parameter("aComputername", ComputerName),
                        new Parameter("dateGueltigAb", GültigAbDatum),
                        new Parameter("dateGueltigBis", GültigBisDatum),
                        new Parameter("dateWiedervorlage", WiedervorlageDatum),
                        new Parameter("aBeschreibung", Beschreibung),
                        new Parameter("dokArtID", DokartID),
                        new Parameter("datebelegdatum", BelegDatum),
                        new Parameter("bOriginal", Original),
                        new Parameter("dokStatusID", DokstatusID),
                        new Parameter("aBelegnummer", Belegnummer),
                        new Parameter("aFirma", Firma),
                        new Parameter("aKundenNr", Kundennummer),
                        new Parameter("aName", Ansprechpartnername),
                        new Parameter("aRechnungsNr", Rechnungsnummer),
                        new Parameter("aRevision", Revision),
                        new Parameter("HauptbelegNr", Hauptbelegnummer));
                }
                else
                {
                    dbConn.UpdateValues("ecodmsdokumente",

                        "DmsID = " + DokID.ToString() + (KlassifizierungsdokumentID.IsValidID() ? " AND clDocID = " + KlassifizierungsdokumentID.ToString() : ""),

                        new Parameter("eTabellenname", Ordner),
                        new Parameter("DatensatzID", ObjektID),
                        new Parameter("aDateiname", Dateiname),
                        new Parameter("DateigroesseBytes", Dateigröße),
                        new Parameter("aDateityp", DateiTyp),
                        new Parameter("dateGeaendert", DatumGeändert),
                        new Parameter("dateArchiviert", DatumArchiv),
                        new Parameter("aComputername", ComputerName),
                        new Parameter("dateGueltigAb", GültigAbDatum),
                        new Parameter("dateGueltigBis", GültigBisDatum),
                        new Parameter("dateWiedervorlage", WiedervorlageDatum),
                        new Parameter("aBeschreibung", Beschreibung),
                        new Parameter("dokArtID", DokartID),
                        new Parameter("datebelegdatum", BelegDatum),
                        new Parameter("bOriginal", Original),
                        new Parameter("dokStatusID", DokstatusID),
                        new Parameter("aBelegnummer", Belegnummer),
                        new Parameter("aFirma", Firma),
                        new Parameter("aKundenNr", Kundennummer),
                        new Parameter("aName", Ansprechpartnername),
                        new Parameter("aRechnungsNr", Rechnungsnummer),
                        new Parameter("aRevision", Revision),
                        new Parameter("HauptbelegNr", Hauptbelegnummer));
                }

                dbConn.Commit_OBSOLETE();
            }
            catch (Exception ex)
            {
                dbConn.Rollback_OBSOLETE();
                ExceptionDispatchInfo.Capture(ex).Throw();
            }
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Löscht sämtliche Dokumente aus der internen Datenbank
        /// </summary>
        public static void AllesLöschen() => User.Current.Datenbankverbindung.nonquery("DELETE FROM ecodmsdokumente");

        /// <summary>
        /// Lädt Dokumente
        /// </summary>
        /// <param name="Where"></param>
        /// <returns></returns>
        public static List<EcoDmsDocument> DokumenteLaden(String Where)
        {
            List<EcoDmsDocument> Liste = new List<EcoDmsDocument>();

            // Where is appended word for word, so it must start with WHERE or ORDER BY. The LEFT
            // JOINs keep documents whose type or status has no entry; their names then read as
            // null.
            String Sql = @"SELECT dok.*, art.aBezeichnung AS DokartBez, stati.aBezeichnung AS DokstatusBez 
FROM ecodmsdokumente dok 
LEFT JOIN ecodmsdokumentarten art ON art.dokArtID = dok.dokArtID
LEFT JOIN ecodmsstati stati ON stati.dokStatusID = dok.dokStatusID 
" + Where;

            using (var Result = User.Current.Datenbankverbindung.getResultReaderEx(Sql))
            {
                while (Result.Read())
                {
                    // Null columns are mapped to 0 or DateTime.MinValue, never to null, so the
                    // nullable dates come back as MinValue, which Gültig treats as unset.
                    // Dokumentart passes through its setter and loses "ZA-".
                    Liste.Add(new EcoDmsDocument(DMSID: Result.GetInt32("DmsID"),
                                                      KlassifizierungsdokumentID: Result.GetNullsafeInt("clDocID", 0),
                                                      Ordner: EnumWrapper.GetByID<DmsOrdner>(Result.GetNullsafeInt("eTabellenname", 0)),
                                                      ObjektID: Result.GetNullsafeInt("DatensatzID", 0),
                                                      Dateiname: Result.GetNullsafeString("aDateiname"),
                                                      Dateigröße: Result.GetNullsafeLong("DateigroesseBytes", 0),
                                                      DateiTyp: Result.GetNullsafeString("aDateityp"),
                                                      DatumGeändert: Result.GetDateTime("dateGeaendert"),
                                                      DatumArchiv: Result.GetDateTime("dateArchiviert"),
                                                      ComputerName: Result.GetNullsafeString("aComputername"),
                                                      GültigAbDatum: Result.GetNullsafeDateTime("dateGueltigAb", DateTime.MinValue),
                                                      GültigBisDatum: Result.GetNullsafeDateTime("dateGueltigBis", DateTime.MinValue),
                                                      WiedervorlageDatum: Result.GetNullsafeDateTime("dateWiedervorlage", DateTime.MinValue),
                                                      Beschreibung: Result.GetNullsafeString("aBeschreibung"),
                                                      DokartID: Result.GetNullsafeInt("dokArtID", 0),
                                                      BelegDatum: Result.GetNullsafeDateTime("datebelegdatum", DateTime.MinValue),
                                                      Original: Result.GetBoolean("bOriginal"),
                                                      DokstatusID: Result.GetNullsafeInt("dokStatusID", 0),
                                                      Belegnummer: Result.GetNullsafeString("aBelegnummer"),
                                                      Firma: Result.GetNullsafeString("aFirma"),
                                                      Kundennummer: Result.GetNullsafeString("aKundenNr"),
                                                      Name: Result.GetNullsafeString("aName"),
                                                      Rechnungsnummer: Result.GetNullsafeString("aRechnungsNr"),
                                                      Revision: Result.GetNullsafeString("aRevision"),
                                                      Hauptbelegnummer: Result.GetNullsafeString("HauptbelegNr"),
                                                      Dokart: Result.GetNullsafeString("DokartBez"),
                                                      DokStatus: Result.GetNullsafeString("DokstatusBez")));
                }
            }

            return Liste;
        }

        #endregion
    }
}
