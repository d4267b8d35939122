/*
 * Loads production-order positions from the database into objects and provides quantity and
 * deletion helpers around them. GetPositionenHashtable runs one joined query per order and fills
 * each position from its first row. It links deletion data, lets the type-specific
 * Get…PositionDaten methods add details, and marks each item as loaded and unmodified. LoadMengen
 * and MengenAusDBperMatPos read quantity columns only, one for a caller-supplied condition and one
 * for a material assignment. CheckMaterialpflegeVorDelete runs before positions are deleted and
 * asks whether already withdrawn material should be returned first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using PPS.Fertigungsaufträge.Enum;
using WindowsControlLibrary;
using WindowsControlLibrary.SpecialControls.Einheiten;
using static WindowsControlLibrary.Base.EnumWrapper;

namespace PPS.Fertigungsaufträge
{
    public partial class FertigungsauftragPosition
    {
        /// <summary>
        /// Returns all positions of the given order, keyed by PositionID. Deletion records for the
        /// order are fetched once up front so each row can look up its own by ID instead of
        /// querying per position.
        /// </summary>
        public static WindowsControlLibrary.Misc.ZDictionary<int, FertigungsauftragPosition> GetPositionenHashtable(Fertigungsauftrag FEAuftrag)
        {
            var list = new WindowsControlLibrary.Misc.ZDictionary<int, FertigungsauftragPosition>();
            var geloeschteFaps = GelöschteFAPDaten.GetGelöschteFAPDatenFürAuftrag(FEAuftrag.ID);
            // The TechPosMatZuordnung join carries the material type in its ON clause, so
            // non-material rows get NULL tpmz columns. Fremdleistung is a plain LEFT JOIN, so a
            // position with several matching rows appears several times despite DISTINCT.
            string query = string.Concat(@"SELECT DISTINCT 
    fap.versionhash AS fapversionhash, fap.*, f.FLID, v.aArtikelNummer AS ArtikelNummer,
    v.aBez AS ArtikelBez, k.aFirm1, tp.PosNummer, tp.Bemerkung, tpmz.aArtikelBezeichnung AS tpmzBez, bDirektArtikel AS tpmzbDir
FROM FertigungsauftragsPosition fap
LEFT JOIN Kunden k ON fap.LieferantenID=k.KundenID
LEFT JOIN TechPosition tp ON fap.TechPosID=tp.PositionID
LEFT JOIN Varianten v ON fap.KomponentenID=v.VariantenID
LEFT JOIN Fremdleistung f ON fap.PositionID=f.FAPID
LEFT JOIN TechPosMatZuordnung tpmz ON tpmz.TechPosMatZuordnungID = fap.TechPosMatID 
    AND fap.eTyp = ", (int)WindowsControlLibrary.Interfaces.FapTyp.Material, @"
WHERE AuftragID = ?");


            using (var dr = DatabaseLibrary.DbConnection.Current.getResultReaderEx(query, new DatabaseLibrary.Parameter("AuftragID", FEAuftrag.ID)))
            {
                while (dr.Read())
                {
                    // The item is built before the duplicate check so its ID can be tested. A
                    // duplicate row's item is simply dropped.
                    var item = new FertigungsauftragPosition(FEAuftrag) { ID =dr.GetInt32("PositionID")};

                    // Only the first row per PositionID is used. Example: two Fremdleistung rows
                    // for position 17 yield two rows, and the FLID of the second is ignored.
                    if (!list.ContainsKey(item.ID))
                    {
                        item.AuftragID = dr.GetInt32("AuftragID");
                        item.komponentenID = dr.GetInt32("KomponentenID");
                        item.Typ = WindowsControlLibrary.Interfaces.FapTyp.GetByID(dr.GetInt32("eTyp"));
                        item.bArchiv = dr.GetInt16("bArchiv") == 1;
                        item.aPositionsNummer = dr.GetString("aPositionsNummer");
                        item.Status = PPS.Fertigungsaufträge.Enum.FapStatus.GetByID<PPS.Fertigungsaufträge.Enum.FapStatus>(dr.GetInt32("eStatus"));
                        item.SollAgDurchläufe = dr.GetDecimal("fpMengeAGSoll");
                        item.SollGesamtmenge = WindowsControlLibrary.Misc.WE.GetWertEinheit(dr, "fpSollmenge");

                        item.fpSollMengeOhneGeplantenAusschuss = WindowsControlLibrary.Misc.WE.GetWertEinheit(dr, "fpSollmengeOhneAusschuss");
                        item.fpIstMenge = WindowsControlLibrary.Misc.WE.GetWertEinheit(dr, "fpIstmenge");
                        item.Nacharbeit = WindowsControlLibrary.Misc.WE.GetWertEinheit(dr, "fpNacharbeit");
                        item.fpIstMehrmenge = WindowsControlLibrary.Misc.WE.GetWertEinheit(dr, "fpMehrarbeit");
                        item.IstAusschuss = WindowsControlLibrary.Misc.WE.GetWertEinheit(dr, "fpAusschuss");
                        item.AusschussgrundID = dr.GetNullsafeInt("AusschussgrundID", 0);
                        item.SollzeitTWP = WindowsControlLibrary.Misc.WE.GetWertEinheit(dr, "fpSollzeit");

                        item.IstzeitTWP = WindowsControlLibrary.Misc.WE.GetWertEinheit(dr, "fpIstZeit");
                        item.SollzeitTMP = WindowsControlLibrary.Misc.WE.GetWertEinheit(dr, "fpSollzeitMaschine");
                        item.IstzeitTMP = WindowsControlLibrary.Misc.WE.GetWertEinheit(dr, "fpIstzeitMaschine");

                        item.SollzeitTS = WindowsControlLibrary.Misc.WE.GetWertEinheit(dr, "fpRuestzeitSoll");
                        item.IstzeitTS = WindowsControlLibrary.Misc.WE.GetWertEinheit(dr, "fpRuestzeitIst");

                        item.SollKosten = dr.GetDecimal("fpSollkosten");
                        item.IstKosten = dr.GetDecimal("fpIstKosten");                        

                        item.TechPosID = dr.GetNullsafeInt("TechPosID", 0);
                        item.SollMengeEF = WindowsControlLibrary.Misc.WE.GetWertEinheit(dr, "fpMengeEF");
                        item.SollMengeFF = WindowsControlLibrary.Misc.WE.GetWertEinheit(dr, "fpMengeFF");
                        item.SollMengeLager = WindowsControlLibrary.Misc.WE.GetWertEinheit(dr, "fpMengeLager");
                        item.Eingelagert = WindowsControlLibrary.Misc.WE.GetWertEinheit(dr, "fpEingelagert");
                        item.Entnahme = WindowsControlLibrary.Misc.WE.GetWertEinheit(dr, "fpEntnahme");
                        item.SeriennrMenge = WindowsControlLibrary.Misc.WE.GetWertEinheit(dr, "fpSeriennrMenge");

                        item.LieferantenID = dr.GetNullsafeInt("LieferantenID", 0);
                        item.OberPositionID = dr.GetNullsafeInt("OberPositionID", 0);
                        item.lagerPlatzID = dr.GetNullsafeInt("LagerplatzID", 0);
                        item.fremdleistungID = dr.GetNullsafeInt("FLID", 0);
                        item.TechPosMatZuordnungID = dr.GetInt32("TechPosMatID");
                        item.FixeKosten = dr.GetDecimal("fixeKosten");

                        // fapGeloeschtID falls back to 0 when NULL, and the result is cast to
                        // GelöschteFAPDaten. The back reference to the item is set only when a
                        // record was found.
                        item.GelöschteFAPDaten = (GelöschteFAPDaten) geloeschteFaps[dr.GetNullsafeInt("fapGeloeschtID",0)];
                        if (item.GelöschteFAPDaten != null) {
                            item.GelöschteFAPDaten.Fap = item;
                        }
                        // Flags a row whose fapGeloeschtID does not match the linked deletion
                        // record's ID, with 0 standing for none on both sides. Example: a column
                        // value of 5 with no record found gives 0 ≠ 5 and fails the assertion.
                        Trace.Assert((item.GelöschteFAPDaten?.ID ?? 0) == dr.GetNullsafeInt("fapGeloeschtID",0), "Inkonsistenz: FAP "+item.aPositionsNummer+" von Auftrag "+ FEAuftrag.VolleNummer +" ist als gelöscht markiert, jedoch liegen keine GelöschteFAPDaten vor.");
                        
                        item.FLAbgeschloßen = dr.GetBoolean("bFremdleistungAbgeschlossen");
                        // The joined text columns are assigned only when non-NULL, so unmatched
                        // joins leave these properties at their defaults.
                        if (!dr.IsDBNull("aFirm1"))
                        {
                            item.Lieferant = dr.GetString("aFirm1");
                        }

                        if (!dr.IsDBNull("PosNummer"))
                        {
                            item.TechPosNummer = dr.GetString("PosNummer");
                        }

                        if (!dr.IsDBNull("Bemerkung"))
                        {
                            item.Bemerkungen = dr.GetString("Bemerkung");
                        }

                        if (!dr.IsDBNull("dateBestellung")) {
                            item.Bestelldatum = dr.GetZephirDate("dateBestellung");
                        }

                        // The detail source depends on the type. Material reads the joined
                        // assignment columns here, while Arbeitsgang, the resource types and
                        // Technologie call their own loaders. Other types get no extra detail.
                        if (item.Typ == WindowsControlLibrary.Interfaces.FapTyp.Material)
                        {
                            // Requires a positive assignment ID and a joined row, so material
                            // positions without an assignment keep their defaults.
                            if (item.TechPosMatZuordnungID > 0 && !dr.IsDBNull("tpmzbDir"))
                            {
                                if (dr.GetBoolean("tpmzbDir"))
                                {
                                    // A direct article has no variant, so the number is set to "*"
                                    // and the assignment's own description is used.
                                    item.komponentenNummer = "*";
                                    item.Bezeichnung = dr.GetString("tpmzBez");
                                }
                                else
                                {
                                    item.KomponentenNummer = dr.GetString("ArtikelNummer");
                                    // The assignment's description wins. When it is empty, the
                                    // variant's article description is used instead.
                                    item.Bezeichnung = dr.GetString("tpmzBez") == "" ? dr.GetString("ArtikelBez") : dr.GetString("tpmzBez");
                                }
                            }
                        }
                        else if (item.Typ == WindowsControlLibrary.Interfaces.FapTyp.Arbeitsgang)
                        {
                            item.GetArbeitsgangPositionDaten();
                        }
                        else if (item.Typ == WindowsControlLibrary.Interfaces.FapTyp.Maschine
                          || item.Typ == WindowsControlLibrary.Interfaces.FapTyp.Maschinenpool

                          || item.Typ == WindowsControlLibrary.Interfaces.FapTyp.Werkzeug
                          || item.Typ == WindowsControlLibrary.Interfaces.FapTyp.Arbeitskraft
                          || item.Typ == WindowsControlLibrary.Interfaces.FapTyp.Arbeitskraftpool
                          || item.Typ == WindowsControlLibrary.Interfaces.FapTyp.Arbeitskraftgruppe)
                        {
                            item.GetRessourcenPositionDaten();
                        }
                        else if (item.Typ == WindowsControlLibrary.Interfaces.FapTyp.Technologie)
                        {
                            item.GetTechnologiePositionDaten();
                        }

                        // These run after all property assignments, so the item leaves here
                        // attached to its order, not new and unmodified.
                        item.feAuftrag = FEAuftrag;
                        item.IsNew = false;
                        item.Modified = false;
                        // The stored signed 64-bit version hash is reinterpreted as ulong to build
                        // the row locker for this item.
                        item.rowVersionInfo = item.CreateDataRowLocker((ulong)dr.GetInt64("versionhash"));
                        list.Add(item.ID, item);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Ermittlung von Mengen aufgrund eines WHERE-Klausel.
        /// </summary>
        private static Dictionary<int, MengenObjekt> LoadMengen(string WhereBedingung)
        {
            Dictionary<int, MengenObjekt> mengenListe = new Dictionary<int, MengenObjekt>();
            string query = @"SELECT PositionID, AusschussgrundID, eStatus, fpIstKosten, fpIstMenge, fpIstMengeWE, fpNacharbeit, fpNacharbeitWE,
    fpAusschuss, fpAusschussWE, fpMehrarbeit, fpMehrarbeitWE, fpIstZeit, fpIstZeitWE, fpIstzeitMaschine, fpIstzeitMaschineWE,
    fpRuestzeitIst, fpRuestzeitIstWE
FROM fertigungsauftragsposition
WHERE " + WhereBedingung;

            // The query runs without parameters, so any values must already be part of the
            // condition text.
            using (var dr2 = DatabaseLibrary.DbConnection.Current.getResultReaderEx(query))
            {
                while (dr2.Read())
                {
                    MengenObjekt mo = new MengenObjekt()
                    {
                        PositionID = dr2.GetInt32("PositionID"),
                        Status = WindowsControlLibrary.Base.EnumWrapper.GetByID<PPS.Fertigungsaufträge.Enum.FapStatus>(dr2.GetInt16("eStatus")),
                        IstMenge = WindowsControlLibrary.Misc.WE.GetWertEinheit(dr2, "fpIstmenge"),
                        Nacharbeit = WindowsControlLibrary.Misc.WE.GetWertEinheit(dr2, "fpNacharbeit"),
                        Mehrarbeit = WindowsControlLibrary.Misc.WE.GetWertEinheit(dr2, "fpMehrarbeit"),
                        Ausschuss = WindowsControlLibrary.Misc.WE.GetWertEinheit(dr2, "fpAusschuss"),
                        IstZeit = WindowsControlLibrary.Misc.WE.GetWertEinheit(dr2, "fpIstZeit"),
                        IstZeitMaschine = WindowsControlLibrary.Misc.WE.GetWertEinheit(dr2, "fpIstzeitMaschine"),
                        RüstzeitIst = WindowsControlLibrary.Misc.WE.GetWertEinheit(dr2, "fpRuestzeitIst"),
                        IstKosten = dr2.GetDecimal("fpIstKosten"),
                        AusschussgrundID = dr2.GetNullsafeInt("AusschussgrundID",0)
                    };
                    // Add throws if a PositionID appears twice in the result.
                    mengenListe.Add(mo.PositionID, mo);
                }
            }
            return mengenListe;
        }

        /// <summary>
        /// Snapshot of the actual values of one position as returned by LoadMengen, without the
        /// rest of the position's data.
        /// </summary>
        internal class MengenObjekt
        {
            internal int PositionID { get; set; }
            internal PPS.Fertigungsaufträge.Enum.FapStatus Status { get; set; }
            internal WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit Ausschuss { get; set; }
            internal int AusschussgrundID { get; set; }
            internal WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit IstMenge { get; set; }
            internal WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit IstZeit { get; set; }
            internal WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit IstZeitMaschine { get; set; }
            internal WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit Mehrarbeit { get; set; }
            internal WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit Nacharbeit { get; set; }
            internal WindowsControlLibrary.SpecialControls.Einheiten.WertEinheit RüstzeitIst { get; set; }
            internal decimal IstKosten { get; set; }
        }

        /// <summary>
        /// Returns an ArrayList of three quantities in the order target, actual, extra work, or
        /// null when no position has this assignment ID. When several rows match, only the first
        /// one read is used, and without ORDER BY which one that is is not fixed.
        /// </summary>
        public static ArrayList MengenAusDBperMatPos(int MPID)
        {
            // Each value column is selected together with its WE column, while GetWertEinheit is
            // given only the base column name.
            using (var dr = DatabaseLibrary.DbConnection.Current.getResultReaderEx(@"SELECT fpSollmenge, fpSollmengeWE, fpIstmenge, fpIstmengeWE, fpMehrarbeit, fpMehrarbeitWE
FROM fertigungsauftragsposition
WHERE techposmatid = ?", new DatabaseLibrary.Parameter("techposmatid", MPID)))
            {
                if (dr.Read())
                {
                    return new ArrayList() { WindowsControlLibrary.Misc.WE.GetWertEinheit(dr, "fpSollmenge"), WindowsControlLibrary.Misc.WE.GetWertEinheit(dr, "fpIstmenge"), WindowsControlLibrary.Misc.WE.GetWertEinheit(dr, "fpMehrarbeit") };
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Only forwards to FAStatiChanger, so the reset logic lives there.
        /// </summary>
        public static void ReservierungRücksetzen(Fertigungsauftrag FA) => FAStatiChanger.ReservierungRücksetzen(FA);

        /// <summary>
        /// Returns false only when the user cancels. Yes and No both return true, and so does the
        /// case where nothing has been withdrawn.
        /// </summary>
        public static bool CheckMaterialpflegeVorDelete(System.Collections.Generic.IEnumerable<FertigungsauftragPosition> Positionen, bool TechPositionenRekursiv = true) {
            // Vor dem Löschen bereits entnommene Materialpositionen holen und ggf. Lagerrückgabe vorschlagen.
            var bereitsEntnommenePositionen = Positionen
                .SelectMany(fap => {
                    // Assigned inside the condition so the sub-order lookup runs only for
                    // Technologie positions when recursion is on.
                    Fertigungsauftrag unterAuftrag;
                    if (TechPositionenRekursiv && fap.Typ == WindowsControlLibrary.Interfaces.FapTyp.Technologie
                        && (unterAuftrag = fap.Auftrag.GetUnterAuftrag(fap)) != null) {
                        // A Technologie position with a sub-order is replaced by all positions of
                        // that sub-order and its nested sub-orders. Example: U1 containing U2
                        // yields the positions of U1 and U2, not the Technologie position itself.
                        return new Fertigungsauftrag[] { unterAuftrag }.Concat(unterAuftrag.GetUnteraufträgeRekursiv()).SelectMany(s => s.GetAllePositionen());
                    }
                    // Every other position, including a Technologie position without a sub-order,
                    // passes through as itself. The filter below keeps only material positions.
                    return new[] { fap };
                })
                .Where(fap => fap.Auftrag.Status == WindowsControlLibrary.Interfaces.FertigungsauftragStatus.Ausgesteuert && fap.Typ == WindowsControlLibrary.Interfaces.FapTyp.Material 
                            && fap.IstMenge.Wert != 0)
                .ToList();
            if (bereitsEntnommenePositionen.Count > 0) {
                // Lists one line per position as order number, position number, description and
                // actual quantity. The quantity is formatted with the decimal places configured
                // for PPS quantities, e.g. "n2" for 2.
                var antwort = Daten.VerweisManager.SendMessage(WindowsControlLibrary.Globalization.Sprachtools.Translate("Folgende Materialien wurden bereits entnommen:") + "\r\n\r\n"
                        + string.Join("\r\n", bereitsEntnommenePositionen.Select(s => s.Auftrag.VolleNummer+" -> "+s.PositionsNummer + " " + s.Bezeichnung + ": " + s.IstMenge.ToString("n" + WindowsControlLibrary.ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().MengenAngabenNKS_PPS.ToString()))) + "\r\n\r\n"
                        + WindowsControlLibrary.Globalization.Sprachtools.Translate("Möchten Sie vor dem Löschen der Positionen eine Materialrückgabe vornehmen?"),
                    WindowsControlLibrary.Globalization.Sprachtools.Translate("Lagerpflege"),
                     Daten.MessageType.Question, Daten.MessageOptions.YesNoCancel);
                // Yes opens a material withdrawal dialog for each listed position in turn. No
                // continues straight to deletion.
                if (antwort == Daten.MessageOption.Yes) {
                    foreach (var pos in bereitsEntnommenePositionen) {
                        // The instance LoadMengen runs before each dialog opens, so the dialog
                        // sees quantities read again from the database.
                        pos.LoadMengen();
                        Daten.Pps.VerweisManager.Instanz.ShowMaterialEntnahmeDialog(pos, null);
                    }
                } else if(antwort == Daten.MessageOption.Cancel) {
                    return false;
                }
            }
            return true;
        }
    }
}
