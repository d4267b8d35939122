/*
 * Models one storage slot inside a storage area, stored as a row of the lagerplatz table. A new
 * slot is inserted into the database as soon as it is constructed, added to its area's slot list
 * and registered with LagerManager; the remaining fields reach the row only when Save runs. Laden
 * and Kopieren build slots through the private constructor instead, so they write (or skip
 * writing) the row themselves. Stock figures and lock flags are not cached here but read live from
 * lagervariante, lagerbereich and lagerort on every access. Equality and hashing go by the
 * database ID alone.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Text;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.Misc;
using DatabaseLibrary;
using WindowsControlLibrary.Globalization;

namespace WaWi.Artikel.Lagerverwaltung
{
	public class LagerPlatz : IDatabaseRow
	{
		private DbConnection dbConn = DbConnection.Current;

		/// <summary>
		/// Shared placeholder built lazily through the private constructor, so it has no area, no
		/// database row and an ID of 0.
		/// </summary>
		private static LagerPlatz dummyLagerplatz;
		internal static LagerPlatz Dummy
		{
			get { if (dummyLagerplatz == null) dummyLagerplatz = new LagerPlatz(); return dummyLagerplatz; }
		}

		/// <summary>
		/// Measurements may stay null for instances from the private constructor; the public
		/// properties below then hand out a zero value instead.
		/// </summary>
		protected WertEinheit höhe;
		protected WertEinheit länge;
		protected WertEinheit breite;
		protected WertEinheit tragkraft;

		protected WaWi.Artikel.Artikelstamm.Variante artikel;
		protected LagerBereich bereich;
		protected string bezeichnung;
		protected int id;
		protected int nummer;
		protected int kapazität;
		protected bool isDefault, isNew;
		public bool Archiviert;
		public bool LagerplatzSperre;

		/// <summary>
		/// Skips Insert, so nothing is written to the database; Dummy, Kopieren and Laden fill the
		/// fields themselves.
		/// </summary>
		private LagerPlatz() { }
		internal LagerPlatz(LagerBereich Bereich)
			: this(Bereich, false)
		{ }
		/// <summary>
		/// Contructor für einen neuen Lagerplatz
		/// </summary>
		/// <param name="Bereich">Bereich</param>
		/// <param name="IsDefault">Default-Lagerplatz des Bereiches</param>
		public LagerPlatz(LagerBereich Bereich, bool IsDefault)
		{
			bereich = Bereich;
			// Insert runs before the name and the default flag are set, so the new row holds only
			// area, location and number until Save is called.
			Insert();
			isDefault = IsDefault;
			// Assigned after isDefault because the setter forces an empty name for the default
			// slot.
			Bezeichnung = isDefault ? "" : "Neuer Lagerplatz".Translate();
			kapazität = 0;
			höhe = new WertEinheit(WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetStandardEinheit(EinheitKategorie.Länge));
			länge = new WertEinheit(WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetStandardEinheit(EinheitKategorie.Länge));
			breite = new WertEinheit(WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetStandardEinheit(EinheitKategorie.Länge));
			tragkraft = new WertEinheit(WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetStandardEinheit(EinheitKategorie.Gewicht));
		}

		public WaWi.Artikel.Artikelstamm.Variante Artikel
		{
			get { return artikel; }
			set { artikel = value; }
		}

		public LagerBereich LagerBereich { get { return bereich; } }
		public Lager Lager { get { return bereich.Lager; } }
		public WertEinheit Breite
		{
			get
			{
				// A null field yields a fresh zero value in the standard length unit, so changing
				// that returned object does not change the slot.
				if (breite != null)
					return breite;
				else
					return new WertEinheit(decimal.Zero, WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetStandardEinheit(EinheitKategorie.Länge));
			}
			set { breite = value; }
		}
		public WertEinheit Höhe
		{
			get
			{
				if (höhe != null)
					return höhe;
				else
					return new WertEinheit(decimal.Zero, WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetStandardEinheit(EinheitKategorie.Länge));
			}
			set { höhe = value; }
		}
		public WertEinheit Länge
		{
			get
			{
				if (länge != null)
					return länge;
				else
					return new WertEinheit(decimal.Zero, WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetStandardEinheit(EinheitKategorie.Länge));
			}
			set { länge = value; }
		}
		public WertEinheit Tragfähigkeit
		{
			get
			{
				if (tragkraft != null)
					return tragkraft;
				else
					return new WertEinheit(decimal.Zero, WindowsControlLibrary.SpecialControls.Einheiten.EinheitenTabelle.GetStandardEinheit(EinheitKategorie.Gewicht));
			}
			set { tragkraft = value; }
		}

		public bool IsDefault { get { return isDefault; } set { isDefault = value; } }
		/// <summary>
		/// Any area type other than Normal counts, including the goods-in and goods-out types that
		/// IsZwischenlager checks.
		/// </summary>
		public bool IsHilfslager { get { return bereich.LagerTyp != LagerTyp.Normal; } }
		public bool IsKundenbeistellung { get { return bereich.LagerTyp == LagerTyp.Kundenbeistelllager; } }
		public bool IsKundenkonsignationsnlager { get { return bereich.LagerTyp == LagerTyp.Kundenkonsignationslager; } }
		public bool IsLieferantenbeistellung { get { return bereich.LagerTyp == LagerTyp.Lieferantenbeistelllager; } }
		public bool IsNew { get { return isNew; } set { this.isNew = value; } }
		public bool IsReparaturlager { get { return bereich.LagerTyp == LagerTyp.Reparaturlager; } }
		public bool IstVirtuell { get { return bereich.IstVirtuell; } }
		public bool IsZwischenlager
		{
			get { return bereich.LagerTyp == LagerTyp.Wareneingangslager || bereich.LagerTyp == LagerTyp.Warenausgangslager; }
		}
		/// <summary>
		/// Each read runs a query keyed on the slot ID; nothing is cached.
		/// </summary>
		public bool LagerBereichSperre { get { return GetLagerBereichSperre(this.id); } }
		public bool LagerSperre { get { return GetLagerSperre(this.id); } }
		public decimal Bestand
		{
			get
			{
				// Without an assigned variant the stock is 0, and no query is run.
				if (this.Artikel != null)
				{
					return this.BestandFürVariante(this.Artikel.ID);
				}
				else
					return 0;
			}
		}

		public decimal BestandFürVariante(int VariantenID)
		{
			object o = dbConn.getScalar("SELECT fpBestand FROM lagervariante WHERE LagerplatzID={0} AND VariantenID={1}".Frmt(id, VariantenID));
            // A missing lagervariante row (null scalar) gives 0.
            return o != null ? Convert.ToDecimal(o) : 0;
        }

        /// <summary>
        /// Eineindeutige ID des Lagerplatzes
        /// </summary>
        public int ID { get { return id; } set { id = value; } }
		public int Kapazität { get { return kapazität; } set { kapazität = value; } }
		/// <summary>
		/// nicht einzigartige Nummer des Lagerplatzes im Lagerbereich
		/// </summary>
		public int Nummer { get { return nummer; } set { nummer = value; } }

		/// <summary>
		/// Bezeichnung des Lagerplatzes.
		/// Für den Default-Lagerplatz wird immer String.Empty zurückgegeben
		/// </summary>
		public string Bezeichnung
		{
			// With no usable name the number stands in: nummer 7 and name "  " give "7". The
			// default slot always shows an empty name.
			get { return isDefault ? "" : string.IsNullOrWhiteSpace(bezeichnung) ? nummer.ToString() : bezeichnung; }
			set { bezeichnung = isDefault ? "" : value ?? ""; }
		}
		/// <summary>
		///  Bezeichnung des Lagerplatzes.
		/// Für den Default-Lagerplatz wird bisner null => String.Empty zurückgegeben wegen DatenMigration
		/// </summary>
		internal string InterneBezeichnung
		{
			// Unlike Bezeichnung, this never substitutes the number, so callers see the stored
			// text or an empty string.
			get { return isDefault ? "" : bezeichnung ?? ""; }
			set { bezeichnung = isDefault ? "" : value ?? ""; }
		}
		public string FullName
		{
			get
			{
				var bezeichnung = this.Bezeichnung;
				// The default slot is named after its area. Otherwise the name is compared with
				// the area's full name (separators turned into spaces) and then with the area's
				// own name, which avoids repeating that text; any other name is appended after a
				// separator.
				if (isDefault)
					return bereich.FullName;
				if (bereich.FullName.Replace(Lager.Separator, " ") == bezeichnung)
					return Lager.Separator2 + bezeichnung;
				else if (bereich.Bezeichnung == bezeichnung)
					return $"{Lager.Bezeichnung} {Lager.Separator2}{bezeichnung}";
				else
					return bereich.FullName + Lager.Separator + bezeichnung;
			}
		}
		public string FullNumber
		{
			get
			{
				StringBuilder s = new StringBuilder();
				s.Append(this.LagerBereich.FullNumber);
				// The default slot has the same full number as its area.
				if (!isDefault)
					s.Append(Lager.Separator).Append(nummer);
				return s.ToString();
			}
		}

		/// <summary>
		/// Registers the slot with LagerManager; the parameter plays no part.
		/// </summary>
		private void AddToManager(int ID)
		{
			LagerManager.AddLagerPlatz(this);
		}

		public void Delete()
		{
			// Removes the row and the area's list entry only; the LagerManager registration is not
			// touched here.
			dbConn.nonquery("DELETE FROM lagerplatz WHERE LagerplatzID={0}".Frmt(this.id));
			this.bereich.Lagerplätze.Remove(this);
		}
		public override bool Equals(object B)
		{
			// Delegates to the == operator, so two slots with the same ID are equal even when they
			// are different objects. This matches GetHashCode.
			return B != null && B is LagerPlatz && (B as LagerPlatz) == this;
		}
		/// <summary>
		/// Gibt den Bestand des Lagerplatzes zurück um ein neuen Bestand zu errechnen.
		/// </summary>
		public decimal GetBestand(out decimal Bestellt, out decimal Verfügt, out decimal InProduktion)
		{
			StringBuilder join;
			join = new StringBuilder();
			// Sums over every variant stored on this slot; IFNULL makes a slot with no rows report
			// zeros. The selected columns come in the order Bestand, Verfügt, Bestellt,
			// InProduktion, which differs from the order of the out parameters.
			join.Append("SELECT IFNULL(SUM(fpBestand),0),IFNULL(SUM(fpVerfuegt),0),IFNULL(SUM(fpBestellt),0),IFNULL(SUM(fpInProduktion),0)")
				.Append(" FROM lagervariante")
				.Append(" WHERE LagerplatzID=").Append(this.id);

			IList val = DbConnection.Current.getSingleRow_Raw(join.ToString());
			if (val != null && val.Count > 0)
			{
				Verfügt = DbTools.ToNullsafeDecimal(val[1]);
				Bestellt = DbTools.ToNullsafeDecimal(val[2]);
				InProduktion = DbTools.ToNullsafeDecimal(val[3]);
				return DbTools.ToNullsafeDecimal(val[0]);
			}
			else
			{
				Verfügt = 0;
				Bestellt = 0;
				InProduktion = 0;
				return 0;
			}
		}
		public override int GetHashCode()
		{
			return id.GetHashCode();
		}

		private void Insert()
		{
			bereich.Lagerplätze.Add(this);

			dbConn.BeginTransaction_OBSOLETE();
			// The number is taken as one above the highest in the area: with slots 1, 2 and 5 the
			// new slot gets 6. This object is already in the list with number 0, so it does not
			// raise the maximum.
			if (this.nummer == 0)
			{
				foreach (var lp in bereich.Lagerplätze)
					nummer = Math.Max(nummer, lp.nummer);
				nummer++;
			}

			id = dbConn.InsertValues_ID("lagerplatz",
				new Parameter("LagerbereichID", bereich.ID),
				new Parameter("LagerortID", bereich.Lager.ID),
				new Parameter("Nummer", nummer));
			// Stays true until Save clears it.
			isNew = true;
			dbConn.Commit_OBSOLETE();
			this.AddToManager(id);
		}
		/// <summary>
		/// Returns true when another slot in the same area already uses the number, that is, when
		/// the number is taken.
		/// </summary>
		public bool CheckNummer(int Nummer)
		{
			return this.dbConn.getScalar("SELECT LagerplatzID FROM lagerplatz WHERE LagerplatzID<>{0} AND LagerbereichID={1} AND Nummer={2}".Frmt(this.id, this.bereich.ID, Nummer)) != null;
		}
		public void Save()
		{
			ParameterArray paramList = new ParameterArray();
			paramList.Add(new Parameter("LagerbereichID", bereich.ID));
			paramList.Add(new Parameter("LagerortID", bereich.Lager.ID));
			paramList.Add(new Parameter("bDefault", isDefault));
			paramList.Add(new Parameter("Nummer", nummer));
			// The raw stored name is written, never the number substitute from Bezeichnung.
			paramList.Add(new Parameter("aBez", bezeichnung));
			paramList.Add(new Parameter("Kapazitaet", kapazität));
			paramList.Add(new Parameter("VariantenID", artikel == null ? null : artikel.VariantenID));
			paramList.Add(new Parameter("bArchiv", Archiviert));
			paramList.Add(new Parameter("bLagerplatzSperre", LagerplatzSperre));
			// Writes the fields directly, not the zero-defaulting properties.
			paramList.AddRange(WertEinheitParameter.ParameterArray("fpHoehe", höhe));
			paramList.AddRange(WertEinheitParameter.ParameterArray("fpLaenge", länge));
			paramList.AddRange(WertEinheitParameter.ParameterArray("fpBreite", breite));
			paramList.AddRange(WertEinheitParameter.ParameterArray("fpTragkraft", tragkraft));

			// Overwrites every listed column of the row with this ID.
			dbConn.UpdateValues("lagerplatz", "LagerplatzID=" + id, paramList.ToArray());
			isNew = false;
		}
		public override string ToString()
		{
			// For example, "7 - Fach 3 (area number / area name)".
			return nummer + " - " + Bezeichnung + " (" + this.LagerBereich.FullNumber + " / " + this.LagerBereich.FullName + ")";
        }

		#region Statics
		public static bool operator ==(LagerPlatz A, LagerPlatz B)
		{
			// Both null, or both with the same ID, return true.
			if ((object)B == null) return (object)A == null;
			// The casts to object avoid calling this operator recursively. If only one side is
			// null the result is false; otherwise the IDs decide.
			return (object)A != null && A.ID == B.ID;
		}

		public static bool operator !=(LagerPlatz A, LagerPlatz B)
		{
			return !(A == B);
		}

		public static bool GetLagerBereichSperre(int ID)
		{
			var DbConn = DbConnection.Current;

			StringBuilder query = new StringBuilder();
			// Yields false when no row matches, or when the flag reads as anything other than "1".
			query.Append("SELECT ").Append(DbConn.Functions.SQL_Cache.ExpressionString).Append(" bBereichsperre")
				.Append(" FROM lagerbereich lb")
				.Append(" LEFT JOIN lagerplatz lp ON lp.LagerbereichID=lb.LagerBereichID")
				.Append(" WHERE lp.LagerplatzID=").Append(ID);
			object o = DbConn.getScalar(query.ToString());
			return o != null && o.ToString() == "1";
		}

		public static bool GetLagerSperre(int ID)
		{
			var DbConn = DbConnection.Current;

			StringBuilder query = new StringBuilder();
			// Reads the lock flag of the location (lagerort) that the slot points to.
			query.Append("SELECT ").Append(DbConn.Functions.SQL_Cache.ExpressionString).Append(" lo.bLagersperre")
				.Append(" FROM lagerort lo")
				.Append(" JOIN lagerplatz lp ON lp.LagerOrtID=lo.LagerOrtID")
				.Append(" WHERE lp.LagerplatzID=").Append(ID);
			object o = DbConn.getScalar(query.ToString());
			return o != null && o.ToString() == "1";
		}

		/// <summary>
		/// Kopiert einen LagerPlatz in ein anderes Lager/Bereich.
		/// </summary>
		public static LagerPlatz Kopieren(LagerPlatz Alterplatz, Lager Lagerneu, LagerBereich Bereichneu, bool Lagerplätzehinzufügen)
		{
			var DbConn = DbConnection.Current;

			var Neuerplatz = new LagerPlatz();
			// If BeginTransaction throws, the catch block rolls back this placeholder instead of a
			// null reference.
			IDbTransaction myTrans = DummyTransaction.Instance;
			try
			{
				myTrans = DbConn.BeginTransaction_OBSOLETE();
				Neuerplatz.bereich = Bereichneu;
				Neuerplatz.IsDefault = Alterplatz.IsDefault;
				int len = 0;
				// The copy's number is one above the highest in the target area, so an empty area
				// gives 1.
				foreach (LagerPlatz plat in Bereichneu.Lagerplätze)
				{
					if (plat.Nummer > len)
					{
						len = plat.Nummer;
					}
				}
				Neuerplatz.Nummer = len + 1;
				Neuerplatz.Artikel = Alterplatz.Artikel;
				// Set after IsDefault, so a default copy gets an empty name. A source with no name
				// passes its number as text: source number 4 becomes the copy's stored name "4".
				Neuerplatz.Bezeichnung = Alterplatz.Bezeichnung;
				Neuerplatz.Kapazität = Alterplatz.Kapazität;
				// Carrying capacity is taken from the raw field, while the three dimensions go
				// through their getters, so a missing dimension becomes zero.
				Neuerplatz.tragkraft = Alterplatz.tragkraft;
				Neuerplatz.Breite = Alterplatz.Breite;
				Neuerplatz.Länge = Alterplatz.Länge;
				Neuerplatz.Höhe = Alterplatz.Höhe;
				// The location ID comes from Lagerneu, not from the target area, so the caller
				// must pass the two consistently.
				Neuerplatz.ID = DbConn.InsertValues_ID("lagerplatz",
					new Parameter("LagerbereichID", Neuerplatz.bereich.ID),
					new Parameter("LagerortID", Lagerneu.LagerID),
					new Parameter("Nummer", Neuerplatz.nummer),
					new Parameter("aBez", Neuerplatz.bezeichnung),
					new Parameter("bDefault", Neuerplatz.isDefault),
					new Parameter("Kapazitaet", Neuerplatz.kapazität),
					new WertParameter("fpHoehe", Neuerplatz.höhe),
					new WertParameter("fpLaenge", Neuerplatz.länge),
					new WertParameter("fpBreite", Neuerplatz.breite),
					new WertParameter("fpTragkraft", Neuerplatz.tragkraft),
					new EinheitParameter("fpHoeheWE", Neuerplatz.höhe),
					new EinheitParameter("fpLaengeWE", Neuerplatz.länge),
					new EinheitParameter("fpBreiteWE", Neuerplatz.breite),
					new EinheitParameter("fpTragkraftWE", Neuerplatz.tragkraft),
					new Parameter("VariantenID", Neuerplatz.artikel == null ? null : Neuerplatz.artikel.VariantenID)
				);
				// Committed before the slot is registered; if anything fails first, the catch
				// rolls back and rethrows.
				myTrans.Commit();
				Neuerplatz.IsNew = true;
				LagerManager.AddLagerPlatz(Neuerplatz);
				// Without this flag the copy is registered in LagerManager but not added to the
				// target area's list.
				if (Lagerplätzehinzufügen)
				{
					Bereichneu.Lagerplätze.Add(Neuerplatz);
				}
				return Neuerplatz;
			}
			catch (Exception)
			{
				myTrans.Rollback();
				throw;
			}
		}

		/// <summary>
		/// Liefert alle Lagerplätze, die zu diesem Bereich gehören.
		/// </summary>
		public static List<LagerPlatz> Laden(LagerBereich Lagerbereich)
		{
			var DbConn = DbConnection.Current;

			var Ergebnis = new List<LagerPlatz>();
			using (IDataReaderEx r = DbConn.getResultReaderEx("SELECT * FROM lagerplatz WHERE LagerbereichID=" + Lagerbereich.ID))
			{
				while (r.Read())
				{
					var platz = new LagerPlatz();
					platz.bereich = Lagerbereich;

					try
					{
						// A VariantenID of 0 or null means no article. A failing load is swallowed
						// and leaves Artikel null.
						platz.Artikel = r.GetNullsafeInt("VariantenID", 0) == 0 ? null :
							Artikelstamm.Variante.Load(r.GetNullsafeInt("VariantenID", 0));
					}
					catch (Exception)
					{ } // Achtung: Das kann auch mal nach einem Crash passieren

					platz.id = r.GetInt32("LagerplatzID");
					platz.Höhe = WE.GetWertEinheit(r, "fpHoehe");
					platz.Länge = WE.GetWertEinheit(r, "fpLaenge");
					platz.Breite = WE.GetWertEinheit(r, "fpBreite");
					platz.tragkraft = WE.GetWertEinheit(r, "fpTragkraft");
					platz.kapazität = r.GetInt32("kapazitaet");
					// isDefault must be set before Bezeichnung, since the setter blanks the name
					// of the default slot.
					platz.isDefault = r.GetBoolean("bDefault");
					platz.Bezeichnung = r.GetNullsafeString("aBez");
					platz.nummer = r.GetInt32("Nummer");
					platz.Archiviert = r.GetBoolean("bArchiv");
					platz.LagerplatzSperre = r.GetBoolean("bLagerplatzSperre");
					Ergebnis.Add(platz);
					LagerManager.AddLagerPlatz(platz);
					if (platz.IsDefault)
					{
						// If several rows are flagged as default, the last one read becomes the
						// area's default slot.
						Lagerbereich.DefaultLagerPlatz = platz;
					}
				}
			}
			// The slots are registered with LagerManager but not added to the area's Lagerplätze
			// list; that is left to the caller.
			return Ergebnis;
		}
		#endregion // Statics
	}
}
