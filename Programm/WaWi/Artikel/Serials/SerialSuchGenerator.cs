/*
 * Builds one SQL statement that searches serial, batch and drawing numbers in stock objects,
 * inventories, purchase and order documents, bills of materials and production orders. A caller
 * picks the sources through the SerialSuchOrt list and calls GetQuery. GetQuery clears the shared
 * query field, and one Suche method per chosen source appends a SELECT, joined by UNION. Every
 * SELECT yields the same 34 columns in the same order, with Typ set to the source's SerialSuchOrt
 * number. Each block narrows its rows by ZeitbereichFormatieren for the date range, by optional
 * article and place filters, and by Condition for the search text. The class only returns the text
 * and runs nothing.
 */
using System;
using System.Collections.Generic;
using DatabaseLibrary;
using WaWi.Artikel;
using WindowsControlLibrary.Belege;
using System.Windows.Forms;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.Base;
using Tools;
using WaWi.Artikel.Artikelstamm;
using System.Linq;
using WaWi.Artikel.Lagerverwaltung;

namespace WaWi.Artikel.Serials
{
    public class SerialSuchGenerator
    {
        /// <summary>
        /// Sources to search, in the order their SELECT blocks appear in the statement; a source
        /// listed twice yields its block twice.
        /// </summary>
        List<SerialSuchOrt> orte;
        /// <summary>
        /// Accumulator shared by all Suche methods: each appends to it, so they only give a correct
        /// statement when called through GetQuery, which empties it first.
        /// </summary>
        string query = "";
        /// <summary>
        /// Optional date bounds; either may be null, and ZeitbereichFormatieren turns each
        /// combination into its own filter.
        /// </summary>
        ZephirDate dateBis;
        ZephirDate dateVon;
        /// <summary>
        /// When set, restricts the stock and bill-of-material searches to one storage place.
        /// </summary>
        LagerPlatz lagerPlatz;
        /// <summary>
        /// When set, restricts the stock search to this single object.
        /// </summary>
        LagerEinzelobjekt leo;
        /// <summary>
        /// Optional article filter; the production-order search matches its VariantenID, every
        /// other search its ID.
        /// </summary>
        Variante artikel;
        List<SuchergebnisObjekt> list;
        /// <summary>
        /// Search kind; when null, as after the first constructor, no source calls Condition and
        /// only date, article and place filters apply.
        /// </summary>
        SerialSuchArt suchArt;
        /// <summary>
        /// Search text handed to Condition; an empty string skips the non-empty-column prefix
        /// there.
        /// </summary>
        string suchString;

        /// <summary>
        /// Builds a search without text, so suchString and suchArt stay null.
        /// </summary>
        public SerialSuchGenerator(List<SerialSuchOrt> Orte, ZephirDate DateVon, ZephirDate DateBis, Variante Artikel, LagerPlatz LP = null)
        {
            orte = Orte;
            dateVon = DateVon;
            dateBis = DateBis;
            artikel = Artikel;
            lagerPlatz = LP;
        }

        /// <summary>
        /// Search with text and kind but no single stock object.
        /// </summary>
        public SerialSuchGenerator(string SuchString, SerialSuchArt SuchArt, List<SerialSuchOrt> Orte, ZephirDate DateVon, ZephirDate DateBis, Variante Artikel, LagerPlatz Lagerplatz)
        {
            orte = Orte;
            dateVon = DateVon;
            dateBis = DateBis;
            artikel = Artikel;
            suchString = SuchString;
            suchArt = SuchArt;
            lagerPlatz = Lagerplatz;
        }
        /// <summary>
        /// Same as the previous constructor, plus Leo to pin the stock search to one object.
        /// </summary>
        public SerialSuchGenerator(string SuchString, SerialSuchArt SuchArt, List<SerialSuchOrt> Orte, ZephirDate DateVon, ZephirDate DateBis, Variante Artikel, LagerPlatz Lagerplatz, LagerEinzelobjekt Leo)
        {
            orte = Orte;
            dateVon = DateVon;
            dateBis = DateBis;
            artikel = Artikel;
            suchString = SuchString;
            suchArt = SuchArt;
            lagerPlatz = Lagerplatz;
            leo = Leo;
        }
        public SuchergebnisObjekt[] SuchergebnisObjekte
        {
            get
            {
                return list.ToArray();
            }
        }
        /// <summary>
        /// Builds the WHERE fragment for the search text over the given columns; a null column name
        /// means the source has no such column. With text present it first requires one of the
        /// columns to be non-empty, then appends the search over the columns chosen by suchArt.
        /// Example: Condition("aSerial", "aCharge", null) with text "A" and AlleFelder gives
        /// "(LENGTH(aCharge)&lt;&gt;0 OR LENGTH(aSerial)&lt;&gt;0) AND " followed by the search
        /// over both columns.
        /// </summary>
        string Condition(string Serialfeld, string Chargenfeld, string Zeichnungsnummerfeld)
        {
            string cond = "";
            // Prefix columns are added in the order drawing, batch, serial; the first opens the
            // bracket, later ones join with OR.
            if (suchString != "")
            {
                if (Zeichnungsnummerfeld != null)
                    cond += string.Concat("(LENGTH(", Zeichnungsnummerfeld, ")<>0");
                if (Chargenfeld != null)
                    cond += string.Concat(cond == "" ? "(" : " OR ", "LENGTH(", Chargenfeld, ")<>0");
                if (Serialfeld != null)
                    cond += string.Concat(cond == "" ? "(" : " OR ", "LENGTH(", Serialfeld, ")<>0");
                // Closed only if some column was added, so no empty brackets reach the SQL.
                if (cond != "")
                    cond += ") AND ";
            }

            if (suchArt == SerialSuchArt.Seriennummer)
                cond += SucheToolkit.GetSuchString(new string[] { Serialfeld }, suchString, true);
            else if (suchArt == SerialSuchArt.Chargennummer)
                cond += SucheToolkit.GetSuchString(new string[] { Chargenfeld }, suchString, true);
            else if (suchArt == SerialSuchArt.Zeichnungsnummer)
            {
                // A source without drawing numbers gets a literal false, so a drawing-number
                // search returns none of its rows instead of building SQL on a null column.
                if (Zeichnungsnummerfeld != null)
                    cond += SucheToolkit.GetSuchString(new string[] { Zeichnungsnummerfeld }, suchString, true);
                else
                    cond += " false ";
            }
            else if (suchArt == SerialSuchArt.AlleFelder)
                if (Zeichnungsnummerfeld != null)
                    cond += SucheToolkit.GetSuchString(new string[] { Serialfeld, Chargenfeld, Zeichnungsnummerfeld }, suchString, true);
                else
                    cond += SucheToolkit.GetSuchString(new string[] { Serialfeld, Chargenfeld }, suchString, true);
            else
                throw new NotImplementedException();

            // Cuts a trailing (1=1) from the appended search; if the string then ends in the
            // prefix's "AND ", the return cuts that too, leaving the bracketed prefix or an empty
            // string, which callers test before adding their own AND.
            if (cond.EndsWith("(1=1)"))
                cond = cond.Substring(0, cond.Length - 5);
            return (cond.EndsWith("AND ") ? cond.Substring(0, cond.Length - 4) : cond);
        }

        /// <summary>
        /// Rebuilds the statement from scratch on each call, visiting orte in list order; each
        /// Suche method appends to query itself, so their return values go unused here. An empty
        /// list gives an empty string.
        /// </summary>
        public string GetQuery()
        {
            query = "";
            foreach (SerialSuchOrt ort in orte)
            {
                if (ort == SerialSuchOrt.Lager) SucheInLagern();
                else if (ort == SerialSuchOrt.Inventuren) SucheInInventuren();
                else if (ort == SerialSuchOrt.Einkaufsbelege) SucheInEinkaufsbelegen();
                else if (ort == SerialSuchOrt.Verkaufsbelege) SucheInVerkaufsbelegen();
                else if (ort == SerialSuchOrt.Stücklisten) SucheInStücklisten();
                else if (ort == SerialSuchOrt.Fertigungsaufträge) SucheInFertigungsaufträgen();
            }
            return query;
        }

        /// <summary>
        /// Lists production-order stock movements, summed per order, variant, drawing, serial and
        /// batch number.
        /// </summary>
        string SucheInFertigungsaufträgen()
        {
            // Joins onto any block already in query; UNION also drops rows that are equal in all
            // 34 columns.
            if (!String.IsNullOrEmpty(query))
                query += " UNION ";

            // Column order and count must match every other Suche block or the UNION fails, so
            // columns a source lacks are filled with constants. Typ 6 matches
            // SerialSuchOrt.Fertigungsaufträge.
            query += "SELECT " +
                /*1*/  " 6 AS Typ, " +
                /*2*/  "f.aAuftragNummer AS Ort, " +
                /*3*/  "'' AS FundPositionBez, " +
                /*4*/  "v.aArtikelnummer AS ArtikelNummer, " +
                /*5*/  "v.aBez AS Bezeichnung, " +
                /*6*/  "v.aBeschr AS Bezeichnung2, " +
                /*7*/  "lbw.aZeichnungsnummer AS ZeichnungNr, " +
                /*8*/  "lbw.aVersion AS aVersion, " +
                /*9*/  "lbw.aSeriennummer AS aSerial, " +
                /*10*/ "lbw.aChargennummer AS Charge, " +
                /*11*/ "SUM(IF(lbw.bbewegungtyp=1,-lbw.fpMenge,lbw.fpMenge)) AS Menge, " +
                /*12*/ "NULL " +
                       "AS Erstellung, " +
                /*13*/ "MIN(lbw.dateBewegdatum) AS Herstellung, " +
                /*14*/ "NULL " +
                       "AS Einkauf, " +
                /*15*/ "NULL " +
                       "AS Verfall, " +
                /*16*/ "'' AS kunde, " +
                /*17*/ "v.fpEKPManuell AS EKP, " +
                /*18*/ "NULL " +
                       "AS MHD, " +
                /*19*/ "f.AuftragID AS ID, " +
                /*20*/ "0 AS versionhash, " +
                /*21*/ "'' AS LieferantID, " +
                /*22*/ "'' AS Bemerkung, " +
                /*23*/ "'' AS HerstellerID, " +
                /*24*/ "'' as FapID, " +
                /*25*/ "'' AS eapID, " +
                /*26*/ "'' AS BelegID, " +
                /*27*/ "'' as KundenID, " +
                /*28*/ "'' AS FaktorID, " +
                /*29*/ "'' AS Einheit, " +
                /*30*/ "v.VariantenID AS VariantenID, " +
                /*31*/ "'' AS ObjID, " +
                /*32*/ "lbw.LagerplatzID AS LagerplatzID, " +
                /*33*/ " 0 AS KBS, " +
                /*34*/ "f.eArt AS Art" +
                       " FROM lagerbewegung lbw" +
                       " JOIN varianten v ON lbw.VariantenID=v.VariantenID" +
                       " JOIN fertigungsauftrag f ON lbw.FEAuftragID=f.AuftragID" +
                       " WHERE lbw.aBelegTyp='FEAuftrag'";

            // The date filter and the optional conditions must be appended here, before GROUP BY,
            // since they extend the WHERE clause.
            query += (this.ZeitbereichFormatieren("lbw.dateBewegDatum"));

            if (suchArt != null)
            {
                string cond = Condition(
                    "lbw.aSeriennummer",
                    "lbw.aChargennummer",
                    "lbw.aZeichnungsnummer");

                if (cond != "")
                    query += " AND " + cond;
            }

            if (artikel != null)
                query += " AND lbw.VariantenID=" + artikel.VariantenID.ToString();

            // Groups per production order, variant, drawing, serial and batch, so Menge is the net
            // quantity of each combination and Herstellung its earliest movement date.
            query += " GROUP BY lbw.FEAuftragID," +
                      "lbw.VariantenID," +
                      "lbw.aZeichnungsnummer," +
                      "lbw.aSeriennummer," +
                      "lbw.aChargennummer";
            // Drops groups whose movements cancel out; e.g. 5 booked in and 5 with bbewegungtyp 1
            // sum to 5-5=0 and are left out.
            query += " HAVING " + "Menge" + "<>0";

            return query;
        }

        /// <summary>
        /// Lists inventory lines that carry a serial or batch number, dated by the inventory's
        /// closing date; Menge is always 0 here.
        /// </summary>
        string SucheInInventuren()
        {
            if (!String.IsNullOrEmpty(query))
                query += " UNION ";

            // Typ 3 matches SerialSuchOrt.Inventuren.
            query += "SELECT " +
                     /*1*/ "3 AS Typ, " +
                     /*2*/ "inv.aNummer AS Ort, " +
                     /*3*/ "iva.aKommentar AS FundPositionBez, " +
                     /*4*/ "iva.aVariantenNummer AS ArtikelNummer, " +
                     /*5*/ "iva.aVariantenBezeichnung AS Bezeichnung, " +
                     /*6*/ "iva.aVariantenBezeichnung2 AS Bezeichnung2, " +
                     /*7*/ "'' AS ZeichnungNr, " +
                     /*8*/ "'' AS aVersion, " +
                     /*9*/ "iva.aSeriennummer AS aSerial, " +
                     /*10*/ "iva.aChargenNummer AS Charge, " +
                     /*11*/ "0 AS Menge, " +
                     /*12*/ "inv.dateAbschluss AS Erstellung, " +
                     /*13*/ "NULL AS Herstellung, " +
                     /*14*/ "NULL AS Einkauf, " +
                     /*15*/ "NULL AS Verfall, " +
                     /*16*/ "iva.aGeschaefstpartnerBezeichnung AS kunde, " +
                     /*17*/ "iva.fpIstWert AS EKP, " +
                     /*18*/ "NULL AS MHD, " +
                     /*19*/ "inv.InventurID AS ID, " +
                     /*20*/ "0 AS versionhash, " +
                     /*21*/ "'' AS LieferantID, " +
                     /*22*/ "'' AS Bemerkung, " +
                     /*23*/ "'' AS HerstellerID, " +
                     /*24*/ "'' as FapID, " +
                     /*25*/ "'' AS eapID, " +
                     /*26*/ "'' AS BelegID, " +
                     /*27*/ "'' as KundenID, " +
                     /*28*/ "'' AS FaktorID, " +
                     /*29*/ "'' AS Einheit, " +
                     /*30*/ "VariantenID AS VariantenID, " +
                     /*31*/ "'' AS ObjID, " +
                     /*32*/ "NULL AS LagerplatzID, " +
                     /*33*/ " 0 AS KBS, " +
                     /*34*/ "'' AS Art " +
                             " FROM inventurvariante iva," +
                             "inventur inv " +
                             " WHERE iva.InventurID=inv.InventurID" +
                             " AND (" + "aSeriennummer" + "<>'' OR " + "aChargenNummer" + "<>'')";

            query += (this.ZeitbereichFormatieren("dateAbschluss"));

            if (artikel != null)
                query += " AND VariantenID=" + artikel.ID.ToString();

            if (suchArt != null)
            {
                // Inventory lines have no drawing-number column, so a drawing-number search yields
                // no rows from this block.
                string cond = Condition("aSeriennummer", "aChargenNummer", null);
                if (cond != "")
                    query += " AND " + cond;
            }

            return query;
        }

        /// <summary>
        /// Lists stock objects with a nonzero quantity that have no FapID and an xNullMengeFlag of
        /// 0, dated by their purchase date.
        /// </summary>
        string SucheInLagern()
        {
            if (!String.IsNullOrEmpty(query))
                query += " UNION ";

            // Typ 4 matches SerialSuchOrt.Lager. KBS is 1 when the supplier's kunden row has eTyp
            // 1; the LEFT JOIN keeps objects without such a row, and IFNULL then gives 0.
            query += "SELECT " +
                /*1*/  "4 AS Typ, " +
                /*2*/  "'' AS Ort, " +
                /*3*/  "'' AS FundPositionBez, " +
                /*4*/  "v.aartikelnummer AS ArtikelNummer, " +
                /*5*/  "leo.aBezeichnung AS Bezeichnung, " +
                /*6*/  "'' AS Bezeichnung2, " +
                /*7*/  "aZeichnungsnummer AS ZeichnungNr, " +
                /*8*/  "aVersion AS aVersion, " +
                /*9*/  "aSeriennummer AS aSerial, " +
                /*10*/ "aChargennummer AS Charge, " +
                /*11*/ "fpMenge AS Menge, " +
                /*12*/ "NULL " +
                       "AS Erstellung, " +
                /*13*/ "dateHerstellung AS Herstellung, " +
                /*14*/ "dateEinkauf AS Einkauf, " +
                /*15*/ "dateVerfall AS Verfall, " +
                /*16*/ "'' AS kunde, " +
                /*17*/ "fpEKP AS EKP, " +
                /*18*/ "dateMHD AS MHD, " +
                /*19*/ "LagerObjektID AS ID, " +
                /*20*/ "leo.versionhash AS versionhash, " +
                /*21*/ "lieferantid AS LieferantID, " +
                /*22*/ "aBemerkungen AS Bemerkung, " +
                /*23*/ "herstellerID AS HerstellerID, " +
                /*24*/ "fapid as FapID, " +
                /*25*/ "EinkaufArtikelPositionenID AS eapID, " +
                /*26*/ "EinkaufsBelegID AS BelegID, " +
                /*27*/ "leo.kundenid as KundenID, " +
                /*28*/ "EKFaktorID AS FaktorID, " +
                /*29*/ "'' AS Einheit, " +
                /*30*/ "leo.VariantenID AS VariantenID, " +
                /*31*/ "'' AS ObjID, " +
                /*32*/ "leo.LagerplatzID AS LagerplatzID, " +
                /*33*/ "(IFNULL(k.eTyp,0)=1) AS KBS, " +
                /*34*/ "'' AS Art " +
                " FROM lagereinzelobjekte leo " +
                " JOIN varianten v " + "ON " + "v.variantenid=" + "leo.variantenid" +
                " LEFT JOIN kunden k ON leo.LieferantID=k.KundenID" +
                " WHERE leo.FapID IS NULL " +
                " AND fpMenge<>0" +
                " AND leo.xNullMengeFlag=0";

            query += (this.ZeitbereichFormatieren("leo.dateEinkauf"));

            if (artikel != null)
                query += " AND " + "leo.VariantenID=" + artikel.ID.ToString();

            if (suchArt != null)
            {
                string cond = Condition(
                    "aSeriennummer",
                    "aChargenNummer",
                    "aZeichnungsnummer");
                if (cond != "")
                    query += " AND " + cond;
            }

            // The single-object filter applies only in this block; the place filter applies here
            // and in the bill-of-material block.
            if (!(lagerPlatz == null))
                query += " AND " + "leo.LagerplatzID=" + lagerPlatz.ID.ToString();

            if (!(leo == null))
            {
                query += " AND leo.LagerObjektID=" + leo.ID.ToString();
            }
            return query;
        }

        /// <summary>
        /// Lists bill-of-material positions with their attached objects, dated by the list's date.
        /// </summary>
        string SucheInStücklisten()
        {
            if (!String.IsNullOrEmpty(query))
                query += " UNION ";

            // Typ 5 matches SerialSuchOrt.Stücklisten. Because WHERE requires obj.fpMenge to be
            // non-null, positions without an object row are dropped even though the join is a LEFT
            // JOIN.
            query += " SELECT " +
                     /*01*/  "5 AS Typ, " +
                     /*02*/  "pos.aBezeichnung AS Ort, " +
                     /*03*/  "'' AS FundPositionBez, " +
                     /*04*/  "pos.aArtikelnummer AS ArtikelNummer, " +
                     /*05*/  "pos.aBezeichnung AS Bezeichnung, " +
                     /*06*/  "pos.aBeschreibung AS Bezeichnung2, " +
                     /*07*/  "'' AS ZeichnungNr, " +
                     /*08*/  "'' AS aVersion, " +
                     /*09*/  "obj.aSerial AS aSerial, " +
                     /*10*/  "obj.aCharge AS Charge, " +
                     /*11*/  "obj.fpMenge AS Menge, " +
                     /*12*/  "NULL " +
                               "AS Erstellung, " +
                     /*13*/  "stklst.dateDatum AS Herstellung, " +
                     /*14*/  "NULL " +
                                    "AS Einkauf, " +
                     /*15*/  "NULL " +
                                    "AS Verfall, " +
                     /*16*/  "'' AS kunde, " +
                     /*17*/  "obj.fpEKP AS EKP, " +
                     /*18*/  "obj.dateMHD AS MHD, " +
                     /*19*/  "stklst.StuecklistenID AS ID, " +
                     /*20*/  "0 AS versionhash, " +
                     /*21*/  "'' AS LieferantID, " +
                     /*22*/  "pos.aBeschreibung AS Bemerkung, " +
                     /*23*/  "'' AS HerstellerID, " +
                     /*24*/  "'' as FapID, " +
                     /*25*/  "'' AS eapID, " +
                     /*26*/  "'' AS BelegID, " +
                     /*27*/  "'' as KundenID, " +
                     /*28*/  "'' AS FaktorID, " +
                     /*29*/  "eh.aBez AS Einheit, " +
                     /*30*/  "pos.ArtikelID AS VariantenID, " +
                     /*31*/  "obj.ObjID AS ObjID, " +
                     /*32*/  "pos.LagerplatzID AS LagerplatzID, " +
                     /*33*/  " 0 AS KBS, " +
                     /*34*/  "'' AS Art " +
                             " FROM stuecklisten stklst " +
                             " JOIN stklst_positionen pos " + "ON pos.StuecklistenID=" +
                             "stklst.StuecklistenID" +
                             " LEFT JOIN stklst_posobj obj " + "ON obj.StklstPosID=" +
                             "pos.Stklst_PosID" +
                             " LEFT JOIN ppseinheit eh " + "ON " + "eh.EinheitID=" +
                             "pos.EinheitID" +
                             " WHERE obj.fpMenge IS NOT NULL ";

            string zeitbereichforst = ZeitbereichFormatieren("stklst.dateDatum");
            query += zeitbereichforst;

            if (artikel != null)
                query += " AND " + "pos.ArtikelID=" + artikel.ID.ToString();

            if (suchArt != null)
            {
                // No drawing-number column here either, so Condition turns that search into false.
                string cond = Condition(
                    "aSerial",
                    "aCharge",
                    null);

                if (cond != "")
                    query += " AND " + cond;
            }

            //Lagerplatzabhängig
            if (lagerPlatz != null)
                query += " AND " + "pos.LagerplatzID=" + lagerPlatz.ID.ToString();

            return query;
        }

        /// <summary>
        /// Lists ordered article objects from documents of the given BelegTyp; the purchase and
        /// order searches share it and differ only in Typ and the BelegTyp filter.
        /// </summary>
        string SucheInBelegen(BelegTyp Typ)
        {
            if (!String.IsNullOrEmpty(query))
                query += " UNION ";

            // Typ is 1 for purchase documents and 2 otherwise, matching
            // SerialSuchOrt.Einkaufsbelege and Verkaufsbelege; the WHERE clause compares BelegTyp
            // with the enum's integer value.
            query += "SELECT " +
                /*1*/  (Typ == BelegTyp.Einkaufsbeleg ? "1" : "2") + " AS Typ, " +
                /*2*/  "eb.Belegnummer AS Ort, " +
                /*3*/  "bap.belegposition AS FundPositionBez, " +
                /*4*/  "bap.aArtikelnummer AS ArtikelNummer, " +
                /*5*/  "bap.aBez1 AS Bezeichnung, " +
                /*6*/  "bap.aBez2 AS Bezeichnung2, " +
                /*7*/  "bao.aZeichnungsnummer AS ZeichnungNr, " +
                /*8*/  "bao.aVersion, " +
                /*9*/  "bao.aSerial AS aSerial, " +
                /*10*/ "bao.aCharge AS Charge, " +
                /*11*/ "bao.fpMenge AS Menge, " +
                /*12*/ "eb.dateAusgang AS Erstellung, " +
                /*13*/ "NULL " +
                       "AS Herstellung, " +
                /*14*/ "NULL " +
                       "AS Einkauf, " +
                /*15*/ "NULL " +
                       "AS Verfall, " +
                /*16*/ "'' AS kunde, " +
                /*17*/ "bao.fpEKP AS EKP , " +
                /*18*/ "bao.dateMHD AS MHD, " +
                /*19*/ "bestellungartikelobjektID AS ID, " +
                /*20*/ "0 AS versionhash, " +
                /*21*/ "'' AS LieferantID, " +
                /*22*/ "'' AS Bemerkung, " +
                /*23*/ "'' AS HerstellerID, " +
                /*24*/ "'' as FapID, " +
                /*25*/ "'' AS eapID, " +
                /*26*/ "eb.BelegID AS BelegID, " +
                /*27*/ "'' as KundenID, " +
                /*28*/ "'' AS FaktorID, " +
                /*29*/ "eh.aBez AS Einheit, " +
                /*30*/ "bao.VariantenID AS VariantenID, " +
                /*31*/ "'' AS ObjID, " +
                /*32*/ " NULL AS LagerplatzID, " +
                /*33*/ " 0 AS KBS, " +
                /*34*/ "'' AS Art " +
                       " FROM bestellungartikelobjekt bao " +
                       " LEFT JOIN bestellungartikelpositionen bap " + "ON bap.BestellungArtikelPositionenID=" +
                       "bao.BestellungArtikelPositionenID" +
                       " LEFT JOIN einkaufbeleg eb " + "ON eb.BelegID=" +
                       "bap.BestellungID" +
                       " LEFT JOIN einkauffaktor ekf " + "ON bap.EKFaktorID=" + "ekf.EKFaktorID" +
                       " LEFT JOIN ppseinheit eh " + "ON eh.EinheitID=" + "ekf.EkEinheitID" +
                       " WHERE BelegTyp=" + ((int)Typ).ToString();

            // Dates come from the document's dateAusgang, so under a date filter, objects whose
            // document row is missing after the LEFT JOIN compare as NULL and drop out.
            query += (this.ZeitbereichFormatieren("dateAusgang"));

            // Variante
            if (artikel != null)
                query += " AND ArtikelID=" + artikel.ID.ToString();

            if (suchArt != null)
            {
                string cond = Condition(
                    "bao.aSerial",
                    "bao.aCharge",
                    "bao.aZeichnungsnummer");

                if (cond != "")
                    query += " AND " + cond;
            }

            return query;
        }

        string SucheInEinkaufsbelegen()
        {
            return SucheInBelegen(BelegTyp.Einkaufsbeleg);
        }

        /// <summary>
        /// The sales side uses BelegTyp.Auftrag and so gets Typ 2.
        /// </summary>
        string SucheInVerkaufsbelegen()
        {
            return SucheInBelegen(BelegTyp.Auftrag);
        }


        /// <summary>
        /// Returns an AND-prefixed date filter on Feld, or an empty string when both bounds are
        /// null. Lower bounds compare against the date as given; upper bounds become the start of
        /// the following day, exclusive. Example: only dateBis 15.03 gives Feld&lt;16.03 00:00, so
        /// all of 15.03 counts.
        /// </summary>
        string ZeitbereichFormatieren(string Feld)
        {
            if (dateVon != null)
            {
                if (dateBis != null)
                {
                    // This local template shadows the query field; the accumulated statement is
                    // not touched here. Equal dates fall to the second branch and still cover
                    // exactly that day.
                    string query = " AND {0}>={1} AND {0}<{2}";

                    // Reversed bounds are swapped so the smaller date comes first, and the later
                    // date counts as a whole day. For example, 31.03 to 01.03 runs from 01.03 up to
                    // 01.04, excluding 01.04.
                    if (dateVon < dateBis)
                        return String.Format(query, Feld, DbTools.DateToDBValue(dateVon), DbTools.DateToDBValue(dateBis.Datum.Date.AddDays(1)));
                    else
                        return String.Format(query, Feld, DbTools.DateToDBValue(dateBis), DbTools.DateToDBValue(dateVon.Datum.Date.AddDays(1)));
                }
                else
                    return String.Format(" AND {0}>={1}", Feld, DbTools.DateToDBValue(dateVon));
            }
            else if (dateBis != null)
            {
                return String.Format(" AND {0}<{1}", Feld, DbTools.DateToDBValue(dateBis.Datum.Date.AddDays(1)));
            }
            else
                return "";
        }
    }
}
