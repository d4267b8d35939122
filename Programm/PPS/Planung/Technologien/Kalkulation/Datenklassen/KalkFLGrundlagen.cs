/*
 * Holds one Fremdleistung entry of a calculation basis as a database record under a
 * KalkAGGrundlagen parent. GetSaveParameter and LoadFieldsRaw write and read the same columns. The
 * supplier name, EK, Kosten and EKP are set in memory and feed the ToString display text. Supplied
 * parts are looked up from the database on each read of Beistellungen, through the work step
 * linked to techPosID, unless wertBeistellungen is -1.
 */
using System;
using System.Collections.Generic;
using Tools.Basis;
using Fenvito.Dal;
using DatabaseLibrary;
using DatabaseLibrary.Base;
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
	public class KalkFLGrundlagen : Datensatz
	{
		public override TableDefinition TableDefinition { get; } = new TableDefinition(Fenvito.Dal.Schema.Tables.Kalkflgrundlagen,
			Sprachtools.Translate("Fremdleistungkalkulationgrundlage"));


		private string artikelNummer = "";
		private string artikelBezeichnung = "";
		private int kalkAGGrundlagenID; // KalkAGGrundlagen = 1:N
		private decimal kosten;
		private int rabattID;
		private int techPosID;
		private decimal ek;
		private int lieferantenID;
		private WertEinheit lieferzeit;
		/// <summary>
		/// Starts at 1 for new records; a loaded value replaces it.
		/// </summary>
		private decimal faktorZuPPSeinheit = 1;

		/// <summary>
		/// A value of -1 makes Beistellungen return null without any query.
		/// </summary>
		private decimal wertBeistellungen;
		private List<BeistellartikelObjekt> beistellungen;

        private User user;
		public KalkEKP EKP;

		public int LieferantenID
		{
			get { return lieferantenID; }
			set { lieferantenID = value; }
		}

		public string Lieferant
		{
			get { return lieferant; }
			set { lieferant = value; }
		}

		private string lieferant = "";

		public WertEinheit Lieferzeit
		{
			get { return lieferzeit; }
			set { lieferzeit = value; }
		}

		public decimal EK
		{
			get { return ek; }
			set { ek = value; }
		}

		public int TechPosID
		{
			get { return techPosID; }
			set { techPosID = value; }
		}

		public decimal Kosten
		{
			get { return kosten; }
			set { kosten = value; }
		}

		public string ArtikelNummer
		{
			get { return artikelNummer; }
			set { artikelNummer = value; }
		}

		public string ArtikelBezeichnung
		{
			get { return artikelBezeichnung; }
			set { artikelBezeichnung = value; }
		}

		public int KalkAGGrundlagenID
		{
			get { return kalkAGGrundlagenID; }
			set { kalkAGGrundlagenID = value; }
		}

		public int RabattID
		{
			get { return rabattID; }
			set { rabattID = value; }
		}

		/// <summary>
		/// A stored 0 is reported as 1, while for example 2.5 stays 2.5; the save parameter uses
		/// the raw field, so a 0 is written back as 0.
		/// </summary>
		public decimal FaktorZuPPSeinheit
		{
			get { return (faktorZuPPSeinheit == 0 ? 1 : faktorZuPPSeinheit); }
			set { faktorZuPPSeinheit = value; }
		}

		public decimal WertBeistellungen
		{
			get { return wertBeistellungen; }
			set { wertBeistellungen = value; }
		}

		public List<BeistellartikelObjekt> Beistellungen
		{
			// Each read runs BeistellungenLaden again, so the result reflects the database at that
			// moment.
			get
			{
				if (wertBeistellungen == -1)
				{
					return null;
				}
				return BeistellungenLaden();
			}
			set { beistellungen = value; }
		}
		public KalkFLGrundlagen(KalkAGGrundlagen parent) : base(parent)
		{
            if (User.Current == null) // Für die Uploadengine im Kalkulator
            {
                return;
            }
            user = User.Current;
		}

		public KalkFLGrundlagen(KalkAGGrundlagen parent, int id) : base(id, true, parent)
		{
            if (User.Current == null) // Für die Uploadengine im Kalkulator
            {
                return;
            }
            user = User.Current;
		}

		public KalkFLGrundlagen(KalkAGGrundlagen parent, int id, IDataReaderEx rd) : base(rd, id, parent)
		{
            if (User.Current == null) // Für die Uploadengine im Kalkulator
            {
                return;
            }
            user = User.Current;
		}

		protected override Parameter[] GetSaveParameter()
		{
			// Only these eight values are written; ek, kosten, lieferant, lieferzeit and EKP are
			// not among them.
			return new Parameter[]{
				new Parameter("aArtikelnummer", artikelNummer),
				new Parameter("aArtikelbezeichnung", artikelBezeichnung),
				new Parameter("kalkAGGrundlagenID", kalkAGGrundlagenID),
				new Parameter("techposID", techPosID),
				new Parameter("lieferantenID", lieferantenID),
				new Parameter("RabattID", rabattID),
				new Parameter("Beistellwert", wertBeistellungen),
				new Parameter("fpFaktorZuPPSeinheit", faktorZuPPSeinheit),
								  };
		}

		protected override void LoadFieldsRaw(IDataReaderEx rd)
		{
			// The nullsafe getters are used for the text columns, techposID and lieferantenID,
			// while kalkAGGrundlagenID, RabattID and beistellwert are read directly.
			ArtikelNummer = rd.GetNullsafeString("aArtikelnummer");
			ArtikelBezeichnung = rd.GetNullsafeString("aArtikelbezeichnung");
			KalkAGGrundlagenID = rd.GetInt32("kalkAGGrundlagenID");
			TechPosID = rd.GetNullsafeInt("techposID");
			LieferantenID = rd.GetNullsafeInt("lieferantenID");
			rabattID = rd.GetInt32("RabattID");
			wertBeistellungen = rd.GetDecimal("beistellwert");
			// The factor is read as a decimal, so any fractional part in the stored value is kept.
			faktorZuPPSeinheit = rd.GetNullsafeDecimal("fpFaktorZuPPSeinheit");
		}

		public string ToString(decimal mengeAGSoll)
		{
			// Shows the supplier, then the quantity times the unit price, then the currency, using
			// WKZ or Kurzbez when WKZ is empty.
			string str = Sprachtools.Translate("Lieferant") + ": " + Lieferant + " - " +
				mengeAGSoll.ToString("n" + ZephirEinrichtung.GetEinrichtung().MengenAngabenNKS_PPS) + " * " +
				EK.ToString("n" + ZephirEinrichtung.GetEinrichtung().EinzelpreiseNKS_PPS) + " " +
				(Mandant.Current.Währung.WKZ != "" ? Mandant.Current.Währung.WKZ : Mandant.Current.Währung.Kurzbez); 
			// The note is added when kosten is at or below the minimum order value, e.g. kosten 40
			// with a MindestBestellwert of 50; without EKP it is never added. The minimum value
			// uses EinzelpreiseNKS_VK places, unlike the EK price before it.
			if (EKP != null && kosten <= EKP.MindestBestellwert)
            {
                str += " (" + Sprachtools.Translate("Mindestbestellwert:") + " " + EKP.MindestBestellwert.ToString("n" + ZephirEinrichtung.GetEinrichtung().EinzelpreiseNKS_VK) + " " +
                       (Mandant.Current.Währung.WKZ != "" ? Mandant.Current.Währung.WKZ : Mandant.Current.Währung.Kurzbez) + ")"; 
            }
            return str;
		}

	    private List<BeistellartikelObjekt> BeistellungenLaden()
	    {
	        try
	        {
                // -1 marks that no work step was found; the early return covers the no-row case,
                // and the later check guards the same state.
                int arbeitsgangID = -1;
                //Arbeitsgang zu der Position laden.
                using (var rd = DbConnection.Current.getResultReaderEx("SELECT arbeitsgangid FROM arbeitsgang a JOIN techposition t ON a.arbeitsgangid=t.komponentid WHERE t.positionid=" + techPosID))
                {
                    if (!rd.Read())
                    {
                        return null;
                    }
                    arbeitsgangID = rd.GetInt32("arbeitsgangid");
                }

                if (arbeitsgangID == -1)
                {
                    return null;
                }

                return BeistellartikelObjekt.GetBeistellartikelZuArbeitsgang(arbeitsgangID);
	        }
            catch (Exception ex)
	        {
	            throw new Exception("Fehler bei der Abfrage der Beistellungen:" + ex);
	        }
	    }
	}
}
