/*
 * Loads the numbered, component-bound positions of one technology into a ZephirDataTable and hands
 * them out as TechnologiePosition objects, by index, by ID or through PositionEnumerator. Remove
 * and UpdateSinglePosition each run inside one database transaction: they write the position's
 * child collections, its table row and history entries, then commit or roll back. After a save,
 * the table is replaced by the one a fresh collection loads, so the view reflects the database
 * again. TechPosComparer and Vergleiche both order positions by ascending PositionsNummer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using WindowsControlLibrary.Interfaces;

using DatabaseLibrary;
using PPS.Planung.Arbeitsgänge;
using PPS.Planung.Technologien.Logging;
using PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung;
using WindowsControlLibrary.Globalization;
using History = PPS.Planung.Technologien.Logging.History;

namespace PPS.Planung.Technologien.PositionenUndCollections
{
	/// <summary>
	/// Collection für die Technologiepositionen eines Arbeitsangs.
	/// </summary>
	public class TechnologiepositionCollection
	{
		#region Membervariablen
		/// <summary>
		/// Taken from the static Current instances when the collection is constructed.
		/// </summary>
		private WindowsControlLibrary.Benutzerverwaltung.User user = WindowsControlLibrary.Benutzerverwaltung.User.Current;
		private DatabaseLibrary.DbConnection dbConn = DatabaseLibrary.DbConnection.Current;
		private DatabaseLibrary.ZephirDataTable table;
		private Technologie aktTechnologie;
		/// <summary>
		/// Cached column index of "PosNummer"; -1 means not yet found.
		/// </summary>
		private int sortindexCol = -1;


		/// <summary>
		/// Both dictionaries start empty in the constructor and are only exposed here for callers
		/// to fill.
		/// </summary>
		public Dictionary<BedingungPosition, BedingungPosition> BedingungIDsTable;
		/// <summary>
		/// Hält die Zuordnung: Quell-TechPositions-ID zu Ziel-TechPositions-ID
		/// benötigt, um FL bei einer Eventuellen nachgelagerten Änderung aus der
		/// Quelltechnologie nehmen zu können
		/// </summary>
		public Dictionary<int, int> TechPosIDCopyTable;
		#endregion Membervariablen

		#region Öffentliche Eigenschaften

		/// <summary>
		/// Gibt die Anzahl der TechPosition-Datensätze in der Collection zurück
		/// </summary>
		public int Count
		{
			get { return table.RowCount; }
		}

		/// <summary>
		/// Gibt die zugrunde liegende Datenbanktabelle zurück
		/// </summary>
		public ZephirDataTable Table
		{
			get { return table; }
		}

		public int SortIndexColumn
		{
			get
			{
				// Once found, the index is cached; if no "PosNummer" column exists the cache stays
				// -1 and the columns are scanned again on every call.
				if (sortindexCol > -1)
					return sortindexCol;
				if (table != null)
				{
					int i = 0;

					foreach (ColumnDescriptor cd in table.Columns)
					{
						if (cd.Name == "PosNummer")
						{
							sortindexCol = i;
							break;
						}
						i++;
					}
					return sortindexCol;
				}
				return -1;
			}
		}

		#endregion Öffentliche Eigenschaften

		#region Konstruktor

		/// <summary>
		/// Erzeugt eine TechnologiepositionCollection.
		/// </summary>
		/// <param name="aktTech">Technologie-Objekt.</param>
		public TechnologiepositionCollection(Technologie aktTech)
		{
			aktTechnologie = aktTech;
			// Extra column appended to the query columns, in which each row can carry its object.
			ColumnDescriptor agColumn = new ColumnDescriptor("object");
			TechPosIDCopyTable = new Dictionary<int, int>();
			BedingungIDsTable = new Dictionary<BedingungPosition, BedingungPosition>();

			// Only rows with a component and a non-zero PosNummer are loaded, sorted by PosNummer,
			// so index 0 is the lowest position number.
			string sql = "SELECT te.textID, te.aLangtext, te.aKurztext, " +
										"tp.PositionID, tp.TechnologieID, tp.PosNummer, tp.fpMengeFix, tp.fpMengeVar, tp.fpBenoetigteMenge, " +
										"tp.Bemerkung, tp.bCanEigen, tp.bCanFremd, tp.bKalkSperre, tp.KomponentID," +
										"ag.fpBearbeitungmenge AS AGBearbeitungsmenge, ag.fpBearbeitungmengeWE AS AGBearbeitungsmengeWE, tp.xUeberfuehrungsflag, tp.eOptional " +
										"FROM TechPosition tp " +
											"LEFT JOIN Arbeitsgang ag ON tp.KomponentID = ag.ArbeitsgangID " +
											"LEFT JOIN TechPosText te ON tp.PositionId = te.PositionID " +
											"LEFT JOIN Eigenleistung e ON ag.ArbeitsgangID = e.ArbeitsgangID " +

										"WHERE tp.TechnologieID = " + aktTech.ID.ToString() + " AND tp.KomponentID IS NOT NULL AND PosNummer IS NOT NULL AND PosNummer != 0 ORDER BY tp.PosNummer";
			table = new ZephirDataTable(DbConnection.Current, "TechPosition", sql, new ColumnDescriptor[] { agColumn }, new string[] { "PositionID" });
			// Marks the columns that come from the joined tables (Arbeitsgang, TechPosText) as
			// helper fields of the TechPosition table.
			Table.SetHilfsfelder(new string[] { "AGBearbeitungsmenge", "AGBearbeitungsmengeWE", "aLangtext", "aKurztext", "TextID" });
			table.AutoInc = true;
		}

		#endregion Konstruktor

		#region Methoden

		#region IEnumerator Member

		/// <summary>
		/// Gibt einen Enumerator für die Collection zurück.
		/// </summary>
		/// <returns>Enumeratorobjekt.</returns>
		public System.Collections.IEnumerator GetEnumerator()
		{
			// Each step wraps the current row in a new TechnologiePosition bound to this
			// technology.
			return new PositionEnumerator(table, aktTechnologie);
		}
		#endregion

		#region Eigenschaften
		/// <summary>
		/// Gibt die TechnologiePosition für den entsprechenden Index zurück
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public TechnologiePosition this[int index]
		{
			get
			{
				// Valid indices run from 0 to Count - 1; with Count 3, index 3 throws.
				if (index < 0 || index > this.Count - 1)
					throw new IndexOutOfRangeException(Sprachtools.Translate("Der Index lag außerhalb des gültigen Bereichs"));
				// Moves the table's current row as a side effect, and each call builds a new
				// TechnologiePosition object, so two reads of one index give two distinct objects.
				table.MoveTo(index);
				return new TechnologiePosition(table.CurrentDataRow, aktTechnologie);
			}
		}
		/// <summary>
		/// gibt zur einer bestimmten Position-ID die Position zurück
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public TechnologiePosition PositionByID(int id)
		{
			// Linear scan through the enumerator; returns the first match, or null when no
			// position has this ID.
			foreach (TechnologiePosition tP in this)
				if (tP.PosID == id)
					return tP;
			return null;

		}
		#endregion eigenschaften

		#region CUD

		/// <summary>
		/// Löschen einer Technologieposition.
		/// </summary>
		/// <param name="techPos">Technologieposition.</param>
		public void Remove(TechnologiePosition techPos)
		{
			try
			{
				// A position without a row returns before the transaction starts, so nothing has
				// to be rolled back.
				if (techPos.Row == null) return;
				DbConnection.Current.BeginTransaction_OBSOLETE();

				int x = 0;

				// x is never raised, so every pass takes the front entry; the loop ends only when
				// Remove lowers Count to zero.
				while (x < techPos.BaugruppenCollection.Count)
				{
					BaugruppenPosition bP = techPos.BaugruppenCollection[x];
					techPos.BaugruppenCollection.Remove(bP, false);
				}
				// The emptied child collections are written before the position row is deleted.
				techPos.BaugruppenCollection.Update(techPos.PosID, false);

				x = 0;
				while (x < techPos.MaterialCollection.Count)
				{
					MaterialPosition mP = techPos.MaterialCollection[x];
					techPos.MaterialCollection.Remove(mP, false);
				}
				techPos.MaterialCollection.Update(techPos.PosID);

				if (techPos.ID > 0)
				{
					// Only positions already stored (ID > 0) have a row to delete; for these the
					// deletion is written immediately.
					if (table.Locate("positionid", techPos.ID.ToString()))
					{
						table.DeleteRow();
						table.Update(true);
					}
				}

				if (techPos.Arbeitsgang != null)
				{
					techPos.Arbeitsgang.LeaveEditmode();
					techPos.Arbeitsgang.Delete();

					string sPosnr;
					// If the technology is embedded in a parent technology, the entry goes into
					// the parent's history with the position path in sPosnr; otherwise it goes
					// into this technology's history.
					Technologie tech = aktTechnologie.GetParentTech(out sPosnr);
					if (tech == null)
						tech = aktTechnologie;
					
					if (tech.ID == aktTechnologie.ID) {
						History.SaveLogInfo( Sprachtools.Translate("Technologieposition {0} , Bez.: {1} wurde entfernt.", techPos.PositionsNummer, techPos.Arbeitsgang.Bezeichnung), aktTechnologie, HistoryTables.Technologie);
					} else {
						History.SaveLogInfo( Sprachtools.Translate("Technologieposition {0}/Tech:{1}/AG:{2} wurde entfernt.", sPosnr ,aktTechnologie.Nummer, techPos.Arbeitsgang.Nummer), tech, HistoryTables.Technologie);
					}
				}
				// Reload the table from the database so it no longer holds the deleted row.
				table = new TechnologiepositionCollection(aktTechnologie).Table;
				DbConnection.Current.Commit_OBSOLETE();
			}
			catch (Exception ex)
			{
				DbConnection.Current.Rollback_OBSOLETE();
				// Any failure rolls back the whole removal; only the message of the original
				// exception is passed on.
				throw new ApplicationException(ex.Message);
			}
		}

		/// <summary>
		/// Alle Datensätze aktualisieren.
		/// </summary>
		public void Update()
		{
			// Writes all pending row changes, then reloads the table.
			Table.Update(true);
			table = new TechnologiepositionCollection(aktTechnologie).Table;
		}

		/// <summary>
		/// Eine einzelne Position mit dem Informationsdialog updaten
		/// </summary>
		public void UpdateSinglePosition(TechnologiePosition tPos, bool reload)
		{
            // Stays true unless this method switches the technology into edit mode itself; false
            // then means LeaveEditmode must be called afterwards, including in the catch block.
            bool musEditmodusVerlassenWerden = true; //soll der Technlogie-aktive-datensatzklasse mitteilen, ob der Mod.-modus verlassen werden soll, oder ob man schon vorher schon drin war
            try
            {
				dbConn.BeginTransaction_OBSOLETE();
				#region Logging

				// Captured before saving, because IsNew is reset to false at the end.
				bool bNew = tPos.IsNew;
				ArrayList lstTextstücke = new ArrayList();
				if (bNew == false)
				{
					string sText = "";
					// For an existing position, each modified field adds a short label ending in
					// ", " to a running text. Once the text exceeds 60 characters it is stored
					// without its trailing ", " and a new piece begins. Each stored piece later
					// becomes its own history entry. Example: a running text of 62 characters is
					// stored as 60 characters and then emptied.
					if (tPos.IsModMengeFix || tPos.IsModMengeVar)
						sText += Sprachtools.Translate("Anz. Arbeitsgänge, ");
					if ((tPos.IsModIsOptional && (tPos.IsOptional == true)))
						sText += Sprachtools.Translate("AG optional, ");
					if ((tPos.IsModIsOptional && (tPos.IsOptional == false)))
						sText += Sprachtools.Translate("AG nicht opt., ");
					if (sText.Length > 60)
					{
						lstTextstücke.Add(sText.Substring(0, sText.Length - 2));
						sText = "";
					}

					if (tPos.IsModBeschreibungRTF)
						sText += Sprachtools.Translate("Bemerkung, ");
					if (sText.Length > 60)
					{
						lstTextstücke.Add(sText.Substring(0, sText.Length - 2));
						sText = "";
					}

					if (tPos.IsModBenötigteMenge)
						sText += Sprachtools.Translate("benötigte Menge, ");
					if (sText.Length > 60)
					{
						lstTextstücke.Add(sText.Substring(0, sText.Length - 2));
						sText = "";
					}

					if (tPos.IsModCanEigenleistung && (tPos.CanEigenleistung == true))
						sText += Sprachtools.Translate("+ EL, ");
					if (sText.Length > 60)
					{
						lstTextstücke.Add(sText.Substring(0, sText.Length - 2));
						sText = "";
					}

					if (tPos.IsModCanEigenleistung && (tPos.CanEigenleistung == false))
						sText += Sprachtools.Translate("- EL, ");
					if (sText.Length > 60)
					{
						lstTextstücke.Add(sText.Substring(0, sText.Length - 2));
						sText = "";
					}

					if (tPos.IsModCanFremdleistung && (tPos.CanFremdleistung == true))
						sText += Sprachtools.Translate("+ FL, ");
					if (sText.Length > 60)
					{
						lstTextstücke.Add(sText.Substring(0, sText.Length - 2));
						sText = "";
					}

					if (tPos.IsModCanFremdleistung && (tPos.CanFremdleistung == false))
						sText += Sprachtools.Translate("- FL, ");
					if (sText.Length > 60)
					{
						lstTextstücke.Add(sText.Substring(0, sText.Length - 2));
						sText = "";
					}

					if (tPos.IsModKalkulationssperre && (tPos.Kalkulationssperre == true))
						sText += Sprachtools.Translate("+ Kalk.-sperre, ");
					if (sText.Length > 60)
					{
						lstTextstücke.Add(sText.Substring(0, sText.Length - 2));
						sText = "";
					}

					if (tPos.IsModKalkulationssperre && (tPos.Kalkulationssperre == false))
						sText += Sprachtools.Translate("- Kalk.-sperre, ");
					if (sText.Length > 60)
					{
						lstTextstücke.Add(sText.Substring(0, sText.Length - 2));
						sText = "";
					}

					if (tPos.IsModFremdleistung)
						sText += Sprachtools.Translate("Fremdleistung, ");
					if (sText.Length > 60)
					{
						lstTextstücke.Add(sText.Substring(0, sText.Length - 2));
						sText = "";
					}

					if (tPos.IsModArbeitsgang)
						sText += Sprachtools.Translate("Arbeitsgang, ");
					if (sText.Length > 60)
					{
						lstTextstücke.Add(sText.Substring(0, sText.Length - 2));
						sText = "";
					}

					if (tPos.IsModBearbeitungsmenge)
						sText += Sprachtools.Translate("Bearbeitungsmenge, ");
					if (sText.Length > 60)
					{
						lstTextstücke.Add(sText.Substring(0, sText.Length - 2));
						sText = "";
					}

					if (tPos.IsModZeitobjekt)
						sText += Sprachtools.Translate("Zeit, ");
					if (sText.Length > 60)
					{
						lstTextstücke.Add(sText.Substring(0, sText.Length - 2));
						sText = "";
					}

					if (tPos.IsModAusschuss)
						sText += Sprachtools.Translate("Ausschuss, ");
					if (sText.Length > 60)
					{
						lstTextstücke.Add(sText.Substring(0, sText.Length - 2));
						sText = "";
					}

					if (tPos.IsModFixeKosten)
						sText += Sprachtools.Translate("Fixe Kosten, ");
					if (sText.Length > 60)
					{
						lstTextstücke.Add(sText.Substring(0, sText.Length - 2));
						sText = "";
					}

					if (tPos.IsModRessourcen)
						sText += Sprachtools.Translate("Ressourcen, ");
					if (sText.Length > 60)
					{
						lstTextstücke.Add(sText.Substring(0, sText.Length - 2));
						sText = "";
					}

					if (tPos.IsModMaterialzuordnung)
						sText += Sprachtools.Translate("Mat.-zuord., ");
					if (sText.Length > 60)
					{
						lstTextstücke.Add(sText.Substring(0, sText.Length - 2));
						sText = "";
					}

					if (tPos.IsModBaugruppen)
						sText += Sprachtools.Translate("Baugruppen, ");
					if (sText.Length > 60)
					{
						lstTextstücke.Add(sText.Substring(0, sText.Length - 2));
						sText = "";
					}

					if (tPos.IsModFremdleistungsartikel)
						sText += Sprachtools.Translate("FL-Artikel, ");
					// The last piece is kept only if it holds more than the trailing ", ". With no
					// changes, the list stays empty and nothing is logged.
					if (sText.Length > 2)
						lstTextstücke.Add(sText.Substring(0, sText.Length - 2));
				}
				#endregion

				// The table row is written before the child collections, the text and the history
				// entries are saved.
				table.Update(true);
				var artName = FapTyp.Arbeitsgang.Bezeichnung;
				if (tPos.Arbeitsgang != null)
				{
					string sPosnr;
					Technologie tech = aktTechnologie.GetParentTech(out sPosnr);
					if (tech == null)
						tech = aktTechnologie;

					// Same choice of history target as in Remove. New positions get one entry;
					// changed ones get one entry per text piece.
					if (tech.ID == aktTechnologie.ID) {
						if (bNew == true)
							History.SaveLogInfo(Sprachtools.Translate("Tech.-pos. {0}, Bez.: {1} hinzugefügt.", tPos.PositionsNummer, tPos.Arbeitsgang.Bezeichnung), aktTechnologie, HistoryTables.Technologie);
						else
							for (int x = 0; x < lstTextstücke.Count; x++)
								History.SaveLogInfo(Sprachtools.Translate("Tech.-pos. {0} , Bez.: {1} geändert", tPos.PositionsNummer, tPos.Arbeitsgang.Bezeichnung) + "(" + (lstTextstücke[x] as string) + ")", aktTechnologie, HistoryTables.Technologie);
					} else {
						if (bNew == true) {
							History.SaveLogInfo(Sprachtools.Translate("Tech.-pos. {0}/Tech: {1}/AG:{2} hinzugefügt.", sPosnr, aktTechnologie.Nummer, tPos.Arbeitsgang.Nummer), tech, HistoryTables.Technologie);
						} else {
							for (int x = 0; x < lstTextstücke.Count; x++) {
								History.SaveLogInfo(Sprachtools.Translate("Tech.-pos. {0}/Tech:{1}/AG:{2} geändert", sPosnr, aktTechnologie.Nummer, tPos.Arbeitsgang.Nummer) + " (" + (lstTextstücke[x] as string) + ")", tech, HistoryTables.Technologie);
							}
						}
					}
				}



				#region Wenn technologieposition existiert, werden die LInks updated
				if (tPos != null)
				{
					// Conditions, assemblies and material assignments are saved under the
					// position's PosID.
					tPos.BedingungCollection.SaveVirtual(null, false);
					tPos.BaugruppenCollection.Update(tPos.PosID, false);
					tPos.MaterialCollection.Update(tPos.PosID);

					// Text is saved when there is a non-blank long text or an existing text
					// record; TextID 0 means the text record is created new.
					if ((tPos.Langtext != null && tPos.Langtext.Trim() != "") || tPos.TextID != 0)
						tPos.SaveText(tPos.TextID == 0);

					if (tPos.CanFremdleistung)
					{
						// When no external-service record exists yet, one is created from the
						// external-service article and the provided-material value of the
						// position's operation.
						if (tPos.FLTechPos == null)
						{
							tPos.FLTechPos = new FremdleistungTechPos(tPos.Technologie);
							tPos.FLTechPos.ArtikelNummer = tPos.Arbeitsgang.FremdleistungArtikel.Artikelnummer;
							tPos.FLTechPos.ArtikelBezeichnung = tPos.Arbeitsgang.FremdleistungArtikel.Bezeichnung;
							tPos.FLTechPos.ArtikelBezeichnung2 = tPos.Arbeitsgang.FremdleistungArtikel.Beschreibung;
							tPos.FLTechPos.Beistellwert = tPos.Arbeitsgang.Beistellwert;
						}
						// Links the record to this position if it has no link yet.
						if (tPos.FLTechPos.TechPosID == 0)
							tPos.FLTechPos.TechPosID = tPos.PosID;

                    // FLTechPos.Save needs the technology to be in edit mode; if it was not, this
                    // method enters it and leaves it right after saving.
                    if (!tPos.Technologie.Editiermodus)
                    {
                        tPos.Technologie.QueryEditmode();
                        musEditmodusVerlassenWerden = false;
                    }
                    tPos.FLTechPos.Save(); 
						if(!musEditmodusVerlassenWerden)
                    tPos.Technologie.LeaveEditmode();
					}

					tPos.IsNew = false;
				}
				#endregion

				dbConn.Commit_OBSOLETE();
				// With reload false the table is not reloaded, so callers saving several positions
				// can reload once at the end.
				if (reload)
					table = new TechnologiepositionCollection(aktTechnologie).Table;
			}
			catch (Exception ex)
			{
				// Leave the edit mode opened above before rolling back, so the technology does not
				// stay in edit mode after a failure.
				if(!musEditmodusVerlassenWerden)
				    tPos.Technologie.LeaveEditmode();
				dbConn.Rollback_OBSOLETE();
				throw new ApplicationException(ex.Message);
			}
		}

		#endregion CUD

		#region Sortierung

		/// <summary>
		/// Sortiert die Collection nach der PositionsNummer
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns></returns>
		public int Vergleiche(object x, object y)
		{
			TechnologiePosition t1 = (TechnologiePosition)x;
			TechnologiePosition t2 = (TechnologiePosition)y;

			// If either side is null, the pair is treated as equal rather than ordered.
			if (t1 == null)
				return 0;
			else
				if (t2 == null)
					return 0;

			// Ascending by position number: 10 against 20 gives -1, 20 against 10 gives 1, equal
			// numbers give 0.
			if (t1.PositionsNummer < t2.PositionsNummer)
				return -1;
			else
				if (t1.PositionsNummer > t2.PositionsNummer)
					return 1;
				else
					return 0;
		}
		#endregion
		#endregion Methoden
	}

	#region PositionEnumerator
	/// <summary>
	/// Klasse TechnologiepositionsEnumerator. Stellt die Methoden und Eigenschaften für einen Iterator zur Verfügung.
	/// </summary>
	public class PositionEnumerator : ZDT_Enumerator
	{
		private Technologie tech;

		/// <summary>
		/// Erzeugt einen PositionEnumerator.
		/// </summary>
		/// <param name="zdt">ZephirDataTable mit Technologiepositions-Daten.</param>
		/// <param name="tech">Technologieobjekt.</param>
		public PositionEnumerator(ZephirDataTable zdt, Technologie tech)
			: base(zdt)
		{
			this.tech = tech;
		}

		/// <summary>
		/// Gibt den jeweils aktuellen Datensatz dieser Enumeration zurück
		/// </summary>
		public override object Current
		{
			get
			{
				// The base enumerator yields table rows; each one is wrapped in a new
				// TechnologiePosition here.
				ZephirDataRow row = (ZephirDataRow)base.Current;
				return new TechnologiePosition(row, this.tech);
			}
		}
	}
	#endregion PositionEnumerator

	#region TechPosComparer
	/// <summary>
	/// Sortiert DataRows nach der Positionsnummer der Technologieposition.
	/// </summary>
	public class TechPosComparer : System.Collections.IComparer
	{
		#region IComparer Member
		/// <summary>
		/// vergleicht zwei Technologiepositionen.
		/// </summary>
		/// <param name="x">Datenzeilenobjekt.</param>
		/// <param name="y">Datenzeilenobjekt.</param>
		/// <returns>0 wenn nicht vergeleichbar.</returns>
		public int Compare(object x, object y)
		{
			ZephirDataRow zrX = x as ZephirDataRow;
			ZephirDataRow zrY = y as ZephirDataRow;

			// Each row's object column at ObjektIndex is expected to hold a TechnologiePosition;
			// the comparison uses that object, not the row's PosNummer field.
			TechnologiePosition tPosX = (TechnologiePosition)zrX[zrX.ObjektIndex];
			TechnologiePosition tPosY = (TechnologiePosition)zrY[zrY.ObjektIndex];

			// A row without an object counts as equal to any other row; otherwise the order is
			// ascending PositionsNummer, as in Vergleiche.
			if (tPosX == null)
				return 0;
			else
				if (tPosY == null)
					return 0;

			if (tPosX.PositionsNummer < tPosY.PositionsNummer)
				return -1;
			else
				if (tPosX.PositionsNummer > tPosY.PositionsNummer)
					return 1;
				else
					return 0;

		}
		#endregion
	}
	#endregion
}
