/*
 * Represents one text position of a purchase document, built from a data reader row: the
 * constructor reads the id, takes the current database connection and lets Laden fill the
 * remaining fields. Most properties only hold this in-memory state until Save writes it back to
 * einkauftextpositionen and marks the document modified when a row changed. The position's rich
 * text is compared with the linked order text, which comes from the reader or is queried lazily,
 * so that unchanged order text is stored as null. Delete removes both the row and the entry in the
 * document's position list, Reject deletes only new positions, and Sync_mit_BelegController
 * reloads the fields from a fresh row.
 */
using System;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Misc;
using DatabaseLibrary;
using WaWi.Belege.Interfaces;
using WindowsControlLibrary.Globalization;
using System.Diagnostics;

namespace WaWi.Belege.Base
{
    /// <summary>
    /// Text-only position of a purchase document. Members that have no meaning for text positions
    /// return fixed values and ignore writes.
    /// </summary>
    public class BelegTextPosition : ITextPosition
    {
        private DbConnection dbConn;
        private IBeleg beleg;
        private FormatPositionsTyp formatPositionsTyp;
        private FormatLiniePositionsTyp formatLiniePositionsTyp;
        private Vertragsstatus vertragsStatus;
        private ArtikelDruckAnsicht artikelDruckAnsicht;
        /// <summary>
        /// Reject deletes the position only while this is set; Save clears it.
        /// </summary>
        private bool isnew;
        private bool nichtEnthalten;
        private bool wirdGelöscht;
        private bool isTempKumuliert;
        private decimal originalMenge;
        private decimal tempÜberführungsMenge;
        private int belegPosition;
        /// <summary>
        /// Id of the linked order text position that BestellungPosRtf uses in its lookup query.
        /// </summary>
        private int bestellungsPositionID;
        private int id;
        private int index;
        private int textBausteinID;
        /// <summary>
        /// Id of the main position inside the same document; 0 means none.
        /// </summary>
        private int gaebHauptPos;
        private string gaebHauptPosNr;
        private string quellZeileABR;
        /// <summary>
        /// Null means the order text has not been loaded yet, and BestellungPosRtf then queries it
        /// on first access.
        /// </summary>
        private string bestellungPosRtf;
        private string bezeichnung;
        private string rtf;

        /// <summary>
        /// The id is read before Laden runs, and Laden never changes it, so a later sync keeps the
        /// same database row.
        /// </summary>
        public BelegTextPosition(IBeleg Beleg, IDataReaderEx RD)
        {
            this.id = RD.GetInt32("EinkaufTextPositionenID");
            this.beleg = Beleg;
            // The connection current at construction time is kept and used for every later query
            // and update of this position.
            this.dbConn = DbConnection.Current;
            this.Laden(RD);
        }

        public Vertragsstatus VertragsStatus
        {
            get
            {
                return this.vertragsStatus;
            }
            set
            {
                this.vertragsStatus = value;
            }
        }

        public IBeleg Beleg
        {
            get
            {
                return this.beleg;
            }
        }

        public PositionsTyp PositionsTyp
        {
            get
            {
                return PositionsTyp.Text;
            }
            set
            {
            }
        }

        public ArtikelDruckAnsicht ArtikelDruckAnsicht
        {
            get
            {
                return this.artikelDruckAnsicht;
            }
            set
            {
                this.artikelDruckAnsicht = value;
            }
        }

        public FormatPositionsTyp FormatPositionsTyp
        {
            get
            {
                return this.formatPositionsTyp;
            }
            set
            {
                this.formatPositionsTyp = value;
            }
        }

        public FormatLiniePositionsTyp FormatLiniePositionsTyp
        {
            [DebuggerStepThrough]
            get => this.formatLiniePositionsTyp;
            set => this.formatLiniePositionsTyp = value;
        }

        /// <summary>
        /// Resolved on each read from the document's positions; 0 means no main position, and
        /// setting null stores 0.
        /// </summary>
        public IPosition GaebHauptPos
        {
            get
            {
                if (this.gaebHauptPos != 0)
                {
                    return this.beleg.Positionen.GetByID(this.gaebHauptPos);
                }

                return null;
            }
            set
            {
                this.gaebHauptPos = value != null ? value.ID : 0;
            }
        }

        public SuperPosition GehörtZuSuperPosition
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        public SuperPosTagEnum SuperPosTag
        {
            get
            {
                return SuperPosTagEnum.Standard;
            }
            set
            {
            }
        }

        public bool IstSuperPosition
        {
            get
            {
                return false;
            }
        }

        public bool NichtEnthalten
        {
            get
            {
                return this.nichtEnthalten;
            }
            set
            {
                this.nichtEnthalten = value;
            }
        }

        public bool WirdGelöscht
        {
            get
            {
                return this.wirdGelöscht;
            }
        }

        public decimal OriginalMenge
        {
            get
            {
                return this.originalMenge;
            }
            set
            {
                this.originalMenge = value;
            }
        }

        public decimal TempÜberführungsMenge
        {
            get
            {
                return this.tempÜberführungsMenge;
            }
            set
            {
                this.tempÜberführungsMenge = value;
            }
        }

        public int BelegPosition
        {
            get
            {
                return this.belegPosition;
            }
            set
            {
                this.belegPosition = value;
            }
        }

        public int ID
        {
            get
            {
                return this.id;
            }
        }

        public int Index
        {
            get
            {
                return this.index;
            }
            set
            {
                this.index = value;
            }
        }

        public int TextBausteinID
        {
            get
            {
                return this.textBausteinID;
            }
            set
            {
                this.textBausteinID = value;
            }
        }

        public int VertragsPeriode
        {
            get
            {
                return -1;
            }
            set
            {
            }
        }

        public string QuellZeileABR
        {
            get
            {
                return this.quellZeileABR;
            }
            set
            {
                this.quellZeileABR = value;
            }
        }

        /// <summary>
        /// Always empty, so tender sorting places the position through GaebHauptPosNr.
        /// </summary>
        public string BelegPositionsNummerAlternativ
        {
            get
            {
                return "";
            }
            set
            {
            }
        }

        public string BelegPositionsNummerAlternativGaeb
        {
            get
            {
                return "";
            }
            set
            {
            }
        }

        public string BelegPositionsNummerAngezeigt
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// Loaded once, on first access, from the linked order text position, then kept; Laden
        /// fills it in advance when the reader already has the text.
        /// </summary>
        private string BestellungPosRtf
        {
            get
            {
                if (this.bestellungPosRtf == null)
                {
                    this.bestellungPosRtf = this.dbConn.gettext("SELECT aText FROM bestellungtextpositionen WHERE BestellungtextpositionenID=" + this.bestellungsPositionID.ToString());
                }

                return this.bestellungPosRtf;
            }
        }

        public string Bezeichnung
        {
            get
            {
                return this.bezeichnung;
            }
            set
            {
                this.bezeichnung = value;
            }
        }

        public string GaebHauptPosNr
        {
            get
            {
                return this.gaebHauptPosNr;
            }
            set
            {
                this.gaebHauptPosNr = value;
            }
        }

        public string Rtf
        {
            get
            {
                return this.rtf;
            }
            set
            {
                this.rtf = value;
            }
        }

        public string Text
        {
            get
            {
                // A line format also shows the line variant; the preview text is joined with ", "
                // only when both parts are non-empty.
                string text = this.formatPositionsTyp == null ? "" : this.formatPositionsTyp.Bezeichnung;

                // The null check comes first, so a position without a format gets an empty prefix
                // and no line variant.
                if (this.formatPositionsTyp != null && this.formatPositionsTyp == FormatPositionsTyp.Linie)
                {
                    text = text + " - " + this.formatLiniePositionsTyp.Bezeichnung;
                }

                // Example: format name "A", line variant "B" and preview "C" give "A - B, C";
                // without a format, preview "C" gives just "C".
                string vorschau = RichTextConverter.VorschauText(this.rtf);

                if (vorschau != "" && text != "")
                {
                    text += ", ";
                }

                return text + vorschau;
            }
        }
        
        public bool IsTempKumuliert
        {
            get
            {
                return this.isTempKumuliert;
            }
            set
            {
                this.isTempKumuliert = value;
            }
        }



        public bool isDruckPrioText()
        {
            // True only for the two formats Vorabinformation and Schlussbemerkung; a null format
            // gives false.
            return this.formatPositionsTyp == FormatPositionsTyp.Vorabinformation || this.formatPositionsTyp == FormatPositionsTyp.Schlussbemerkung;
        }

        public int ConstraintFremdleistungID()
        {
            // Fremdleistung- Fremdenergieposition gibt es nicht hier
            return 0;
        }

        public int ConstraintPreisanfrageFremdleistungID()
        {
            // Fremdleistung- Fremdenergieposition gibt es nicht hier
            return 0;
        }

        /// <summary>
        /// The flag is set during the delete so other code can see the position is being removed;
        /// finally clears it again even on failure.
        /// </summary>
        public void Delete()
        {
            try
            {
                // Set before the delete statement, so code reached from Remove or SetModifiedExt
                // already sees the position as being deleted.
                this.wirdGelöscht = true;
                // If this statement raises the constraint exception, Remove is never reached, so
                // the position stays in the document's list.
                this.dbConn.nonquery("DELETE FROM einkauftextpositionen WHERE EinkaufTextPositionenID=" + this.ID.ToString());
                this.beleg.Positionen.Remove(this);
                this.beleg.SetModifiedExt();
            }
            catch (ZephirConstraintException)
            {
                // Only the constraint exception is translated into a message; any other exception
                // passes through unchanged after the finally block.
                throw new ApplicationException(Sprachtools.Translate("Die Position konnte nicht gelöscht werden da sie bereits in einem Folgebeleg verwendet wird."));
            }
            finally
            {
                this.wirdGelöscht = false;
            }
        }

        private void Laden(IDataReaderEx RD)
        {
            this.belegPosition = RD.GetInt32("BelegPosition");
            this.bezeichnung = RD.GetString("aBezeichnung");
            // Laden sets only these fields and the two text fields; id, beleg, the main position
            // link and the temporary values keep their current values.
            this.formatPositionsTyp = FormatPositionsTyp.GetByID(RD.GetInt32("eFormatPositionsTyp"));
            // The line variant is read only for line formats; anything else gets BreiteMittel.
            this.formatLiniePositionsTyp = this.formatPositionsTyp == FormatPositionsTyp.Linie ? FormatLiniePositionsTyp.GetByID(RD.GetNullsafeInt("eFormatLiniePositionsTyp", 0)) : FormatLiniePositionsTyp.BreiteMittel;
            // The stored integer is cast straight to the enum without a range check.
            this.artikelDruckAnsicht = (ArtikelDruckAnsicht)RD.GetInt32("xDruckansicht");
            // If the reader has no aBestellungPosText column or it is null, the position's own
            // text is used; otherwise the order text is both shown and remembered as the
            // comparison base.
            if (RD.TryGetOrdinal("aBestellungPosText") == -1 || RD.IsDBNull("aBestellungPosText"))
            {
                this.rtf = RD.GetString("aText");
                // Clearing the field makes the next Save fetch the order text through
                // BestellungPosRtf before comparing.
                this.bestellungPosRtf = null;
            }
            else
            {
                this.rtf = RD.GetString("aBestellungPosText");
                // Sharing the same string makes Save find the texts equal and write null as long
                // as the text is not edited.
                this.bestellungPosRtf = this.rtf;
            }
        }

        /// <summary>
        /// Only a new position is deleted; existing ones stay unchanged.
        /// </summary>
        public void Reject()
        {
            if (this.isnew)
            {
                this.Delete();
            };
        }

        public void Save()
        {
            string newRtf;

            // Text that matches the order text after ClearRtf is stored as null, so the position
            // keeps following the order text.
            if (RichTextConverter.ClearRtf(this.rtf) == RichTextConverter.ClearRtf(this.BestellungPosRtf))
            {
                // Example: with order text loaded as "X" and rtf still "X", aText is written as
                // null; after editing rtf to "Y", "Y" is stored.
                newRtf = null;
            }
            else
            {
                newRtf = this.Rtf;
            }

            // Non-line formats store null for the line variant, so a stale variant from an earlier
            // line format is not kept.
            bool isLinie = this.formatPositionsTyp == FormatPositionsTyp.Linie;

            // The document is flagged modified only when the update reports at least one affected
            // row.
            if (this.dbConn.UpdateValues("einkauftextpositionen",
                "EinkaufTextPositionenID=" + this.id.ToString(),
                new Parameter("aText", newRtf),
                new Parameter("aBezeichnung", this.bezeichnung),
                new Parameter("eFormatPositionsTyp", this.formatPositionsTyp),
                new Parameter("eFormatLiniePositionsTyp", isLinie ? this.formatLiniePositionsTyp : null),
                new Parameter("xDruckansicht", this.artikelDruckAnsicht),
                new Parameter("BelegPosition", this.belegPosition)
                ) > 0)
            {
                this.beleg.SetModifiedExt();
            }

            // Cleared even when no row was updated, so a Reject after Save no longer deletes the
            // position.
            this.isnew = false;
        }

        public void SetPosition()
        {
            // The overload without arguments always flags the document as modified when the row
            // changes.
            this.SetPosition(true);
        }

        public void SetPosition(bool BelegversionErhöhen)
        {
            // The non-short-circuit & still runs the update when BelegversionErhöhen is false;
            // only the SetModifiedExt call depends on both the affected rows and the flag.
            if (this.dbConn.UpdateValues("einkauftextpositionen",
                "EinkaufTextPositionenID=" + this.ID.ToString(),
                new Parameter("BelegPosition", this.belegPosition)
                ) > 0 & BelegversionErhöhen)
            {
                this.beleg.SetModifiedExt();
            }
        }

        public void Sync_mit_BelegController(IDataReaderEx RD)
        {
            // Reloads format, text and position number from the new row; the id and document
            // reference stay as they are.
            this.Laden(RD);
        }
    }
}
