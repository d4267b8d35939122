/*
 * Holds a purchase price inside a calculation for a quantity tier, optionally linked to an
 * assembly, material or external-service basis and to a catalog article. The Datensatz base loads
 * and saves it through LoadFieldsRaw and GetSaveParameter, which must use matching column names.
 * Each price is kept in the client currency and in a foreign currency with an exchange rate. The
 * static LoadKalkEKPfürFremdleistung builds a KalkEKPfremdleistung for a technology position. It
 * takes the supplier from the catalog article, then from the discount, then by matching the
 * company name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.Mandanten;
using Fenvito.Dal.Schema;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.Base.Helper;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Währungen;
using WaWi.Artikel.Lieferantenkatalog;
using WaWi.Artikel.Rabatte;
using WaWi.Geschäftspartner;

namespace PPS.Planung.Technologien.Kalkulation.Datenklassen.KalkEinkaufspreisGrundlagen
{
    public class KalkEKP : Datensatz
    {
        public override TableDefinition TableDefinition { get; } = new TableDefinition(
               Tables.Kalkekp, Sprachtools.Translate("Kalkulationseinkaufpreis"));
        /// <summary>
        /// The three constructors create a new record, load one by ID, or fill one from an open
        /// reader row. Each takes the owning quantity tier as parent.
        /// </summary>
        public KalkEKP(KalkMengenStaffel parent)
            : base(parent)
        {
        }

        public KalkEKP(KalkMengenStaffel parent, int ID)
            : base(ID, true, parent)
        {
        }

        public KalkEKP(KalkMengenStaffel parent, int ID, IDataReaderEx rd)
            : base(rd, ID, parent)
        {
        }

        #region Variablen

        int kalkMengenStaffelID;
        int kalkBGGundlagenID;
        int kalkMatGrundlagenID;
        int kalkFLGrundlagenID;
        int katalogartikelID;
        decimal ek;
        decimal ekInFremdwährung;
        /// <summary>
        /// Starts at 1, so a record with no foreign currency has a neutral rate.
        /// </summary>
        decimal kurs = 1;
        string lieferantenBezeichnung = "";
        WertEinheit lieferzeit = new WertEinheit(0.0M, EinheitenTabelle.GetEinheitByID(13));
        decimal mMindestBestellwert;
        int fremdwährungID;

        #endregion

        #region Eigenschaften

        public string Lieferantenbezeichnung
        {
            get { return this.lieferantenBezeichnung; }
            set { this.lieferantenBezeichnung = value; }
        }

        public decimal EK
        {
            get { return this.ek; }
            set { this.ek = value; }
        }

        public decimal EKinFremdwährung
        {
            get { return this.ekInFremdwährung; }
            set { this.ekInFremdwährung = value; }
        }

        public decimal Fremdwährungskurs
        {
            // A negative stored rate reads as 1. Zero is not replaced and is returned as it is.
            get { return this.kurs >= 0 ? this.kurs : 1; }
            set { this.kurs = value; }
        }

        public int FremdwährungID
        {
            get { return this.fremdwährungID; }
            set { this.fremdwährungID = value; }
        }

        public int KatalogartikelID
        {
            get { return this.katalogartikelID; }
            set { this.katalogartikelID = value; }
        }

        public int KalkFLGrundlagenID
        {
            get { return this.kalkFLGrundlagenID; }
            set { this.kalkFLGrundlagenID = value; }
        }

        public int KalkBGGundlagenID
        {
            get { return this.kalkBGGundlagenID; }
            set { this.kalkBGGundlagenID = value; }
        }

        public int KalkMatGrundlagenID
        {
            get { return this.kalkMatGrundlagenID; }
            set { this.kalkMatGrundlagenID = value; }
        }

        public int KalkMengenStaffelID
        {
            get { return this.kalkMengenStaffelID; }
            set { this.kalkMengenStaffelID = value; }
        }

        public WertEinheit Lieferzeit
        {
            get { return this.lieferzeit; }
            set { this.lieferzeit = value; }
        }

        public decimal MindestBestellwert
        {
            get { return this.mMindestBestellwert; }
            set { this.mMindestBestellwert = value; }
        }

        #endregion

        /// <summary>
        /// The optional link IDs go through NullsafeInt, which matches LoadFieldsRaw reading a null
        /// column back as 0. The currency fields are added after the list is built because the
        /// steps below may first change them.
        /// </summary>
        protected override Parameter[] GetSaveParameter()
        {
            List<Parameter> list = new List<Parameter>()
            {
                new Parameter(Tables.Kalkekp.KalkMengenStaffelID.ColumnName, this.kalkMengenStaffelID),
                new Parameter(Tables.Kalkekp.KalkBGGundlagenID.ColumnName, DbConnection.NullsafeInt(this.kalkBGGundlagenID)),
                new Parameter(Tables.Kalkekp.KalkMatGrundlagenID.ColumnName, DbConnection.NullsafeInt(this.kalkMatGrundlagenID)),
                new Parameter(Tables.Kalkekp.KalkFLGrundlagenID.ColumnName, DbConnection.NullsafeInt(this.kalkFLGrundlagenID)),
                new Parameter(Tables.Kalkekp.KatalogartikelID.ColumnName, DbConnection.NullsafeInt(this.katalogartikelID)),
                new Parameter(Tables.Kalkekp.fpEK.ColumnName, this.ek),
                new Parameter(Tables.Kalkekp.aLieferant.ColumnName, this.lieferantenBezeichnung),
                new WertParameter("Lieferzeit", this.lieferzeit),
                new EinheitParameter("LieferzeitWE", this.lieferzeit)
            };
            // This changes the object during save. If the foreign currency equals the client's
            // currency, it becomes 0. For example, if the client's WährungID is 1 and
            // fremdwährungID is 1, the ID becomes 0, ekInFremdwährung is copied from ek, and kurs
            // is reset to 1.
            this.fremdwährungID = this.fremdwährungID == Mandant.Current.WährungID ? 0 : this.fremdwährungID;
            if (this.fremdwährungID == 0)
            {
                this.ekInFremdwährung = this.ek;
                this.kurs = 1;
            }
            list.Add(new Parameter("fpEKwaehr", this.ekInFremdwährung));
            list.Add(new Parameter("waehrungid", DbConnection.NullsafeInt(this.fremdwährungID)));
            list.Add(new Parameter("fpkurs", this.kurs));
            list.Add(new Parameter(Tables.Kalkekp.fpMinBestellwert.ColumnName, this.mMindestBestellwert));
            return list.ToArray();
        }

        /// <summary>
        /// Reads the same columns that GetSaveParameter writes. The optional IDs and the currency
        /// ID default to 0 when null, so 0 means "no link" throughout.
        /// </summary>
        protected override void LoadFieldsRaw(IDataReaderEx rd)
        {
            this.kalkMengenStaffelID = rd.GetInt32(Tables.Kalkekp.KalkMengenStaffelID.ColumnName);
            this.kalkBGGundlagenID = rd.GetNullsafeInt(Tables.Kalkekp.KalkBGGundlagenID.ColumnName, 0);
            this.kalkMatGrundlagenID = rd.GetNullsafeInt(Tables.Kalkekp.KalkMatGrundlagenID.ColumnName, 0);
            this.kalkFLGrundlagenID = rd.GetNullsafeInt(Tables.Kalkekp.KalkFLGrundlagenID.ColumnName, 0);
            this.katalogartikelID = rd.GetNullsafeInt(Tables.Kalkekp.KatalogartikelID.ColumnName, 0);
            this.ek = rd.GetDecimal(Tables.Kalkekp.fpEK.ColumnName);
            this.lieferantenBezeichnung = rd.GetString(Tables.Kalkekp.aLieferant.ColumnName);
            // Reads back the value and unit that were saved under "Lieferzeit" and "LieferzeitWE".
            this.lieferzeit = WE.GetWertEinheit(rd, "Lieferzeit");
            this.ekInFremdwährung = rd.GetDecimal("fpEKwaehr");
            this.fremdwährungID = rd.GetNullsafeInt("waehrungid", 0);
            this.kurs = rd.GetDecimal("fpkurs");
            this.mMindestBestellwert = rd.GetDecimal(Tables.Kalkekp.fpMinBestellwert.ColumnName);
        }


        public static KalkEKPfremdleistung LoadKalkEKPfürFremdleistung(PPS.Planung.Technologien.PositionenUndCollections.TechnologiePosition techPos)
        {
            KalkTerminierung kTerm = new KalkTerminierung();
            // Falls back to -1 when GetAgGrundlagenID returns null, so the join below still gets a
            // number.
            int kalkaggrundlagenid = kTerm.GetAgGrundlagenID(techPos.Technologie.ID, techPos.ID, true) ?? -1;

            KalkEKPfremdleistung kEKPfl = new KalkEKPfremdleistung();
            // Limits kalkekp rows to those whose external-service basis belongs to this work-step
            // basis. The LEFT JOIN keeps rows without a discount, so rabattID is read as 0.
            StringBuilder query = new StringBuilder()
             .Append("SELECT e.*,r.rabattID FROM kalkekp e ")
             .Append("JOIN kalkFLGrundlagen f ON e.kalkFLGrundlagenID=f.kalkFLGrundlagenID ")
             .Append("AND f.kalkaggrundlagenid=").Append(kalkaggrundlagenid)
             .Append(" LEFT JOIN rabatte r ON f.rabattid=r.rabattid");
            using (IDataReaderEx rd = DbConnection.Current.getResultReaderEx(query.ToString()))
            {
                // Only the first matching row is used. With no row, every field of the returned
                // object stays null or 0.
                if (rd.Read())
                {
                    kEKPfl.Lieferzeit = WE.GetWertEinheit(rd, "lieferzeit");
                    kEKPfl.EKPinRabattWährung = rd.GetDecimal("fpekwaehr");
                    kEKPfl.EKPinMandantWährung = rd.GetDecimal("fpek");
                    kEKPfl.Währung = Währung.GetByIDnullSafe(rd.GetNullsafeInt("waehrungid", 0));

                    int katalogartikelid = rd.GetNullsafeInt("katalogartikelid", 0);
                    // The catalog article is taken only if its ID is positive and a matching
                    // lieferantenartikelstamm row still exists. It then also sets the supplier.
                    if (katalogartikelid > 0 && !LieferantenKatalogArtikelIsEmpty(katalogartikelid))                       
                    {
                        kEKPfl.Katalogartikel = new Lieferantenkatalog(katalogartikelid);
                        kEKPfl.Lieferant = kEKPfl.Katalogartikel.Lieferant;
                    }

                    int rabattid = rd.GetNullsafeInt("rabattID", 0);
                    if (rabattid > 0)
                    {
                        // Only the first discount found is used. Its supplier fills in only when
                        // the catalog gave none and its LieferantID is greater than 1.
                        RabattCollection rabatte = RabattCollection.EinkaufArtikelAnhandVonRabattID(rabattid, techPos.ID);
                        if (rabatte.Rabatte.Length > 0)
                        {
                            kEKPfl.Rabatt = rabatte.Rabatte[0];
                            if (kEKPfl.Lieferant == null && kEKPfl.Rabatt.LieferantID > 1)
                            {
                                kEKPfl.Lieferant = new Lieferant(kEKPfl.Rabatt.LieferantID);
                            }
                        }
                    }




                    //Versuch den Lieferant zuordnen zu können
                    if (kEKPfl.Lieferant == null)
                    {
                        // As a last step, the stored supplier name is matched exactly against
                        // kunden.afirm1, and the first hit is taken.
                        using (IDataReaderEx rd2 = DbConnection.Current.getResultReaderEx("SELECT kundenid FROM kunden WHERE afirm1='" +
                            DbTools.Escape(rd.GetNullsafeString("alieferant")) + "'"))
                        {
                            if (rd2.Read())
                            {
                                kEKPfl.Lieferant = new Lieferant(rd2.GetInt32("kundenid"));
                            }
                        }
                    }
                }
            }
            return kEKPfl;
        }


        /// <summary>
        /// Returns true when no lieferantenartikelstamm row has the given ID, and false if at least
        /// one row exists.
        /// </summary>
        public static bool LieferantenKatalogArtikelIsEmpty(int LieferantenkatalogID)
        {
            StringBuilder query = new StringBuilder().AppendFormat(@"SELECT * FROM lieferantenartikelstamm WHERE LieferantenArtikelstammID={0}", LieferantenkatalogID);

            using (IDataReaderEx rd = DbConnection.Current.getResultReaderEx(query.ToString()))
            {
                if (!rd.Read())
                    return true;
            }

            return false;
        }


    }




    #region Fremdleistung EKP

    /// <summary>
    /// Holds the result of LoadKalkEKPfürFremdleistung. Any part that could not be found is left
    /// null, and the prices are left 0.
    /// </summary>
    public class KalkEKPfremdleistung
    {
        public Rabatt Rabatt;
        public WertEinheit Lieferzeit;
        public decimal EKPinRabattWährung;
        public decimal EKPinMandantWährung;
        public Währung Währung;
        public Lieferantenkatalog Katalogartikel;
        public Lieferant Lieferant;
    }


    #endregion
}
