/*
 * Sales document built on BelegBase. The constructors pass a document ID or type to the base, with
 * an empty controller, token or type key where none is given. The business partner is loaded as a
 * Kunde, and a static lookup finds a non-archived Auftrag by a customer's Belegnummer2.
 */
namespace WaWi.Belege.Verkauf
{
    using DatabaseLibrary;
    using System.Runtime.InteropServices;
    using WaWi.Belege.Base;
    using WaWi.Geschäftspartner;
    using WindowsControlLibrary.Base.Helper;
    using WindowsControlLibrary.Belege;
    using WindowsControlLibrary.Globalization;

    public class VerkaufsBeleg : BelegBase
    {
        public VerkaufsBeleg(int BelegID) : base(BelegID, null, false)
        {
        }

        public VerkaufsBeleg(int BelegID, BelegController Belegcontoller, bool PrüfungGaebModus = false) : base(BelegID, Belegcontoller, PrüfungGaebModus)
        {
        }

        public VerkaufsBeleg(BelegTyp BelegTyp) : base(BelegTyp, null, null, default(TypSchlüssel))
        {
        }

        public VerkaufsBeleg(BelegTyp BelegTyp, BelegController Belegcontoller) : base(BelegTyp, Belegcontoller, null, default(TypSchlüssel))
        {
        }

        public VerkaufsBeleg(BelegTyp BelegTyp, BelegController Belegcontoller, Token Token, [Optional] TypSchlüssel Typschlüssel) : base(BelegTyp, Belegcontoller, Token, Typschlüssel)
        {
        }

        /// <summary>
        /// Runs the lookup inside a transaction, filtering by customer, document type Auftrag and
        /// the escaped Belegnummer2, and loads only the first row found. Returns null when nothing
        /// matches, and also when any exception occurs; in that case the transaction is rolled back
        /// and the exception is not passed on.
        /// </summary>
        public static VerkaufsBeleg LadeAuftrag(string BelegNummer2, int KundenID)
        {
            var belegNummer = "SELECT BelegID FROM einkaufbeleg WHERE GeschaeftspartnerID=" + KundenID.ToString() + " AND BelegTyp=" + ((int)BelegTyp.Auftrag).ToString() + " AND Belegnummer2='" + DbTools.Escape(BelegNummer2) + "' AND bArchiv=" + false.ToString();
            var current = DbConnection.Current;
            VerkaufsBeleg belegExists = null;
            current.BeginTransaction_OBSOLETE();
            try
            {
                using (var reader = current.getResultReaderEx(belegNummer))
                {
                    if (reader.Read())
                    {
                        belegExists = new VerkaufsBeleg(reader.GetInt32("BelegID"));
                    }

                    current.Commit_OBSOLETE();
                }
            }
            catch
            {
                current.Rollback_OBSOLETE();
            }

            return belegExists;
        }

        public override string GeschäftspartnerBez
        {
            get
            {
                return Sprachtools.Translate("Kunde", new object[0]);
            }
        }

        /// <summary>
        /// Partners of sales documents are always loaded as customers.
        /// </summary>
        protected override Geschäftspartner GeschäftspartnerLaden(int ID)
        {
            return new Kunde(ID);
        }
    }
}
