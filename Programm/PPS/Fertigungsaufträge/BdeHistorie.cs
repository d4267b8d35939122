/*
 * Models one production-data history row of the Arbeitsgangstatus table for a production order
 * position, and can insert, update or delete that row. GetHistory loads every row of an order's
 * positions and groups them by position. It then deletes BDE rows of positions that carry a
 * non-BDE entry without worker or machine whose value equals the planned quantity. Next it walks
 * each position's rows in query order, keeping running totals of quantities and times, and writes
 * corrected actual and extra-work values back through Update. The comparer orders entries by date,
 * status rank, worker/machine flags and actual quantity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.Misc;
using Daten;
using PPS.Fertigungsaufträge.Enum;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls.Einheiten;
using Sprachtools = WindowsControlLibrary.Globalization.Sprachtools;

namespace PPS.Fertigungsaufträge
{
	/// <summary>
	/// One history entry; isNew decides whether Update inserts or updates, and IstVirtuell makes
	/// Save, Update and Delete do nothing.
	/// </summary>
	public class BdeHistorie
	{
		#region Fields

		/// <summary>
		/// Position object behind PositionsName and PositionsNummerText; GetHistory does not set
		/// it, so those properties need it assigned first.
		/// </summary>
		private FertigungsauftragPosition fap;

		private int arbeitskraftID;
		private string arbeitskraftBezeichnung;
		public bool BDEEingabe = true;

		private int ausschussgrundID;

		/// <summary>
		/// Raw ID of the BdeHistorieArt; the Art property converts it in both directions.
		/// </summary>
		private int eStatus;
		/// <summary>
		/// Primary key ArbeitsgangstatusID of the row, exposed as ID; zero means no stored row.
		/// </summary>
		private int fahID;
		private int fapID;
		private ZephirDate dateEintrag;
		private WertEinheit weausschuss;
		private WertEinheit weistmenge;
		private WertEinheit wemehrarbeit;
		private WertEinheit wenacharbeit;
		private WertEinheit wert;
		private WertEinheit wesollmenge;
		private int maschinenID;
		private string maschinenBezeichnung;
		/// <summary>
		/// Only AuschussgrundDatenLaden sets dbConn and user; the other database calls go through
		/// DbConnection.Current.
		/// </summary>
		[ZephirNonSerialisable] private DbConnection dbConn;
		[ZephirNonSerialisable] private User user;
		public bool BeiBerechnungIgnorieren;

		/// <summary>
		/// True until Save has inserted the row; Delete sets it back to true so that a later Save
		/// inserts again.
		/// </summary>
		private bool isNew;

		public bool IstVirtuell;
		public bool MarkedAsDeleted;

		/// <summary>
		/// Rows loaded by GetHistory have this raised to at least 1; PoolGrößeDecimal does the same
		/// when read.
		/// </summary>
		public int PoolGröße;

		#endregion

		#region Constructors & Destructors

		private BdeHistorie()
		{
		}

		/// <summary>
		/// Copies the identity, names, status, date, quantities, pool size, BDE flag, isNew and
		/// scrap reason; IstVirtuell, MarkedAsDeleted and BeiBerechnungIgnorieren are not copied
		/// and start as false.
		/// </summary>
		public BdeHistorie(BdeHistorie FAH)
		{
			fap = FAH.fap;
			fapID = FAH.fapID;
			fahID = FAH.fahID;
			maschinenID = FAH.maschinenID;
			arbeitskraftID = FAH.arbeitskraftID;
			arbeitskraftBezeichnung = FAH.arbeitskraftBezeichnung;
			maschinenBezeichnung = FAH.maschinenBezeichnung;
			eStatus = FAH.eStatus;
			dateEintrag = FAH.dateEintrag;
			wert = FAH.wert;
			wesollmenge = FAH.wesollmenge;
			weistmenge = FAH.weistmenge;
			weausschuss = FAH.weausschuss;
			wenacharbeit = FAH.wenacharbeit;
			wemehrarbeit = FAH.wemehrarbeit;
			PoolGröße = FAH.PoolGröße;
			BDEEingabe = FAH.BDEEingabe;
			isNew = FAH.isNew;
			ausschussgrundID = FAH.ausschussgrundID;
		}

		/// <summary>
		/// Creates an unsaved entry (isNew true) stamped with the time from the current database
		/// connection and with no scrap reason.
		/// </summary>
		public BdeHistorie(int FapID, int ArbeitskraftID, int MaschinenID, BdeHistorieArt AGStatus, WertEinheit Menge, int PoolGröße, bool BDEEingabe)
		{
			this.FapID = FapID;
			this.arbeitskraftID = ArbeitskraftID;
			this.maschinenID = MaschinenID;

			// For status IDs 5, 4 and 13 the amount also goes into the scrap, rework or extra-work
			// field respectively; any other status leaves those fields empty.
			if (AGStatus.ID == 5 && weausschuss == null) weausschuss = Menge;
			else if (AGStatus.ID == 4 && wenacharbeit == null) wenacharbeit = Menge;
			else if (AGStatus.ID == 13 && wemehrarbeit == null) wemehrarbeit = Menge;

			Art = AGStatus;
			EingetragenAm = new ZephirDate(DbConnection.Current.GetDateTime(false));
			Wert = Menge;
			this.PoolGröße = PoolGröße;
			this.BDEEingabe = BDEEingabe;
			this.ausschussgrundID = 0;
			isNew = true;
		}

		#endregion

		#region Properties

		public BdeHistorieArt Art
		{
			// Looks the status object up from eStatus on every read, so comparisons in this class
			// go through GetByID each time.
			get { return BdeHistorieArt.GetByID(eStatus); }
			set { eStatus = value.ID; }
		}

		public ZephirDate EingetragenAm
		{
			get { return dateEintrag; }
			set { dateEintrag = value; }
		}

		/// <summary>
		/// This getter and the next four create and keep an empty WertEinheit when the field is
		/// null, so Save and Update never read null from them; Wert has no such fallback.
		/// </summary>
		public WertEinheit Ausschuss
		{
			get
			{
				if (weausschuss != null) return weausschuss;
				else
				{
					weausschuss = new WertEinheit();
					return weausschuss;
				}
			}
			set { weausschuss = value; }
		}

		public WertEinheit Istmenge
		{
			get
			{
				if (weistmenge != null) return weistmenge;
				else
				{
					weistmenge = new WertEinheit();
					return weistmenge;
				}
			}
			set { weistmenge = value; }
		}

		public WertEinheit Mehrarbeit
		{
			get
			{
				if (wemehrarbeit != null) return wemehrarbeit;
				else
				{
					wemehrarbeit = new WertEinheit();
					return wemehrarbeit;
				}
			}
			set { wemehrarbeit = value; }
		}

		public WertEinheit Nacharbeit
		{
			get
			{
				if (wenacharbeit != null) return wenacharbeit;
				else
				{
					wenacharbeit = new WertEinheit();
					return wenacharbeit;
				}
			}
			set { wenacharbeit = value; }
		}

		public WertEinheit Sollmenge
		{
			get
			{
				if (wesollmenge != null) return wesollmenge;
				else
				{
					wesollmenge = new WertEinheit();
					return wesollmenge;
				}
			}
			set { wesollmenge = value; }
		}

		public WertEinheit Wert
		{
			get { return wert; }
			set { wert = value; }
		}

		public FertigungsauftragPosition Fap
		{
			get { return fap; }
			set { fap = value; }
		}

		public bool IsNew
		{
			get { return isNew; }
		}

		public bool IstMaschineneintrag
		{
			// An entry can be both a machine and a personnel entry when both IDs are set.
			get { return (MaschinenID != 0); }
		}

		public bool IstPersonaleintrag
		{
			get { return (arbeitskraftID != 0); }
		}

		public bool IstZeitmeldung
		{
			get { return (Art == BdeHistorieArt.ZeiterfassungTP || Art == BdeHistorieArt.ZeiterfassungTS); }
		}

		/// <summary>
		/// Reading this changes state: a PoolGröße of 0 or below is overwritten with 1 before it is
		/// returned, e.g. 0 becomes 1.
		/// </summary>
		public decimal PoolGrößeDecimal
		{
			get
			{
				if (PoolGröße < 1)
				{
					PoolGröße = 1;
				}
				return PoolGröße;
			}
		}

		public int ArbeitskraftID
		{
			get { return arbeitskraftID; }
		}

		public int AusschussgrundID
		{
			get { return ausschussgrundID; }
			set { ausschussgrundID = value; }
		}

		public int FapID
		{
			get { return fapID; }
			set { fapID = value; }
		}

		public int ID
		{
			get { return fahID; }
			set { fahID = value; }
		}

		public int MaschinenID
		{
			get { return maschinenID; }
		}

		/// <summary>
		/// Rank used by the comparer when statuses differ: quantity and extra work 0, scrap 1,
		/// rework 2, the two time statuses 3 and 4; any other status gets its ID plus 100, e.g. ID
		/// 12 gives 112, so it sorts after all named ones.
		/// </summary>
		public int StatusSortiernummer
		{
			get
			{
				if (Art == BdeHistorieArt.Mengenerfassung) return 0;
				else if (Art == BdeHistorieArt.Mehrarbeit) return 0;
				else if (Art == BdeHistorieArt.Ausschuss) return 1;
				else if (Art == BdeHistorieArt.Nacharbeit) return 2;
				else if (Art == BdeHistorieArt.ZeiterfassungTP) return 3;
				else if (Art == BdeHistorieArt.ZeiterfassungTS) return 4;
				else
					return Art.ID + 100;
			}
		}

		public string ArbeitskraftName
		{
			get { return arbeitskraftBezeichnung; }
			set { arbeitskraftBezeichnung = value; }
		}

		public string Maschinenbezeichung
		{
			get { return maschinenBezeichnung; }
			set { maschinenBezeichnung = value; }
		}

		public string PositionsName
		{
			get { return Fap.Bezeichnung; }
		}

		public string PositionsNummerText
		{
			get { return Fap.PositionsNummerText; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Returns { code, text } for a scrap reason, with the text in the current client's
		/// language; the two placeholder strings stay in place when there is no current user, no
		/// matching reason or no text in that language.
		/// </summary>
		public string[] AuschussgrundDatenLaden(int AusschussgrundID)
		{
			string[] strRet = new string[2] { "AGcode", "AGSprachVarBez" };
			this.user = User.Current;
			if (user == null)
			{
				return strRet;
			}
			try
			{
				this.dbConn = user.Datenbankverbindung;

				// The second column holds the text ID used for the language lookup below.
				var tbResult = dbConn.getSingleRow("SELECT aCode,TexteID FROM ausschussgrund WHERE AusschussgrundID=" + AusschussgrundID.ToString());
				if (tbResult[0] != null)
				{
					strRet[0] = tbResult[0].ToString();
					int sprachID = Mandant.Current.SprachID;
					var tbTexteTab = this.dbConn.getSingleRow("SELECT aText FROM sprachtext WHERE TexteID=" + Convert.ToInt32(tbResult[1]).ToString() + " AND SprachID=" + sprachID.ToString());
					if (tbTexteTab != null && tbTexteTab[0] != null)
						strRet[1] = RichTextConverter.ConvertToTextIfNot(tbTexteTab[0].ToString());
				}

				return strRet;
			}
			catch (ApplicationException ex)
			{
				VerweisManager.SendException(ex);
				return strRet;
			}
		}

		/// <summary>
		/// Löscht den gespeicherten Eintrag aus der Datenbank.
		/// </summary>
		public void Delete()
		{
			// Entries never inserted or marked virtual have no row to delete.
			if (isNew || IstVirtuell) return;
			// isNew is set before the delete, so the object counts as unsaved even when fahID is
			// 0.
			isNew = true;
			if (fahID != 0)
			{
				DbConnection.Current.nonquery("DELETE FROM Arbeitsgangstatus WHERE ArbeitsgangstatusID = " + fahID.ToString());
			}
		}

		/// <summary>
		/// Speichert das Objekt in die Datenbank.
		/// </summary>
		public void Save()
		{
			// Does nothing for already stored or virtual entries; Update relies on this when it
			// calls Save for new ones.
			if (!isNew || IstVirtuell) return;
			try
			{
				// This parameter set must stay in step with the one in Update, since both write
				// the same columns.
				Parameter[] parameter = new Parameter[]
				{
					new Parameter("PositionID", FapID),
					new Parameter("arbeitskraftID", DbConnection.NullsafeInt(ArbeitskraftID)),
					new Parameter("MaschinenID", DbConnection.NullsafeInt(MaschinenID)),
					new Parameter("eStatus", Art),

					new Parameter("dateEintrag", EingetragenAm),
					new Parameter("Positionen", Wert.Wert),
					new Parameter("PositionenWE", Wert.AktEinheit),
					new Parameter("Istmenge", Istmenge.Wert),
					new Parameter("IstmengeWE", Istmenge.AktEinheit),
					new Parameter("Sollmenge", Sollmenge.Wert),
					new Parameter("SollmengeWE", Sollmenge.AktEinheit),
					new Parameter("Ausschuss", Ausschuss.Wert),
					new Parameter("AusschussgrundID", DbConnection.NullsafeInt(ausschussgrundID)),
					new Parameter("AusschussWE", Ausschuss.AktEinheit),
					new Parameter("Nacharbeit", Nacharbeit.Wert),
					new Parameter("NacharbeitWE", Nacharbeit.AktEinheit),
					new Parameter("Mehrarbeit", Mehrarbeit.Wert),
					new Parameter("MehrarbeitWE", Mehrarbeit.AktEinheit),

					new Parameter("PoolSize", PoolGröße),
					new Parameter("bBDEEingabe", BDEEingabe ? 1 : 0)
				};

				// The generated key becomes ID and isNew is cleared only after a successful
				// insert; on failure isNew stays true, so a retry inserts again.
				ID = DbConnection.Current.InsertValues_ID("ArbeitsgangStatus", parameter);
				isNew = false;
			}
			catch (Exception ex)
			{
				// Any failure, including a null Wert, is rethrown as ZephirException with a
				// translated message holding the original text.
				throw new ZephirException(Sprachtools.Translate("Fehler beim Sichern des Historyeintrages (BDE)!\n{0}", ex.Message));
			}
		}

		/// <summary> 
		///	Sichert die Änderungen an diesem Eintrag auf die Datenbank.
		/// </summary>
		public void Update()
		{
			if (IstVirtuell) return;
			// New entries are inserted instead, which also gives them their ID.
			if (isNew == true)
			{
				Save();
			}
			else
			{
				Parameter[] parameter = new Parameter[]
				{
					new Parameter("PositionID", FapID),
					new Parameter("arbeitskraftID",DbConnection.NullsafeInt(ArbeitskraftID)),
					new Parameter("MaschinenID", DbConnection.NullsafeInt(MaschinenID)),
					new Parameter("eStatus", Art),

					new Parameter("dateEintrag", EingetragenAm),
					new Parameter("Positionen", Wert.Wert),
					new Parameter("PositionenWE", Wert.AktEinheit),
					new Parameter("Istmenge", Istmenge.Wert),
					new Parameter("IstmengeWE", Istmenge.AktEinheit),
					new Parameter("Sollmenge", Sollmenge.Wert),
					new Parameter("SollmengeWE", Sollmenge.AktEinheit),
					new Parameter("Ausschuss", Ausschuss.Wert),
					new Parameter("AusschussgrundID",DbConnection.NullsafeInt(ausschussgrundID)),
					new Parameter("AusschussWE", Ausschuss.AktEinheit),
					new Parameter("Nacharbeit", Nacharbeit.Wert),
					new Parameter("NacharbeitWE", Nacharbeit.AktEinheit),
					new Parameter("Mehrarbeit", Mehrarbeit.Wert),
					new Parameter("MehrarbeitWE", Mehrarbeit.AktEinheit),

                    new Parameter("PoolSize", PoolGröße),
                    new Parameter("bBDEEingabe", BDEEingabe ? 1 : 0)
				};

				// Updates the single row with this entry's ID.
				DbConnection.Current.UpdateValues("ArbeitsgangStatus", " (ArbeitsgangStatusID = " + ID.ToString() + ") ", parameter);
			}
		}

		/// <summary>
		/// Key and value are both the row ID; DISTINCT keeps duplicate keys out, which
		/// SortedList.Add would reject with an exception.
		/// </summary>
		public static SortedList<int, int> GetFahIDs(int FAPID)
		{
			SortedList<int, int> sl = new SortedList<int, int>();
			using (IDataReaderEx drEx = DbConnection.Current.getResultReaderEx("SELECT DISTINCT ArbeitsgangstatusID FROM Arbeitsgangstatus s WHERE s.positionID=" + FAPID.ToString()))
			{
				while (drEx.Read())
				{
					sl.Add(drEx.GetInt32("ArbeitsgangstatusID"), drEx.GetInt32("ArbeitsgangstatusID"));
				}
			}
			return sl;
		}

		/// <summary>
		/// The whole list is built from the database, and loading it may delete rows and rewrite
		/// values in the database as a side effect.
		/// </summary>
		public static List<BdeHistorie> GetHistory(int AuftragID)
		{
			List<BdeHistorie> fahList = new List<BdeHistorie>();

			Dictionary<int, List<BdeHistorie>> FAPHistory = new Dictionary<int, List<BdeHistorie>>();
			ArrayList alEingabeOhnePersMaschWerte = new ArrayList();


			// The order of this query decides the running totals below: rows come by position,
			// then entry time, then the statussort rank computed from eStatus, then worker and
			// machine.
			string stmt = "SELECT * FROM " +
					 "(SELECT s.*, rhAK.aBezeichnung AS bezAK, rhMasch.aBezeichnung AS bezMasch, pos.fpSollmenge, pos.fpSollmengeWE, " +
					 "IF (s.eStatus = 1,1," +
					 "IF (s.eStatus = 13,2," +
					 "IF (s.eStatus = 5,3," +
					 "IF (s.eStatus = 4,4," +
					 "IF (s.eStatus = 12,5," +
					 "IF (s.eStatus = 7 AND s.MaschinenID IS NULL,6,7)))))) AS statussort " +
					 "FROM Arbeitsgangstatus s JOIN fertigungsauftragsposition pos ON s.positionID = pos.PositionID LEFT JOIN Arbeitskraft ak ON s.arbeitskraftID = ak.arbeitskraftID LEFT JOIN RessourcenHeader rhAK ON rhAK.RessourcenHeaderID = ak.RessourcenHeaderID LEFT JOIN Maschine m ON s.MaschinenID = m.MaschinenID LEFT JOIN RessourcenHeader rhMasch ON rhMasch.RessourcenHeaderID = m.RessourcenHeaderID WHERE pos.AuftragID = " + AuftragID.ToString() + ") AS tabl " +
					 "ORDER BY tabl.positionID ASC, tabl.dateEintrag ASC, tabl.statussort ASC, tabl.arbeitskraftID, tabl.MaschinenID";

			using (IDataReaderEx drEx = DbConnection.Current.getResultReaderEx(stmt))
			{
				while (drEx.Read())
				{
					BdeHistorie fah = new BdeHistorie();

					fah.fapID = drEx.GetInt32("positionID");
					fah.fahID = drEx.GetInt32("ArbeitsgangstatusID");
					fah.arbeitskraftID = drEx.GetNullsafeInt("arbeitskraftID");
					fah.maschinenID = drEx.GetNullsafeInt("maschinenID");
					fah.arbeitskraftBezeichnung = drEx.GetString("bezAK");
					fah.maschinenBezeichnung = drEx.GetString("bezMasch");
					fah.eStatus = drEx.GetInt32("eStatus");

					fah.dateEintrag = drEx.GetZephirDate("dateEintrag");
					fah.wert = drEx.GetWertEinheit("positionen"); ;
					fah.weistmenge = drEx.GetWertEinheit("Istmenge");
					fah.wesollmenge = drEx.GetWertEinheit("Sollmenge");
					fah.Mehrarbeit = drEx.GetWertEinheit("Mehrarbeit");
					fah.Ausschuss = drEx.GetWertEinheit("Ausschuss");
					// Missing scrap reasons are read as 0.
					fah.ausschussgrundID = drEx.GetNullsafeInt("AusschussgrundID", 0);
					fah.Nacharbeit = drEx.GetWertEinheit("Nacharbeit");
					fah.BDEEingabe = drEx.GetInt16("bBDEEingabe") == 1;
					fah.PoolGröße = drEx.GetInt32("PoolSize");

					if (fah.PoolGröße < 1)
					{
						fah.PoolGröße = 1;
					}

					// #9534: Falls kein Personal- oder Maschinenwert vorhanden ist
					if (!fah.BDEEingabe)
					{
						if (fah.arbeitskraftID == 0 && fah.maschinenID == 0 &&
							 drEx.GetWertEinheit("fpSollmenge") == fah.wert)
						{
							// A position can be added more than once; the later passes find no BDE
							// entries left and change nothing.
							alEingabeOhnePersMaschWerte.Add(fah.fapID);
						}
					}

					fah.isNew = false;

					List<BdeHistorie> myFahList;
					if (!FAPHistory.ContainsKey(fah.fapID))
					{
						myFahList = new List<BdeHistorie>();
						FAPHistory.Add(fah.fapID, myFahList);
					}
					else
					{
						myFahList = FAPHistory[fah.fapID];
					}

					myFahList.Add(fah);
				}
			}

			// Delete unnötige FAS + FAH
			foreach (int fapID in alEingabeOhnePersMaschWerte)
			{
				if (FAPHistory.ContainsKey(fapID))
				{
					List<BdeHistorie> fahListTMP = FAPHistory[fapID];
					// Runs backwards so RemoveAt does not shift entries that have not yet been
					// visited.
					for (int i = (fahListTMP.Count - 1); i >= 0; i--)
					{
						if (fahListTMP[i].BDEEingabe)
						{
							DbConnection.Current.nonquery("DELETE FROM Arbeitsgangstatus WHERE ArbeitsgangstatusID = " + fahListTMP[i].ID.ToString());
							fahListTMP.RemoveAt(i);
						}
					}
				}
			}

			// Running totals are reset per position, so each position is recalculated on its own.
			foreach (KeyValuePair<int, List<BdeHistorie>> value in FAPHistory)
			{
				if (value.Value != null)
				{
					List<BdeHistorie> fapList = value.Value;
					WertEinheit lgIstmenge = null;
					WertEinheit lgZeitTS = null;
					WertEinheit lgZeitTPPersonal = null;
					WertEinheit lgZeitTPMaschine = null;

					for (int i = 0; i < fapList.Count; i++)
					{
						BdeHistorie fahTMP = fapList[i];
						// #13280 Mehrarbeit, falls Istmenge > Sollmenge
						if (fahTMP.Art == BdeHistorieArt.Mehrarbeit ||
							 fahTMP.Art == BdeHistorieArt.Mengenerfassung ||
							 fahTMP.Art == BdeHistorieArt.Ausschuss ||
							 fahTMP.Art == BdeHistorieArt.Nacharbeit)
						{
							try
							{
								WertEinheit eingabe = null;
								if (fahTMP.Art == BdeHistorieArt.Mehrarbeit)
									eingabe = new WertEinheit(fahTMP.Wert);
								if (fahTMP.Art == BdeHistorieArt.Mengenerfassung)
									eingabe = new WertEinheit(fahTMP.Wert);
								if (fahTMP.Art == BdeHistorieArt.Ausschuss)
									eingabe = new WertEinheit(0 - fahTMP.Wert.Wert, fahTMP.Wert.AktEinheit);
								if (fahTMP.Art == BdeHistorieArt.Nacharbeit)
									eingabe = new WertEinheit(0, fahTMP.Wert.AktEinheit); // #15409 Nacharbeit wird nicht auf Istmenge gerechnet, nur auf Mehrarbeit

								if (lgIstmenge == null)
									lgIstmenge = new WertEinheit(eingabe);
								else
									lgIstmenge += eingabe;

								// Istmenge is capped at the planned quantity and the excess
								// becomes extra work. Example with planned 100: entries 60, 50 and
								// scrap 5 give totals 60, 110 and 105, so Istmenge 60/100/100 and
								// extra work 0/10/5.
								WertEinheit minimum = fahTMP.Sollmenge >= lgIstmenge ? new WertEinheit(lgIstmenge) : new WertEinheit(fahTMP.Sollmenge);
								WertEinheit mehrarbeit = lgIstmenge - fahTMP.Sollmenge;
								if (mehrarbeit.Wert < 0) mehrarbeit.Wert = 0;

								WertEinheit diffIstmenge = minimum - fahTMP.Istmenge;
								WertEinheit diffMehrarbeit = mehrarbeit - fahTMP.Mehrarbeit;

								// Writes to the database only when a stored value differs.
								if (diffIstmenge.Wert != 0 || diffMehrarbeit.Wert != 0)
								{
									fahTMP.Istmenge = minimum;
									fahTMP.Mehrarbeit = mehrarbeit;
									fahTMP.Update();
								}
							}
							catch
							{
							}
							continue;
						}
						// Die Personalzeitwerte untereinander addieren und in die Istmenge eintragen
						// Falls Maschinenwerte da sind, werden die nicht verrechnet
						if (fahTMP.Art == BdeHistorieArt.ZeiterfassungTS)
						{
							try
							{
								if (lgZeitTS == null)
									lgZeitTS = new WertEinheit(0, fahTMP.Wert.AktEinheit);

								if (fahTMP.IstPersonaleintrag)
								{
									lgZeitTS += fahTMP.Wert;
								}

								if ((lgZeitTS - fahTMP.Istmenge).Wert != 0)
								{
									fahTMP.Istmenge = lgZeitTS;
									fahTMP.Update();
								}
							}
							catch
							{
							}
							continue;
						}
						// Die Personal- und die Maschinenzeitwerte getrennt addieren und in die Istmenge eintragen
						if (fahTMP.Art == BdeHistorieArt.ZeiterfassungTP)
						{
							try
							{
								if (lgZeitTPPersonal == null)
									lgZeitTPPersonal = new WertEinheit(0, fahTMP.Wert.AktEinheit);
								if (lgZeitTPMaschine == null)
									lgZeitTPMaschine = new WertEinheit(0, fahTMP.Wert.AktEinheit);

								if (fahTMP.IstPersonaleintrag)
								{
									lgZeitTPPersonal += fahTMP.Wert;
								}
								if (fahTMP.IstMaschineneintrag)
								{
									lgZeitTPMaschine += fahTMP.Wert;
								}

								WertEinheit diffZeit = new WertEinheit(0, fahTMP.Wert.AktEinheit);

								if (fahTMP.IstPersonaleintrag)
								{
									diffZeit = lgZeitTPPersonal - fahTMP.Istmenge;
								}
								else if (fahTMP.IstMaschineneintrag)
								{
									diffZeit = lgZeitTPMaschine - fahTMP.Istmenge;
								}

								if (diffZeit.Wert != 0)
								{
									// Adding the difference sets Istmenge to the matching running
									// total.
									fahTMP.Istmenge += diffZeit;
									fahTMP.Update();
								}
							}
							catch
							{
							}
							continue;
						}
					}
					// Appends the position's rows in their query order, so the result stays
					// grouped by position; entries of other statuses pass through unchanged.
					fahList.AddRange(fapList);
				}
			}

			return fahList;
		}
		#endregion
	}
	/// <summary>
	/// Non-generic comparer for sorting BdeHistorie entries in an ArrayList or similar.
	/// </summary>
	public class FertigungsauftragHistoryComparer : IComparer
	{
		#region IComparer Members

		/// <summary>
		/// FAS + FAH sortiert nach Datum + Status + Personal und Maschine + Istmenge
		/// </summary>
		public int Compare(object X, object Y)
		{
			BdeHistorie fa1 = X as BdeHistorie;
			BdeHistorie fa2 = Y as BdeHistorie;

			// Arguments that are not BdeHistorie count as equal.
			if (fa1 == null || fa2 == null) return 0;

			if (fa1.EingetragenAm.Datum < fa2.EingetragenAm.Datum) return -1;
			else if (fa1.EingetragenAm.Datum > fa2.EingetragenAm.Datum) return 1;
			// The status rank is checked only when the IDs differ; two unknown statuses with
			// different IDs are ranked by their ID plus 100.
			if (fa1.Art.ID != fa2.Art.ID)
			{
				if (fa1.StatusSortiernummer < fa2.StatusSortiernummer) return -1;
				if (fa1.StatusSortiernummer > fa2.StatusSortiernummer) return 1;

			}
			// Personnel entries come before others, then machine entries before others.
			if (fa1.IstPersonaleintrag && !fa2.IstPersonaleintrag) return -1;
			if (!fa1.IstPersonaleintrag && fa2.IstPersonaleintrag) return 1;

			if (fa1.IstMaschineneintrag && !fa2.IstMaschineneintrag) return -1;
			if (!fa1.IstMaschineneintrag && fa2.IstMaschineneintrag) return 1;

			// When the actual quantities cannot be compared, the comparison throws, the error is
			// ignored and the entries count as equal.
			try
			{
				if (fa1.Istmenge < fa2.Istmenge) return -1;
				if (fa1.Istmenge > fa2.Istmenge) return 1;
			}
			catch
			{ }
			return 0;
		}

		#endregion
	}
}
