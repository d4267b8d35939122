/*
 * Holds one Baugruppe entry of a calculation basis as a database record that belongs to a
 * KalkAGGrundlagen parent. Fields are written through GetSaveParameter and read back in
 * LoadFieldsRaw under the same column names, while the work steps under this record are read
 * lazily by its ID. GetMengeVar turns the variable quantity into a requirement according to the
 * reference type, and ToString builds the display text on top of it. GetPPSEinheit serves two
 * methods: SaveKatalogartikelMengeUndEinheit, which stores the catalog article quantity per one
 * PPS unit, and GetKatalogartikelMengeNachMengenstaffel, which scales that stored quantity.
 */
using System;
using System.Collections;
using System.Data;
using Tools.Basis;
using Fenvito.Dal;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using PPS.Enumerations;
using PPS.PPSUtils;
using PPS.Planung.Technologien.Kalkulation.Datenklassen.KalkEinkaufspreisGrundlagen;
using WaWi.Artikel.Artikelstamm;
using WindowsControlLibrary;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls.Einheiten;
using DatabaseLibrary.Dal;
using WindowsControlLibrary.ZephirEinrichtung;

namespace PPS.Planung.Technologien.Kalkulation.Datenklassen
{
	public class KalkBgGrundlagen : Datensatz
	{
		public override TableDefinition TableDefinition { get; } = new TableDefinition(Fenvito.Dal.Schema.Tables.Kalkbggrundlagen
			, Sprachtools.Translate("Baugruppenkalkulationgrundlage"));


		private WertEinheit mengeVar;
		private WertEinheit mengeFix;
		private decimal ek;
		private int kalkAGGrundlagenID; // KalkAGGrundlagen = 1:N
		/// <summary>
		/// Stays null until the KalkArbeitsgänge getter fills it, after which the same list is
		/// returned.
		/// </summary>
		ArrayList kalkArbeitsgänge;
		private decimal kosten;
		private int rabattID;
		private string bezeichnung = "";
		private string nummer = "";
		BaugruppenBezugsArt bba;
		int variantenID;
		WertEinheit losgroesse;
		private MatBgBezug baugruppenBezug;
		int lieferantID;
	    private int katalogartikelID;
	    private int techposmatzuordnungid;
		private string lieferant = "";
		private string zeichnungsnummer = "";
		private int ppsEinheitID;
		private decimal katalogartikelMenge;
		private string katalogartikelEinheit;

		User user;

		/// <summary>
		/// Neither EKP nor Nachkalkuliert is among the save parameters or the loaded columns, so
		/// they only live in memory with this object.
		/// </summary>
		public KalkEKP EKP;
		public bool Nachkalkuliert;

		public int TechPosMatZuOrdnungID
		{
			get { return techposmatzuordnungid; }
			set { techposmatzuordnungid = value; }
		}

		public MatBgBezug BaugruppenBezug
		{
			get { return baugruppenBezug; }
			set { baugruppenBezug = value; }
		}

		public WertEinheit Losgroesse
		{
			get { return losgroesse; }
			set { losgroesse = value; }
		}

		public string Lieferant
		{
			get { return lieferant; }
			set { lieferant = value; }
		}

		public int LieferantID
		{
			get { return lieferantID; }
			set { lieferantID = value; }
		}

	    public int KatalogartikelID
	    {
	        get { return katalogartikelID; }
	        set { katalogartikelID = value; }
	    }

		public int VariantenID
		{
			get { return variantenID; }
			set { variantenID = value; }
		}

		public BaugruppenBezugsArt Baugruppenbezugsart
		{
			get { return bba; }
			set { bba = value; }
		}

		public decimal Kosten
		{
			get { return kosten; }
			set { kosten = value; }
		}

		public int RabattID
		{
			get { return rabattID; }
			set { rabattID = value; }
		}

		public ArrayList KalkArbeitsgänge
		{
			get
			{
				// Loads once: an empty result still leaves a non-null empty list, so the query is
				// not repeated; items come in ascending kalkAGGrundlagenID order and each gets
				// this record as parent.
				if (kalkArbeitsgänge == null)
				{
					kalkArbeitsgänge = new ArrayList();
					var strSql = "SELECT kalkAGGrundlagenID FROM kalkAGGrundlagen WHERE kalkBGGrundlagenID = " + ID + " ";
					strSql += "ORDER BY kalkAGGrundlagenID ASC";

					ZephirDataTable dt = new ZephirDataTable(dbConn, strSql);

					while (!dt.EOF)
					{
						kalkArbeitsgänge.Add(new KalkAGGrundlagen(this, dt.GetInt32("kalkAGGrundlagenID")));
						dt.Next();
					}
				}
				return kalkArbeitsgänge;
			}
		}

		public string Bezeichnung
		{
			get { return bezeichnung; }
			set { bezeichnung = value; }
		}

		public string Zeichnungsnummer
		{
			get { return zeichnungsnummer; }
			set { zeichnungsnummer = value; }
		}

		public string Nummer
		{
			get { return nummer; }
			set { nummer = value; }
		}

		public WertEinheit GetMengeVar(WertEinheit losgroesse, WertEinheit oberMenge,
			decimal mengeAGSoll)
		{
			// The losgroesse parameter shadows the field of the same name, so the passed lot size
			// is used here and not the Losgroesse property.
			if (baugruppenBezug == MatBgBezug.BezugAufLosgröße)
			{
				//die Losgrößenmenge der Baugruppe wird mit gerechnet, da es Baugruppen gibt, die auf die Losgröße bezogen sind
				return (WertEinheit.Dividieren(oberMenge.Convert(losgroesse.AktEinheit), losgroesse, false, false) * mengeVar);
			}
			else if (baugruppenBezug == MatBgBezug.BezugAufAusbringgröße || baugruppenBezug == MatBgBezug.BezugAufDurchführungen)
			{
				// Here the planned work step quantity scales the variable quantity directly, e.g.
				// a mengeAGSoll of 5 times a mengeVar of 3 gives 15.
				return mengeAGSoll * mengeVar;
			}
			else
			{
				throw new ApplicationException(Sprachtools.Translate("Unbekannter Material- bzw. Baugruppenbezug"));
			}
		}

		public WertEinheit MengeVar
		{
			get { return mengeVar; }
			set { mengeVar = value; }
		}

		public WertEinheit MengeFix
		{
			get { return mengeFix; }
			set { mengeFix = value; }
		}

		public decimal EK
		{
			get { return ek; }
			set { ek = value; }
		}

		public int PPSEinheitID
		{
			get { return ppsEinheitID; }
			set { ppsEinheitID = value; }
		}

		public decimal KatalogartikelMenge
		{
			get { return katalogartikelMenge; }
			set { katalogartikelMenge = value; }
		}

		public string KatalogartikelEinheit
		{
			get { return katalogartikelEinheit; }
			set { katalogartikelEinheit = value; }
		}

		public int KalkAGGrundlagenID
		{
			get { return kalkAGGrundlagenID; }
			set { kalkAGGrundlagenID = value; }
		}

		/// <summary>
		/// When User.Current is null the constructor returns early and user stays null; the base
		/// constructor has already run either way, and the same holds for all three overloads.
		/// </summary>
		public KalkBgGrundlagen(KalkAGGrundlagen parent) : base(parent)
		{
            if (User.Current == null) // Für die Uploadengine im Kalkulator
            {
                return;
            }
			user = User.Current;
		}

		public KalkBgGrundlagen(KalkAGGrundlagen parent, int id) : base(id, true, parent)
		{
            if (User.Current == null) // Für die Uploadengine im Kalkulator
            {
                return;
            }
			user = User.Current;
		}

		public KalkBgGrundlagen(KalkAGGrundlagen parent, int id, IDataReaderEx rd) : base(rd, id, parent)
		{
            if (User.Current == null) // Für die Uploadengine im Kalkulator
            {
                return;
            }
			user = User.Current;
		}

		/// <summary>
		/// Names and value types must match the columns LoadFieldsRaw reads. bba is stored as its
		/// int value and baugruppenBezug by its ID, and each WertEinheit goes in as two parameters,
		/// value and unit. ek, kosten, lieferant and EKP are not among these parameters.
		/// </summary>
		protected override Parameter[] GetSaveParameter()
		{
			return new Parameter[]{
                new Parameter("aBezeichnung", bezeichnung),
								new Parameter("aNummer", nummer),
								new WertParameter("mengeVar", mengeVar),
								new EinheitParameter("mengeVarWE", mengeVar),
								new WertParameter("mengeFix", mengeFix),
								new EinheitParameter("mengeFixWE", mengeFix),
								new Parameter("kalkAGGrundlagenID", kalkAGGrundlagenID),
								new Parameter("eBezugsart", (int) bba),
								new Parameter("variantenID", variantenID),
								new WertParameter("losgroesse", losgroesse),
                                new EinheitParameter("losgroesseWE", losgroesse),
								new Parameter("eBezug", baugruppenBezug.ID),
								new Parameter("LieferantID", lieferantID),
                                new Parameter("TechPosMatZuordnungID",techposmatzuordnungid),		
								new Parameter("aZeichnungsnummer", zeichnungsnummer),
								new Parameter("RabattID", rabattID),
                                new Parameter("KatalogartikelID",katalogartikelID),
                                new Parameter("PPSEinheitID", ppsEinheitID),
                                new Parameter("KatalogartikelMenge", katalogartikelMenge),
                                new Parameter("KatalogartikelEinheit", katalogartikelEinheit)
							};
		}

		protected override void LoadFieldsRaw(IDataReaderEx rd)
		{
			// Enum and reference values are rebuilt from integers: eBezugsart is cast to
			// BaugruppenBezugsArt and eBezug is resolved through MatBgBezug.GetByID. Some values
			// go through properties, others straight to fields; the shown setters do nothing else,
			// so both routes give the same result.
			Bezeichnung = rd.GetString("aBezeichnung");
			Nummer = rd.GetString("aNummer");
			MengeVar = WE.GetWertEinheit(rd, "mengeVar");
			MengeFix = WE.GetWertEinheit(rd, "mengeFix");
			KalkAGGrundlagenID = rd.GetInt32("kalkAGGrundlagenID");
			Baugruppenbezugsart = (BaugruppenBezugsArt)rd.GetInt32("eBezugsart");
			VariantenID = rd.GetInt32("variantenID");
			Losgroesse = WE.GetWertEinheit(rd, "losgroesse");
			BaugruppenBezug = MatBgBezug.GetByID(rd.GetInt32("eBezug"));
			lieferantID = rd.GetInt32("LieferantID");
            techposmatzuordnungid = rd.GetInt32("TechPosMatZuordnungID");
			Zeichnungsnummer = rd.GetString("aZeichnungsnummer");
			rabattID = rd.GetInt32("RabattID");
		    katalogartikelID = rd.GetInt32("KatalogartikelID");
		    ppsEinheitID = rd.GetInt32("PPSEinheitID");
		    katalogartikelMenge = rd.GetDecimal("KatalogartikelMenge");
		    katalogartikelEinheit = rd.GetString("KatalogartikelEinheit");

		}

		public string ToString(WertEinheit losgröße, WertEinheit oberMenge, decimal mengeAGSoll)
		{
			// Adds the variable requirement and the fixed quantity, e.g. 6 plus a MengeFix of 2
			// gives 8.
			WertEinheit mengeBasUse = GetMengeVar(losgröße, oberMenge, mengeAGSoll) + MengeFix;

			if (Baugruppenbezugsart == BaugruppenBezugsArt.Baugruppenverbrauch)
			{
				// The decimal places come from the MengenAngabenNKS_PPS setting, e.g. "n2" for two
				// places.
				return "benötigte Menge: " +
					mengeBasUse.ToString("n" + ZephirEinrichtung.GetEinrichtung().MengenAngabenNKS_PPS);
			}
			else if (Baugruppenbezugsart == BaugruppenBezugsArt.Lagerentnahme)
			{
				// The unit price uses EinzelpreiseNKS_PPS places, and the currency shows WKZ, or
				// Kurzbez when WKZ is empty.
				return "Lieferant: " + Lieferant + " - " +
					mengeBasUse.ToString("n" + ZephirEinrichtung.GetEinrichtung().MengenAngabenNKS_PPS) + " * " +
					EK.ToString("n" + ZephirEinrichtung.GetEinrichtung().EinzelpreiseNKS_PPS) + " " +
                       (Mandant.Current.Währung.WKZ != "" ? Mandant.Current.Währung.WKZ : Mandant.Current.Währung.Kurzbez); //#14595
			}
			else
			{
				throw new ApplicationException(Sprachtools.Translate("Die Baugruppe besitzt eine ungültige Bezugsart!"));
			}
		}

		/// <summary>
		/// Reads the factor through the catalog article of this record's kalkekp row. Only the
		/// first row is used, and with no row the result is 1 with found false.
		/// </summary>
		public decimal GetEKLzuVK(out bool found)
		{
			found = false;
			decimal fpFaktorEkZuVk = 1;
			string strSql =
				"SELECT ekf.fpfaktorekzuvk, ekf.bFaktorVkZuEk FROM kalkekp k " +
				"JOIN lieferantenartikelstamm las ON las.lieferantenartikelstammid=k.katalogartikelid " +
				"AND k.kalkBGGundlagenID=" + ID + " " +
				"JOIN einkauffaktor ekf ON ekf.ekfaktorid=las.ekfaktorid";
			using (var rd = DbConnection.Current.getResultReaderEx(strSql))
			{
				if (rd.Read())
				{
					bool faktorVkZuEk = false;
					if (!rd.IsDBNull("bFaktorVkZuEk"))
					{
						faktorVkZuEk = rd.GetBoolean("bFaktorVkZuEk");
					}
					fpFaktorEkZuVk = rd.GetNullsafeDecimal("fpfaktorekzuvk");
					// A factor of zero or below is treated as 1, so the result never becomes zero
					// and the inversion below never divides by zero.
					if (fpFaktorEkZuVk <= 0)
					{
						fpFaktorEkZuVk = 1;
					}
					if (faktorVkZuEk)
					{
						// When bFaktorVkZuEk is set, the stored factor is read the other way
						// round, so 4 becomes 0.25; a null flag counts as false.
						fpFaktorEkZuVk = (1 / fpFaktorEkZuVk);
					}

					found = true;
				}
			}
			return fpFaktorEkZuVk;
		}

        /// <summary>
        /// Falls back to the current unit of MengeVar, so MengeVar must be set before this is
        /// called.
        /// </summary>
        private Einheit GetPPSEinheit()
        {
            Einheit einheitPPS = MengeVar.AktEinheit;

            int idPPS = PPSEinheitID;
            // An ID of 0 means none is stored on this record, so the variant's PPS unit ID is
            // looked up; -1 from either source keeps the MengeVar unit.
            if (idPPS == 0)
            {
                idPPS = KalkulationMatrix.GetPPSEinheitID(VariantenID);
            }
            if (idPPS != -1)
            {
                einheitPPS = EinheitenTabelle.GetEinheitByID(idPPS);
            }

            return einheitPPS;
        }

	    public void SaveKatalogartikelMengeUndEinheit(Kalkulation kalkulation)
	    {
	        // Only records with VariantenID above 1 are handled; for any other ID nothing is
	        // computed or saved.
	        if (VariantenID > 1)
	        {
	            // editModus records whether this method opened edit mode, so it only leaves a mode
	            // it entered itself.
	            bool editModus = false;
                Einheit einheitPPS = GetPPSEinheit();
                WertEinheit oneEinheitPPS = new WertEinheit(1, einheitPPS);
                Variante v = Variante.Load(VariantenID);
                // Stores how much of the catalog article one PPS unit equals, e.g. 0.5 if one PPS
                // unit is half a purchase unit, together with the article's unit text below.
                katalogartikelMenge = Kalkulator.PPS2EKEinheitKatalogartikel(v, oneEinheitPPS, LieferantID, KatalogartikelID, true);
                katalogartikelEinheit = Kalkulator.GetEinheitKatalogartikel(v, LieferantID, KatalogartikelID, true);

                try
                {
                    if (!kalkulation.Editiermodus)
                    {
                        kalkulation.QueryEditmode();
                        editModus = true;
                    }

                    Save();

                    if (editModus)
                    {
                        kalkulation.LeaveEditmode();
                    }
                }
                catch (ApplicationException)
                {
                    // On an application error the edit mode is left only when it was opened here.
                    // An error of the save is passed on; when the calculation cannot be put into
                    // edit mode, the values stay in memory only.
                    if (editModus)
                    {
                        kalkulation.LeaveEditmode();
                    }
                    if (editModus || kalkulation.Editiermodus)
                    {
                        throw;
                    }
                }
	        }
	    }

	    /// <summary>
	    /// Relies on katalogartikelMenge having been set, either from the database or by
	    /// SaveKatalogartikelMengeUndEinheit; with 0.5 per PPS unit and a total of 10 PPS units the
	    /// result is 5.
	    /// </summary>
	    public decimal GetKatalogartikelMengeNachMengenstaffel(WertEinheit gesamtMenge)
	    {
            Einheit einheitPPS = GetPPSEinheit();
            // ConvertTo is called on the caller's object, and the product uses its Wert
            // afterwards.
            gesamtMenge.ConvertTo(einheitPPS);
            return katalogartikelMenge * gesamtMenge.Wert;

	    }
	}
}
