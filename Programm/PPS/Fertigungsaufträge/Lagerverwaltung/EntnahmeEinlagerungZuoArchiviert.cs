/*
 * Loads rows of the table entnahmeeinlagerungzuoarchiv, joined with their production order
 * position, into read-only objects that hold quantity, dates, batch and serial numbers and the
 * referenced IDs. The two static Load overloads build the SQL text, read each row into a new
 * instance through the private constructor, and return the list in reader order. Most values are
 * fixed once loaded; only MHD, GebindeID and Auftragsposition can be changed afterwards. The
 * storage location object is fetched lazily from its ID the first time it is needed.
 */
using System;
using System.Data;
using System.Collections.Generic;
using DatabaseLibrary;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.Globalization;
using PPS.Fertigungsaufträge.Lagerverwaltung;

namespace PPS.Fertigungsaufträge.Lagerverwaltung
{
	public class EntnahmeEinlagerungZuoArchiviert
	{
		/// <summary>
		/// Cache for the Lagerplatz property; filled on first access from lagerPlatzID.
		/// </summary>
		private WaWi.Artikel.Lagerverwaltung.LagerPlatz lagerPlatz = null;
		private FertigungsauftragPosition fap = null;
		private WertEinheit menge;
		private ZephirDate dateHerstellung, eintrag, dateMHD;

		private Boolean bDurchgeführt, istEntnahme;
		private int auftragID, entnahmeVorschlagArchivID, gebindeID, lagerEinzelobjektID;
		private int lagerPlatzID, materialentnahmescheinID, positionID, zuoArchivID;
		private string bearbeiter, charge, serial, version, zeichnungsnummer;

		public string GebindeNummer = "";
		#region Propertys
		/// <summary>
		/// Private, so instances come only from the Load methods, which set every field directly.
		/// </summary>
		private EntnahmeEinlagerungZuoArchiviert ()
		{
		}

		/// <summary>
		/// Gibt den Lagerplatz zurück
		/// </summary>
		public WaWi.Artikel.Lagerverwaltung.LagerPlatz Lagerplatz
		{
			get
			{
				// The lookup runs only while the cache is null, so a lookup that returns null is
				// repeated on the next access.
				if (lagerPlatz == null)
				{
					lagerPlatz = WaWi.Artikel.Lagerverwaltung.LagerManager.GetLagerPlatz(this.lagerPlatzID);
				}
				return lagerPlatz;
			}
		}			

		/// <summary>
		/// Auftragsposition setzen, um die Auftragsposition laden zu können.
		/// </summary>
		public FertigungsauftragPosition Auftragsposition
		{
			get
			{
				return fap;
			}
			set
			{
				this.fap = value;
				// Keeps PositionID consistent with the assigned position; a later Load is not
				// needed for the ID to follow.
				this.positionID = value.ID;
			}
		}

        /// <summary>
        /// Gibt die Menge
        /// </summary>
		public WertEinheit Menge
		{
			get
			{
				return menge;
			}
		}

		public ZephirDate DateHerstellung
		{
			get {return dateHerstellung;}
		}

		public ZephirDate Eintrag
		{
			get {return eintrag;}
		}

		public ZephirDate MHD
		{
			get {return dateMHD;}
			set
			{
				// Skips the assignment when the value is the same reference or both dates carry
				// the same Datum, e.g. two separate ZephirDate objects for the same day leave the
				// stored instance unchanged.
				if((dateMHD == value) ||
					((dateMHD != null) && (value != null) && (dateMHD.Datum == value.Datum)))
					return;
				dateMHD = value;
			}
		}

		public Boolean IstEntnahme
		{
			get {return istEntnahme;}
		}
		public Boolean WurdeDurchgeführt
		{
			get {return bDurchgeführt;}
		}

		public int AuftragID
		{
			get {return auftragID;}
		}

		public int EntnahmeVorschlagArchivID
		{
			get {return entnahmeVorschlagArchivID;}
		}
		public int GebindeID
		{
			get {return gebindeID;}
			set{gebindeID = value;}
		}

		public int LagerEinzelobjektID
		{
			get {return lagerEinzelobjektID;}
		}

		public int LagerPlatzID
		{
			get {return lagerPlatzID;}
		}
		public int MaterialentnahmescheinID
		{
			get {return materialentnahmescheinID;}
		}
		public int PositionID
		{
			get {return positionID;}
		}

		public int ZuoArchivID
		{
			get {return zuoArchivID;}
		}

		public String Bearbeiter
		{
			get {return bearbeiter;}
		}
		public String Charge
		{
			get {return charge;}
		}
		public string LagerPlatzBezeichnungKomplett
		{
			get
			{
				// Goes through the Lagerplatz property, so reading the name may trigger the lazy
				// lookup; with no location found the result is an empty string instead of null.
				if (Lagerplatz != null)
				{
					return Lagerplatz.FullName;
				}
				else
				{
					return "";
				}
			}
		}
		public String Serial
		{
			get {return serial;}
		}
		public String Version
		{
			get {return version;}
		}
		public String Zeichnungsnummer
		{
			get {return zeichnungsnummer;}
		}
		#endregion
		#region Load
		/// <summary>
		/// Lädt die archivierten Einträge für diese Fap
		/// </summary>
		/// <param name="Fap">Auftragsposition, deren Einträge geladen werden</param>
		public static List<EntnahmeEinlagerungZuoArchiviert> Load(FertigungsauftragPosition Fap)
		{
			List<EntnahmeEinlagerungZuoArchiviert> Protokoll = new List<EntnahmeEinlagerungZuoArchiviert>();
            // Restricts the join to the given position and leaves out rows whose bDurchgefuehrt
            // value is 3.
            string sqlCmd = "SELECT num.*,fap.aPositionsNummer,fap.AuftragID FROM entnahmeeinlagerungzuoarchiv num JOIN fertigungsauftragsposition fap ON num.PositionID=fap.PositionID AND fap.PositionID=" + Fap.ID + " WHERE num.bDurchgefuehrt<>3";

			try
			{
				using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(sqlCmd,null))
				{
					while(reader.Read())
					{
						EntnahmeEinlagerungZuoArchiviert n =  new EntnahmeEinlagerungZuoArchiviert();
						n.auftragID = reader.GetInt32("AuftragID");
						n.zuoArchivID = reader.GetInt32("ZuoArchivID");
						n.bDurchgeführt = reader.GetBoolean("bDurchgefuehrt");
						// Nullable reference columns such as MaterialentnahmescheinID, GebindeID,
						// entnahmeVorschlagArchivID and LagerEinzelobjektID come back as 0 when
						// empty, so 0 means "no reference".
						n.materialentnahmescheinID = reader.GetNullsafeInt("MaterialentnahmescheinID", 0);
						n.positionID = reader.GetInt32("PositionID");
						n.lagerPlatzID = reader.GetInt32("LagerplatzID");
						n.istEntnahme = reader.GetBoolean("bEntnahme");
						n.serial = reader.GetString("aSeriennummer");
						n.charge = reader.GetString("aChargennummer");
						n.zeichnungsnummer = reader.GetString("aZeichnungsnummer");
						n.version = reader.GetString("aVersion");
						n.GebindeID = reader.GetNullsafeInt("GebindeID", 0);
						// The quantity is built from the fpMenge column by the WE helper, which
						// reads value and unit together.
						n.menge = WindowsControlLibrary.Misc.WE.GetWertEinheit(reader, "fpMenge");
						n.eintrag = reader.GetZephirDate("dateEintrag");
						n.dateHerstellung = reader.GetZephirDate("dateHerstellung");	
						n.dateMHD = reader.GetZephirDate("dateMHD");
						n.entnahmeVorschlagArchivID = reader.GetNullsafeInt("entnahmeVorschlagArchivID", 0);
						n.bearbeiter = reader.GetString("aBearbeiter");
						n.lagerEinzelobjektID = reader.GetNullsafeInt("LagerEinzelobjektID", 0);
						// Every entry shares the caller's position object, so Auftragsposition is
						// available without another query.
						n.fap = Fap;
						Protokoll.Add(n);
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure while reading is rethrown as ApplicationException with a translated
				// text that includes the original message.
				throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden der Nummernzuordnung:\n{0}",ex.Message));
			}

			return Protokoll;
		}

		/// <summary>
		/// Lädt alle vrausvorschläge zum aktuellen Auftrag oder aller Materialentnahmescheine, die insgesamt nicht abgeschlosssen sind
		/// </summary>
		/// <param name="AuftragID">0, wenn die (nicht archivierten) Einträge aller Aufträge abgerufen werden sollen, ansonsten Auftrags-ID</param>
		public static List<EntnahmeEinlagerungZuoArchiviert> Load(int AuftragID, int MaterialentnahmescheinID, bool NurNichtDurchgeführt)
		{
			List<EntnahmeEinlagerungZuoArchiviert> Protokoll = new List<EntnahmeEinlagerungZuoArchiviert>();
			// With NurNichtDurchgeführt true only rows with bDurchgefuehrt=0 are selected;
			// otherwise every row except value 3.
			string sqlCmd = "SELECT num.*,fap.aPositionsNummer,fap.AuftragID FROM entnahmeeinlagerungzuoarchiv num JOIN fertigungsauftragsposition fap ON num.PositionID=fap.PositionID WHERE bDurchgefuehrt" + (NurNichtDurchgeführt ? "=0" : "<>3") ;
			// AuftragID takes precedence: the Materialentnahmeschein filter is applied only when
			// AuftragID is 0, and with both 0 no further filter is added. Example: (0, 17, true)
			// yields "WHERE bDurchgefuehrt=0 AND num.MaterialentnahmescheinID=17".
			if (AuftragID != 0)
			{
				sqlCmd += " AND fap.AuftragID=" + AuftragID;
			}
			else if(MaterialentnahmescheinID!=0)
			{
				sqlCmd += " AND num.MaterialentnahmescheinID=" + MaterialentnahmescheinID;
			}

			try
			{
				using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(sqlCmd,null))
				{
					while(reader.Read())
					{
						EntnahmeEinlagerungZuoArchiviert n =  new EntnahmeEinlagerungZuoArchiviert();
						n.auftragID = reader.GetInt32("AuftragID");
						n.zuoArchivID = reader.GetInt32("ZuoArchivID");
						n.bDurchgeführt = reader.GetBoolean("bDurchgefuehrt");
						n.materialentnahmescheinID = reader.GetNullsafeInt("MaterialentnahmescheinID", 0);
						n.positionID = reader.GetInt32("PositionID");
						n.lagerPlatzID = reader.GetInt32("LagerplatzID");
						n.istEntnahme = reader.GetBoolean("bEntnahme");
						n.serial = reader.GetString("aSeriennummer");
						n.charge = reader.GetString("aChargennummer");
						n.zeichnungsnummer = reader.GetString("aZeichnungsnummer");
						n.version = reader.GetString("aVersion");
						// Writes the field directly, unlike the position-based overload, which
						// goes through the GebindeID property; the result is the same.
						n.gebindeID = reader.GetNullsafeInt("GebindeID", 0);
						n.menge = WindowsControlLibrary.Misc.WE.GetWertEinheit(reader, "fpMenge");
						n.eintrag = reader.GetZephirDate("dateEintrag");
						n.dateHerstellung = reader.GetZephirDate("dateHerstellung");	
						n.dateMHD = reader.GetZephirDate("dateMHD");
						n.entnahmeVorschlagArchivID = reader.GetNullsafeInt("entnahmeVorschlagArchivID", 0);
						n.bearbeiter = reader.GetString("aBearbeiter");
						n.lagerEinzelobjektID = reader.GetNullsafeInt("LagerEinzelobjektID", 0);
						// Auftragsposition is left null here; only PositionID identifies the
						// position until a caller assigns one.
						Protokoll.Add(n);
					}
				}
			}
			catch (Exception ex)
			{
				// Same wrapping as in the position-based overload, so callers handle one exception
				// type for both loaders.
				throw new ApplicationException(Sprachtools.Translate("Fehler beim Laden der Nummernzuordnung:\n{0}",ex.Message));
			}

			return Protokoll;
		}
		#endregion
	}
}
