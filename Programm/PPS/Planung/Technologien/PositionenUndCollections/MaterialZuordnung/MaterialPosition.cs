/*
 * Wraps one row of a technology position's material table (`zdr`) as a material position, reading
 * and writing article, quantity, direct-article, supplier, delivery-time and purchase-price values
 * as row columns. Constructors either add a new row to `techPos.MaterialCollection.Table` and fill
 * it with defaults, with values from an `EigenleistungMaterial`, or with values from another
 * position, or they wrap an existing row and fill missing units from the base article by SQL.
 * `AddiereArtikelMenge` merges a bill-of-materials quantity into the position, and `InitArtikel`
 * prepares a fresh position for such a merge. `MaterialPositionDatenobjekt` is a field snapshot:
 * `GetMatPosDatenobjekt` reads the properties, and `SetValuesTo` writes them back, both reached
 * through the `DatenObjekt` property.
 */
using System;
using System.Data;
using System.Text;
using DatabaseLibrary;
using Daten.Wawi;
using PPS;
using PPS.Enumerations;
using PPS.Planung.Arbeitsgänge;
using PPS.Planung.Technologien;
using WaWi.Artikel.Artikelstamm;
using WaWi.Geschäftspartner;
using WaWi.Stückliste;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.ZephirEinrichtung;

namespace PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung
{
	#region MaterialPosition

	/// <summary>
	/// Auf unserer Zuordnung aufbauend die Repräsentation einer Materialposition.
	/// </summary>
	public partial class MaterialPosition : MatZuordnungBase
	{
		#region private member
        /// <summary>
        /// Cached article for the current VariantenID; filled lazily by the Artikel getter and
        /// cleared by the VariantenID setter.
        /// </summary>
        private Variante artikel;
		#endregion

        public bool VonAG
        {
            get { return zdr.GetBoolean("vonAG"); }
            set { zdr["vonAG"] = value; }
        }
        /// <summary>
        /// Die Artikelnummer. <b>readonly</b>
        /// </summary>
        public override string Nummer
        {
            get { return Artikel.Artikelnummer; }
        }
        /// <summary>
        /// Direct articles print as "*" instead of an article number, whatever VariantenID they
        /// carry.
        /// </summary>
        public string PrintNummer
        {
            get
            {
                return IsDirektArtikel ? "*" : Nummer;
            }
        }
        /// <summary>
        /// Die Artikelbezeichnung. <b>readonly</b>
        /// </summary>
        public override string Bezeichnung
        {
            get { return Artikel.Bezeichnung; }
        }
        /// <summary>
        /// Chooses by content, not by IsDirektArtikel: any non-empty trimmed direct-article
        /// description wins over the article's own description.
        /// </summary>
        public string PrintBezeichnung
        {
            get
            {
                return DirektArtikelBezeichnung.Length > 0 ? DirektArtikelBezeichnung : Bezeichnung;
            }
        }

	    /// <summary>
        /// Get/Set der VarianenID.
        /// </summary>
        public override int VariantenID
        {
            get { return zdr.GetInt32("VariantenID"); }
            set
            {
                zdr["VariantenID"] = value;
                // Clearing the cache makes the next Artikel access load the variant for the new ID
                // instead of returning the old one.
                artikel = null; //interne attribute löschen
            }
        }

        #region libPlanung_400
        public WertEinheit OffsetBestellung
        {
            get
            {
                // With no article, the order lead time is zero in the standard time unit.
                return (Artikel != null) ? Artikel.VorlaufBestellung : new WertEinheit(0.0M, EinheitenTabelle.GetStandardEinheit(EinheitKategorie.Zeit));
            }
        }
        #endregion

        /// <summary>
        /// Der Artikel.
        /// </summary>
        public override Variante Artikel
        {
            get 
            {
                if (artikel != null) return artikel;
                // A VariantenID of 0 falls back to variant 1, the ID that InitArtikel treats as a
                // direct article; the loaded variant is cached until VariantenID changes.
                return artikel = VariantenID != 0 ? Variante.Load(VariantenID) : Variante.Load(1);
            }
        }
        public decimal MaterialFaktor
        {
            get
            {
                return (decimal) zdr["fpMaterialFaktor"];
            }
            set
            {
                // Zero is accepted, so InitArtikel can reset the factor with 0; only negative
                // values raise the translated ArgumentException.
                if (value >= 0)
                    zdr["fpMaterialFaktor"] = value;
                else
                    throw new ArgumentException(Sprachtools.Translate("Negative Werte beim MaterialFaktor sind nicht zulässig."));
            }
        }

        #region + DirektArtikel, EKP und Lieferzeit Auswahl +
        public override bool IsDirektArtikel
        {
            get { return zdr.GetBoolean("bDirektArtikel"); }
            // Stored as integer 1/0, while the getter reads it back through GetBoolean.
            set { zdr["bDirektArtikel"] = (value) ? 1 : 0; }
        }

        public string DirektArtikelBezeichnung
        {
            // Trimmed on read as well as on write, so callers never see surrounding blanks.
            get { return zdr.GetString("aArtikelBezeichnung").Trim(); }
            set
            {
                // Only the exact empty string is refused; a blank-only string passes and is stored
                // as "" after trimming. This is why the data object substitutes "." for empty
                // descriptions.
                if (value != String.Empty)
                    zdr["aArtikelBezeichnung"] = value.Trim();
                else
                    throw new ArgumentException(Sprachtools.Translate("Leerstring als Direktartikelbezeichnung nicht zulässig."));
            }
        }

        /// <summary>
        /// Raw column access without the ID check the Lieferant property applies; used by the data
        /// object to copy the ID unchanged.
        /// </summary>
        internal int LieferantID
        {
            get { return zdr.GetInt32("LieferantID"); }
            set { zdr["LieferantID"] = value; }
        }


        public Lieferant Lieferant
        {
            get
            {
                int ID = zdr.GetInt32("LieferantID");
                // IDs 0, 1 and 2 give no supplier, the same threshold ValidLieferant uses.
                if (ID > 2)
                    return Lieferant.GetLieferant(ID);
                else
                    return null;
            }
            set
            {
                // Null is stored as 0, which the getter again maps to null.
                if (value != null)
                    zdr["LieferantID"] = value.ID;
                else
                    zdr["LieferantID"] = 0;
            }
        }

        public decimal EKP
        {
            get { return zdr.GetDecimal("fpEKP"); }
            set { zdr["fpEKP"] = value; }
        }

        public WertEinheit Lieferzeit
        {
            get
            {
                // Lead time is stored as a value column plus a unit-ID column; the unit is checked
                // before the two are combined.
                decimal Lielzeitwert = zdr.GetDecimal("fpLieferzeit");
                int einheitenzeit = zdr.GetInt32("fpLieferzeitWE");

                // Example: value 5 with unit 0 becomes 5 in unit 14; the same happens below when
                // the stored unit is unknown or belongs to a category other than time.
                if (einheitenzeit == 0)
                {//Standardeinheit angeben
                    einheitenzeit = 14;//Tage
                }
                else
                {//prüfen, ob Kategorie richtig
                    // A lookup failure for the unit ID is caught here and treated like an unknown
                    // unit.
                    try
                    {
                        Einheit weTemp = EinheitenTabelle.GetEinheitByID(einheitenzeit);
                        if (weTemp.Kategorie != EinheitKategorie.Zeit)
                            einheitenzeit = 14;
                    }
                    catch //keine Einheit gefunden
                    {
                        //Standardeinheit angeben
                        einheitenzeit = 14;//Tage
                    }
                }

                return WertEinheit.GetWertEinheit(Lielzeitwert, einheitenzeit);
            }
            set 
            {
                // Null is stored as value 0 with unit 0, which the getter then reads back as 0 in
                // unit 14.
                if (value != null)
                {
                    zdr["fpLieferzeit"] = value.Wert;
                    zdr["fpLieferzeitWE"] = value.AktEinheit.ID;
                }
                else
                {
                    zdr["fpLieferzeit"] = 0;
                    zdr["fpLieferzeitWE"] = 0;
                }
            }
        }
        #endregion

        #region + Konstruktoren +
        /// <summary>
        /// Creates a new row in the technology position's material table and fills every column
        /// with defaults: zero quantities in the standard quantity unit, zero factor, non-optional,
        /// relative to the output quantity, no supplier, zero lead time in the standard time unit
        /// and no storage location.
        /// </summary>
        public MaterialPosition(TechnologiePosition techPos, int variantenID)
            : base(null)
        {
            zdr = techPos.MaterialCollection.Table.AddDataRow();
            // Stores this object in the row's object column, so the row can lead back to this
            // instance.
            zdr[zdr.ObjektIndex] = this;

            VariantenID = variantenID;
            TechPosID = techPos.PosID;
            ObertechnologieID = techPos.ParentTechnologieID;

            int einheitMenge = EinheitenTabelle.GetStandardEinheit(EinheitKategorie.Menge).ID;

            zdr["fpMengeFix"] = 0;
            zdr["fpMengeFixWE"] = einheitMenge;
            zdr["fpMengeVar"] = 0;
            zdr["fpMengeVarWE"] = einheitMenge;

            zdr["bEigenfertigung"] = 0;
            zdr["bLagerentnahme"] = 0;
            zdr["fpMaterialFaktor"] = 0.0;

            OptionalSelected = OptionalSelected.NonOptional;
            MaterialBaugruppenBezug = MatBgBezug.BezugAufAusbringgröße;
            Bemerkung = "";

            zdr["bDirektArtikel"] = 0;
            zdr["aArtikelbezeichnung"] = "";
            zdr["LieferantID"] = 0;
            zdr["fpLieferzeit"] = 0;
            zdr["fpLieferzeitWE"] = EinheitenTabelle.GetStandardEinheit(EinheitKategorie.Zeit).ID;
            zdr["fpEKP"] = 0;

            zdr["fpEntnommen"] = 0;
            // Reads the variable-quantity unit written just above, so this line must stay after
            // the fpMengeVarWE assignment.
            zdr["fpEntnommenWE"] = zdr.GetNullsafeInt("fpMengeVarWE", 0);
            zdr["bKundenbeistellung"] = 0;
            // No storage location is stored as DBNull rather than 0.
            zdr["LagerPlatzID"] = DBNull.Value;
        }


        #region + _EigenleistungMaterial +
        /// <summary>
        /// Same row creation as the constructor above, but every value comes from the given
        /// EigenleistungMaterial instead of defaults; the taken quantity still starts at 0, in the
        /// unit of its variable quantity.
        /// </summary>
        public MaterialPosition(TechnologiePosition techPos, EigenleistungMaterial elm)
            : base(null)
        {
            zdr = techPos.MaterialCollection.Table.AddDataRow();
            zdr[zdr.ObjektIndex] = this;

            VariantenID = elm.VariantenID;
            TechPosID = techPos.PosID;
            ObertechnologieID = techPos.ParentTechnologieID;

            zdr["fpMengeFix"] = elm.MengeFix.Wert;
            zdr["fpMengeFixWE"] = elm.MengeFix.AktEinheit.ID;
            zdr["fpMengeVar"] = elm.MengeVar.Wert;
            zdr["fpMengeVarWE"] = elm.MengeVar.AktEinheit.ID;

            zdr["bEigenfertigung"] = 0;
            zdr["bLagerentnahme"] = 0;
            zdr["fpMaterialFaktor"] = elm.MaterialFaktor;

            OptionalSelected = (elm.IsOptional) ? OptionalSelected.OptionalAndNonSelected : OptionalSelected.NonOptional;
            MaterialBaugruppenBezug = elm.MaterialBaugruppenBezug;
            // A null remark is stored as an empty string.
            if (elm.Bemerkung != null)
                Bemerkung = elm.Bemerkung;
            else
                Bemerkung = "";

            zdr["bDirektArtikel"] = (elm.IsDirektArtikel) ? 1 : 0;
            zdr["aArtikelbezeichnung"] = elm.DirektArtikelBezeichnung;
            zdr["LieferantID"] = (elm.Lieferant != null) ? elm.Lieferant.ID : 0;
            zdr["fpLieferzeit"] = elm.Lieferzeit.Wert;
            zdr["fpLieferzeitWE"] = elm.Lieferzeit.AktEinheit.ID;
            zdr["fpEKP"] = elm.EKP;

            zdr["fpEntnommen"] = 0;
            zdr["fpEntnommenWE"] = elm.MengeVar.AktEinheit.ID;
            zdr["bKundenbeistellung"] = elm.IsKundenbeistellung ? 1 : 0;
            // A storage location ID of 0 means none and is stored as DBNull.
            if (elm.LagerplatzID == 0) zdr["LagerPlatzID"] = DBNull.Value;
            else zdr["LagerPlatzID"] = elm.LagerplatzID;
        }

        /// <summary>
        /// Overwrites this row's values from elm in place; TechPosID, ObertechnologieID and the row
        /// itself are kept, and the own-production and stock-withdrawal flags are reset to 0.
        /// </summary>
        public void UpdateMaterialPosition(EigenleistungMaterial elm)
        {
            VariantenID = elm.VariantenID;
            zdr["fpMengeFix"] = elm.MengeFix.Wert;
            zdr["fpMengeFixWE"] = elm.MengeFix.AktEinheit.ID;
            zdr["fpMengeVar"] = elm.MengeVar.Wert;
            zdr["fpMengeVarWE"] = elm.MengeVar.AktEinheit.ID;

            zdr["bEigenfertigung"] = 0;
            zdr["bLagerentnahme"] = 0;
            zdr["fpMaterialFaktor"] = elm.MaterialFaktor;

            OptionalSelected = (elm.IsOptional) ? OptionalSelected.OptionalAndNonSelected : OptionalSelected.NonOptional;
            MaterialBaugruppenBezug = elm.MaterialBaugruppenBezug;
            Bemerkung = elm.Bemerkung;

            zdr["bDirektArtikel"] = (elm.IsDirektArtikel) ? 1 : 0;
            zdr["aArtikelbezeichnung"] = elm.DirektArtikelBezeichnung;
            zdr["LieferantID"] = (elm.Lieferant != null) ? elm.Lieferant.ID : 0;
            zdr["fpLieferzeit"] = elm.Lieferzeit.Wert;
            zdr["fpLieferzeitWE"] = elm.Lieferzeit.AktEinheit.ID;
            zdr["fpEKP"] = elm.EKP;
            //soll nachträgliche Änderung der MengeVar auffangen
            try
            {
                // The taken quantity is converted to the unit of elm.MengeVar and written back. If
                // that throws, for example because the units cannot be converted, it is reset to 0
                // in the new unit.
                WertEinheit tempV = EntnommeneMenge;
                tempV.ConvertTo(elm.MengeVar.AktEinheit);
                EntnommeneMenge = tempV;
            }
            catch
            {
                zdr["fpEntnommen"] = 0;
                zdr["fpEntnommenWE"] = elm.MengeVar.AktEinheit.ID;
            }
            zdr["bKundenbeistellung"] = elm.IsKundenbeistellung ? 1 : 0;
            if (elm.LagerplatzID == 0) zdr["LagerPlatzID"] = DBNull.Value;
            else zdr["LagerPlatzID"] = elm.LagerplatzID;
        }

        /// <summary>
        /// The getter returns a new snapshot on each call; the setter ignores null and otherwise
        /// writes the snapshot's values through this object's properties.
        /// </summary>
        public MaterialPositionDatenobjekt DatenObjekt
        {
            get
            {
                return MaterialPositionDatenobjekt.GetMatPosDatenobjekt(this);
            }
            set
            {
                if (value != null)
                    value.SetValuesTo(this);
            }
        }
        #endregion

        /// <summary>
        /// Wraps an existing row. For a non-zero VariantenID, missing quantities are filled with
        /// the PPS unit of the variant's base article, read by the query below.
        /// </summary>
        public MaterialPosition(ZephirDataRow zdr) : base(zdr)
        {
            #region + 2.8.0: emtl() anpassen +
            if (this.VariantenID != 0)
            {
                //fehlende Einheiten aus dem Basisartikel ergänzen
                String stat = "SELECT ba.PPSEinheitID FROM varianten v JOIN basisartikel ba ON v.BasisartikelID=ba.BasisartikelID WHERE v.VariantenID=" + VariantenID;
                // The fixed quantity is filled first because the next line reads MengeFix.Wert.
                if (this.MengeFix == null) using (IDataReaderEx idr = DbConnection.Current.getResultReaderEx(stat)) { if (idr.Read()) this.MengeFix = new WertEinheit(EinheitenTabelle.GetEinheitByID(idr.GetInt32("ppseinheitID"))); }
                // A missing variable quantity becomes 1 when the fixed quantity is 0 and 0
                // otherwise, so at least one of the two is non-zero; its unit is the base
                // article's PPS unit.
                if (this.GetMengeVar() == null) using (IDataReaderEx idr = DbConnection.Current.getResultReaderEx(stat)) { if (idr.Read()) { this.zdr["fpMengeVar"] = (this.MengeFix.Wert == 0) ? 1 : 0; this.zdr["fpMengeVarWE"] = idr.GetInt32("PPSEinheitID"); } }
            }
            #endregion
        }
        #endregion

        #region + Ähnlich wie Copy-Konstruktor +
        /// <summary>
        /// Copies oldPos into a new row under techPos, but takes ObertechnologieID from the
        /// technologieID argument rather than from techPos. Unlike the other constructors, it also
        /// copies the taken quantity and the raw storage-location value, DBNull included.
        /// </summary>
        public MaterialPosition(TechnologiePosition techPos, int technologieID, MaterialPosition oldPos)
            : base(null)
        {
            zdr = techPos.MaterialCollection.Table.AddDataRow();
            zdr[zdr.ObjektIndex] = this;

            TechPosID = techPos.PosID;

            VariantenID = oldPos.VariantenID;
            ObertechnologieID = technologieID;


            MengeFix = oldPos.MengeFix;
            MengeVar = oldPos.GetMengeVar();

            OptionalSelected = oldPos.OptionalSelected;
            MaterialBaugruppenBezug = oldPos.MaterialBaugruppenBezug;

            Bemerkung = oldPos.Bemerkung;


            zdr["bEigenfertigung"] = 0;
            zdr["bLagerentnahme"] = 0;
            zdr["fpMaterialFaktor"] = oldPos.MaterialFaktor;
            zdr["bDirektArtikel"] = oldPos.IsDirektArtikel;
            zdr["aArtikelbezeichnung"] = oldPos.DirektArtikelBezeichnung;
            zdr["LieferantID"] = (oldPos.Lieferant != null) ? oldPos.Lieferant.ID : 0;
            zdr["fpLieferzeit"] = oldPos.Lieferzeit.Wert;
            zdr["fpLieferzeitWE"] = oldPos.Lieferzeit.AktEinheit.ID;
            zdr["fpEKP"] = oldPos.EKP;

            zdr["fpEntnommen"] = oldPos.EntnommeneMenge.Wert;
            zdr["fpEntnommenWE"] = oldPos.EntnommeneMenge.AktEinheit.ID;
            zdr["bKundenbeistellung"] = (oldPos.IsKundenbeistellung) ? 1 : 0;
            zdr["LagerPlatzID"] = oldPos.zdr["LagerPlatzID"];
        }
        #endregion

        #region + Delete +
        /// <summary>
        /// Deletes the underlying row through zdr.Delete; the object itself is not removed from
        /// anything here.
        /// </summary>
        public void Delete()
        {
            zdr.Delete();
        }
        #endregion

        #region + Infos für MatPosForÄnderungsArray +
        /// <summary>
        /// Builds the change data for this position. TechnologieID 0 and IstTechPosition false mark
        /// it as a material entry, not a technology position.
        /// </summary>
        public override MatZuordnungBaseDaten GetMatZuordnungBaseDaten()
        {
            MatZuordnungBaseDaten mzbd = new MatZuordnungBaseDaten();

            mzbd.TechPosMatZuordungID = this.MatZuOrdnungID;
            mzbd.EKP = this.EKP;
            mzbd.Lieferzeit = this.Lieferzeit;
            mzbd.TechnologieID = 0;
            mzbd.VariantenID = this.VariantenID;
            mzbd.IstTechPosition = false;
            // Chooses by IsDirektArtikel, unlike PrintBezeichnung, which chooses by whether a
            // direct-article description is present.
            mzbd.Bezeichnung = (this.IsDirektArtikel) ? this.DirektArtikelBezeichnung : this.Bezeichnung;
            mzbd.Bemerkung = this.Bemerkung;
            mzbd.MengeFix = this.MengeFix;
            mzbd.MengeVar = this.MengeVar;
            mzbd.Bezug = this.MaterialBaugruppenBezug;
            mzbd.OberTechnologieID = this.ObertechnologieID;
            mzbd.IsKundenbeistellung = this.IsKundenbeistellung;
            mzbd.LagerplatzID = this.LagerplatzID;

            return mzbd;
        }
        #endregion

        public override String ToString()
        {
            String ausgabe = "";
            // Both optional states, selected or not, add the translated "OPTIONAL, " prefix.
            if (OptionalSelected == OptionalSelected.OptionalAndNonSelected
                || OptionalSelected == OptionalSelected.OptionalAndSelected)
                ausgabe += Sprachtools.Translate("OPTIONAL") + ", ";
            // Decimal places come from the PPS quantity setting; for example, a setting of 3 gives
            // the format "n3" for both quantities.
            ausgabe += Sprachtools.Translate("variable Menge") + ": " + GetMengeVar().ToString("n"+ZephirEinrichtung.GetEinrichtung().MengenAngabenNKS_PPS) + "; " + Sprachtools.Translate("fixe Menge") + ": " + MengeFix.ToString("n"+ZephirEinrichtung.GetEinrichtung().MengenAngabenNKS_PPS);
            return ausgabe;
        }

        #region statische Methoden
        /// <summary>
        /// A supplier counts as valid only when it is non-null and its ID is above 2.
        /// </summary>
        public static bool ValidLieferant(Lieferant lieferant)
        {
            return (lieferant != null && lieferant.ID > 2);
        }

        /// <summary>
        /// An article counts as valid only when it is non-null and its ID is above 2, which also
        /// excludes variant 1 used for direct articles.
        /// </summary>
        public static bool ValidArtikel(Variante artikel)
        {
            return (artikel != null && artikel.ID > 2);
        }
        #endregion

        
        /// <summary>
        /// Addiert die angegebenen Mengen. Es muss die selbe Maßeinheit vorliegen.
        /// </summary>
        /// <returns>true, falls die Maßeinheit stimmt.</returns>
        public bool AddiereArtikelMenge(ArtikelMenge am, MatBgBezug bezug, decimal ausbringAG, bool optional, out String meldung)
        {
            meldung = "";
            // The customer-supplied flag must match on both sides; a mismatch in either direction
            // returns false with a message and adds nothing.
            if(!this.IsKundenbeistellung && am.IstKundenbeistellung)
            {
                meldung = am.Meldungspräfix + Sprachtools.Translate("Fehler beim Ändern einer Position: Artikel ist in Stückliste Kundenbeistellung") + "\r\n";
                return false;
            }
            if (this.IsKundenbeistellung && !am.IstKundenbeistellung)
            {
                meldung = am.Meldungspräfix + Sprachtools.Translate("Fehler beim Ändern einer Position: Artikel ist in Stückliste keine Kundenbeistellung") + "\r\n";
                return false;
            }
            try
            {
                // The incoming quantity is converted only when the reference bases differ and
                // ausbringAG is positive. Example with ausbringAG 4 and incoming 8: for a position
                // relative to the output quantity the factor is 1/4 and 2 is added; otherwise the
                // factor is 4 and 32 is added.
                decimal faktor = 1;
                if (bezug != this.MaterialBaugruppenBezug && ausbringAG > 0)
                {
                    if (this.MaterialBaugruppenBezug == MatBgBezug.BezugAufAusbringgröße)
                        faktor /= ausbringAG;
                    else
                        faktor = ausbringAG;
                }
                // Adding quantities with incompatible units throws, and the catch below turns that
                // into the "falsche Einheit" message.
                this.MengeVar += am.MengeVarPPS*faktor;
                this.MengeFix += am.MengeFixPPS*faktor;
                
            }
            catch
            {
                meldung = am.Meldungspräfix + Sprachtools.Translate("Fehler beim Ändern einer Position: falsche Einheit") + "\r\n";
                return false;
            }
            // After a successful addition, meldung can still carry a notice while true is
            // returned; the position's own optional state is checked before the caller's optional
            // flag.
            if (this.OptionalSelected == OptionalSelected.OptionalAndNonSelected)
            {//nicht ausgewählte Optionale Position geändert
                meldung = am.Meldungspräfix + Sprachtools.Translate("Optionale Materialposition (nicht ausgewählt) geändert") + "\r\n";
            }
            else if (this.OptionalSelected == OptionalSelected.OptionalAndSelected)
            {//ausgewählte Optionale Position geändert
                meldung = am.Meldungspräfix + Sprachtools.Translate("Optionale Materialposition (ausgewählt) geändert") + "\r\n";
            }
            else if (optional)
            {
                meldung = am.Meldungspräfix + Sprachtools.Translate("Geänderte Materialposition ist nicht optional") + "\r\n";
            }
            return true;
	    }

        /// <summary>
        /// Prepares this position for a merge with am. VariantenID is set first so the article
        /// cache is cleared, and the position is a direct article exactly when the ID is 1.
        /// </summary>
        public void InitArtikel(ArtikelMenge am, MatBgBezug bezug, bool optional)
        {
            Variante a = am.Artikel;
            VariantenID = a.ID;
            // The setter throws for an empty article description.
            DirektArtikelBezeichnung = a.Bezeichnung;
            IsDirektArtikel = (VariantenID == 1);
            Lieferzeit = a.VorlaufBestellung;
            Lieferant = a.BasisArtikel.Lieferant;
            EKP = a.EKP;
            MaterialFaktor = 0;
            // The optional state is changed only when optional is true; otherwise the current
            // state is kept.
            if (optional) OptionalSelected = OptionalSelected.OptionalAndSelected;
            MaterialBaugruppenBezug = bezug;
            // Both quantities start at zero in the PPS unit of am, so the following
            // AddiereArtikelMenge adds onto matching units.
            MengeVar = new WertEinheit(0, am.EinheitPPS);
            MengeFix = new WertEinheit(0, am.EinheitPPS);
        }
	}
    #endregion

    /// <summary>
    /// Datenobjekt MaterialPosition
    /// </summary>
    public class MaterialPositionDatenobjekt
    {
        /// <summary>
        /// Public fields mirroring the MaterialPosition properties of the same names. LieferantID
        /// holds the raw ID, without the "above 2" check of the Lieferant property.
        /// </summary>
        public int VariantenID;
        public WertEinheit MengeFix;
        public WertEinheit MengeVar;
        public WertEinheit EntnommeneMenge;
        public decimal MaterialFaktor;
        public OptionalSelected OptionalSelected;
        public MatBgBezug MaterialBaugruppenBezug;
        public string DirektArtikelBezeichnung;
        public string Bemerkung;
        public bool IsDirektArtikel;
        public int LieferantID;
        public WertEinheit Lieferzeit;
        public decimal EKP;
        public bool IsKundenbeistellung;
        public int LagerplatzID;

        /// <summary>
        /// Private, so instances come only from GetMatPosDatenobjekt.
        /// </summary>
        private MaterialPositionDatenobjekt()
        { }

        #region interne Methoden
        internal static MaterialPositionDatenobjekt GetMatPosDatenobjekt (MaterialPosition tpmz)
        {
            // Reads each value through the position's properties. An empty direct-article
            // description is stored as "." because the DirektArtikelBezeichnung setter refuses an
            // empty string, and SetValuesTo would otherwise throw.
            return new MaterialPositionDatenobjekt
            {
                VariantenID = tpmz.VariantenID,
                MengeFix = tpmz.MengeFix,
                MengeVar = tpmz.MengeVar,
                EntnommeneMenge = tpmz.EntnommeneMenge,
                MaterialFaktor = tpmz.MaterialFaktor,
                OptionalSelected = tpmz.OptionalSelected,
                MaterialBaugruppenBezug = tpmz.MaterialBaugruppenBezug,
                DirektArtikelBezeichnung = (tpmz.DirektArtikelBezeichnung != string.Empty) ? tpmz.DirektArtikelBezeichnung : ".",
                Bemerkung = tpmz.Bemerkung,
                IsDirektArtikel = tpmz.IsDirektArtikel,
                LieferantID = tpmz.LieferantID,
                Lieferzeit = tpmz.Lieferzeit,
                EKP = tpmz.EKP,
                IsKundenbeistellung = tpmz.IsKundenbeistellung,
                LagerplatzID = tpmz.LagerplatzID
            };
        }

        /// <summary>
        /// Writes through the position's properties, so their checks apply here, such as the
        /// MaterialFaktor range and the non-empty description. VariantenID comes first so the
        /// article cache is cleared before the remaining values are set.
        /// </summary>
        internal void SetValuesTo(MaterialPosition tpmz)
        {
            tpmz.VariantenID = this.VariantenID; 
            tpmz.MengeFix = this.MengeFix; 
            tpmz.MengeVar = this.MengeVar; 
            tpmz.EntnommeneMenge = this.EntnommeneMenge; 
            tpmz.MaterialFaktor = this.MaterialFaktor; 
            tpmz.OptionalSelected = this.OptionalSelected;
            tpmz.MaterialBaugruppenBezug = this.MaterialBaugruppenBezug;
            // Repeats the "." substitution, so a snapshot whose description was emptied afterwards
            // still passes the setter.
            tpmz.DirektArtikelBezeichnung = (this.DirektArtikelBezeichnung != string.Empty) ? this.DirektArtikelBezeichnung : ".";
            tpmz.Bemerkung = this.Bemerkung;
            tpmz.IsDirektArtikel = this.IsDirektArtikel;
            tpmz.LieferantID = this.LieferantID; 
            tpmz.Lieferzeit = this.Lieferzeit;
            tpmz.IsKundenbeistellung = this.IsKundenbeistellung;
            tpmz.LagerplatzID = this.LagerplatzID;
            tpmz.EKP = this.EKP;
        }
        #endregion
    }
}
