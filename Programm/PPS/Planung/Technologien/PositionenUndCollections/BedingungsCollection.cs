using System;
using System.Collections;
using DatabaseLibrary;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using System.Collections.Generic;

namespace PPS.Planung.Technologien.PositionenUndCollections
{
    /// <summary>
    /// Die Klasse BedingungCollection verwaltet die BedingungPositionen.
    /// </summary>
    public class BedingungCollection
	{
		#region data members

        /// <summary>
        /// Datenstrukturklasse für die BedingungPositionen,
        /// in der ZephirDatatable table werden diese geladen.
        /// </summary>
        private ZephirDataTable table;

        /// <summary>
        /// Die aktuelle TechnologiePosition zu den Abhängigkeiten
        /// Die einzelne Abhängigkeit.
        /// </summary>
        private TechnologiePosition aktTechPosition;

        #endregion	
        
		#region properties

        /// <summary>
		/// Die Eigenschaft Count gibt die Anzahl der geladenen Bedingungspositionen zurück.
		/// </summary>
		public int Count
		{
			get
			{
                return this.table.RowCount;
			}
		}

        /// <summary>
        /// Die Eigenschaft Table gibt die ZephirDataTable mit dem auslesen und schreiben der BedingungPosition Daten zurück.
        /// </summary>
        public ZephirDataTable Table
        {
            get { return this.table; }
        }

        private User user = User.Current;
        private DbConnection dbConn = DbConnection.Current;

        #endregion

        #region Constructors

        /// <summary>
        /// Konstruktor für die Bedingungspositionen.
        /// </summary>
        /// <param name="aktTechPosition">Die aktuelle TechnologiePosition (üblicherweise der Arbeitsgang).</param>
        public BedingungCollection(TechnologiePosition aktTechPosition)
        {
            // The condition set belongs to this work step; it is used as aktpositionid when
            // loading and saving.
            this.aktTechPosition = aktTechPosition;

            // SQL-Abfrage
            string sql = "SELECT tb.TPBedienungID, tb.AktPositionID, tb.PositionID, tb.BedienungWert, tb.BedienungWertWE, tb.UebergabeMenge, " +
                "tb.UebergabeMengeWE, tb.MaxTransport, tb.MaxTransportWE, tb.eBedienungsTyp, ag.aBezeichnung as Bezeichnung, tp.PosNummer " +
                "FROM techpositionbedienung tb LEFT JOIN techposition tp ON tb.PositionID = tp.positionid " +
                "JOIN arbeitsgang ag ON ag.arbeitsgangID = tp.komponentID WHERE tb.aktpositionid = " + aktTechPosition.PosID.ToString();

            // ColumnDescriptor für die Objektspalte wird erstellt.
            ColumnDescriptor cd = new ColumnDescriptor("object");
            // ZephirDataTable mit ausgängen DatenBank tabelle techpositionbedienung wird erstellt und mit eine SQL-Abfrage ergänzt.
            this.table = new ZephirDataTable(DbConnection.Current, "techpositionbedienung", sql, new ColumnDescriptor[] { cd }, new string[] { "TPBedienungID" });
            // Work step number and name come from joins and are marked as helper fields, so they
            // are shown but not written back.
            Table.SetHilfsfelder(new string[] { "PosNummer", "Bezeichnung" });


            // The key TPBedienungID is generated on insert, so added rows need no id.
            this.table.AutoInc = true;
        }
        #endregion

        #region methods

        /// <summary>
        /// Die Methode lädt die Bedienungspositionen der aktuellen TechnologiePosition neu aus der Datenbank.
        /// </summary>
        public void ReLoad()
        {
            // SQL-Abfrage
            string sql = "SELECT tb.TPBedienungID, tb.AktPositionID, tb.PositionID, tb.BedienungWert, tb.BedienungWertWE, tb.UebergabeMenge, " +
                "tb.UebergabeMengeWE, tb.MaxTransport, tb.MaxTransportWE, tb.eBedienungsTyp, ag.aBezeichnung as Bezeichnung, tp.PosNummer " +
                "FROM techpositionbedienung tb LEFT JOIN techposition tp ON tb.PositionID = tp.positionid " +
                "JOIN arbeitsgang ag ON ag.arbeitsgangID = tp.komponentID WHERE tb.aktpositionid = " + aktTechPosition.PosID.ToString();

            // ColumnDescriptor für die Objektspalte wird erstellt.
            ColumnDescriptor cd = new ColumnDescriptor("object");
            // ZephirDataTable mit ausgängen DatenBank tabelle techpositionbedienung wird erstellt und mit eine SQL-Abfrage ergänzt.
            this.table = new ZephirDataTable(DbConnection.Current, "techpositionbedienung", sql, new ColumnDescriptor[] { cd }, new string[] { "TPBedienungID" });
            Table.SetHilfsfelder(new string[] { "PosNummer", "Bezeichnung" });
            this.table.AutoInc = true;
        }

        /// <summary>
        /// Kopiert die Bedienungen der als Argument übergebenen Bedienung.
        /// </summary>
        /// <param name="aktbc">Die zu kopierenden Positionen.</param>
        public void Copy(BedingungCollection aktbc)
        {
            // Rows are appended as new ones, so the copies get fresh keys and keep the source work
            // step ids.
            foreach (BedingungPosition bp in aktbc)
            {
                this.AddVirtual(bp);
            }
        }

        #region VirUpDown

        /// <summary>
        /// Die Methode aktuallisiert eine Bedienungsposition.
        /// </summary>
        /// <param name="bp"></param>
        public void UpdateVirtual(BedingungPosition bp)
        {
            if (bp == null) return;

            bp.Row["PositionID"] = bp.PositionID;
            bp.Row["Bezeichnung"] = bp.Bezeichnung;
            bp.Row["PosNummer"] = bp.PosNummer;
            bp.Row["eBedienungsTyp"] = bp.BedingungsTyp.ID;
            // The value column is only written for percent-complete conditions; for other types an
            // earlier value stays in the row.
            if (bp.BedingungsTyp == BedingungsTyp.ProzentFertig)
            {
                bp.Row["BedienungWert"] = bp.BedingungswertProzent;
            }
            // Quantity and its unit are written together, and left untouched when absent.
            if (bp.Übergabemenge != null)
            {
                bp.Row["UebergabeMenge"] = bp.Übergabemenge.Wert;
                bp.Row["UebergabeMengeWE"] = bp.Übergabemenge.AktEinheit.ID;
            }
            if (bp.MaxTransport != null)
            {
                bp.Row["MaxTransport"] = bp.MaxTransport.Wert;
                bp.Row["MaxTransportWE"] = bp.MaxTransport.AktEinheit.ID;
            }
        }

        /// <summary>
		/// Fügt der Collection eine Position virtuell hinzu.
		/// </summary>
		/// <param name="bp">Die hinzuzufügende Position</param>
        public void AddVirtual(BedingungPosition bp)
        {
            try
            {
                DbConnection.Current.BeginTransaction_OBSOLETE();

                // Eine neue Zeile wird an die ZDT angehangen
                ZephirDataRow row = this.table.AddDataRow();
                row["PositionID"] = bp.PositionID;
                row["Bezeichnung"] = bp.Bezeichnung;
                row["PosNummer"] = bp.PosNummer;
                row["eBedienungsTyp"] = bp.BedingungsTyp.ID;
                if (bp.BedingungsTyp == BedingungsTyp.ProzentFertig)
                {
                    row["BedienungWert"] = bp.BedingungswertProzent;
                }
                if (bp.Übergabemenge != null)
                {
                    row["UebergabeMenge"] = bp.Übergabemenge.Wert;
                    row["UebergabeMengeWE"] = bp.Übergabemenge.AktEinheit.ID;
                }
                if (bp.MaxTransport != null)
                {
                    row["MaxTransport"] = bp.MaxTransport.Wert;
                    row["MaxTransportWE"] = bp.MaxTransport.AktEinheit.ID;
                }
                bp.Row = row;

                // Stores the position in the object column so the row and its object refer to each
                // other.
                bp.Row[bp.Row.ObjektIndex] = bp;

                DbConnection.Current.Commit_OBSOLETE();
            }
            catch (Exception e)
            {
                DbConnection.Current.Rollback_OBSOLETE();

                throw new ApplicationException(Sprachtools.Translate("Fehler beim Speichern der Position aufgetreten!"), e);
            }
        }

        /// <summary>
        /// Die Methode schreibt die Bedienungspositionen in die Datenbank.
        /// </summary>
        /// <param name="posIDsTable"></param>
        public void SaveVirtual(Hashtable posIDsTable, bool fuerAuftrag)
        {
            // For an order copy, referenced work step ids are mapped to the new ids through
            // posIDsTable; an id missing from the table becomes null.
            if (fuerAuftrag)
            {
                // Position und Aggregatzustände VOR dem Update bearbeiten
                foreach (ZephirDataRow row in this.table)
                {
                    // Every row is assigned to the current work step before writing, because
                    // copied rows still point to the source.
                    row["AktPositionID"] = aktTechPosition.PosID;
                    if (posIDsTable != null)
                    {
                        row["PositionID"] = posIDsTable[row["PositionID"]];
                    }
                }

                this.table.Update();
            }
            else
            {
                foreach (ZephirDataRow row in this.table)
                {
                    row["AktPositionID"] = aktTechPosition.PosID;
                }

                this.table.Update(true);
            }
        }

		/// <summary>
		/// Dient zur Aktualisierung der Technologie
		/// </summary>
		public void Update()
		{

            // The table is written once per position; with no positions nothing is written.
            foreach (BedingungPosition bp in this)
            {
                bp.WriteData();
                Table.Update();
            }
		}

        /// <summary>
        /// Die Methode entfernt eine vorhandene Bedienungsposition von der ZephirDataTable.
        /// </summary>
        /// <param name="bp">
        /// Die zu löschende Bedienungsposition.
        /// </param>
        public void RemoveVirtual(BedingungPosition bp)
        {
            try
            {
                this.table.DeleteRow(bp.Row.Cursor);
            }
            catch (ApplicationException)
            {
                throw;
            }
        }

        #endregion

        /// <summary>
        /// GetEnumerator gibt ein BedingungEnumator-Objekt zurück.
        /// </summary>
        /// <returns></returns>
        public IEnumerator GetEnumerator()
        {
            return new BedingungEnumerator(this.table);
        }

		#endregion

        /// <summary>
        /// Der Index zeigt auf den Datensatz einer Bedingungsposition.
        /// </summary>
        public BedingungPosition this [int index]
		{
			get
			{
				if (index < 0 || index > this.Count - 1 )
				{
					throw new IndexOutOfRangeException(Sprachtools.Translate("Der Index lag außerhalb des gültigen Bereichs"));
				}
                // Moves the table cursor, so indexing changes the current row seen by other users
                // of the table.
                this.table.MoveTo(index);
                return new BedingungPosition(table.CurrentDataRow);
			}
        }
    }



    /// <summary>
    /// Die Klasse BedingungEnumerator überschreibt die Enumeratoreigenschaften für den Zugriff auf die Collection BedingungCollection.
    /// </summary>
    public class BedingungEnumerator : ZDT_Enumerator
    {
        /// <summary>
        /// Konstruktor für den BedingungEnumerator. 
        /// </summary>
        /// <param name="zdt">Die Datatable mit den BedingungPositionen.</param>
        public BedingungEnumerator(ZephirDataTable zdt) :
            base(zdt)
        { }

        /// <summary>
        /// Überschriebene Eigenschaft für den Zugriff auf den aktuellen Iterator (Zeilen Cursor der Datatable).
        /// </summary>
        public override object Current
        {
            get
            {
                // Each access wraps the row in a new object, so two reads of the same row give
                // distinct instances.
                return new BedingungPosition((ZephirDataRow)base.Current);
            }
        } // public object Current


    } // public class BedingungEnumerator : ZDT_Enumerator
}
