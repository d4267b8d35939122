/*
 * Builds the links between shipment positions (sendung3position), the purchase positions they ship
 * (einkaufartikelpositionen, the Folgebeleg) and the order positions those came from
 * (bestellungartikelpositionen, the Hauptbeleg), with one object per link. Each overload first
 * reads one row per link. It converts the Folgebeleg quantities with the purchase factor and
 * splits the delivery address's VDA code into VDAwerk and VDAabladestelle. A second query then
 * attaches the serial, charge and drawing-number entries to the links. The Verladung overload
 * groups all links of a loading by that loading's shipment positions; the other overload collects
 * the links of one purchase position, optionally completed for a given shipment position.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DatabaseLibrary;
using WaWi.Belege.Interfaces;
using WindowsControlLibrary.Benutzerverwaltung;
using DatabaseLibrary.JSON;
using WaWi.Belege.Base;
using WindowsControlLibrary.Belege;

namespace WaWi.Pakete
{
    /// <summary>
    /// One link between an order position, the purchase position derived from it and a shipment
    /// position, carrying the quantities, document numbers and customer data read from the
    /// database. The constructor is private, so instances are only created by the two
    /// GetZuordnungen methods.
    /// </summary>
    class BelegPositionSendungPositionZuo
    {
        /// <summary>
        /// Hauptbeleg fields come from the order position p and its document b (via bestellungid);
        /// Folgebeleg fields come from the purchase position e and its document fb.
        /// </summary>
        public int HauptbelegID;
        public int HauptbelegPositionID;
        public int FolgebelegID;
        public int FolgebelegPositionID;
        public int KundeIDinBeleg;
        /// <summary>
        /// The variant of the shipment position and the article of the order position are kept in
        /// separate fields.
        /// </summary>
        public int VariantenIDlautSendung;
        public int VariantenIDlautBeleg;
        /// <summary>
        /// The shipment position this link belongs to; it is the key of the link in the returned
        /// lists.
        /// </summary>
        public int Sendung3PositionID;
        /// <summary>
        /// Taken from the shipment position without conversion, while the two Folgebeleg quantities
        /// below are multiplied by the purchase factor.
        /// </summary>
        public decimal MengeInSendungPosition;
        public decimal MengeInFolgebeleg;
        /// <summary>
        /// Purchase quantity minus the called-off quantity (fpMenge - fpabgerufenemenge), scaled by
        /// the same factor.
        /// </summary>
        public decimal MengeRestInFolgebeleg;
        /// <summary>
        /// Parsed from belegnummer2 of the order document; it is 0 when that text is not a number.
        /// </summary>
        public long Auftragsnummer;
        public long HauptbelegNummer;
        public long FolgebelegNummer;
        /// <summary>
        /// Both type defaults are overwritten by the cast of the belegtyp columns for every row
        /// read.
        /// </summary>
        public BelegTyp HauptbelegTyp = BelegTyp.Angebot;
        public BelegTyp FolgebelegTyp = BelegTyp.Bestellung;
        public int FolgebelegPosition;
        public string FolgebelegPositionNummer = "";
        public string HauptbelegPositionNummer = "";
        public string KundeInBeleg = "";
        public string LagerKunde = "";
        public string ZeichenKunde = "";
        /// <summary>
        /// Both parts are cut from the delivery address's VDA code and trimmed; see the split in
        /// GetZuordnungen.
        /// </summary>
        public string VDAabladestelle = "";
        public string VDAwerk = "";
        /// <summary>
        /// The default is replaced by the unit text read for each row.
        /// </summary>
        public string VKEinheit = "Stück";
        public VDAverwendungsschlüssel Verwendungsschlüssel = VDAverwendungsschlüssel.Serie;
        /// <summary>
        /// Filled by the second query. In the Verladung overload, the same entry object is added to
        /// every link of one shipment position.
        /// </summary>
        public List<Sendung3Position2Nummer> NummernBeleg = new List<Sendung3Position2Nummer>();

        private BelegPositionSendungPositionZuo()
        {

        }

        /// <summary>
        /// Returns all links of one loading, keyed first by the loading's own shipment position and
        /// then by every shipment position, from any loading, that references the same purchase
        /// position. Example: if position 7 of this loading ships purchase position 100, which
        /// position 9 of another loading also ships, ret[7] holds entries keyed 7 and 9.
        /// </summary>
        public static SortedList<int, SortedList<int, BelegPositionSendungPositionZuo>> GetZuordnungen(Verladung Verladung)
        {
            DbConnection con = DbConnection.Current;

            // sendung3position is joined twice: sp restricts the rows to this loading and gives
            // the outer key, while sp2 finds every shipment position on the same purchase
            // position. The supplier article and factor joins are LEFT, so rows without a factor
            // still appear.
            string sql = @"SELECT DISTINCT p.bestellungartikelpositionenid,e.einkaufartikelpositionenid,sp2.variantenid,p.artikelid,la.avdacode,
			b.belegid,fb.belegid AS fbbelegid,b.alieferantenbez,b.geschaeftspartnerid,b.belegnummer,b.belegnummer2,
			fb.belegnummer AS fbNummer,b.belegtyp,fb.belegtyp AS fbbelegtyp,p.abelegpositionsnummer AS hposnum,e.abelegpositionsnummer,
			e.belegposition,sp2.fpmengeinsendung,sp2.sendung3positionid AS sp2id,e.fpMenge AS fbmenge,(e.fpMenge-e.fpabgerufenemenge) AS fbwarenrest,
			IFNULL(ELT(ba.eVkEinheitModus,eh.aEinheitenzeichen,eh.aBez,eh.aBezeichnungMZ),eh.aEinheitenzeichen) AS aVkEinheit,
			p.akundenpositionsnummer,sp.sendung3positionid,ekf.fpfaktorekzuvk, ekf.bFaktorVkZuEk
			FROM sendung3 s
			JOIN sendung3position sp ON sp.sendung3id=s.sendung3id AND s.verladungid=" + Verladung.ID + @" JOIN einkaufartikelpositionen e ON sp.einkaufartikelpositionenid=e.einkaufartikelpositionenid
			JOIN sendung3position sp2 ON sp2.einkaufartikelpositionenid=e.einkaufartikelpositionenid
			JOIN bestellungartikelpositionen p ON p.bestellungartikelpositionenid=e.bestellungartikelpositionenid
			JOIN einkaufbeleg b ON b.belegid=p.bestellungid
			JOIN einkaufbeleg fb ON fb.belegid=e.belegid
			JOIN varianten v ON v.variantenid=sp.variantenid
			JOIN basisartikel ba ON v.basisartikelid=ba.basisartikelid
			JOIN ppseinheit eh ON eh.EinheitID=ba.VkEinheitID
			JOIN bestellunglieferanschriften la ON la.bestellunglieferanschriftenid=p.lieferanschriftid
			LEFT JOIN lieferantenartikelstamm las ON las.lieferantenartikelstammid=p.lieferantenartikelstammid
			LEFT JOIN einkauffaktor ekf ON ekf.ekfaktorid=las.ekfaktorid";


            SortedList<int, SortedList<int, BelegPositionSendungPositionZuo>> ret = new SortedList<int, SortedList<int, BelegPositionSendungPositionZuo>>();
            SortedList<int, BelegPositionSendungPositionZuo> li;

            using (IDataReaderEx reader = con.getResultReaderEx(sql))
            {

                while (reader.Read())
                {
                    BelegPositionSendungPositionZuo b = new BelegPositionSendungPositionZuo();

                    // The outer key is the loading's own shipment position, not sp2id.
                    int sp2id = reader.GetInt32("sendung3positionid");

                    // The first row for a shipment position creates its inner list.
                    if (ret.ContainsKey(sp2id))
                        li = ret[sp2id];
                    else
                    {
                        li = new SortedList<int, BelegPositionSendungPositionZuo>();
                        ret.Add(sp2id, li);
                    }

                    // Factors of zero or less become 1, and the inverse is used when bFaktorVkZuEk
                    // is set. Example: with factor 4, a quantity of 20 becomes 80, or 20 × 0.25 =
                    // 5 with the flag; with factor 0, it stays 20.
                    decimal faktor = reader.GetNullsafeDecimal("fpfaktorekzuvk");

                    bool bFaktorVkZuEk = false;

                    if (faktor <= 0)
                        faktor = 1;

                    if (!reader.IsDBNull("bFaktorVkZuEk"))
                        bFaktorVkZuEk = reader.GetBoolean("bFaktorVkZuEk");

                    if (bFaktorVkZuEk)
                        faktor = 1.0m / faktor;


                    b.HauptbelegPositionID = reader.GetInt32("bestellungartikelpositionenid");
                    b.FolgebelegPositionID = reader.GetInt32("einkaufartikelpositionenid");

                    b.HauptbelegID = reader.GetInt32("belegid");
                    b.FolgebelegID = reader.GetInt32("fbbelegid");

                    b.VariantenIDlautSendung = reader.GetInt32("variantenid");
                    b.VariantenIDlautBeleg = reader.GetInt32("artikelid");

                    b.HauptbelegNummer = reader.GetInt64("belegnummer");
                    if (!long.TryParse(reader.GetNullsafeString("belegnummer2"), out b.Auftragsnummer))
                        b.Auftragsnummer = 0;
                    b.FolgebelegNummer = reader.GetInt64("fbNummer");

                    // The integer columns are cast straight to BelegTyp.
                    b.HauptbelegTyp = (BelegTyp)reader.GetInt32("belegtyp");
                    b.FolgebelegTyp = (BelegTyp)reader.GetInt32("fbbelegtyp");

                    b.FolgebelegPosition = reader.GetInt32("belegposition");
                    b.FolgebelegPositionNummer = reader.GetNullsafeString("abelegpositionsnummer");
                    b.HauptbelegPositionNummer = reader.GetNullsafeString("hposnum");
                    b.KundeIDinBeleg = reader.GetNullsafeInt("geschaeftspartnerid", 0);
                    b.KundeInBeleg = reader.GetNullsafeString("alieferantenbez");
                    b.MengeInSendungPosition = reader.GetDecimal("fpmengeinsendung");
                    b.Sendung3PositionID = reader.GetInt32("sp2id");
                    // Both Folgebeleg quantities use the factor computed above;
                    // MengeInSendungPosition does not.
                    b.MengeInFolgebeleg = reader.GetDecimal("fbmenge") * faktor;
                    b.MengeRestInFolgebeleg = reader.GetDecimal("fbwarenrest") * faktor;
                    // The SQL picks the unit text with ELT by eVkEinheitModus: 1 gives
                    // aEinheitenzeichen, 2 gives aBez and 3 gives aBezeichnungMZ. It falls back to
                    // aEinheitenzeichen when the mode is NULL or out of range. The text is then
                    // passed through ZJson with the current user's IsoCode.
                    b.VKEinheit = new DatabaseLibrary.JSON.ZJson(User.Current.IsoCode, reader.GetNullsafeString("aVkEinheit")).GetString();
                    // Fills ZeichenKunde, LagerKunde and Verwendungsschlüssel from the order
                    // position's customer position number.
                    BasisArtikelPosition.VDAdatenAusKundenposition(reader.GetNullsafeString("akundenpositionsnummer"), out b.ZeichenKunde, out b.LagerKunde, out b.Verwendungsschlüssel);

                    string vda = reader.GetNullsafeString("avdacode");
                    b.VDAabladestelle = "";
                    b.VDAwerk = "";
                    if (vda != null)
                    {
                        // Splits the VDA code by position. For a 10-character code, characters 1
                        // to 3 go to VDAwerk, characters 4 to 8 go to VDAabladestelle, and the
                        // last 2 are dropped. A shorter code simply fills fewer characters.
                        for (int i = 0; i < 8 && i < vda.Length; i++)
                        {
                            if (i < 3)
                                b.VDAwerk += vda[i];
                            else
                                b.VDAabladestelle += vda[i];
                        }
                    }

                    // Trimming removes padding spaces inside the fixed-width parts.
                    b.VDAwerk = b.VDAwerk.Trim();
                    b.VDAabladestelle = b.VDAabladestelle.Trim();


                    // The inner key is sp2id. SortedList.Add throws if a key is already present in
                    // that inner list.
                    li.Add(b.Sendung3PositionID, b);
                }
            }

            //nun die geschlossenen Nummern zu allen Positionen zuordnen
            sql = @"SELECT DISTINCT sp.sendung3positionid,bao.aserial,bao.acharge,bao.azeichnungsnummer,eao.fpmenge, eao.dateMHD
			FROM sendung3 s JOIN sendung3position sp ON sp.sendung3id=s.sendung3id AND s.verladungid=" + Verladung.ID + @"
			JOIN einkaufartikelpositionen e ON sp.einkaufartikelpositionenid=e.einkaufartikelpositionenid
			JOIN einkaufartikelobjekt eao ON eao.einkaufartikelpositionenid=e.einkaufartikelpositionenid
			JOIN bestellungartikelobjekt bao ON bao.bestellungartikelobjektid=eao.bestellungartikelobjektid";



            // The second query runs only when at least one link was found.
            if (ret.Count > 0)
            {
                using (IDataReaderEx reader = con.getResultReaderEx(sql))
                {
                    while (reader.Read())
                    {
                        int id = reader.GetInt32("sendung3positionid");
                        // Numbers for shipment positions without a link are ignored.
                        if (ret.ContainsKey(id))
                        {
                            li = ret[id];

                        }
                        else
                            continue;

                        // Each row becomes one entry built from the order object's serial, charge
                        // and drawing number, together with the purchase object's quantity and MHD
                        // date.
                        Sendung3Position2Nummer sp2 = new Sendung3Position2Nummer(reader.GetNullsafeString("aserial").Trim(),
                                                                reader.GetNullsafeString("acharge").Trim(),
                                                                reader.GetNullsafeString("azeichnungsnummer").Trim(),
                                                                reader.GetDecimal("fpmenge"), 0,
                                                                reader.GetZephirDate("dateMHD"));

                        // Entries that Sendung3Position2Nummer reports as empty are dropped.
                        if (sp2.IsEmpty)
                            continue;
                        // The same entry is added to every link in this shipment position's inner
                        // list.
                        foreach (BelegPositionSendungPositionZuo bzuo in ret[id].Values)
                        {
                            bzuo.NummernBeleg.Add(sp2);
                        }

                    }
                }
            }

            return ret;
        }


        /// <summary>
        /// Returns the links of one purchase position, keyed by shipment position. Without
        /// SendungPosition, only shipment positions that reference the purchase position are
        /// returned. With SendungPosition, a purchase position that has no shipment position is
        /// still returned, assigned to SendungPosition, and SendungPosition gets an entry whenever
        /// the purchase position is found.
        /// </summary>
        public static SortedList<int, BelegPositionSendungPositionZuo> GetZuordnungen(Sendung3Position SendungPosition, int BelegPositionID)
        {
            DbConnection con = DbConnection.Current;

            // The sendung3position join becomes LEFT when SendungPosition is given, so a purchase
            // position without a shipment position still yields one row with NULL sp2 columns.
            // Here the variant join uses the order position's artikelid.
            string sql = @"SELECT DISTINCT p.bestellungartikelpositionenid,e.einkaufartikelpositionenid,sp2.variantenid,p.artikelid,
			la.avdacode,b.geschaeftspartnerid,b.alieferantenbez,b.belegnummer,b.belegnummer2,fb.belegnummer AS fbNummer,b.belegtyp,
			fb.belegtyp AS fbbelegtyp,p.abelegpositionsnummer AS hposnum,e.abelegpositionsnummer,e.belegposition,sp2.fpmengeinsendung,
			sp2.sendung3positionid AS sp2id,e.fpMenge AS fbmenge,(e.fpMenge-e.fpabgerufenemenge) AS fbwarenrest,
			IFNULL(ELT(ba.eVkEinheitModus,eh.aEinheitenzeichen,eh.aBez,eh.aBezeichnungMZ),eh.aEinheitenzeichen) AS aVkEinheit,
			p.akundenpositionsnummer,ekf.fpfaktorekzuvk,ekf.bFaktorVkZuEk,b.belegid,fb.belegid AS fbbelegid
			FROM einkaufartikelpositionen e JOIN bestellungartikelpositionen p ON p.bestellungartikelpositionenid=e.bestellungartikelpositionenid AND e.einkaufartikelpositionenid=" + BelegPositionID + @" JOIN einkaufbeleg b ON b.belegid=p.bestellungid
			JOIN einkaufbeleg fb ON fb.belegid=e.belegid
			JOIN varianten v ON v.variantenid=p.artikelid
			JOIN basisartikel ba ON v.basisartikelid=ba.basisartikelid
			JOIN ppseinheit eh ON eh.EinheitID=ba.VkEinheitID
			JOIN bestellunglieferanschriften la ON la.bestellunglieferanschriftenid=p.lieferanschriftid" + (SendungPosition == null ? "" : " LEFT") + @" JOIN sendung3position sp2 ON sp2.einkaufartikelpositionenid=e.einkaufartikelpositionenid  
			LEFT JOIN lieferantenartikelstamm las ON las.lieferantenartikelstammid=p.lieferantenartikelstammid
			LEFT JOIN einkauffaktor ekf ON ekf.ekfaktorid=las.ekfaktorid";


            SortedList<int, BelegPositionSendungPositionZuo> ret = new SortedList<int, BelegPositionSendungPositionZuo>();


            using (IDataReaderEx reader = con.getResultReaderEx(sql))
            {

                while (reader.Read())
                {
                    BelegPositionSendungPositionZuo b = new BelegPositionSendungPositionZuo();

                    decimal faktor = reader.GetNullsafeDecimal("fpfaktorekzuvk");

                    bool bFaktorVkZuEk = false;

                    if (faktor <= 0)
                        faktor = 1;

                    if (!reader.IsDBNull("bFaktorVkZuEk"))
                        bFaktorVkZuEk = reader.GetBoolean("bFaktorVkZuEk");

                    if (bFaktorVkZuEk)
                        faktor = 1.0m / faktor;


                    b.HauptbelegPositionID = reader.GetInt32("bestellungartikelpositionenid");
                    b.FolgebelegPositionID = reader.GetInt32("einkaufartikelpositionenid");

                    b.HauptbelegID = reader.GetInt32("belegid");
                    b.FolgebelegID = reader.GetInt32("fbbelegid");

                    // Read null-safe because of the optional LEFT JOIN; 0 marks a row without a
                    // shipment position, as do the reads of sp2id and fpmengeinsendung below.
                    b.VariantenIDlautSendung = reader.GetNullsafeInt("variantenid", 0);
                    b.VariantenIDlautBeleg = reader.GetInt32("artikelid");

                    b.HauptbelegNummer = reader.GetInt64("belegnummer");
                    if (!long.TryParse(reader.GetNullsafeString("belegnummer2"), out b.Auftragsnummer))
                        b.Auftragsnummer = 0;
                    b.FolgebelegNummer = reader.GetInt64("fbNummer");

                    b.HauptbelegTyp = (BelegTyp)reader.GetInt32("belegtyp");
                    b.FolgebelegTyp = (BelegTyp)reader.GetInt32("fbbelegtyp");

                    b.FolgebelegPosition = reader.GetInt32("belegposition");
                    b.FolgebelegPositionNummer = reader.GetNullsafeString("abelegpositionsnummer");
                    b.HauptbelegPositionNummer = reader.GetNullsafeString("hposnum");
                    b.KundeIDinBeleg = reader.GetNullsafeInt("geschaeftspartnerid", 0);
                    b.KundeInBeleg = reader.GetNullsafeString("alieferantenbez");
                    b.MengeInSendungPosition = reader.GetNullsafeDecimal("fpmengeinsendung");
                    b.Sendung3PositionID = reader.GetNullsafeInt("sp2id", 0);
                    b.MengeInFolgebeleg = reader.GetDecimal("fbmenge") * faktor;
                    b.MengeRestInFolgebeleg = reader.GetDecimal("fbwarenrest") * faktor;
                    b.VKEinheit = new DatabaseLibrary.JSON.ZJson(User.Current.IsoCode, reader.GetNullsafeString("aVkEinheit")).GetString();
                    BasisArtikelPosition.VDAdatenAusKundenposition(reader.GetNullsafeString("akundenpositionsnummer"), out b.ZeichenKunde, out b.LagerKunde, out b.Verwendungsschlüssel);

                    string vda = reader.GetNullsafeString("avdacode");
                    b.VDAabladestelle = "";
                    b.VDAwerk = "";
                    if (vda != null)
                    {
                        for (int i = 0; i < 8 && i < vda.Length; i++)
                        {
                            if (i < 3)
                                b.VDAwerk += vda[i];
                            else
                                b.VDAabladestelle += vda[i];
                        }
                    }

                    b.VDAwerk = b.VDAwerk.Trim();
                    b.VDAabladestelle = b.VDAabladestelle.Trim();

                    // A row without a shipment position is assigned to SendungPosition and takes
                    // its variant.
                    if (b.Sendung3PositionID == 0 && SendungPosition != null)
                    {
                        b.Sendung3PositionID = SendungPosition.ID;
                        b.VariantenIDlautSendung = SendungPosition.VariantenID;
                    }

                    // Rows still carrying shipment position ID 0 are not added.
                    if (b.Sendung3PositionID != 0)
                        ret.Add(b.Sendung3PositionID, b);
                }
            }

            // No rows means the purchase position was not found, so the number query is skipped.
            if (ret.Count == 0)
                return ret;

            // SendungPosition gets an entry even when the purchase position is only linked to
            // other shipment positions. The data is copied from an existing link, with this
            // position's ID and variant and a shipment quantity of 0.
            if (SendungPosition != null && !ret.ContainsKey(SendungPosition.ID))
            {
                BelegPositionSendungPositionZuo b = new BelegPositionSendungPositionZuo();

                // SortedList keeps its keys ordered, so Values[0] is the link with the smallest
                // shipment position ID.
                var first = ret.Values[0];

                b.HauptbelegPositionID = first.HauptbelegPositionID;
                b.FolgebelegPositionID = first.FolgebelegPositionID;

                b.HauptbelegID = first.HauptbelegID;
                b.FolgebelegID = first.FolgebelegID;

                b.VariantenIDlautSendung = SendungPosition.VariantenID;
                b.VariantenIDlautBeleg = first.VariantenIDlautBeleg;

                b.HauptbelegNummer = first.HauptbelegNummer;
                b.Auftragsnummer = first.Auftragsnummer;
                b.FolgebelegNummer = first.FolgebelegNummer;

                b.HauptbelegTyp = first.HauptbelegTyp;
                b.FolgebelegTyp = first.FolgebelegTyp;

                b.FolgebelegPosition = first.FolgebelegPosition;
                b.FolgebelegPositionNummer = first.FolgebelegPositionNummer;
                b.HauptbelegPositionNummer = first.HauptbelegPositionNummer;
                b.KundeIDinBeleg = first.KundeIDinBeleg;
                b.KundeInBeleg = first.KundeInBeleg;
                b.MengeInSendungPosition = 0;
                b.Sendung3PositionID = SendungPosition.ID;

                b.MengeInFolgebeleg = first.MengeInFolgebeleg;
                b.MengeRestInFolgebeleg = first.MengeRestInFolgebeleg;
                b.VKEinheit = first.VKEinheit;
                b.ZeichenKunde = first.ZeichenKunde;
                b.LagerKunde = first.LagerKunde;
                b.Verwendungsschlüssel = first.Verwendungsschlüssel;
                b.VDAabladestelle = first.VDAabladestelle;
                b.VDAwerk = first.VDAwerk;

                ret.Add(b.Sendung3PositionID, b);
            }

            //nun die geschlossenen Nummern zu allen Positionen zuordnen
            sql = "SELECT DISTINCT sp.sendung3positionid,bao.aserial,bao.acharge,bao.azeichnungsnummer,eao.fpmenge, eao.dateMHD FROM sendung3position sp " +
                "JOIN einkaufartikelpositionen e ON sp.einkaufartikelpositionenid=e.einkaufartikelpositionenid AND sp.sendung3positionid IN (";

            // The comma-separated ID list is spliced between sql and einfuegung to form each IN
            // clause.
            string einfuegung = ") " + @"JOIN einkaufartikelobjekt eao ON eao.einkaufartikelpositionenid=e.einkaufartikelpositionenid
			JOIN bestellungartikelobjekt bao ON bao.bestellungartikelobjektid=eao.bestellungartikelobjektid";

            string ids = "";
            // IDs are sent in batches of 500. With 1200 keys, queries run at i = 499, 999 and 1199
            // for 500, 500 and 200 IDs. Substring(1) cuts the leading comma, and ids is reset
            // after each batch.
            for (int i = 0; i < ret.Count; i++)
            {
                ids += ("," + ret.Keys[i]);

                if ((i + 1) % 500 == 0 || i == ret.Count - 1)
                {
                    using (IDataReaderEx reader = con.getResultReaderEx(sql + ids.Substring(1) + einfuegung))
                    {
                        while (reader.Read())
                        {
                            Sendung3Position2Nummer sp2 = new Sendung3Position2Nummer(reader.GetNullsafeString("aserial").Trim(),
                                                                    reader.GetNullsafeString("acharge").Trim(),
                                                                    reader.GetNullsafeString("azeichnungsnummer").Trim(),
                                                                    reader.GetDecimal("fpmenge"), 0,
			                                                        reader.GetZephirDate("dateMHD"));

                            if (sp2.IsEmpty)
                                continue;
                            // Unlike the Verladung overload, each entry goes only to the link of
                            // its own shipment position. The IN list guarantees that the key is
                            // present in ret.
                            ret[reader.GetInt32("sendung3positionid")].NummernBeleg.Add(sp2);
                        }
                    }

                    ids = "";
                }
            }

            return ret;
        }
    }
}
