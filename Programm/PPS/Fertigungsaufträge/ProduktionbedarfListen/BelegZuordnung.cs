/*
 * Links a production order (FaID) to purchasing document positions and holds the quantities,
 * customer data and delivery address of each link. Load reads all links of one order in a single
 * joined query and builds instances marked as not new, while BelegNummern returns only short
 * document numbers for the same order. The document, its type and the production order are loaded
 * on first access and cached in private fields. TrySet lets a caller hand in objects that are
 * already loaded, so entries can share them. When the joined address is empty, the constructor
 * fills it from the document's positions.
 */
using DatabaseLibrary;
using System;
using System.Collections.Generic;
using System.Text;
using WaWi.Belege.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace PPS.Fertigungsaufträge.ProduktionbedarfListen
{
    public class BelegZuordnung
    {
        /// <summary>
        /// Defaults to true for entries built directly; Load sets it to false for rows read from
        /// the database.
        /// </summary>
        public bool IsNew { get; set; } = true;

        /// <summary>
        /// Only stores the values, except when street, postcode and town are all empty: then
        /// RepairLieferAdresse runs and may load the whole document. An entry with BelegID 0 is a
        /// dummy, and the repair and the lazy document load both skip it.
        /// </summary>
        public BelegZuordnung(int BestellungArtikelPositionenID, WertEinheit Menge, WertEinheit Zusatzmenge, long BelegNummer, int BelegID, int VariantenID, int KundenID, int KundenNummer, string KundenBez, int AuftragID, ZephirDate Liefertermin, int ID = 0, string KOrt = null, string KPLZ = null, string KStrasse = null, string zuKunde_Bez = null, BelegTyp? belegTyp = null, string BelegPositionsNummer = null, ZephirDate AngebotGültigBis = null)
        {
            this.BestellungArtikelPositionenID = BestellungArtikelPositionenID;
            this.Menge = Menge;
            this.ZusatzMenge = Zusatzmenge;
            this.BelegID = BelegID;
            this.BelegNummer = BelegNummer;
            this.VarianteID = VariantenID;
            this.KundenID = KundenID;
            this.KundenNummer = KundenNummer;
            this.KundenBez = KundenBez;
            this.FaID = AuftragID;
            this.Liefertermin = Liefertermin;
            this.ID = ID;
            this.KundenOrt = KOrt;
            this.KundenPLZ = KPLZ;
            this.KundenStrasse = KStrasse;
            this.ZuKundenBezBeiLieferAdresse = zuKunde_Bez;
            this._belegTyp = belegTyp;
            this.BelegPositionsNummer = BelegPositionsNummer;
            this.AngebotGültigBis = AngebotGültigBis;
            // The address text is empty only if all three parts are empty, because the recipient
            // label is never returned without an address.
            if (string.IsNullOrEmpty(this.KundenLieferAdresse))
            {
                RepairLieferAdresse();
            }

            // BelegID has no setter, so this flag stays fixed for the life of the entry.
            IsDummy = BelegID == 0;
        }

        /// <summary>
        /// Caches filled by the lazy getters or by TrySet; null means not loaded yet.
        /// </summary>
        BelegBase _beleg = null;
        BelegTyp? _belegTyp = null;
        Fertigungsauftrag _fertigungsauftrag = null;

        public int ID { get; set; }
        public int BelegID { get; }
        public int BestellungArtikelPositionenID { get; }
        public int FaID { get; set; }
        public WertEinheit Menge { get; set; }
        public WertEinheit ZusatzMenge { get; set; }

        public int KundenID { get; }

        public int VarianteID { get; }

        public long BelegNummer { get; }

        public int KundenNummer { get; }
        public string KundenBez { get; }
        public string KundenOrt { get; private set; }
        public string KundenPLZ { get; private set; }
        public string KundenStrasse { get; private set; }
        public ZephirDate Liefertermin { get; }
        public ZephirDate AngebotGültigBis { get; }

        public string ZuKundenBezBeiLieferAdresse { get; private set; }
        public string BelegPositionsNummer { get; }

        public bool IsDummy { get; }

        public BelegBase Beleg
        {
            get
            {
                // Loads on first access only; with BelegID 0 it returns null on every call.
                if (_beleg == null && BelegID != 0)
                    _beleg = BelegController.BelegLaden(BelegID);
                return _beleg;
            }
        }
        public BelegTyp BelegTyp
        {
            get
            {
                // A type given to the constructor skips this block, and once set the value is
                // never recomputed.
                if (_belegTyp == null)
                {
                    // feauftragbelegzuordnung hätte in der EinkaufbelegTyp aufgenommen werden müssen, ist aber nicht passiert.
                    // daher short term workaround, hier noch rauslesen.
                    if (_beleg == null && BelegID != 0)
                    {
                        // Reached only while the document is not loaded, so the type comes from a
                        // single-column query instead of a full document load.
                        using (IDataReaderEx dr = DbConnection.Current.getResultReaderEx("SELECT belegtyp FROM einkaufbeleg WHERE belegid = " + BelegID.ToString()))
                        {
                            if (dr.Read())
                                _belegTyp = (BelegTyp)dr.GetInt32("belegtyp");
                        }
                    }

                    // If no row was found or BelegID is 0, the loaded document's type is used,
                    // otherwise Unknown; this is cached, so the query never repeats.
                    if (_belegTyp == null)
                        _belegTyp = _beleg?.BelegTyp ?? BelegTyp.Unknown;
                }
                return (BelegTyp)_belegTyp;
            }
        }

        public Fertigungsauftrag Fertigungsauftrag
        {
            get
            {
                // Once built, the instance is kept; a later change of FaID does not replace it.
                if (_fertigungsauftrag == null && FaID != 0)
                    _fertigungsauftrag = new Fertigungsauftrag(FaID);
                return _fertigungsauftrag;
            }
        }

        public string KundenLieferAdresse
        {
            get
            {
                // Puts ", " after the street and a space between postcode and town: street S,
                // postcode P and town O give "S, P O", S and O give "S, O", P and O give "P O".
                bool street = !string.IsNullOrEmpty(KundenStrasse);
                bool zip = !string.IsNullOrEmpty(KundenPLZ);
                bool loc = !string.IsNullOrEmpty(KundenOrt);

                string o = "";

                if (street)
                {
                    o += KundenStrasse;
                    if (zip)
                    {
                        o += ", " + KundenPLZ;
                        if (loc)
                            o += " " + KundenOrt;
                    }
                    else if (loc)
                        o += ", " + KundenOrt;
                }
                else if (zip)
                {
                    o += KundenPLZ;
                    if (loc)
                        o += " " + KundenOrt;
                }
                else if (loc)
                    o += KundenOrt;
                
                // The recipient label is prefixed only when an address exists and the label
                // differs from the customer name: label L then gives "L, S, P O".
                if (string.IsNullOrEmpty(o) || string.IsNullOrEmpty(ZuKundenBezBeiLieferAdresse))                
                    return o;
            

                if(string.Equals(KundenBez, ZuKundenBezBeiLieferAdresse))
                    return o;

                return ZuKundenBezBeiLieferAdresse + ", " + o;
            }
        }

        public string BelegVolleNummer
        {
            get
            {
                // Short code of the type, a space, then the number; reading BelegTyp may run its
                // query.
                return BelegeToolkit.BelegTypKurzzeichen(BelegTyp) + " " + BelegNummer.ToString();
            }
        }
        public void RepairLieferAdresse()
        {
            // Only positive IDs load anything. The loaded document is not stored in _beleg, so a
            // later Beleg access loads it again.
            if (BelegID > 0)
            {
                WaWi.Belege.Base.BelegBase beleg = WaWi.Belege.Base.BelegController.CreateBelegControllerWeak().Lade_Beleg(BelegID);
                if (beleg != null && beleg.ArtikelPositionen != null)
                {
                    foreach (var pos in beleg.ArtikelPositionen)
                    {
                        // If several positions carry the variant, the last one wins; each match
                        // overwrites all four fields, even with empty values.
                        if (pos.ArtikelID == VarianteID)
                        {
                            ZuKundenBezBeiLieferAdresse = pos.Lieferanschrift.Bezeichnung;
                            KundenStrasse = pos.Lieferanschrift.Anschrift.Straße ;
                            KundenOrt = pos.Lieferanschrift.Anschrift.Ort;
                            KundenPLZ = pos.Lieferanschrift.Anschrift.Plz;
                        }
                    }
                }
            }
        }
        public bool TrySet(Fertigungsauftrag Auftrag)
        {
            // Takes the order only if nothing is cached and its ID equals FaID; otherwise returns
            // false and leaves the cache as it was.
            if (this._fertigungsauftrag == null && Auftrag != null && FaID == Auftrag.ID)
            {
                _fertigungsauftrag = Auftrag;
                return true;
            }
            return false;
        }

        public bool TrySet(BelegBase Beleg)
        {
            // Same rule as for the order: only an uncached entry with a matching BelegID takes the
            // document.
            if (this._beleg == null && Beleg != null && BelegID == Beleg.ID)
            {
                _beleg = Beleg;
                return true;
            }
            return false;
        }

        /// <summary>
        /// One string per distinct type and number pair, with the short code followed directly by
        /// the number and no space, unlike BelegVolleNummer.
        /// </summary>
        public static System.Collections.Generic.List<string> BelegNummern(int FaID)
        {
            List<string> ret = new List<string>();

            string AuftragsBelegSql = @"SELECT DISTINCT b.belegnummer,b.belegtyp FROM feauftragbelegzuordnung bz
JOIN einkaufbeleg b ON b.belegid=bz.WaWiBelegID
AND bz.feauftragid=" + FaID;

            using (IDataReaderEx dr = DbConnection.Current.getResultReaderEx(AuftragsBelegSql))
            {
                while (dr.Read())
                    ret.Add((BelegeToolkit.BelegTypKurzzeichen((BelegTyp)dr.GetInt32("belegtyp")) + dr.GetInt64("belegnummer").ToString()));
            }

            return ret;
        }

        public static System.Collections.Generic.List<BelegZuordnung> Load(int FaID)
        {
            using (DatabaseLibrary.Tools.Measure.UsingSpan("BelegZuordnungCollection.BelegZuordnungCollection"))
            {
                List<BelegZuordnung> ret = new List<BelegZuordnung>();

                // Inner joins drop links whose document, customer or ordered position row is
                // missing. The left joins leave the delivery address and purchase position columns
                // empty when no match exists.
                string sql = @"SELECT DISTINCT fabz.*,b.belegtyp, b.belegnummer,kd.Nummer,kd.aFirm1,bap.dateLieferfrist AS bap_dateLieferfrist, bap.dateFaellig2 AS bap_dateFaellig2, bap.abelegpositionsnummer AS bap_abelegpositionsnummer,lief.aBez AS zuKuBezBeimLa,  a.aOrt AS kOrt,a.aPLZ AS kPLZ,a.aStrasse AS kStrasse, eap.dateFaellig1 AS eap_dateFaellig1, eap.aBelegPositionsNummer AS eap_aBelegPositionsNummer
FROM feauftragbelegzuordnung fabz 
JOIN einkaufbeleg b ON fabz.wawiBelegID = b.belegID 
JOIN kunden kd ON b.geschaeftspartnerID=kd.kundenID 
JOIN bestellungArtikelPositionen bap ON bap.BestellungArtikelPositionenID=fabz.BestellungArtikelPositionenID 
LEFT JOIN bestellunglieferanschriften lief ON lief.BestellungLieferanschriftenID  = bap.LieferanschriftID 
LEFT JOIN Anschrift a ON a.AnschriftID=lief.AnschriftID 
LEFT JOIN einkaufArtikelPositionen eap ON eap.BelegID = b.belegID AND eap.BestellungArtikelPositionenID = fabz.BestellungArtikelPositionenID
WHERE fabz.FEAUftragID = " + FaID;

                try
                {
                    using (IDataReaderEx dr = DbConnection.Current.getResultReaderEx(sql))
                    {
                        while (dr.Read())
                        {
                            BelegTyp belegTyp = (BelegTyp)dr.GetInt32("belegtyp");

                            DateTime? liefertermin;

                            // For Bestellung only bap_dateFaellig2 counts; other types take the
                            // first non-null of eap_dateFaellig1, bap_dateFaellig2 and
                            // bap_dateLieferfrist, so a row with only bap_dateLieferfrist set uses
                            // that date.
                            if (belegTyp == BelegTyp.Bestellung)
                                liefertermin = dr.IsDBNull("bap_dateFaellig2") ? null : dr.GetDateTime("bap_dateFaellig2");
                            else
                                liefertermin = !dr.IsDBNull("eap_dateFaellig1") ? dr.GetDateTime("eap_dateFaellig1") : !dr.IsDBNull("bap_dateFaellig2") ? dr.GetDateTime("bap_dateFaellig2") : dr.IsDBNull("bap_dateLieferfrist") ? null : dr.GetDateTime("bap_dateLieferfrist");

                            int bestellungAPPosID = dr.GetInt32("bestellungArtikelPositionenID");
                            WertEinheit menge = WE.GetWertEinheit(dr, "fpMenge");
                            WertEinheit zusatzMenge = WE.GetWertEinheit(dr, "fpMengeZusatz");
                            long belegNummer = dr.GetInt64("belegnummer");
                            int belegid = dr.GetInt32("wawiBelegID");
                            int variantenid = dr.GetInt32("variantenID");
                            int kundenid = dr.GetInt32("kundenID");
                            int kundennummer = dr.GetInt32("nummer");
                            string kundenbez = dr.GetString("aFirm1");
                            int auftragid = dr.GetInt32("FeAuftragID");
                            int ZuordnungID = dr.GetInt32("ZuordnungID");
                            string kundenOrt = dr.GetString("kOrt");
                            string kundenPLZ = dr.GetString("kPLZ");
                            string kundenStrasse = dr.GetString("kStrasse");
                            string zuKunde = dr.GetString("zuKuBezBeimLa");
                            // The purchase position's number is used only when its due date is
                            // set; otherwise the ordered position's number is used.
                            string belegPos = !dr.IsDBNull("eap_dateFaellig1") ? dr.GetString("eap_aBelegPositionsNummer") : dr.GetString("bap_abelegpositionsnummer");
                            // For Bestellung rows bap_dateLieferfrist becomes AngebotGültigBis,
                            // while other types use it only as the last delivery date fallback.
                            ZephirDate angebotGueltigBis = belegTyp == BelegTyp.Bestellung && !dr.IsDBNull("bap_dateLieferfrist") ? (ZephirDate)dr.GetDateTime("bap_dateLieferfrist") : null;

                            // Passing the type means the BelegTyp getter needs no query; an empty
                            // joined address still triggers the repair load for this row.
                            BelegZuordnung entry = new BelegZuordnung(bestellungAPPosID, menge, zusatzMenge, belegNummer, belegid, variantenid, kundenid, kundennummer, kundenbez, auftragid, liefertermin.HasValue ? (ZephirDate)liefertermin.Value : null, ZuordnungID, kundenOrt, kundenPLZ, kundenStrasse, zuKunde, belegTyp, belegPos, angebotGueltigBis) { IsNew = false };

                            ret.Add(entry);
                        }
                    }
                }
                catch
                {
                    // Any failure while reading is passed on to the caller, so an error is not
                    // mistaken for an order without links.
                    throw;
                }

                return ret;
            }
        }
    }
}
