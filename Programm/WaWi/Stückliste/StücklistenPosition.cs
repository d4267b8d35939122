/*
 * Wraps one row of a parts list's data table as a position object, reading and writing each column
 * through dataRow and asking the owning Stückliste to recompute its derived columns after price or
 * quantity changes. The unit and the purchase factor are cached in einheit and ekf and kept
 * consistent with each other, so a unit change rewrites the factor ID. The print-control integer
 * DSZ packs flags that are read and set through BitVector32 masks. Stock plannings for the
 * position are loaded lazily and cached in lagerPlanungen. The static Lagerplanen2 finds or
 * creates the matching planning in a given list, adjusts its quantity and saves it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.SpecialControls.Einheiten;
using DatabaseLibrary;

namespace WaWi.Stückliste
{
	/// <summary>
	/// Stellt eine Position der Stückliste dar
	/// </summary>
	public class StücklistenPosition : IDatabaseRow, WaWi.Artikel.Lagerverwaltung.Lagerplanung.ILagerplanung
	{
		#region Data Fields

		/// <summary>
		/// Owning parts list; supplies the data table, the column indices, the list ID,
		/// recalculation and the deletion list.
		/// </summary>
		private Stückliste stklist;
		/// <summary>
		/// Cached unit built from the unit ID and mode columns on first read; later direct writes
		/// to those columns are not reflected here.
		/// </summary>
		private WaWiEinheit einheit;
		/// <summary>
		/// Cached purchase factor; the WaWiEinheit setter reads its members, so it must be loaded
		/// before a unit change.
		/// </summary>
		private Artikel.Artikelstamm.EinkaufsFaktor ekf;
		/// <summary>
		/// The row that holds every stored value of this position; all properties read and write
		/// through it.
		/// </summary>
		private ZephirDataRow dataRow;
		/// <summary>
		/// Stock plannings of this position, null until LagerplanungsListe loads them from the
		/// database.
		/// </summary>
		private List<WaWi.Artikel.Lagerverwaltung.Lagerplanung.Lagerplanung> lagerPlanungen;

		#endregion

		#region Constructors

		/// <summary>
		/// Erzeugt eine neue Position der Stückliste und fügt sie der Stückliste hinzu.
		/// Diese Position muss mit der Save-Methode gespeichert werden.
		/// </summary>
		/// <param name="Stklist">Stückliste, zu der die Position gehört.</param>
		public StücklistenPosition(Stückliste Stklist)
		{
			// Sets the purchase factor before the unit because the WaWiEinheit setter reads ekf to
			// derive the new factor ID.
			stklist = Stklist;

			// neue Position erzeugen und ZephirDataRow holen
			dataRow = stklist.DataTable.AddDataRow();

			//STKLISTEID setzen
			dataRow[Stückliste.iStuecklistenID] = stklist.SL_ID;

			//Einkaufsfaktor setzen
			EinkaufsFaktorID = Artikel.Artikelstamm.EinkaufsFaktor.Leer_EinkaufsFaktorID;

			//Einheit setzen
			WaWiEinheit = WaWiEinheit.LeereEinheit;
		}
		/// <summary>
		/// Erstellt ein Objekt, dessen Eigenschaftenwerte durch die ZephirDataRow initiiert werden.
		/// </summary>
		/// <param name="Stklist">Stückliste </param>
		/// <param name="DataRow">DataRowview in dem die Eigenschaften definiert sind</param>
		public StücklistenPosition(Stückliste Stklist, ZephirDataRow DataRow)
		{
			// Wraps an existing row without writing defaults; einheit and ekf are loaded lazily
			// from the row on first access.
			stklist = Stklist;
			dataRow = DataRow;
		}

		/// <summary>
		/// Inserts a new row at index Pos; unlike the first constructor it sets no purchase factor
		/// or unit.
		/// </summary>
		public StücklistenPosition(Stückliste Stklist, int Pos)
		{
			stklist = Stklist;
			stklist.DataTable.InsertRow(Pos);
			// Relies on InsertRow having made the inserted row the table's current row.
			dataRow = stklist.DataTable.CurrentDataRow;
			dataRow[Stückliste.iStuecklistenID] = stklist.SL_ID;
		}

		#endregion
		#region Properties

		/// <summary>
		/// Art and Positionstyp read and write the same column, so they are interchangeable.
		/// </summary>
		public PositionsTyp Art
		{
			get { return (PositionsTyp)dataRow.GetSByte(Stückliste.iArt); }
			set { dataRow[Stückliste.iArt] = value; }
		}

		public PositionsTyp Positionstyp
		{
			get { return (PositionsTyp)dataRow.GetSByte(Stückliste.iArt); }
			set { dataRow[Stückliste.iArt] = value; }
		}

		/// <summary>
		/// Liefert das Zeichnungsdatum der Stücklistenposition als ZephirDate
		/// </summary>
		public ZephirDate ZeichnungsDatum
		{
			get { return dataRow.GetZephirDate(Stückliste.iZeichnDatum); }
			set { dataRow[Stückliste.iZeichnDatum] = value; }
		}
		/// <summary>
		/// Liefert die Seriennummerverwaltung der Stücklistenposition
		/// </summary>
		public Artikel.Artikelstamm.SerienNrVerw SerienNrVerw
		{
			// The serial-number mode sits in the two lowest bits; for SerialChargenType 27 (binary
			// 011011) this gives 27 & 3 = 3.
			get { return Artikel.Artikelstamm.SerienNrVerw.GetByID(SerialChargenType & 3); }
		}
		/// <summary>
		/// Liefert die Zeichnungsnummerverwaltung der Stücklistenposition
		/// </summary>
		public Artikel.Artikelstamm.ZeichnungsNrVerw ZeichnungsNrVerw
		{
			// Bits 2 and 3 hold the drawing-number mode; for 27, (27 >> 2) & 3 = 6 & 3 = 2.
			get { return Artikel.Artikelstamm.ZeichnungsNrVerw.GetByID((SerialChargenType >> 2) & 3); }
		}
		/// <summary>
		/// Liefert die Chargennummerverwaltung der Stücklistenposition
		/// </summary>
		public Artikel.Artikelstamm.ChargenNrVerw ChargenNrVerw
		{
			// Bits 4 and 5 hold the batch-number mode; for 27, (27 >> 4) & 3 = 1.
			get { return Artikel.Artikelstamm.ChargenNrVerw.GetByID((SerialChargenType >> 4) & 3); }
		}

		public SingleObjects Objekte
		{
			get
			{
				// Accessed by column name; the as cast yields null when the stored value is not a
				// SingleObjects.
				return dataRow["Objekte"] as SingleObjects;
			}
			set
			{
				dataRow["Objekte"] = value;
			}
		}

		public WaWiEinheit WaWiEinheit
		{
			get
			{
				// Builds and caches the unit from the unit ID and mode columns only on the first
				// read.
				return einheit ?? (einheit = new WaWiEinheit(dataRow.GetInt32(Stückliste.iEinheitID), (WaWiEinheitModus)dataRow.GetInt32(Stückliste.ieEinheitModus)));
			}
			set
			{
				// A null unit throws, so every position keeps a unit.
				if (value == null)
					throw new ArgumentNullException();

				if (einheit != value)
				{
					// Loads ekf from the stored factor ID if it was never read, because the next
					// statement reads its members.
					if (ekf == null)
						EinkaufsFaktorID = dataRow.GetInt32(Stückliste.iEkFaktorID);

					// Replaces the stored factor with one that has the same quantity, factor and
					// direction but the new unit's ID.
					dataRow[Stückliste.iEkFaktorID] = WaWi.Artikel.Artikelstamm.EinkaufsFaktor.GetEinkaufsFaktor(ekf.EKMenge, ekf.FaktorEkZuLagerZurAnzeige, value.ID, ekf.bFaktorLagerZuEk).ID;

					dataRow[Stückliste.ieEinheitModus] = value.Modus;
					dataRow[Stückliste.iEinheitID] = value.ID;
					einheit = value;
				}
				else if (einheit.Modus != value.Modus)
					dataRow[Stückliste.ieEinheitModus] = value.Modus;
			}
		}

		/// <summary>
		/// Exposes the owning list; the same name is used as a type elsewhere in this file for the
		/// static column indices.
		/// </summary>
		public Stückliste Stückliste
		{
			get { return stklist; }
		}

		/// <summary>
		/// Liefert die Lagerplanungen des Positionstyps.
		/// </summary>
		public ReadOnlyCollection<WaWi.Artikel.Lagerverwaltung.Lagerplanung.Lagerplanung> Lagerplanungen
		{
			get
			{
				// Reading this property also fills the lagerPlanungen cache through
				// LagerplanungsListe.
				return LagerplanungsListe.AsReadOnly();
			}
		}

		/// <summary>
		/// Liefert die Lagerplanungen der Stücklistenposition
		/// </summary>
		List<WaWi.Artikel.Lagerverwaltung.Lagerplanung.Lagerplanung> LagerplanungsListe
		{
			get
			{
				// Returns the cached list, so plannings saved by other code after the first load
				// do not appear.
				if (lagerPlanungen != null)
					return lagerPlanungen;

				// Loads the planning IDs that belong to this position's ID; if the result is null
				// nothing is cached and the next access queries again.
				ICollection coll = DbConnection.Current.getSingleColumn_Raw("SELECT LagerplanungID FROM lagerplanung WHERE StklstPosID=" + ID.ToString());
				if (coll == null)
					return null;

				lagerPlanungen = new List<WaWi.Artikel.Lagerverwaltung.Lagerplanung.Lagerplanung>();
				foreach (var i in coll)
					lagerPlanungen.Add(new WaWi.Artikel.Lagerverwaltung.Lagerplanung.Lagerplanung((int)i, true));

				return lagerPlanungen;
			}
		}

		#region IDatabaseRow-Eigenschaften

		/// <summary>
		/// Listet, ob die Kalkulationsposition neu ist, also noch nicht in die Datenbank geschrieben wurde.
		/// </summary>
		public bool IsNew { get { return dataRow.IsNew; } }
		/// <summary>
		/// Legt fest, ob die Position von der Kalkulation ausgenommen wird.
		/// </summary>
		public bool KalkulationsSperre
		{
			// Passed to BitVector32 as a bit mask, so the flag is one bit of the DSZ integer.
			get { return CheckDszTag(524288); }
			// Text positions ignore writes to this flag.
			set { if (Art != PositionsTyp.Text) ModifyDszTag(524288, value); }
		}
		/// <summary>
		/// Legt fest, ob die Zeile markiert ist
		/// </summary>
		public bool Markiert
		{
			// Shares the DSZ integer with KalkulationsSperre; each uses its own mask.
			get { return CheckDszTag(262144); }
			set { ModifyDszTag(262144, value); }
		}
		/// <summary>
		/// Liefert bzw. setzt den Preis pro Einheit
		/// </summary>
		public decimal Einzelpreis
		{
			get { return dataRow.GetDecimal(Stückliste.iEinzelpreis); }
			// After storing the price the list recalculates its derived columns; the same holds
			// for EkPreis, Gesamtpreis, Menge and MengeProPreis.
			set { dataRow[Stückliste.iEinzelpreis] = value; stklist.CalcAuxColumns(false, false); }
		}
		/// <summary>
		/// Liefert bzw. setzt den rabattierten Preis pro Einheit
		/// </summary>
		public decimal EinzelpreisRabattiert
		{
			get { return dataRow.GetDecimal(Stückliste.iEinzelpreisRabattiert); }
			// Unlike the other price setters, this one does not trigger a recalculation.
			set { dataRow[Stückliste.iEinzelpreisRabattiert] = value; }
		}
		/// <summary>
		/// Liefert bzw. setzt den Einkaufspreis
		/// </summary>
		public decimal EkPreis
		{
			get { return dataRow.GetDecimal(Stückliste.iEK); }
			set { dataRow[Stückliste.iEK] = value; stklist.CalcAuxColumns(false, false); }
		}
		/// <summary>
		/// Gibt den Ertrag der Position an, er wird aus dem Delta von VK (Umsatz) und EK ermittelt
		/// </summary>
		public decimal Ertrag
		{
			get { return dataRow.GetDecimal(Stückliste.iErtrag); }
		}
		/// <summary>
		/// Gibt die Lohnminuten pro Mengeneinheit an
		/// </summary>
		public decimal EzLohnminuten
		{
			// Stored in tenths of a minute; a stored 25 is returned as 2.5.
			get { return dataRow.GetDecimal(Stückliste.iDeziLohnminuten) / 10; }
			// Convert.ToUInt16 rounds to the nearest integer and throws OverflowException for a
			// negative result or one above 65535, so the range is 0 to 6553.5 minutes.
			set { dataRow[Stückliste.iDeziLohnminuten] = Convert.ToUInt16(value * 10); }
		}
		/// <summary>
		/// Gibt bzw. setzt den gesamten Verkaufspreis
		/// </summary>
		public decimal Gesamtpreis
		{
			get { return dataRow.GetDecimal(Stückliste.iGesamtpreis); }
			set { dataRow[Stückliste.iGesamtpreis] = value; stklist.CalcAuxColumns(false, false); }
		}
		/// <summary>
		/// Gibt den Aufschlag der Position an, wie viel % der EK vom VK ist
		/// </summary>
		public decimal Marge
		{
			get { return dataRow.GetDecimal(Stückliste.iMarge); }
		}
		/// <summary>
		/// Liefert bzw. setzt die Mengeneinheit der Position
		/// </summary>
		public decimal Menge
		{
			get
			{
				// A DBNull quantity is reported as 0.
				if (dataRow.IsDBNull(Stückliste.iMenge))
					return 0;
				else
					return dataRow.GetDecimal(Stückliste.iMenge);
			}
			set { dataRow[Stückliste.iMenge] = value; stklist.CalcAuxColumns(false, false); }
		}
		/// <summary>
		/// Gibt bzw. setzt die Mengeneinheit, auf die die Preise gerechnet werden
		/// </summary>
		public decimal MengeProPreis
		{
			get
			{
				// The getter itself writes 1 into the row when the stored value is zero or
				// negative, so the returned quantity is at least 1.
				if (dataRow.GetDecimal(Stückliste.iEPMenge) <= decimal.Zero)
					dataRow[Stückliste.iEPMenge] = decimal.One;
				return dataRow.GetDecimal(Stückliste.iEPMenge);
			}
			set { dataRow[Stückliste.iEPMenge] = value; stklist.CalcAuxColumns(false, false); }
		}
		/// <summary>
		/// Liefert oder setzt den Rabatt in Prozenten
		/// </summary>
		public decimal Rabatt
		{
			get { return dataRow.GetDecimal(Stückliste.iRabatt); }
			set
			{
				dataRow[Stückliste.iRabatt] = value;
				// The value is also handed to the list's SetRabatt after it is stored in this row.
				stklist.SetRabatt(value);
			}
		}
		/// <summary>
		/// Gibt die gesamten Lohnminuten der Position an
		/// </summary>
		public decimal SumLohnminuten
		{
			// For example, 2.5 minutes per unit and a quantity of 4 give 10 minutes.
			get { return EzLohnminuten * Menge; }
		}
		/// <summary>
		/// Liefert bzw. setzt die ID 
		/// </summary>
		public int ArtikelID
		{
			get { return dataRow.GetNullsafeInt(Stückliste.iArtikelID, 0); }
			set { dataRow[Stückliste.iArtikelID] = value; }
		}
		/// <summary>
		/// Liefert das Druck-Steuer-Zeichen der Position
		/// </summary>
		public int DSZ
		{
			get { return dataRow.GetInt32(Stückliste.iDSZ); }
			set { dataRow[Stückliste.iDSZ] = value; }
		}
		/// <summary>
		/// Gibt bzw. setzt die für Einkauf generierenden-Artikel verwendete Verpackungsart oder Menge
		/// </summary>
		public int EinkaufsFaktorID
		{
			get
			{
				int id = dataRow.GetInt32(Stückliste.iEkFaktorID);
				if (ekf == null)
					ekf = WaWi.Artikel.Artikelstamm.EinkaufsFaktor.GetEinkaufsFaktor(id);
				return id;
			}
			set
			{
				dataRow[Stückliste.iEkFaktorID] = value;
				// Keeps the cached factor in step with the stored ID.
				ekf = WaWi.Artikel.Artikelstamm.EinkaufsFaktor.GetEinkaufsFaktor(value);
			}
		}
		/// <summary>
		/// Liefert bzw. setzt den ID der Position in der Datenbankspalte Stklst_PosID
		/// </summary>
		public int ID
		{
			get { return dataRow.GetInt32(Stückliste.iStklst_PosID); }
			set { dataRow[Stückliste.iStklst_PosID] = value; }
		}
		/// <summary>
		/// Liefert bzw. setzt die ID der Kostenstelle aus der Datenbankspalte KostenstelleID
		/// </summary>
		public int KostenstelleID
		{
			get { return dataRow.GetNullsafeInt(Stückliste.iKostenstelleID, 0); }
			set { dataRow[Stückliste.iKostenstelleID] = DbConnection.NullsafeInt(value); }
		}
		/// <summary>
		/// Liefert bzw. setzt die ID des Kostenträgers aus der Datenbankspalte KostenträgerID
		/// </summary>
		public int KostentraegerID
		{
			get { return dataRow.GetNullsafeInt(Stückliste.iKostenträgerID, 0); }
			set { dataRow[Stückliste.iKostenträgerID] = DbConnection.NullsafeInt(value); }
		}
		/// <summary>
		/// Liefert bzw. setzt die Lagerplatz-ID der Position in der Datenbankspalte LagerplatzID
		/// </summary>
		public int LagerplatzID
		{
			get { return dataRow.GetNullsafeInt(Stückliste.iLagerplatzID, 0); }
			set { dataRow[Stückliste.iLagerplatzID] = DbConnection.NullsafeInt(value); }
		}
		/// <summary>
		/// Liefert bzw. setzt die Position in der Datenbankspalte Position
		/// </summary>
		public int Position
		{
			get { return dataRow.GetInt32(Stückliste.iPosition); }
			set { dataRow[Stückliste.iPosition] = value; }
		}
		/// <summary>
		/// Gibt bzw. setzt die Nutzung von Chargennummern
		/// </summary>
		public int SerialChargenType
		{
			get { return dataRow.GetNullsafeInt(Stückliste.iSerialChargenType, 0); }
			set { dataRow[Stückliste.iSerialChargenType] = value; }
		}
		/// <summary>
		/// Liefert bzw. setzt den Steuerschlüssel-ID aus der Datenbankspalte StSchl_VK
		/// </summary>
		public int StSchl_VK
		{
			get
			{
				int id = dataRow.GetNullsafeInt(Stückliste.iStSchl_VK, 0);
				// A stored 0 is reported as the ID of the null tax key from the FiBu parameters.
				if (id == 0)
					id = FiBuModul.FiBuEinrichtung.FiBuParameter.NullSteuerschlüssel.ID;
				return id;
			}
			set
			{
				int id = value;
				// Only 0 is mapped to the null tax key; other values such as -1 are passed to
				// NullsafeInt unchanged.
				if (id == 0)
					id = FiBuModul.FiBuEinrichtung.FiBuParameter.NullSteuerschlüssel.ID;
				dataRow[Stückliste.iStSchl_VK] = DbConnection.NullsafeInt(id);
			}
		}
		/// <summary>
		/// Liefert bzw. setzt die ID der Stückliste in der Datenbankspalte StpcklisteID
		/// </summary>
		public int StuecklistenID
		{
			get { return dataRow.GetInt32(Stückliste.iStuecklistenID); }
			set { dataRow[Stückliste.iStuecklistenID] = value; }
		}
		/// <summary>
		/// Liefert das Druck-Steuer-Zeichen der Position
		/// </summary>
		public string _DSZ
		{
			// Converts the DSZ integer into its display characters through the list.
			get { return Stückliste.GetDruckSteuerzeichen(dataRow.GetInt32(Stückliste.iDSZ)); }
		}
		/// <summary>
		/// Legt fest, ob die Position von der Kalkulation ausgenommen wird.
		/// </summary>
		public string _KalkulationsSperre
		{
			get
			{
				// Returns "*" when the flag is set and an empty string otherwise.
				if (CheckDszTag(524288))
					return "*";
				return "";
			}
		}
		/// <summary>
		/// Legt fest, ob die Zeile markiert ist
		/// </summary>
		public string _Markiert
		{
			get
			{
				// Returns "*" when the flag is set and an empty string otherwise.
				if (CheckDszTag(262144))
					return "*";
				return "";
			}
		}
		/// <summary>
		/// Liefert bzw. setzt die Artikelnummer der Position, die in der Datenbankspalte aArtiknummer steht
		/// Bei Änderung dieses Wertes sollte bzw. muss mit dder LadeAutoTexteAusArtikelNr-Methode die der Stückliste zusätzliche Daten einliefern.
		/// </summary>
		public string Artikelnummer
		{
			get { return dataRow.GetString(Stückliste.iArtikelnummer); }
			set { dataRow[Stückliste.iArtikelnummer] = value; }
		}
		/// <summary>
		/// Liefert bzw. setzt die 1. Beschreibung aus der Datenbankspalte Beschreibung
		/// </summary>
		public string Beschreibung
		{
			get { return dataRow.GetString(Stückliste.iBeschreibung); }
			set { dataRow[Stückliste.iBeschreibung] = value; }
		}
		/// <summary>
		/// Liefert bzw. setzt die 2. Beschreibung aus der Datenbankspalte Beschreibung2
		/// </summary>
		public string Beschreibung2
		{
			get { return dataRow.GetNullsafeString(Stückliste.iBeschreibung2); }
			set { dataRow[Stückliste.iBeschreibung2] = value; }
		}
		/// <summary>
		/// Liefert bzw. setzt die Bezeichnung der Position, die in der Datenbankspalte Bezeichnung steht.
		/// </summary>
		public string Bezeichnung
		{
			get { return dataRow.GetString(Stückliste.iBezeichnung); }
			set { dataRow[Stückliste.iBezeichnung] = value; }
		}
		/// <summary>
		/// Liefert die Bezeichnung der Position.
		/// Im Gegensatz zu Bezeichung wird beim Zugriff auf Bezeichnung_mit_Marker aus dem RichText der 
		/// erforderliche Text ausgelesen.
		/// </summary>
		public string Bezeichnung_mit_Marker
		{
			get
			{
				// Takes the text from RichText rather than from the Bezeichnung column.
				string rtext = RichText;
				// A null or whitespace-only rich text yields an empty string instead of a preview.
				if ((rtext != null) && rtext.Trim() != "")
				{
					return WindowsControlLibrary.Misc.RichTextConverter.VorschauText(rtext);
				}
				else
				{
					return "";
				}
			}
		}
		/// <summary>
		/// Liefert die Einheit der Position, die in mehreren Spalten innerhalb der Stückliste liegt
		/// </summary>
		public string Einheit
		{
			// Reading this may build and cache the unit through WaWiEinheit.
			get { return WaWiEinheit.Bezeichnung; }
		}
		/// <summary>
		/// Liefert bzw. setzt den Text aus der von Crystal lesbaren Formatierung in der Datenbankspalte OLE_RichText
		/// </summary>
		public string RichText
		{
			get { return dataRow.GetString(Stückliste.iRichText); }
			set { dataRow[Stückliste.iRichText] = value; }
		}
		/// <summary>
		/// Liefert bzw. setzt die Zeichnungsnummer der Position
		/// </summary>
		public string ZeichnungsNummer
		{
			get { return dataRow.GetString(Stückliste.iZeichnNummer); }
			set { dataRow[Stückliste.iZeichnNummer] = value; }
		}
		/// <summary>
		/// Liefert bzw. setzt die Version der Zeichnung der Position
		/// </summary>
		public string ZeichnungsVersion
		{
			get { return dataRow.GetString(Stückliste.iZeichnVersion); }
			set { dataRow[Stückliste.iZeichnVersion] = value; }
		}
		#endregion

		/// <summary>
		/// Finds a parts list whose number equals the article number of a position.
		/// </summary>
		public int GetUnterStücklisteID(string StücklistenNummer)
		{
			// Backslashes are doubled before quotes are escaped, so the backslashes added for
			// quotes are not doubled again; a"b becomes a\"b and a null number becomes an empty
			// string.
			string nummer = (StücklistenNummer ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"");
			// Takes only the first row because of LIMIT 1; Convert.ToInt32 turns a null object
			// into 0.
			return Convert.ToInt32(DbConnection.Current.getScalar(
				"SELECT sl.StuecklistenID " +
				" FROM stklst_positionen  slp" +
				" LEFT JOIN `stuecklisten` sl " +
				" ON slp.aArtikelnummer =  sl.anummer " +
				" WHERE aArtikelnummer= \"" + nummer + "\" LIMIT 1"));
		}
		#endregion

		/// --------------------------------------------------------------------------------
		/// <summary>
		/// Hilfsfunktion für die Drucksteuerzeichen
		/// </summary>
		/// <param name="I">Array-Position des Drucksteuerzeichens</param>
		/// <returns>Wahrheitswert des abzufragenden Drucksteuerzeichens</returns>
		/// --------------------------------------------------------------------------------
		private bool CheckDszTag(int I)
		{
			// Loads the current DSZ integer and tests the bits of mask I.
			var dsz = new BitVector32(dataRow.GetInt32(Stückliste.iDSZ));
			return dsz[I];
		}

		/// <summary>
		/// Hilfsfunktion, um Lagerplanungen hinzuzufügen. Beim Hinzufügen wird die Lagerplanungsliste aktualisiert.
		/// </summary>
		/// <param name="Typ">Type der Lagerplanung</param>
		/// <returns>Die neu hinzugefügte Lagerplanung</returns>
		private WaWi.Artikel.Lagerverwaltung.Lagerplanung.Lagerplanung CreateLagerplanung(WaWi.Artikel.Lagerverwaltung.Lagerplanung.LagerplanungsTyp Typ)
		{
			// Creates a planning of the given type and adds it to the cached list, which must
			// already be loaded.
			var lp = new WaWi.Artikel.Lagerverwaltung.Lagerplanung.Lagerplanung(Typ);
			lagerPlanungen.Add(lp);
			return lp;
		}

		/// <summary>
		/// Löscht die Position. Bei einer freien Position (Artikel) muss der Artikel mit gelöscht werden.
		/// </summary>
		public void Delete()
		{
			// Freie Position -->Artikel muss auch gelöscht werden
			if (dataRow.GetInt32(Stückliste.iArt) == 20)
				// Wert wird erst beim SpeichernEx verarbeitet
			{
				// The article ID is read before dataRow.Delete(), while the row is still readable,
				// and queued in the list's del_table.
				stklist.del_table.Add(dataRow.GetInt32(Stückliste.iArtikelID));
			}
			dataRow.Delete();
		}  //Delete()

		/// <summary>
		/// Liefert eine Lagerplanung des gewünschten Typs zur Positionsinscance
		/// </summary>
		/// <param name="Planungstyp">Type der Lagerplanung</param>
		/// <returns>Die jeweils zur Instance passende Lagerplanung</returns>
		private WaWi.Artikel.Lagerverwaltung.Lagerplanung.Lagerplanung Lagerplanung(WaWi.Artikel.Lagerverwaltung.Lagerplanung.LagerplanungsTyp Planungstyp)
		{
			// Looks for a stored planning of this type for this position's ID.
			object o = DbConnection.Current.getScalar(string.Format("SELECT LagerplanungID FROM lagerplanung WHERE ePlanungstyp={0} AND StklstPosID={1}", (int)Planungstyp, ID));
			if (o == null)
			{
				// Without a stored planning a new one of the requested type is returned and not
				// added to the cache.
				return new WaWi.Artikel.Lagerverwaltung.Lagerplanung.Lagerplanung(Planungstyp);
			}

			return new WaWi.Artikel.Lagerverwaltung.Lagerplanung.Lagerplanung(Convert.ToInt32(o), true);
		}

		/// <summary>
		/// Plant die Menge der Position über die Lagerplanungen der Position.
		/// </summary>
		public void Lagerplanen(WaWi.Artikel.Lagerverwaltung.Lagerplanung.LagerplanungsTyp Planungstyp, decimal menge, DateTime datum, WaWi.Belege.Interfaces.IBeleg Beleg, int PosID, WaWi.Artikel.Lagerverwaltung.ArtikelObjekt ArtikelObjekt, WaWi.Artikel.Lagerverwaltung.LagerPlatz Lagerplatz, WaWi.Artikel.Lagerverwaltung.Option Option, bool Reservieren, bool Negiert)
		{
			// Reading Lagerplanungen fills the lagerPlanungen cache that the helper call then
			// receives.
			var plannungen = Lagerplanungen;
			WaWi.Artikel.Lagerverwaltung.Lagerplanung.LagerplanungHelper.Lagerplanen(lagerPlanungen, Planungstyp, menge, datum, Beleg, PosID, ArtikelObjekt, Lagerplatz, Option, Reservieren, Negiert);
		}

		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		private void ModifyDszTag(int I, bool BSet)
		{
			var iIndex = Stückliste.iDSZ;
			var dsz = new BitVector32(dataRow.GetInt32(iIndex)) { [I] = BSet };
			dataRow[iIndex] = dsz.Data;
		}

		/// <summary>
		/// Resets the row to default values.
		/// </summary>
		public void SetInitValues(bool TextPos)
		{
			//leert die wichtigsten Werten
			ArtikelID = 0;
			Artikelnummer = "";
			Bezeichnung = "";
			Beschreibung = "";
			Beschreibung2 = "";
			ZeichnungsNummer = "";
			ZeichnungsVersion = "";
			// Resets the fields in order; each price and quantity setter that calls CalcAuxColumns
			// triggers a recalculation again.
			ZeichnungsDatum = null;
			MengeProPreis = decimal.One;
			Einzelpreis = decimal.Zero;
			Gesamtpreis = decimal.Zero;
			EkPreis = decimal.Zero;

			//Rabatt Init Value
			Rabatt = decimal.Zero;
			EinzelpreisRabattiert = decimal.Zero;

			Menge = decimal.One;
			// The factor is set before the unit so the unit setter derives the new factor ID from
			// the standard factor.
			EinkaufsFaktorID = Artikel.Artikelstamm.EinkaufsFaktor.StandardEinkaufsFaktorID;
			WaWiEinheit = WaWiEinheit.StandardEinheit;
			LagerplatzID = 0;
			EzLohnminuten = decimal.Zero;
			SerialChargenType = 0;
			// -1 is passed to NullsafeInt for both cost IDs, and StSchl_VK keeps -1 because only 0
			// is replaced there.
			KostentraegerID = -1;
			KostenstelleID = -1;
			StSchl_VK = -1;
			DSZ = 0;
		}

		/// <summary>
		/// Die Methode plant die Mengen des jeweiligen Beleges für entsprechende Verwendung. Bestellungen, Verkauf, Rückgabe, Reparatur
		/// </summary>
		/// <param name="Lagerplanungen">Liste mit allen Lagerplanungen</param>
		/// <param name="Planungstyp">Type der Lagerplanung</param>
		/// <param name="Menge">Menge in Mengeneinheiten</param>
		/// <param name="Datum">Benötigungsdatum der Lagerbewegung</param>
		/// <param name="Beleg">Beleg, der die Lagerbewegung veranlasst</param>
		/// <param name="PosID">ID der StücklistePosition des Belegs</param>
		/// <param name="ArtikelObjekt">Das Artikelobjekt, für das eine Lagerbewegung auszuführen ist</param>
		/// <param name="Lagerplatz">Der Lagerort der Lagerbewegung</param>
		/// <param name="Option">Weitere Option</param>
		[SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed")]
		public static void Lagerplanen2(List<WaWi.Artikel.Lagerverwaltung.Lagerplanung.Lagerplanung> Lagerplanungen, WaWi.Artikel.Lagerverwaltung.Lagerplanung.LagerplanungsTyp Planungstyp, decimal Menge, DateTime Datum, WaWi.Belege.Interfaces.IBeleg Beleg, int PosID, WaWi.Artikel.Lagerverwaltung.ArtikelObjekt ArtikelObjekt, WaWi.Artikel.Lagerverwaltung.LagerPlatz Lagerplatz, WaWi.Artikel.Lagerverwaltung.Option Option = WaWi.Artikel.Lagerverwaltung.Option.None, bool RelativeMenge = false, bool PositionReservieren = false)
		{
			// With no type given, the type is derived from the document type; the return checks
			// run first so they decide if a type also counts as purchase or sale.
			if (Planungstyp == WaWi.Artikel.Lagerverwaltung.Lagerplanung.LagerplanungsTyp.None)
			{
				if (BelegTypen.IstRetourebelegEK(Beleg.BelegTyp))
					Planungstyp = WaWi.Artikel.Lagerverwaltung.Lagerplanung.LagerplanungsTyp.Rückgabe;
				else if (BelegTypen.IstRetourebelegVK(Beleg.BelegTyp))
					Planungstyp = WaWi.Artikel.Lagerverwaltung.Lagerplanung.LagerplanungsTyp.Rücknahme;
				else if (BelegTypen.IstEinkaufbeleg(Beleg.BelegTyp))
					Planungstyp = WaWi.Artikel.Lagerverwaltung.Lagerplanung.LagerplanungsTyp.Bestellt;
				else if (BelegTypen.IstVerkaufbeleg(Beleg.BelegTyp))
					Planungstyp = (PositionReservieren) ? WaWi.Artikel.Lagerverwaltung.Lagerplanung.LagerplanungsTyp.Reserviert : WaWi.Artikel.Lagerverwaltung.Lagerplanung.LagerplanungsTyp.Verfügt;
				else
					Planungstyp = WaWi.Artikel.Lagerverwaltung.Lagerplanung.LagerplanungsTyp.None;
			}

			WaWi.Artikel.Lagerverwaltung.Lagerplanung.Lagerplanung lp = null;
			WaWi.Artikel.Lagerverwaltung.LagerPlatz lpt;
			bool bLagerPlatzIstNull, bStücklistenArtikel;
			// For stock-kept articles only plannings on the given location match; otherwise any
			// planning matches and the location is cleared.
			if (ArtikelObjekt.Artikel.BasisArtikel.Bestandführung)
			{
				lpt = Lagerplatz;
				bLagerPlatzIstNull = false;
				bStücklistenArtikel = true;
			}
			else
			{
				lpt = null;
				bLagerPlatzIstNull = true;
				bStücklistenArtikel = false;
			}
			foreach (var i in Lagerplanungen)
			{
				// bLagerPlatzIstNull lets every planning pass the location test.
				if (i.LagerPlatz == lpt || bLagerPlatzIstNull)
				{
					// An allocation or reservation reuses any existing allocation, reservation or
					// order planning, which is then switched to the new type further down.
					if (Planungstyp == WaWi.Artikel.Lagerverwaltung.Lagerplanung.LagerplanungsTyp.Verfügt || Planungstyp == WaWi.Artikel.Lagerverwaltung.Lagerplanung.LagerplanungsTyp.Reserviert)
					{
						if (i.LagerplanungsTyp == WaWi.Artikel.Lagerverwaltung.Lagerplanung.LagerplanungsTyp.Verfügt || i.LagerplanungsTyp == WaWi.Artikel.Lagerverwaltung.Lagerplanung.LagerplanungsTyp.Reserviert || i.LagerplanungsTyp == WaWi.Artikel.Lagerverwaltung.Lagerplanung.LagerplanungsTyp.Bestellt)
						{
							//für diesen Lagerplatz wurde schon eine Verfügung bzw. Bestellung geplant
							lp = i;
							break;
						}
						// Plannings of other types are skipped for allocations and reservations.
						continue;
					}
					// Other types match plannings of the same type or of its negated type.
					if (i.LagerplanungsTyp == Planungstyp || i.LagerplanungsTyp == Planungstyp.Negate())
					{
						lp = i;
						break;
					}
				}
			}
			if (lp == null)
			{
				// With no option a new planning is created and added to the list; an allocation
				// becomes a reservation when PositionReservieren is set.
				if (Option == WaWi.Artikel.Lagerverwaltung.Option.None)
				{
					if (Planungstyp == WaWi.Artikel.Lagerverwaltung.Lagerplanung.LagerplanungsTyp.Verfügt)
					{
						lp = WaWi.Artikel.Lagerverwaltung.Lagerplanung.LagerplanungHelper.CreateLagerplanung((PositionReservieren) ? WaWi.Artikel.Lagerverwaltung.Lagerplanung.LagerplanungsTyp.Reserviert : WaWi.Artikel.Lagerverwaltung.Lagerplanung.LagerplanungsTyp.Verfügt, Lagerplanungen);
					}
					else
					{
						lp = WaWi.Artikel.Lagerverwaltung.Lagerplanung.LagerplanungHelper.CreateLagerplanung(Planungstyp, Lagerplanungen);
					}
				}
				else
				{
					var lagerplns = Lagerplanungen;
					if (lagerplns.Count > 0)
					{
						// Otherwise (for example on undo), a non-stock article without a location
						// takes the first planning, and everything else takes the first planning
						// with exactly the requested quantity.
						if (Lagerplatz == null && !bStücklistenArtikel)
						{
							lp = lagerplns[0];
						}
						else
						{
							foreach (var i in lagerplns)
							{
								if (Menge == i.Menge)
								{
									lp = i;
									break;
								}
							}
						}
					}
					if (lp == null)
					{
						//es wurde nur rückgängig gemacht ohne, dass eine Lagerplanung vorhanden ist.
						return;
					}
				}
			}
			else
			{
				if (bLagerPlatzIstNull && lp.LagerPlatz != null)
				{
					//für diesen Beleg/Positionen wurde bereits ein Lagerort geplant, hole ihn wieder mit ins boot
					lpt = null;
				}
				// The reused planning takes the requested type, so an order planning can become an
				// allocation.
				lp.LagerplanungsTyp = Planungstyp;
			}
			lp.Artikel = ArtikelObjekt.Artikel;
			lp.LagerPlatz = lpt;

			// The required date is only set without an option; a default DateTime is replaced by
			// the database server's current date.
			if (Option == WaWi.Artikel.Lagerverwaltung.Option.None)
			{
				//die Option ist sozusagen Rückgängig aus dem Programm WaWi
				//wird gar nichts übergeben, so ist 'DatumBenötigt' der aktuelle Zeitpunkt
				lp.DatumBenötigt = (Datum == new DateTime()) ? DbConnection.Current.GetDate() : Datum;
			}
			// For inventory and order-proposal documents the quantity is set absolutely, and an
			// undo subtracts it.
			if (Beleg.BelegTyp == BelegTyp.Inventurbeleg || Beleg.BelegTyp == BelegTyp.Bestellvorschlagbeleg)
			{
				if (Option == WaWi.Artikel.Lagerverwaltung.Option.Rückgängig)
				{
					lp.Menge -= Menge;
				}
				else
				{
					lp.Menge = Menge;
				}
			}
			else if (Menge < 0)
			{
				// For a negative quantity the amounts are swapped: with a planning at 5 and Menge
				// -3, a normal call gives 5 - (-3) = 8 and an undo gives 5 + (-3) = 2.
				if (Option == WaWi.Artikel.Lagerverwaltung.Option.Rückgängig)
				{
					lp.Menge += Menge;
				}
				else
				{
					lp.Menge -= Menge;
				}
			}
			else
			{
				// For a positive quantity, a planning at 5 and Menge 3 gives 8, or 2 on undo.
				if (Option == WaWi.Artikel.Lagerverwaltung.Option.Rückgängig)
				{
					lp.Menge -= Menge;
				}
				else
				{
					lp.Menge += Menge;
				}
			}
			// Document data is only copied when the planning keeps a non-zero quantity.
			if (lp.Menge != 0)
			{
				lp.Geschäftspartner = (Beleg.Geschäftspartner == null) ? "" : Beleg.Geschäftspartner.Firmenname;
				lp.Belegnummer = Beleg.VolleNummer;
				lp.DatumErstellt = Beleg.Erstellt.Datum;
				lp.WaWiBelegID = Beleg.ID;
				lp.WaWiBelegPosID = PosID;
				// StklstPosID is set only when the planning object is a StücklistenPosition,
				// otherwise it is 0.
				lp.StklstPosID = ArtikelObjekt.LagerplanungsObjekt is StücklistenPosition ? ((StücklistenPosition)ArtikelObjekt.LagerplanungsObjekt).ID : 0;
			}
			lp.Save();
			// When Save leaves the ID at 0 the planning is removed from the list passed in.
			if (lp.ID == 0)
			{
				Lagerplanungen.Remove(lp);
			}
		} //Lagerplanen2()
	}
}
