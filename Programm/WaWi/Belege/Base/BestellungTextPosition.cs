/*
 * Represents a text-only position of a document (Beleg) and persists it to the
 * BestellungTextPositionen table. An instance is created new, loaded from a data reader through
 * Laden, or copied from another text position. A new instance is inserted on its first Save and
 * updated on later saves. Save and Laden must agree on the column set, including the NULL
 * encodings of VertragsPeriode and the line format. Article- and service-list-specific interface
 * members return fixed neutral values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Belege;
using WaWi.Belege.Allgemein;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Base;
using WaWi.Belege.Interfaces;
using WaWi.Belege.Verträge;
using WindowsControlLibrary.Misc;

namespace WaWi.Belege.Base
{
    public class BestellungTextPosition : ITextPosition
    {
        #region Felder

        protected DbConnection dbConn;

        protected IBeleg beleg;
        protected int id;
        protected int index = 0;
        protected ArtikelDruckAnsicht artikelDruckAnsicht;

        /// <summary>
        /// True until the first Save inserts the row. It decides between insert and update, and
        /// whether Delete touches the database.
        /// </summary>
        protected bool isnew = false;

        protected int belegPosition = 0;
        /// <summary>
        /// -1 means no contract period; Save writes it as NULL and Laden reads NULL back as -1.
        /// </summary>
        protected int vertragsPeriode = -1;
        protected int quellBelegID = 0;

        protected int textBausteinID=0;
        protected string bezeichnung = "";

        protected string positionsnummer;


        protected string rtf;
        protected Vertragsstatus vertragsStatus;

        protected FormatPositionsTyp formatPositionsTyp = FormatPositionsTyp.NurText;
        protected FormatLiniePositionsTyp formatLiniePositionsTyp = FormatLiniePositionsTyp.BreiteMittel;

        private bool nichtEnthalten;

        protected bool wirdGelöscht;

        private string quellZeileABR;
        /// <summary>
        /// When set, Save returns at once, so such a position is not written.
        /// </summary>
        private bool isTempKumuliert;
        private decimal originalMenge;
        protected decimal tempÜberführungsMenge;
        protected string gaebHauptPosNr;

        #endregion
        #region Konstruktor

        /// <summary>
        /// Creates an unsaved position in Beleg, marks it modified, takes its default print view
        /// and records the addition in the history. For contract documents (VertragID &gt; 0) the
        /// period is the contract's period plus one, e.g. 3 gives 4.
        /// </summary>
        public BestellungTextPosition(IBeleg Beleg)
        {
            isnew = true;
            beleg = Beleg;
            dbConn = DbConnection.Current;
            beleg.SetModified();

            artikelDruckAnsicht = beleg.DefaultArtikelDruckAnsicht;

            if (Beleg.VertragID > 0)
                vertragsPeriode = Vertrag.GetPeriodeFromVertrag(Beleg.VertragID) + 1;

            BelegHistorie.ItemHinzugefügt(beleg, this, false);
        }

        /// <summary>
        /// Loads a stored position; isnew stays false, so Save updates the existing row.
        /// </summary>
        public BestellungTextPosition(IBeleg Beleg, IDataReaderEx RD)
        {
            dbConn = DbConnection.Current;

            id = RD.GetInt32("BestellungTextPositionenID");
            beleg = Beleg;

            Laden(RD);
        }

        //Kopien
        public BestellungTextPosition(IBeleg Beleg, ITextPosition Quellpos)
        {
            // Copies a text position into another document as a new, unsaved position. Contract
            // status is taken over only when the target is a main document. The period is always
            // computed from the target's contract, and the source document's ID is kept as
            // QuellBelegID.
            dbConn = DbConnection.Current;
            isnew = true;
            beleg = Beleg;
            beleg.SetModified();

            this.rtf = Quellpos.Rtf;
            this.textBausteinID = Quellpos.TextBausteinID;
            if (BelegTypen.IstHauptbeleg(Beleg.BelegTyp))
                this.vertragsStatus = Quellpos.VertragsStatus;
            this.bezeichnung = Quellpos.Bezeichnung;
            this.belegPosition = Quellpos.BelegPosition;
            this.positionsnummer = Quellpos.BelegPositionsNummerAlternativ;
            this.vertragsPeriode = Vertrag.GetPeriodeFromVertrag(Beleg.VertragID) + 1;

            this.formatLiniePositionsTyp = Quellpos.FormatLiniePositionsTyp;
            this.formatPositionsTyp = Quellpos.FormatPositionsTyp;
            this.gaebHauptPosNr = Quellpos.GaebHauptPosNr;
            this.quellBelegID = Quellpos.Beleg.ID;

            // Print flags are derived from the source's view and the source document's default
            // view for follow-up documents; the addition is then recorded in the history.
            Belege.DruckFlagsAnpassen(this, Quellpos.ArtikelDruckAnsicht,
              Quellpos.Beleg.DefaultArtikelDruckAnsichtVorbeleg, false);

            BelegHistorie.ItemHinzugefügt(beleg, this, false);
        }

        /// <summary>
        /// Builds a copy bound to the source's own Beleg. isnew stays false, the Beleg is not
        /// marked modified and no history entry is written.
        /// </summary>
        public BestellungTextPosition(ITextPosition Quellpos)
        {
            dbConn = DbConnection.Current;

            IBeleg quellbeleg = Quellpos.Beleg;
            beleg = quellbeleg;

            this.rtf = Quellpos.Rtf;
            this.textBausteinID = Quellpos.TextBausteinID;
            if (BelegTypen.IstHauptbeleg(quellbeleg.BelegTyp))
                this.vertragsStatus = Quellpos.VertragsStatus;
            this.bezeichnung = Quellpos.Bezeichnung;
            this.belegPosition = Quellpos.BelegPosition;
            this.positionsnummer = Quellpos.BelegPositionsNummerAlternativ;
            this.vertragsPeriode = Vertrag.GetPeriodeFromVertrag(quellbeleg.VertragID) + 1;

            this.formatLiniePositionsTyp = Quellpos.FormatLiniePositionsTyp;
            this.formatPositionsTyp = Quellpos.FormatPositionsTyp;
            this.gaebHauptPosNr = Quellpos.GaebHauptPosNr;
            this.quellBelegID = Quellpos.Beleg.ID;
        }

        #endregion

        #region Eigenschaften

        public Vertragsstatus VertragsStatus
        {
            get { return vertragsStatus; }
            set { vertragsStatus = value; }
        }

        public PositionsTyp PositionsTyp
        {
            get { return PositionsTyp.Text; }
            // The type is fixed as Text; assigning throws.
            set { throw new InvalidOperationException(); }
        }

        public ArtikelDruckAnsicht ArtikelDruckAnsicht
        {
            get { return artikelDruckAnsicht; }
            set { artikelDruckAnsicht = value; }
        }

        public FormatPositionsTyp FormatPositionsTyp
        {
            get { return formatPositionsTyp; }
            set { formatPositionsTyp = value; }
        }

        public FormatLiniePositionsTyp FormatLiniePositionsTyp
        {
            get { return formatLiniePositionsTyp; }
            set { formatLiniePositionsTyp = value; }
        }

        public IBeleg Beleg
        {
            get { return beleg; }
        }

        //GAEB
        public IPosition GaebHauptPos
        {
            // The GAEB and standard-service-list members below return fixed neutral values and
            // ignore assignments.
            get { return null; }
            set { }
        }

        //Standard-Leistungsverzeichnis
        public SuperPosTagEnum SuperPosTag
        {
            get { return SuperPosTagEnum.Standard; }
            set { }
        }

        //Standard-Leistungsverzeichnis
        public SuperPosition GehörtZuSuperPosition
        {
            get { return null; }
            set { }
        }

        //Standard-Leistungsverzeichnis
        public bool IstSuperPosition
        {
            get { return false; }
        }

        public bool NichtEnthalten
        {
            get { return nichtEnthalten; }
            set { nichtEnthalten = value; }
        }

        public bool WirdGelöscht
        {
            // True only while Delete is running; its finally block resets it.
            get { return this.wirdGelöscht; }
        }

        public decimal OriginalMenge
        {
            get { return originalMenge; }
            set { originalMenge = value; }
        }

        public decimal TempÜberführungsMenge
        {
            get { return this.tempÜberführungsMenge; }
            set { this.tempÜberführungsMenge = value; }
        }

        public int BelegPosition
        {
            get { return belegPosition; }
            set { belegPosition = value; }
        }

        public int ID
        {
            get { return id; }
        }

        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        public int QuellBelegID
        {
            get { return quellBelegID; }
        }

        public int TextBausteinID
        {
            get { return textBausteinID; }
            set { textBausteinID = value; }
        }

        public int VertragsPeriode
        {
            get { return vertragsPeriode; }
            set { vertragsPeriode = value; }
        }

        public string BelegPositionsNummerAlternativ
        {
            get { return positionsnummer ?? ""; }
            // Null, empty or whitespace-only input is stored as null, which the getters turn into
            // "", so "  " reads back as "". Other input is stored untrimmed.
            set { positionsnummer = string.IsNullOrEmpty(value?.Trim()) ? null : value; }
        }

        public string BelegPositionsNummerAlternativGaeb
        {
            get { return positionsnummer ?? ""; }
            // Routes through BelegPositionsNummerAlternativ so the same blank-to-null rule
            // applies.
            set { this.BelegPositionsNummerAlternativ = value; }
        }

        public string BelegPositionsNummerAngezeigt
        {
            get { return positionsnummer ?? ""; }
        }

        public string Bezeichnung
        {
            get { return bezeichnung; }
            set { bezeichnung = value; }
        }

        public string Rtf
        {
            get { return rtf; }
            set { rtf = value; }
        }

        public string Text
        {
            get
            {
                // Builds the list preview: the format name (for Linie also the line width name),
                // then the RTF preview. The two are joined by ", " only when both are non-empty.
                // When the document's print settings enable manual numbering, a number such as
                // "3.1" is prefixed with three spaces: "3.1   <format>, <preview>".
                string result = formatPositionsTyp == null ? "" : formatPositionsTyp.Bezeichnung;
                if(formatPositionsTyp != null && formatPositionsTyp == FormatPositionsTyp.Linie)
                    result += " - " + formatLiniePositionsTyp.Bezeichnung;
                string tmp = RichTextConverter.VorschauText(this.Rtf);

                if (tmp != "" && result != "")
                    result += ", ";

                if (!string.IsNullOrWhiteSpace(positionsnummer) && (this.Beleg.BelegDruckeinstellungen & BelegDruckeinstellungen.ManuellePositionsnummern) != 0)
                    result = positionsnummer + "   " + result;

                return result + tmp;
            }
        }

        public string TextToExcel
        {
            get
            {
                // Plain text of the RTF body, for Excel export.
                return RichTextConverter.ConvertRtfToText(this.Rtf);
            }
        }

        public string GaebHauptPosNr
        {
            get { return gaebHauptPosNr; }
            set { gaebHauptPosNr = value; }
        }

        public string QuellZeileABR
        {
            get { return this.quellZeileABR; }
            set { this.quellZeileABR = value; }
        }

        public bool IsTempKumuliert
        {
            get { return this.isTempKumuliert; }
            set { this.isTempKumuliert = value; }
        }


        #endregion
        #region public-Methoden

        public bool isDruckPrioText()
        {
            // Vorabinformation and Schlussbemerkung count as priority print texts.
            return formatPositionsTyp == FormatPositionsTyp.Vorabinformation || formatPositionsTyp == FormatPositionsTyp.Schlussbemerkung;
        }

        public int ConstraintFremdleistungID()
        {
            // Text positions have no external-service link, so both constraint IDs are 0.
            return 0;
        }

        public int ConstraintPreisanfrageFremdleistungID()
        {
            return 0;
        }

        public void Delete()
        {
            // An unsaved position has no row, so Delete returns without touching the database,
            // Positionen or the history.
            if (isnew)
                return;

            try
            {
                this.wirdGelöscht = true;
                // The row is deleted before the in-memory removal and the history entry, so a
                // failing delete leaves Positionen unchanged.
                dbConn.DeleteRow("BestellungTextPositionen", string.Format("BestellungTextPositionenID={0}", this.ID));
                beleg.Positionen.Remove(this);
                BelegHistorie.ItemGelöscht(beleg, this);
                beleg.SetModified();
            }
            catch (ZephirConstraintException)
            {
                // A constraint violation means a follow-up document still references this
                // position; it is rethrown as a translated ApplicationException.
                throw new ApplicationException(Sprachtools.Translate("Die Position konnte nicht gelöscht werden, da sie bereits in einem Folgebeleg verwendet wird."));
            }
            finally
            {
                this.wirdGelöscht = false;
            }
        }

        public void Dispose()
        {
            Trace.WriteLine("DISPOSE TextPos", "><<°>");
            beleg = null;
        }

        public void Reject()
        {
            if (isnew)
                this.Delete();
        }

        public void Save()
        {
            if (isTempKumuliert)
                return;

            beleg.SetModified();

            // Save and Laden share this column set. The line width is stored only for Linie
            // positions, and VertragsPeriode -1 becomes NULL. ParentPosID is always NULL, while
            // ParentPosNr carries gaebHauptPosNr.
            ParameterArray _param = new ParameterArray(
                new Parameter("QuellBelegID", DbConnection.NullsafeInt(quellBelegID)),
                new Parameter("BestellungID", beleg.ID),
                new Parameter("aText", Rtf == null ? "" : Rtf),
                new Parameter("aBezeichnung", bezeichnung),
                new Parameter("BelegPosition", belegPosition),
                new Parameter("xDruckansicht", artikelDruckAnsicht),
                new Parameter("TextBausteinID", DbConnection.NullsafeInt(textBausteinID)),
                new Parameter("aPositionsnummer", DbConnection.NullsafeString(positionsnummer)),
                new Parameter("eFormatLiniePositionsTyp", formatPositionsTyp == FormatPositionsTyp.Linie ? formatLiniePositionsTyp : null),
                new Parameter("VertragsPeriode", vertragsPeriode > -1 ? vertragsPeriode : null),
                new Parameter("eFormatPositionsTyp", formatPositionsTyp),
                new Parameter("eVertragsstatus", vertragsStatus),

                new Parameter("ParentPosID", null),
                new Parameter("ParentPosNr", gaebHauptPosNr)
                );

            if (isnew)
            {
                // The insert returns the new primary key, which later updates and deletes use in
                // their WHERE clause.
                this.id = dbConn.InsertValues_ID("BestellungTextPositionen", _param);
                isnew = false;
                beleg.SetModifiedExt();
            }
            else
            {
                // An update raises the extended modification only when at least one row changed.
                if (dbConn.UpdateValues("bestellungtextpositionen", string.Format("BestellungTextPositionenID={0}", ID), _param) > 0)
                    beleg.SetModifiedExt();
            }

        }

        /// <summary>
        /// Writes only BelegPosition and by default raises the document's extended modification.
        /// </summary>
        public void SetPosition()
        {
            SetPosition(true);
        }

        public void SetPosition(bool BelegversionErhöhen)
        {
            // The non-short-circuit & runs the update even when BelegversionErhöhen is false. Only
            // the SetModifiedExt call depends on both the changed-row count and the flag.
            if (dbConn.UpdateValues("bestellungtextpositionen", string.Format("BestellungTextPositionenID={0}", ID),
                    new Parameter("BelegPosition", belegPosition)) > 0 & BelegversionErhöhen)
                beleg.SetModifiedExt();
        }

        public void Sync_mit_BelegController(IDataReaderEx RD)
        {
            // Reloads fields from a controller-supplied reader row; id and beleg stay as they are.
            Laden(RD);
        }

        public void Vertragsstatusaktualisieren()
        {
            try
            {
                // Moves every text position of this Beleg with eVertragsstatus 2 to 1, not only
                // this one, in a single transaction. On any error it rolls back and rethrows.
                dbConn.BeginTransaction_OBSOLETE();

                dbConn.nonquery(
                    string.Format("UPDATE bestellungtextpositionen SET eVertragsstatus={0}", 1) +
                    string.Format(" WHERE BestellungID={0} AND eVertragsstatus={1}", beleg.ID, 2)
                );

                dbConn.Commit_OBSOLETE();

            }
            catch (Exception)
            {
                dbConn.Rollback_OBSOLETE();
                throw;
            }
        }

        #endregion
        #region private-Methoden

        private void Laden(IDataReaderEx RD)
        {
            belegPosition = RD.GetInt32("BelegPosition");
            vertragsPeriode = RD.GetNullsafeInt("VertragsPeriode", -1);
            artikelDruckAnsicht = (ArtikelDruckAnsicht)RD.GetInt32("xDruckansicht");
            formatPositionsTyp = FormatPositionsTyp.GetByID(RD.GetInt32("eFormatPositionsTyp"));
            // The line width is read only for Linie, with a NULL column mapping to ID 0. Other
            // formats reset it to BreiteMittel.
            formatLiniePositionsTyp = formatPositionsTyp == FormatPositionsTyp.Linie
                ? FormatLiniePositionsTyp.GetByID(RD.GetNullsafeInt("eFormatLiniePositionsTyp", 0))
                : FormatLiniePositionsTyp.BreiteMittel;
            bezeichnung = RD.GetString("aBezeichnung");
            quellBelegID = RD.GetNullsafeInt("quellBelegID", 0);
            positionsnummer = RD.GetString("aPositionsnummer");
            // Read as int and narrowed through byte before the cast to Vertragsstatus.
            vertragsStatus = (Vertragsstatus)(byte)RD.GetInt32("eVertragsstatus");
            textBausteinID = RD.GetNullsafeInt("TextBausteinID", 0);
            rtf = RD.GetString("aText");
            gaebHauptPosNr = RD.GetString("ParentPosNr");
        }

        #endregion
    }
}
