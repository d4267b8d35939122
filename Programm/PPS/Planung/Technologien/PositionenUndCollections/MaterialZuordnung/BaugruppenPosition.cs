/*
 * Links a route position to the technology of a sub-assembly, keeping the link's data in one row
 * of the position's assembly table. Number, description and variant are read from the linked
 * Technologie, which is loaded on demand and reused until the stored TechnologieID changes. Each
 * time the link moves to another technology, the previous ID goes into a static table shared by
 * every instance. ÜberschriebeneBGTechnologienLöschen later deletes those that are copies no
 * longer in use and then empties the table. Static helpers walk the techposmatzuordnung links
 * upward to find the technologies, or the variants, that contain an assembly.
 */
using DatabaseLibrary;
using PPS.Planung.Arbeitsgänge;
using PPS.Planung.Technologien;
using System;
using System.Collections;
using WaWi.Artikel.Artikelstamm;
using WindowsControlLibrary;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.ZephirEinrichtung;

namespace PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung
{
	public class BaugruppenPosition : MatZuordnungBase, IBaugruppenPosition
	{
		/// <summary>
		/// Loaded technology, reused by the Technologie getter only while its ID equals the row's
		/// TechnologieID, so changing the ID in the row forces a reload.
		/// </summary>
		private Technologie aktTechnologie;

		/// <summary>
		/// Variant ID found by SQL while no technology is loaded; zero means nothing is cached, and
		/// both setters reset it to zero.
		/// </summary>
		private int variantenIDcache;

		/// <summary>
		/// Static and shared by all instances, null until the first change; keys are replaced
		/// technology IDs (value equals key) waiting for ÜberschriebeneBGTechnologienLöschen.
		/// </summary>
		static System.Collections.Hashtable zuLöschendeTechnologien;

		public override Variante Artikel
		{
			get
			{
				return this.Technologie.Variante;
			}
		}

		public override string Nummer
		{
			get
			{
				return this.Technologie.Nummer;
			}
		}

		public override string Bezeichnung
		{
			get
			{
				return this.Technologie.Bezeichnung;
			}
		}

		public string Bezeichnung2
		{
			get
			{
				return this.Technologie.Variante.Beschreibung;
			}
		}

		public override int VariantenID
		{
			get
			{
				// When no technology is loaded yet, a single join finds the variant by article
				// number, which avoids building a whole Technologie just for one ID.
				if (this.aktTechnologie == null && this.TechnologieID > 0)
				{
					if (this.variantenIDcache != 0)
					{
						return this.variantenIDcache;
					}
					else
					{
						System.Collections.IList l = DbConnection.Current.getSingleColumn(string.Concat(new string[]
						{
							"SELECT v.variantenid FROM varianten v JOIN technologie t ON t.atechnologienummer=v.aartikelnummer AND t.technologieid=",
							this.TechnologieID.ToString()
						}), null);
						if (l != null && l.Count > 0)
						{
							// The cast assumes getSingleColumn returns the value as text; the
							// parsed ID is kept until a setter clears it.
							this.variantenIDcache = int.Parse((string)l[0]);
							return this.variantenIDcache;
						}
					}
				}
				// Reached when a technology is loaded, when the ID is zero or below, or when the
				// query found no row; the Technologie getter then loads it and throws for ID 0.
				return this.Technologie.Variante.ID;
			}
			set
			{
				// The variant always follows from the linked technology, so it cannot be set
				// directly.
				throw new System.NotImplementedException(Sprachtools.Translate("Einer Baugruppenposition darf keine VariantenID zugewiesen werden!"));
			}
		}

		public override bool IsDirektArtikel
		{
			get
			{
				// Always false, and the setter ignores any value.
				return false;
			}
			set
			{
			}
		}

		public int TechnologieID
		{
			get
			{
				return this.zdr.GetInt32("TechnologieID");
			}
			set
			{
				this.variantenIDcache = 0;
				// The old ID is read null-safe with default 0, so on a fresh row setting 42 queues
				// key 0.
				int oldTechnologieID = zdr.GetNullsafeInt("TechnologieID", 0);

				zdr["TechnologieID"] = value;

				if (value != oldTechnologieID)
				{
					if (zuLöschendeTechnologien == null)
					{
						zuLöschendeTechnologien = new System.Collections.Hashtable();
					}

					if (!zuLöschendeTechnologien.ContainsKey(oldTechnologieID))
					{
						zuLöschendeTechnologien.Add(oldTechnologieID, oldTechnologieID);
					}

					// The read here already returns the new value, so a technology that is linked
					// again leaves the queue; example: 5→7 queues 5, then 7→5 queues 7 and removes
					// 5.
					if (zuLöschendeTechnologien.ContainsKey(this.TechnologieID))
					{
						zuLöschendeTechnologien.Remove(this.TechnologieID);
					}
				}
			}
		}

		public void TechnologieIDSpeichern()
		{
			// Writes only the TechnologieID column for this row's MatZuOrdnungID straight to the
			// database, without the KopieNummer check that Update performs.
			DbConnection.Current.nonquery("UPDATE techposmatzuordnung SET Technologieid = " + TechnologieID.ToString() + " WHERE techposmatzuordnungid = " + base.MatZuOrdnungID.ToString());
		}

		public int StammtechnologieID
		{
			get
			{
				// IDs of zero or below give 0 without any database call.
				if(this.TechnologieID <= 0)
				{
					return 0;
				}

				return PPS.Planung.Technologien.Technologie.StammtechnologieID_DBCached(this.TechnologieID);
			}
		}

		public Technologie Technologie
		{
			get
			{
				if(aktTechnologie != null && aktTechnologie.ID == TechnologieID)
				{
					return aktTechnologie;
				}

				// Any non-zero ID, even a negative one, builds and caches a new Technologie.
				if(TechnologieID != 0)
				{
					return this.aktTechnologie = new Technologie(TechnologieID);
				}

				throw new System.ApplicationException(Sprachtools.Translate("Die zugewiesen Technologie existiert nicht!"));
			}

			set
			{
				variantenIDcache = 0;

				// A replaced technology is queued only if one was loaded; when none is loaded, the
				// old row ID can still be queued later by the TechnologieID setter.
				if(!object.ReferenceEquals(aktTechnologie, value) && aktTechnologie != null)
				{
					if (zuLöschendeTechnologien == null)
					{
						zuLöschendeTechnologien = new System.Collections.Hashtable();
					}

					// The ContainsKey guard applies both to a new route and to null, so an ID
					// already present is not added again.
					if((value == null || value.ID != aktTechnologie.ID) && !zuLöschendeTechnologien.ContainsKey(aktTechnologie.ID))
					{
						zuLöschendeTechnologien.Add(aktTechnologie.ID, aktTechnologie.ID);
					}
				}

				// Setting null clears only the cached object and leaves the row ID as it was, so
				// the next get reloads that same technology.
				aktTechnologie = value;

				if (value != null)
				{
					// The new ID is taken off the queue before the TechnologieID setter runs, and
					// that setter removes it again after it queues the old row ID.
					if (zuLöschendeTechnologien != null && zuLöschendeTechnologien.ContainsKey(value.ID))
					{
						zuLöschendeTechnologien.Remove(value.ID);
					}

					this.TechnologieID = value.ID;
				}
			}
		}

		public static void ÜberschriebeneBGTechnologienLöschen()
		{
			// Returning early avoids running a query when nothing is queued.
			if (zuLöschendeTechnologien == null || zuLöschendeTechnologien.Count == 0)
			{
				return;
			}

			// The list starts with 0 so that each queued key can simply be appended after a comma.
			string sql = "SELECT technologieID FROM technologie WHERE kopienummer > 0 AND technologieID IN (0";

			foreach (System.Collections.DictionaryEntry d in zuLöschendeTechnologien)
			{
				sql += "," + d.Key.ToString();
			}

			// Both exclusions read the database, so new assignments must be saved first; an old ID
			// whose stored row still references it is not deleted.
			sql += ") AND technologieID NOT IN (SELECT DISTINCT technologieID FROM Fertigungsauftrag WHERE technologieID IS NOT NULL)";
			sql += " AND technologieID NOT IN (SELECT DISTINCT technologieID FROM TechPosMatZuordnung WHERE technologieID IS NOT NULL)";

			using (IDataReaderEx d11 = DbConnection.Current.getResultReaderEx(sql))
			{
				while (d11.Read())
				{
					// An exception from one deletion is discarded and the loop goes on with the
					// next ID.
					try
					{
						Technologie tt = new Technologie(d11.GetInt32("technologieID"));
						tt.Delete();
					}
					catch { }
				}
			}

			// The queue is emptied even for IDs that were not deleted, so they are not checked
			// again.
			zuLöschendeTechnologien = new System.Collections.Hashtable();
		}

		public bool CanEigenleistung
		{
			get
			{
				// CanEigenleistung is stored in column bEigenfertigung.
				return this.zdr.GetBoolean("bEigenfertigung");
			}
			set
			{
				this.zdr["bEigenfertigung"] = value;
			}
		}

		public bool CanEinkauf
		{
			get
			{
				// CanEinkauf is stored in column bLagerentnahme.
				return this.zdr.GetBoolean("bLagerentnahme");
			}
			set
			{
				this.zdr["bLagerentnahme"] = value;
			}
		}

		/// <summary>
		/// Kept only in memory, not in the row, and true by default.
		/// </summary>
		public bool VonAG { get; set; } = true;

		public BaugruppenPosition() : base(null)
		{
		}

		public BaugruppenPosition(TechnologiePosition techPos, int technologieID) : base(null)
		{
			// The row must exist before any property setter runs, and the object is stored at
			// ObjektIndex so the row leads back to this instance.
			this.zdr = techPos.BaugruppenCollection.Table.AddDataRow();
			this.zdr[zdr.ObjektIndex] = this;
			this.TechPosID = techPos.PosID;
			// Here technologieID is the linked sub-assembly technology, while the parent comes
			// from the position; on a new row this setter queues key 0.
			this.TechnologieID = technologieID;
			this.ObertechnologieID = techPos.ParentTechnologieID;
			zdr["fpMengeFix"] = 0;
			zdr["fpMengeVar"] = 0;
			zdr["fpMaterialFaktor"] = 0.0;
			CanEigenleistung = true;
			CanEinkauf = true;
			this.OptionalSelected = OptionalSelected.NonOptional;
			base.MaterialBaugruppenBezug = Enumerations.MatBgBezug.BezugAufAusbringgröße;
			this.Bemerkung = "";
			zdr["fpEntnommen"] = 0;
			zdr["fpEntnommenWE"] = EinheitenTabelle.GetStandardEinheit(EinheitKategorie.Menge).ID;
			zdr.Table.Fehlerdiagnose_SpeichernErlauben = false;
			zdr["bKundenbeistellung"] = 0;
			zdr["LagerplatzID"] = DBNull.Value;
		}

		/// <summary>
		/// The chained constructor fills in defaults first, and the values from elb then overwrite
		/// them; LagerplatzID 0 is stored as DBNull.
		/// </summary>
		internal BaugruppenPosition(TechnologiePosition techPos, EigenleistungBaugruppe elb) : this(techPos, elb.Baugruppe.Technologie.ID)
		{
			zdr["fpMengeFix"] = elb.MengeFix.Wert;
			zdr["fpMengeFixWE"] = elb.MengeFix.AktEinheit.ID;
			zdr["fpMengeVar"] = elb.MengeVar.Wert;
			zdr["fpMengeVarWE"] = elb.MengeVar.AktEinheit.ID;
			zdr["bEigenfertigung"] = elb.CanEigen ? 1 : 0;
			zdr["bLagerentnahme"] = elb.CanLager ? 1 : 0;
			zdr["fpMaterialFaktor"] = 0;
			zdr["bKundenbeistellung"] = 0;
			if (elb.LagerplatzID == 0)
			{
				zdr["LagerPlatzID"] = DBNull.Value;
			}
			else
			{
				zdr["LagerPlatzID"] = elb.LagerplatzID;
			}
			OptionalSelected = elb.IsOptional ? OptionalSelected.OptionalAndNonSelected : OptionalSelected.NonOptional;
			MaterialBaugruppenBezug = elb.MaterialBaugruppenBezug;
			Bemerkung = elb.Bemerkung == null ? "" : elb.Bemerkung;
		}

		/// <summary>
		/// Unlike the constructor above, technologieID here becomes the parent technology, while
		/// the linked technology, quantities and flags are taken from oldPos.
		/// </summary>
		public BaugruppenPosition(TechnologiePosition techPos, int technologieID, BaugruppenPosition oldPos) : base(null)
		{
			this.zdr = techPos.BaugruppenCollection.Table.AddDataRow();
			this.zdr[zdr.ObjektIndex] = this;
			this.TechPosID = techPos.PosID;
			this.TechnologieID = oldPos.TechnologieID;
			this.ObertechnologieID = technologieID;
			this.MengeFix = oldPos.MengeFix;
			this.MengeVar = oldPos.GetMengeVar();
			this.CanEigenleistung = oldPos.CanEigenleistung;
			this.CanEinkauf = oldPos.CanEinkauf;
			this.OptionalSelected = oldPos.OptionalSelected;
			this.MaterialBaugruppenBezug = oldPos.MaterialBaugruppenBezug;
			this.Bemerkung = oldPos.Bemerkung;
			zdr["fpMaterialFaktor"] = oldPos.zdr["fpMaterialFaktor"];
			zdr["bKundenbeistellung"] = oldPos.IsKundenbeistellung ? 1 : 0;
			zdr["LagerPlatzID"] = oldPos.zdr["LagerPlatzID"];
			this.EntnommeneMenge = oldPos.EntnommeneMenge;
			zdr.Table.Fehlerdiagnose_SpeichernErlauben = false;
		}

		/// <summary>
		/// Wraps a row that already exists; empty quantities are filled with the base article's PPS
		/// unit, and the same query runs once for each missing quantity.
		/// </summary>
		public BaugruppenPosition(ZephirDataRow zdr) : base(zdr)
		{
			if (this.TechnologieID != 0)
			{
				string sql = "SELECT ba.ppseinheitID " +
								"FROM technologie t " +
								"JOIN varianten v ON v.aartikelnummer = t.atechnologienummer " +
								"JOIN basisartikel ba ON v.BasisartikelID = ba.BasisartikelID " +
								"WHERE t.technologieid = " +this.TechnologieID.ToString();
								

				if (this.MengeFix == null)
				{
					using (IDataReaderEx d = DbConnection.Current.getResultReaderEx(sql))
					{
						if (d.Read())
						{
							this.MengeFix = new WertEinheit(EinheitenTabelle.GetEinheitByID(d.GetInt32("ppseinheitID")));
						}
					}
				}
				if (base.GetMengeVar() == null)
				{
					using (IDataReaderEx d2 = DbConnection.Current.getResultReaderEx(sql))
					{
						if (d2.Read())
						{
							// The variable quantity becomes 1 only when the fixed quantity is 0;
							// example: fixed 0 gives variable 1, fixed 3 gives variable 0.
							this.zdr["fpMengeVar"] = (this.MengeFix.Wert != 0m) ? 0 : 1;
							this.zdr["fpMengeVarWE"] = d2.GetInt32("ppseinheitID");
						}
					}
				}
			}
		}

		public void Delete()
		{
			this.zdr.Delete();
		}

		public override MatZuordnungBaseDaten GetMatZuordnungBaseDaten()
		{
			// The entry is identified by TechnologieID with IstTechPosition true, so VariantenID
			// is 0 and EKP is fixed at 0.
			return new MatZuordnungBaseDaten
			{
				TechPosMatZuordungID = this.MatZuOrdnungID,
				EKP = new decimal?(0m),
				Lieferzeit = null,
				TechnologieID = this.TechnologieID,
				VariantenID = 0,
				IstTechPosition = true,
				Bezeichnung = this.Bezeichnung,
				Bemerkung = this.Bemerkung,
				MengeFix = this.MengeFix,
				MengeVar = this.MengeVar,
				Bezug = this.MaterialBaugruppenBezug,
				OberTechnologieID = this.ObertechnologieID,
				IsKundenbeistellung = this.IsKundenbeistellung,
				LagerplatzID = this.LagerplatzID
			};
		}

		public override string ToString()
		{
			string ret = "";
			if (this.OptionalSelected == OptionalSelected.OptionalAndNonSelected || this.OptionalSelected == OptionalSelected.OptionalAndSelected)
			{
				ret = ret + Sprachtools.Translate("OPTIONAL") + ", ";
			}
			// When both flags are false, no flag text is added.
			if (this.CanEigenleistung && this.CanEinkauf)
			{
				ret = ret + Sprachtools.Translate("EIGENLEISTUNG & EINKAUF") + ", ";
			}
			else if (this.CanEigenleistung && !this.CanEinkauf)
			{
				ret = ret + Sprachtools.Translate("EIGENLEISTUNG") + ", ";
			}
			else if (!this.CanEigenleistung && this.CanEinkauf)
			{
				ret = ret + Sprachtools.Translate("EINKAUF") + ", ";
			}
			// Decimal places come from MengenAngabenNKS_PPS; a setting of 2 gives format "n2", for
			// example "variable Menge: 1,00"; the Losgröße part below also loads the technology.
			ret = ret + Sprachtools.Translate("variable Menge") + ": " + GetMengeVar().ToString("n" + ZephirEinrichtung.GetEinrichtung().MengenAngabenNKS_PPS.ToString());
			ret = ret + "; " + Sprachtools.Translate("fixe Menge") + ": " + this.MengeFix.ToString("n" + ZephirEinrichtung.GetEinrichtung().MengenAngabenNKS_PPS.ToString());
			ret = ret + "; " + Sprachtools.Translate("Losgröße") + ": " + this.Technologie.Losgröße.ToString("n" + ZephirEinrichtung.GetEinrichtung().MengenAngabenNKS_PPS.ToString());
			return ret;
		}

		public static System.Collections.ArrayList GetOberArtikelIDs(int baugruppenArtikelID, bool rekursiv)
		{
			// The call is non-recursive, passes false, and so keeps only technologies with
			// Kopienummer 0.
			System.Collections.ArrayList techIDs = GetOberTechnologieIDs(baugruppenArtikelID, rekursiv, false);
			if(techIDs.Count == 0)
			{
				// An empty list is returned before any SQL, since an IN clause cannot be empty.
				return new System.Collections.ArrayList();
			}

			string sql = "SELECT VariantenID FROM varianten WHERE technologieID in (" + ((int)techIDs[0]).ToString();

			for (int i = 1; i < techIDs.Count; ++i)
			{
				sql += ", " + techIDs[i].ToString();
			}
			sql += ")";

            System.Collections.ArrayList res = new System.Collections.ArrayList();

            using (IDataReaderEx d = DbConnection.Current.getResultReaderEx(sql))
			{
				while (d.Read())
				{
					res.Add(d.GetInt32("VariantenID"));
				}
			}
			return (System.Collections.ArrayList)res.SortiereSpeziell();
		}

		/// <summary>
		/// Gibt alle Baugruppentechnologien zurück, die die angegebene Baugruppe direkt oder indirekt enthalten
		/// </summary>
		/// <param name="baugruppenArtikelID">VariantenID der Baugruppe</param>
		/// <param name="rekursiv">Rekursiv bis zur Wurzeltechnologie.</param>
		/// <param name="fertigigungsaufträge">SOLLEN FERTIGUNGSAUFTRÄGE IEINBEZOGEN WERDEN?</param>
		public static System.Collections.ArrayList GetOberTechnologieIDs(int baugruppenArtikelID, bool rekursiv, bool fertigigungsaufträge)
		{
			System.Collections.ArrayList startkandidaten = new System.Collections.ArrayList();

			// Start points are the technologies whose atechnologienummer equals the article number
			// of the given variant.
			using (IDataReaderEx d = DbConnection.Current.getResultReaderEx("SELECT DISTINCT t.TechnologieID FROM varianten v JOIN technologie t ON t.aTechnologienummer = v.aArtikelnummer WHERE v.VariantenID = " + baugruppenArtikelID.ToString()))
			{
				while (d.Read())
				{
					if (!d.IsDBNull("TechnologieID"))
					{
						startkandidaten.Add(d.GetInt32("TechnologieID"));
					}
				}
			}

			if(startkandidaten.Count < 1)
			{
				return new System.Collections.ArrayList();
			}

			System.Collections.ArrayList oberkandidaten = new System.Collections.ArrayList();
			System.Collections.ArrayList neueOberkandidaten = new System.Collections.ArrayList();

			// One level upward per round, with at most 50 rounds; each round queries only the
			// parents found in the round before.
			for (int i = 0; i < 50; ++i)
			{
				if (i > 0 && neueOberkandidaten.Count < 1)
				{	// abbrechen, wenn keine neuen oberkandidaten gefunden wurden
					break;
				}

				string sql = "SELECT DISTINCT tpmz.OberTechnologieID FROM Technologie t JOIN techposmatzuordnung tpmz ON tpmz.TechnologieID = t.TechnologieID WHERE t.TechnologieID IN (";

				if (i == 0)
				{
					sql += startkandidaten[0].ToString();
					for (int j = 1; j < startkandidaten.Count; ++j)
					{
						sql += ", " + ((int)startkandidaten[j]).ToString();
					}
				}
				else
				{
					sql += neueOberkandidaten[0].ToString();
					for (int j = 1; j < neueOberkandidaten.Count; ++j)
					{
						sql += ", " + ((int)neueOberkandidaten[j]).ToString();
					}
				}
				// Start IDs and every parent found so far are excluded, so a cycle produces no new
				// rows and the loop stops.
				sql += ") AND (tpmz.OberTechnologieID NOT IN (" + startkandidaten[0].ToString();
				for (int j = 1; j < startkandidaten.Count; ++j)
				{
					sql += ", " + ((int)startkandidaten[j]).ToString();
				}
				for (int j = 0; j < oberkandidaten.Count; ++j)
				{
					sql += ", " + ((int)oberkandidaten[j]).ToString();
				}
				sql += "))";

				bool neueOberGefunden = false;
				neueOberkandidaten.Clear();
				using (IDataReaderEx d = DbConnection.Current.getResultReaderEx(sql))
				{
					while (d.Read())
					{
						neueOberkandidaten.Add(d.GetInt32("OberTechnologieID"));
						oberkandidaten.Add(d.GetInt32("OberTechnologieID"));
						neueOberGefunden = true;
					}
				}

				// Without rekursiv only the first round runs, which gives the direct parents.
				// Example: A is in 10, 10 is used by 20 and 30, 20 is used by 40; recursive gives
				// 20, 30, 40.
				if (!rekursiv || !neueOberGefunden)
					// wenn nicht rekursiv (im zweiten resultset wird eigentlich nur immer dass gleiche wie im ersten angezeigt, ist also nur redundant)
					// wenn nix gefunden wurde
				{
					break;
				}
			}

			if(oberkandidaten.Count == 0)
			{
				return new System.Collections.ArrayList();
			}

			// With fertigigungsaufträge true, every parent is returned, copies included; otherwise
			// only those with Kopienummer 0 remain.
			if (fertigigungsaufträge)
			{
				int[] info = new int[oberkandidaten.Count];
				for (int i = 0; i < oberkandidaten.Count; ++i)
				{
					info[i] = (int)oberkandidaten[i];
				}

				return (System.Collections.ArrayList)new System.Collections.ArrayList(info).SortiereSpeziell();
			}
			else
			{
				string sql = "SELECT TechnologieID FROM Technologie WHERE TechnologieID in (" + oberkandidaten[0].ToString();

				for (int i = 1; i < oberkandidaten.Count; ++i)
				{
					sql += ", " + ((int)oberkandidaten[i]).ToString();
				}
				sql += ") AND Kopienummer = 0";

				oberkandidaten.Clear();
				using (IDataReaderEx d = DbConnection.Current.getResultReaderEx(sql))
				{
					while (d.Read())
					{
						oberkandidaten.Add(d.GetInt32("TechnologieID"));
					}
				}
				int[] info = new int[oberkandidaten.Count];
				for (int i = 0; i < oberkandidaten.Count; ++i)
				{
					info[i] = (int)oberkandidaten[i];
				}

				return (System.Collections.ArrayList)new System.Collections.ArrayList(info).SortiereSpeziell();
			}
		}

		public override void Update()
		{
			// New rows, and rows linking a technology with KopieNummer 0, are rejected before the
			// table is saved.
			if(this.IsNew || this.Technologie.KopieNummer == 0)
			{
				throw new ZephirException(Sprachtools.Translate("Eine Baugruppe darf keine Stammtechnologie referenzieren"));
			}
			// Saving goes through the row's table as a whole.
			zdr.Table.Update();
		}


		#region IBaugruppenPosition-Members

		public System.Collections.ArrayList GetOberTechIds(int BAGArtID, bool FA)
		{
			// Always recursive; only the copy filter is left to the caller.
			return GetOberTechnologieIDs(BAGArtID, true, FA);
		}


        public LightELB LightELB
        {
            get
            {
                return new LightELB
                {
                    MengeFix = this.MengeFix,
                    MengeVar = this.MengeVar,
                    EntnommeneMenge = EntnommeneMenge,
                    CanEigen = CanEigenleistung,
                    CanLager = CanEinkauf,
                    MaterialFaktor = zdr.IsDBNull("fpMaterialFaktor") ? 0 : Convert.ToDecimal(zdr["fpMaterialFaktor"]),
                    IsOptional = OptionalSelected == OptionalSelected.OptionalAndNonSelected || OptionalSelected == OptionalSelected.OptionalAndSelected,
                    MaterialBaugruppenBezug = this.MaterialBaugruppenBezug,
                    Bemerkung = this.Bemerkung
                };
            }
            set
            {
                // MengeFix and MengeVar must not be null, because their value and unit are read
                // directly.
                zdr["fpMengeFix"] = value.MengeFix.Wert;
                zdr["fpMengeFixWE"] = value.MengeFix.AktEinheit.ID;
                zdr["fpMengeVar"] = value.MengeVar.Wert;
                zdr["fpMengeVarWE"] = value.MengeVar.AktEinheit.ID;
                zdr["bEigenfertigung"] = value.CanEigen ? 1 : 0;
                zdr["bLagerentnahme"] = value.CanLager ? 1 : 0;
                zdr["fpMaterialFaktor"] = value.MaterialFaktor;
                // IsOptional true always maps to OptionalAndNonSelected, so after a round trip
                // OptionalAndSelected becomes non-selected.
                OptionalSelected = value.IsOptional ? OptionalSelected.OptionalAndNonSelected : OptionalSelected.NonOptional;
                MaterialBaugruppenBezug = value.MaterialBaugruppenBezug;
                Bemerkung = value.Bemerkung;
                this.EntnommeneMenge = value.EntnommeneMenge;
            }
        }

        #endregion
    }

    /// <summary>
    /// Carries quantities, flags and the note between rows through the LightELB property; its
    /// internal fields are visible only inside this assembly.
    /// </summary>
    public class LightELB
    {
        #region Member
        internal WertEinheit MengeFix;
        internal WertEinheit MengeVar;
        internal WertEinheit EntnommeneMenge;
        internal bool CanEigen, CanLager;
        internal decimal MaterialFaktor;
        internal bool IsOptional;
        internal Enumerations.MatBgBezug MaterialBaugruppenBezug;
        internal string Bemerkung;

        #endregion
    }


}
