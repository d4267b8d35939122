/*
 * Links a production order position to an external-service purchase order (the order document and
 * one of its article positions) and, when given, a purchase proposal, stored as one row through
 * the Datensatz base. The order document and its position are loaded on demand through
 * BelegController and kept until ClearCache, unless UseCache is off, in which case every access
 * loads them again. Reading fields from the database clears the cache, so no cached object from
 * earlier IDs remains. Deleting is refused once the position has a received quantity, and may also
 * delete the order document after the user confirms.
 */
using System;
using System.Collections.Generic;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WaWi.Belege.Base;
using WaWi.Belege.Bedarfsliste;
using WaWi.Belege.Interfaces;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using Fenvito.Dal.Schema;

namespace PPS.Fertigungsaufträge.Fremdleistung
{
	/// <summary>
	/// Interne Fremdleistung.
	/// </summary>
	public class Fremdleistung : Datensatz
	{
		public override WindowsControlLibrary.Base.Helper.TableDefinition TableDefinition { get; } =
			new TableDefinition(Tables.Fremdleistung, Sprachtools.Translate("Fremdleistung"));

		#region Variablen

		/// <summary>
		/// Cached order document and position, filled lazily by BestellBeleg and
		/// BestellArtikelPosition and cleared by ClearCache.
		/// </summary>
		private BelegBase										bestellBeleg;
		private BasisArtikelPosition										bestellArtikelPosition;
		private FertigungsauftragPosition								fap;

		private int										bestellArtikelPositionID;
		private int										bestellBelegID;
		private int										einkaufsvorschlagID;
		private int										fapID;
		/// <summary>
		/// Caching is on by default; switch it off to always read the current state of the order.
		/// </summary>
		private bool useCache							= true;

		#endregion Variablen

		#region Konstruktoren und statische Abfragen

		/// <summary>
		/// Fremdleistung aus dem Speicher laden.
		/// </summary>
		/// <param name="Parent">Fertigungsauftragsposition.</param>
		/// <param name="ID">ID der Fremdleistung.</param>
		public Fremdleistung(FertigungsauftragPosition Parent, int ID) : base(ID, true, Parent)
		{
			// The position is kept for DeletePost, which checks its received quantity.
			fap = Parent;
		}

		/// <summary>
		/// Erstellt eine neue Fremdleistung.
		/// </summary>
		/// <param name="Parent">FAP.</param>
		/// <param name="Beleg">Bestellung.</param>
		/// <param name="BAP">Bestellposition.</param>
		/// <param name="EV">Einkaufsvorschlag</param>
		public Fremdleistung(FertigungsauftragPosition Parent, IBeleg Beleg, BasisArtikelPosition BAP, Einkaufsvorschlag EV)
			: base(Parent)
		{
			fap = Parent;
			fapID = Parent.ID;
			bestellBeleg = Beleg as BelegBase;
			bestellBelegID = Beleg.ID;
			bestellArtikelPositionID = BAP.ID;
			// Without a purchase proposal, 0 is stored as its ID.
			einkaufsvorschlagID = EV != null ? EV.ID : 0;
		}

		#endregion Konstruktoren und statische Abfragen

		#region Eigenschaften

		/// <summary>
		/// Der Beleg.
		/// </summary>
		public BelegBase BestellBeleg
		{
			get
			{
				// With caching off, each access loads the order document again and does not touch
				// the cached field.
				if (!useCache)
					return BelegController.BelegLaden(bestellBelegID, false);

				if (bestellBeleg == null)
					bestellBeleg = BelegController.BelegLaden(bestellBelegID, false);
				return bestellBeleg;
			}
		}

		/// <summary>
		/// Die Position im Beleg.
		/// </summary>
		public BasisArtikelPosition BestellArtikelPosition
		{
			get
			{
				// Goes through BestellBeleg, so with caching off both the document and the
				// position are loaded anew.
				if (!useCache)
					return BestellBeleg.GetBasisArtikelPositionByID(bestellArtikelPositionID);

				if (bestellArtikelPosition == null)
					bestellArtikelPosition = BestellBeleg.GetBasisArtikelPositionByID(bestellArtikelPositionID);
				return bestellArtikelPosition;
			}
		}

		/// <summary>
		/// Gibt alle Fremdleistungsbewegungen eine Bestellung zurück.
		/// </summary>
		public List<FolgeArtikelPosition> FolgeArtikelPositionen => BestellArtikelPosition == null ? null : WaWi.Belege.Allgemein.BelegSuche.FolgeBelegPositionenFinden(BestellArtikelPosition.ID, BelegTyp.Fremdleistungsbestellung);

		/// <summary>
		/// Gibt alle Fremdleistungsbewegungen zurück.
		/// </summary>
		public List<FolgeArtikelPosition> FLWarenBewegungen => BestellArtikelPosition == null ? null : WaWi.Belege.Allgemein.BelegSuche.FolgeBelegPositionenFinden(BestellArtikelPosition.ID, new[] { BelegTyp.Fremdleistungsbestellung, BelegTyp.Fremdleistungslieferung });

		public bool UseCache
		{
			get
			{
				return useCache;
			}
			set
			{
				// The cache is cleared on every set, so switching caching back on starts with
				// fresh loads.
				ClearCache();
				useCache = value;
			}
		}

		public int BestellBelegID
		{
			get { return bestellBelegID; }
		}

		public int FapID
		{
			get { return fapID; }
		}

		#endregion Eigenschaften

		#region Methoden

		/// <summary>
		/// Cache löschen.
		/// </summary>
		public void ClearCache()
		{
			bestellArtikelPosition = null;
			bestellBeleg = null;
		}

		/// <summary>
		/// Prüft, ob die Fremdleistung noch aufgelöst werden kann.
		/// </summary>
		protected override void DeletePost()
		{
			// Any received quantity on the position blocks deletion by throwing.
			if (fap.IstMenge.Wert > 0)
				throw new ApplicationException(Sprachtools.Translate("Die Fremdleistung kann nicht gelöscht werden, da für Sie bereits ein Wareneingang vorhanden ist!"));

			// Only a Yes answer deletes the order document; with No the document stays and only
			// the service record is removed.
			if (
				 Daten.VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Zu dieser Fremdleistung besteht schon eine Bestellung. Soll diese Bestellung für diese Fremdleistung gelöscht werden?")
						 , Sprachtools.S_Frage
						 , System.Windows.Forms.MessageBoxButtons.YesNo
						 , System.Windows.Forms.MessageBoxIcon.Question
				) == System.Windows.Forms.DialogResult.Yes
				)
			{
				//Beleg löschen.
				BestellBeleg.QueryEditmode(false);
				// The document is first switched out of edit mode with QueryEditmode, then deleted
				// with true passed.
				BestellBeleg.Delete(true);
			}
		}

		/// <summary>
		/// True when a row with this record's ID is found; only the first row is read.
		/// </summary>
		public bool ExistiertInDatenbank()
		{
			string sqlCmd = "SELECT flid FROM fremdleistung WHERE flid = " + ID;
			using (IDataReaderEx dataReaderEx = DbConnection.Current.getResultReaderEx(sqlCmd))
			{
				bool returnVal = dataReaderEx.Read();
				return returnVal;
			}
		}

		/// <summary>
		/// Erstellt eine Insert/Update.
		/// </summary>
		protected override Parameter[] GetSaveParameter()
		{
			// The column names here must match the ones LoadFieldsRaw reads.
			return new Parameter[]
						{
							new Parameter("FAPID", fapID),
							new Parameter("BestellBelegID", bestellBelegID),
							new Parameter("BAPID", bestellArtikelPositionID),
							new Parameter("EinkaufvorschlagID", einkaufsvorschlagID)
						};
		}

		protected override void LoadFieldsRaw(IDataReaderEx RD)
		{
			fapID = RD.GetInt32("FAPID");
			bestellBelegID = RD.GetInt32("BestellBelegID");
			bestellArtikelPositionID = RD.GetInt32("BAPID");
			einkaufsvorschlagID = RD.GetInt32("EinkaufvorschlagID");

			// Cached objects may belong to the old IDs, so they are dropped and loaded again on
			// next access.
			ClearCache();
		}

		/// <summary>
		/// True when at least one service record exists for the given position.
		/// </summary>
		public static bool ExistiertInDatenbank(int FAPID)
		{
			string sqlCmd = "SELECT flid FROM fremdleistung WHERE fapid = " + FAPID;
			using (IDataReaderEx dataReaderEx = DbConnection.Current.getResultReaderEx(sqlCmd))
			{
				bool returnVal = dataReaderEx.Read();
				return returnVal;
			}
		}

		#endregion Methoden
	}
}
