/*
 * A lockable database record for a designer mask that owns a list of DesignerDefinierteFeld rows.
 * Loading reads the mask row and then its fields by MaskenID. Saving deletes every field row of
 * this mask, inserts fresh copies and reloads them. Deleting also removes the category link in
 * ArtikelKategorieNummernkreis and the laufendenummern entry for its number range once nothing
 * else refers to them. A missing aNummernkreis column reads as empty, and a blank number range is
 * saved as null.
 */
using System.Collections.Generic;
using System.Linq;

namespace Daten.Customizing.Designer
{
    using System;
    using System.Data;
    using System.Collections.Generic;
    using DatabaseLibrary;
    using DatabaseLibrary.Base;
    using WindowsControlLibrary.Base.Helper;
    using WindowsControlLibrary.Globalization;

    public class DesignerDefinierteMaske : LockableDatensatz
    {
        private string bezeichnung;
        private int? kategorienID;
        private string nummernkreis;
        private bool aktiv;
        private int tabPosition;
        private List<DesignerDefinierteFeld> felder;

        public static TableDefinition<DesignerDefinierteMaske> Definition { get; } = new TableDefinition<DesignerDefinierteMaske>("DesignerDefinierteMaske", "MaskenID", (id, load) => new DesignerDefinierteMaske(id, load), Sprachtools.Translate("Designer definierte Maske"));

        /// <summary>
        /// A new mask starts inactive on tab position 1 with a translated default name; Felder
        /// stays null until assigned.
        /// </summary>
        public DesignerDefinierteMaske() : base()
        {
            this.bezeichnung = Sprachtools.Translate("Neue Maske");
            this.aktiv = false;
            this.tabPosition = 1;
        }

        /// <summary>
        /// The base is told not to load. With Load set, the override below runs, which reads the
        /// row and also fills Felder.
        /// </summary>
        public DesignerDefinierteMaske(int ID, bool Load = true) : base(ID, false)
        {
            if(Load)
            {
                this.Load();
            }
        }

        public string Bezeichnung
        {
            get => bezeichnung;
            set => bezeichnung = value;
        }

        public int? KategorienID
        {
            get => kategorienID;
            set => kategorienID = value;
        }

        public string Nummernkreis
        {
            get => nummernkreis;
            set => nummernkreis = value;
        }

        public bool Aktiv
        {
            get => aktiv;
            set => aktiv = value;
        }

        public int TabPosition
        {
            get => tabPosition;
            set => tabPosition = value;
        }

        public List<DesignerDefinierteFeld> Felder
        {
            get => felder;
            // Assigning null stores an empty list, so Felder is never null after any assignment.
            set => felder = value ?? new List<DesignerDefinierteFeld>();
        }

        public override TableDefinition TableDefinition => Definition;

        /// <summary>
        /// Builds a new mask with copies of the name, category, number range, active flag and every
        /// field; a null Felder becomes an empty list through the setter.
        /// </summary>
        public DesignerDefinierteMaske CreateCopy()
        {
            return new DesignerDefinierteMaske()
            {
                bezeichnung = this.bezeichnung,
                kategorienID = this.kategorienID,
                nummernkreis = this.nummernkreis,
                aktiv = this.aktiv,
                Felder = Felder?.Select(s => s.CreateCopy()).ToList()
            };
        }

        protected override void Load()
        {
            base.Load();
            // Fields are fetched only after base.Load has read the row, using its ID.
            Felder = DesignerDefinierteFeld.LoadByMaskenID(ID);
        }

        protected override void DeletePost()
        {
            base.DeletePost();

            // Runs after the base deletion. The category link for this number range is removed
            // only when no DesignerDefinierteMaske row with the same category and number range is
            // left.
            if(KategorienID != null && !string.IsNullOrWhiteSpace(Nummernkreis))
            {
                object KehrtNr = dbConn.getScalar("SELECT ArtikelKategorieNummernkreisID FROM ArtikelKategorieNummernkreis WHERE KategorienID=" + KategorienID.Value.ToString() + " AND aLaufendeNummerBez=" + DbTools.ValueToDBValue(Nummernkreis));
                object MaskenID = dbConn.getScalar("SELECT MaskenID FROM DesignerDefinierteMaske WHERE KategorienID=" + KategorienID.Value.ToString() + " AND aNummernkreis=" + DbTools.ValueToDBValue(Nummernkreis));

                if(KehrtNr != null && MaskenID == null)
                {
                    dbConn.DeleteMultipleRows("ArtikelKategorieNummernkreis", "KategorienID=" + KategorienID.Value.ToString() + " AND aLaufendeNummerBez=" + DbTools.ValueToDBValue(Nummernkreis));
                }
            }

            // Next, the number range itself is removed from laufendenummern unless it is the
            // Artikelnummer type or is still referenced by a category link or a mask. Because this
            // check follows the block above, a link deleted there no longer keeps the range alive.
            if(!string.IsNullOrWhiteSpace(Nummernkreis) && Nummernkreis != WindowsControlLibrary.LaufendeNummern.NummerTyp.Artikelnummer.ToString())
            {
                object KehrtNr2 = dbConn.getScalar("SELECT ArtikelKategorieNummernkreisID FROM ArtikelKategorieNummernkreis WHERE aLaufendeNummerBez=" + DbTools.ValueToDBValue(this.Nummernkreis));
                object MaskenID = dbConn.getScalar("SELECT MaskenID FROM DesignerDefinierteMaske WHERE aNummernkreis=" + DbTools.ValueToDBValue(this.Nummernkreis));


                if(KehrtNr2 == null && MaskenID == null)
                {
                    dbConn.DeleteMultipleRows("laufendenummern", "aBez=" + DbTools.ValueToDBValue(this.Nummernkreis));
                }
            }
        }

        protected override void SavePost(bool OnlyIfModified)
        {
            // Every stored field of this mask is removed first, so fields dropped from Felder
            // disappear from the table and the rest are written anew.
            dbConn.DeleteMultipleRows("DesignerDefinierteFeld", "MaskenID=" + this.ID.ToString());
            foreach(DesignerDefinierteFeld Feld in this.Felder ?? new List<DesignerDefinierteFeld>())
            {
                // Copies are saved instead of the list items, so the items themselves stay
                // unchanged; each copy gets this mask's ID as its MaskenID.
                DesignerDefinierteFeld FeldCopy = Feld.CreateCopy();
                FeldCopy.MaskenID = this.ID;
                FeldCopy.Save();
            }
            // Felder is replaced by the records read back from the table.
            Felder = DesignerDefinierteFeld.LoadByMaskenID(ID);
        }
        protected override void LoadFieldsRaw(IDataReaderEx RD)
        {
            bezeichnung = RD.GetString("Bezeichnung");
            kategorienID = RD.GetNullableInt("KategorienID");

            // aNummernkreis may be absent from the result set; TryGetOrdinal then returns a
            // negative index and the number range reads as empty.
            int idxNummernkreis = RD.TryGetOrdinal("aNummernkreis");
            nummernkreis = idxNummernkreis >= 0 ? RD.GetNullsafeString(idxNummernkreis) : string.Empty;

            aktiv = RD.GetBoolean("bAktiv");
            tabPosition = RD.GetInt32("TabPosition");
        }

        protected override Parameter[] GetSaveParameter()
        {
            // Blank number ranges are stored as null and others trimmed, so both "" and "  " save
            // as null.
            return new Parameter[]
            {
    new Parameter("Bezeichnung", bezeichnung),
    new Parameter("KategorienID", kategorienID),
    new Parameter("aNummernkreis", string.IsNullOrWhiteSpace(nummernkreis) ? null : nummernkreis.Trim()),
    new Parameter("bAktiv", aktiv),
    new Parameter("TabPosition", tabPosition)
            };
        }
    }
}
