/*
 * A raw-material surcharge for a variant, kept in rohstoffaufpreis, that links a Rohstoffpreis to
 * a weight share (gewichtsanteil kg per gewichtsmerker units) and a base share. Save validates the
 * values, then inserts or updates by row id. A duplicate raw material on the same article is
 * reported with a translated message. The static GetRohstoffaufpreis_Stückliste turns a surcharge
 * and a weight into a rounded price.
 */
using System;
using System.Diagnostics;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WaWi.Artikel.Artikelstamm.Folgeverarbeitung;
using WaWi.Belege.Base;
using Stammdaten.Rohstoffpreise;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;

namespace WaWi.Artikel.Artikelstamm.Folgeverarbeitung
{
    public class RohstoffZuschlag : FolgeverarbeitungsObjekt
    {
        private Rohstoffpreis rohstoffPreis;
        /// <summary>
        /// gewichtsmerker starts at 1, so a new object's unit weight is just gewichtsanteil.
        /// </summary>
        private decimal anteilBasis, gewichtsanteil, gewichtsmerker = 1;

        public RohstoffZuschlag(RohstoffZuschlag Zuschlag)
			: base(Zuschlag)
		{
            this.rohstoffPreis = Zuschlag.rohstoffPreis;
            this.anteilBasis = Zuschlag.anteilBasis;
            this.gewichtsanteil = Zuschlag.gewichtsanteil;
            this.gewichtsmerker = Zuschlag.gewichtsmerker;
        }

        public RohstoffZuschlag(Variante Artikel)
			: base(Artikel, FolgeverarbeitungsTyp.Rohstoffaufpreis)
		{
        }
        public RohstoffZuschlag(Variante Artikel , IDataReaderEx RD) :
			base(Artikel, FolgeverarbeitungsTyp.Rohstoffaufpreis, RD.GetInt32("RohstoffAufpreisID"))
		{
			anteilBasis = RD.GetDecimal("fpAnteilBasis");
			gewichtsanteil = RD.GetDecimal("fpGewichtsanteil");
			gewichtsmerker = RD.GetDecimal("fpGewichtsmerker");
			rohstoffPreis = Rohstoffpreis.GetByID(RD.GetInt32("RohstoffpreisID"));
        }

        public Rohstoffpreis Rohstoffpreis { get { return rohstoffPreis; } set { rohstoffPreis = value; } }
        public decimal AnteilBasis { [DebuggerStepThrough] get { return anteilBasis; } set { anteilBasis = value; } }
        public decimal Gewichtsanteil { [DebuggerStepThrough] get { return gewichtsanteil; } set { gewichtsanteil = value; } }
        public decimal Gewichtsmerker { [DebuggerStepThrough] get { return gewichtsmerker; } set { gewichtsmerker = value; } }
        public override string Beschreibung
        {
            get
            {
                // Yields, for example, the material name, then "5kg je 10" in translated form,
                // then the sales unit of the base article; a nonzero Aufschlag appends the
                // acquisition-cost percentage.
                string str = String.Format("{0}, {1} {2}", rohstoffPreis.Bezeichnung, Sprachtools.Translate("{0}kg je {1}", gewichtsanteil, gewichtsmerker), ElterArtikel.BasisArtikel.VKEinheit);
                if (rohstoffPreis.Aufschlag != decimal.Zero) str += String.Format(" (+ {0} {1:N2}%)", Sprachtools.Translate("Bezugskosten"), rohstoffPreis.Aufschlag);
                return str;
            }
        }

        #region methods
        /// <summary>
        /// Copies the id as well, so Save on the copy updates the same row; the raw-material price
        /// is fetched again by its ID.
        /// </summary>
        public RohstoffZuschlag Clone_in_Memory()
        {
            return new RohstoffZuschlag(this.parentArtikel)
            {
                id = this.id,
                anteilBasis = this.anteilBasis,
                gewichtsanteil = this.gewichtsanteil,
                gewichtsmerker = this.gewichtsmerker,
                rohstoffPreis = Rohstoffpreis.GetByID(this.rohstoffPreis.ID)
            };
        }
        public override void Delete()
        {
            DbConnection.Current.DeleteRow( "rohstoffaufpreis" , "RohstoffaufpreisID=" + this.ID);
        }
        /// <summary>
        /// Unlike Clone_in_Memory, the copy has no id and belongs to the given variant, so the Save
        /// call inserts a new row.
        /// </summary>
        public object Duplizierung(Variante Artikel)
		{
            RohstoffZuschlag RW = new RohstoffZuschlag(Artikel)
			{
				anteilBasis = this.anteilBasis,
				gewichtsanteil = this.gewichtsanteil,
				gewichtsmerker = this.gewichtsmerker,
				rohstoffPreis = Rohstoffpreis.GetByID(this.rohstoffPreis.ID)
			};
			RW.Save();
			return RW;
		}

        public decimal GetEinzelgewicht()
        {
            // For example, 5 kg per 10 units gives 0.5 kg per unit.
            return this.gewichtsanteil / this.gewichtsmerker;
        }

        public override void Save()
        {
            // The reference fields, the parent and nonzero weights are required; a zero
            // gewichtsmerker would also leave GetEinzelgewicht without a valid divisor.
            if (parentArtikel == null || gewichtsanteil == decimal.Zero || rohstoffPreis == null || gewichtsmerker == decimal.Zero)
            {
                throw new ZephirIllegalOperationException(Sprachtools.Translate("Bitte gültige Werte eingeben"));
            }

            Parameter[] pp = new Parameter[]{
                new Parameter("RohstoffPreisID",rohstoffPreis),
                new Parameter("fpGewichtsmerker",gewichtsmerker),
                new Parameter("fpGewichtsanteil",gewichtsanteil),
                new Parameter("fpAnteilBasis",anteilBasis),
                new Parameter("VariantenID",parentArtikel)
            };
            try
            {
                if (IsNew)
                {
                    id = DbConnection.Current.InsertValues_ID("rohstoffaufpreis", pp);
                }
                else
                {
                    DbConnection.Current.UpdateValues("rohstoffaufpreis", "RohstoffaufpreisID=" + id, pp);
                }
            }
            catch (ZephirDuplicateEntryException ex)
            {
                throw new ApplicationException(Sprachtools.Translate("Es existiert bereits ein Rohstoffzuschlag für diesen Rohstoff in diesem Artikel"), ex);
            }
        }
        #endregion

        #region comment statics
        /// <summary>
        /// The price per kilogram is Wert, raised by the percentage Aufschlag when that is nonzero.
        /// Only the part above anteilBasis is charged: Gewicht × (price − anteilBasis) /
        /// ProKilogramm. For example, Wert 3, no Aufschlag, anteilBasis 2, ProKilogramm 1 and
        /// Gewicht 10 give 10. A null surcharge, or a price not above the base, gives 0. Purchasing
        /// multiplies the result by the base article's purchase-to-stock factor, and the result is
        /// rounded to 2 places.
        /// </summary>
        public static decimal GetRohstoffaufpreis_Stückliste(RohstoffZuschlag Rzsg, EinkaufVerkauf Bereich, decimal Gewicht)
        {
            if (Rzsg == null) return decimal.Zero;
            decimal PreisProKilogramm = (Rzsg.rohstoffPreis.Aufschlag == decimal.Zero ? Rzsg.rohstoffPreis.Wert : FMath.ProzentAufschlagen(Rzsg.rohstoffPreis.Wert, Rzsg.rohstoffPreis.Aufschlag));
            decimal Ret = (PreisProKilogramm > Rzsg.anteilBasis ? Gewicht * (PreisProKilogramm - Rzsg.anteilBasis) / Rzsg.rohstoffPreis.ProKilogramm : decimal.Zero);
            return FMath.Round((Bereich == EinkaufVerkauf.Verkauf ? Ret : Ret * Rzsg.parentArtikel.BasisArtikel.FaktorEkZuLagerZurBerechnung), 2);
        }
        #endregion
    }
}
