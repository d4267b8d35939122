/*
 * Builds the DataTables that feed bill-of-materials print reports. InitSerialSubReport and
 * InitStucklistenReport walk the positions of an in-memory Stückliste from its first row to EOF
 * and copy header, position, storage-location, supplier and serial/batch/drawing data into new
 * tables. Init works differently: it queries the database for one Stückliste ID and lets Checker
 * mark the sorted rows with group sizes and a type mask. It then reads those marks back to emit
 * one header row, plus one text row per range, for each position. Checker needs rows ordered by
 * position ID, then charge, then serial, because it finds groups only by comparing each row with
 * the one before.
 */
using System;
using System.Data;
using System.Text;
using DatabaseLibrary;
using WaWi.Artikel;
using WaWi.Artikel.Lagerverwaltung;
using WindowsControlLibrary.Globalization;
using User = WindowsControlLibrary.Benutzerverwaltung.User;
using WindowsControlLibrary.ZephirEinrichtung;

// Typ in Checker: 1 = Charge, 2 = Serial, 3 = beides, 0 = nichts

namespace WaWi.Stückliste {
    /// <summary>
    /// All members are static; nothing is kept between calls, and every method builds and returns
    /// new tables.
    /// </summary>
    public class SerialDruck {

        /// <summary>
        /// Makes one pass over Zdt, whose columns 0, 1 and 2 must hold position ID, charge and
        /// serial. For every run of equal IDs it writes the run length into column ISum2 and the
        /// type mask from the run's non-empty charges and serials into IType. Into ISum1 it writes
        /// the length of the sub-range each row belongs to. Example: rows
        /// (5,A,""),(5,B,""),(7,"",S1),(7,"",S2) give ID 5 Type 1, Sum2 2, Sum1 2 on both rows, and
        /// ID 7 Type 2, Sum2 2, Sum1 2.
        /// </summary>
        static void Checker(ref ZephirDataTable Zdt, int ISum1, int ISum2, int IType) {
            // The first row is read unconditionally below, so an empty table returns here.
            if (Zdt.RowCount == 0)
                return;
            int i; // temp
            int ct = 0; // Typ
            // Both counters start at 1 because row 0 is already read and counted before the loop
            // begins.
            int RC2 = 1; // Zeilenzähler bereich
            int RC1 = 1; // Zeilenzähler aktuell
            int lastindex = 0; // Letzte Position
            int j = 0; // Zeilenzähler des ersten Datensatzes der Typen darstellt
            bool LastRow = false; // Zeichnet, dass die letzte Zeile überpreft wurde
            // After reading row 0 the cursor moves to row 1, so inside the loop the this* values
            // always belong to the row behind the cursor.
            Zdt.First(); // SQL-Schleife, kein Prilog
            int LastID = Zdt.GetInt32(0);
            int thisID = LastID;
            string thisCharge = Zdt.GetString(1);
            string thisSerial = Zdt.GetString(2);
            string LastCharge0 = thisCharge;
            Zdt.Next();
            while (true) {
                // Folds the previous row's values into the mask before the next row is read, so a
                // run's last row is in ct before an ID change writes ct out.
                if (thisCharge != "")
                    ct |= 1;
                if (thisSerial != "")
                    ct |= 2;
                // LastRow is set once the cursor has passed the end; this extra pass only adds the
                // final row to ct.
                if (LastRow)
                    break;
                thisID = Zdt.GetInt32(0);
                thisCharge = Zdt.GetString(1);
                thisSerial = Zdt.GetString(2);
                // ID change: the RC2 rows just behind the cursor form the finished run. Stepping
                // Prior before each write covers exactly those rows, and then the cursor returns
                // to the new row.
                if (LastID != thisID) // Neuer SLP
                {
                    lastindex = Zdt.Cursor;
                    for (i = RC2; i > 0; i--) {
                        Zdt.Prior();
                        Zdt[IType] = ct;
                        Zdt[ISum2] = RC2;
                    }
                    Zdt.MoveTo(lastindex);
                    LastID = thisID;
                    RC2 = 0;
                    ct = 0;
                    // Forces the charge test below to fire in this same step, so the old ID's last
                    // sub-range is written at the boundary rather than merged into the new ID.
                    LastCharge0 = "}}}";
                }
                // A charge change closes the sub-range only at an ID boundary or when the run
                // already holds serials (ct 2 or 3). In charge-only runs all charges keep counting
                // into one range, which is why ID 5 in the example gets Sum1 2 on both rows.
                if (LastCharge0 != thisCharge) // Änderung
                {
                    // Neue Charge
                    if (LastCharge0 == "}}}" || ct > 1) {
                        // Same back-write as for ISum2, over the RC1 rows of the closed sub-range.
                        j = Zdt.Cursor;
                        for (i = RC1; i > 0; i--) {
                            Zdt.Prior();
                            Zdt[ISum1] = RC1;
                        }
                        Zdt.MoveTo(j);
                        LastCharge0 = thisCharge;
                        RC1 = 0;
                    } // if Neue Chage
                } // if Charge Wechsel
                // Counts the row just read into both ranges before advancing; after a flush the
                // counters were set to 0, so the new row makes them 1.
                if (!Zdt.EOF) {
                    RC1++;
                    RC2++;
                    Zdt.Next();
                }
                if (Zdt.EOF) {
                    LastID = -1;
                    LastRow = true;
                }
            }
            // The last run and its last sub-range are still unwritten after the loop; both are
            // written here, walking backward from the end position with a write before each Prior.
            lastindex = Zdt.Cursor;
            for (i = RC2; i > 0; i--) { // Update der restlichen 
                Zdt[IType] = ct;
                Zdt[ISum2] = RC2;
                Zdt.Prior(); // SQL-Schleife, kein Prilog
            }
            Zdt.MoveTo(lastindex);
            for (i = RC1; i > 0; i--) { // und des ersten Bereichs
                Zdt[ISum1] = RC1;
                Zdt.Prior(); // SQL-Schleife, kein Prilog
            }
        }
        /// <summary>
        /// Adds one report row for each position with Position &gt; 0 that has stored objects or
        /// has serial, batch or drawing-number management switched on; other positions add nothing.
        /// Object values become comma-separated texts plus parallel Code128 barcode texts. A
        /// managed position without objects gets "!" in each managed column instead.
        /// </summary>
        public static DataTable InitSerialSubReport(Stückliste stklst) {
            DataTable Anlass = new DataTable("Stklst_SerialSubReport");
            DataColumn pos = Anlass.Columns.Add("Pos", typeof(int));
            DataColumn stckid = Anlass.Columns.Add("StuecklistenID", typeof(int));
            DataColumn chr = Anlass.Columns.Add("aCharge", typeof(string));
            DataColumn znnr = Anlass.Columns.Add("aZeichnungsnummer", typeof(string));
            DataColumn srnr = Anlass.Columns.Add("aSerienNummern", typeof(string));
            DataColumn anz = Anlass.Columns.Add("fpMenge", typeof(decimal));
            DataColumn einheit = Anlass.Columns.Add("aEinheit", typeof(string));
            DataColumn version = Anlass.Columns.Add("aVersion", typeof(string));
            DataColumn serien = Anlass.Columns.Add("aSerien4BC", typeof(string));
            DataColumn chargen = Anlass.Columns.Add("aChargen4BC", typeof(string));
            DataColumn zeichnug = Anlass.Columns.Add("aZeignungsnummer4BC", typeof(string));
            DataColumn serienb = Anlass.Columns.Add("aSerienGrafikpfad", typeof(string));
            DataColumn chargenb = Anlass.Columns.Add("aChargenGrafikpfad", typeof(string));
            DataColumn zeichnugb = Anlass.Columns.Add("aZeignungsnummerGrafikpfad", typeof(string));
            DataColumn Haltbarkeitsdatum = Anlass.Columns.Add("dateSMHD", typeof(string));
            DataColumn aLager = Anlass.Columns.Add("Lager", typeof(string));
            DataColumn aBereich = Anlass.Columns.Add("Lagerbereich", typeof(string));
            DataColumn aPlatz = Anlass.Columns.Add("Lagerplatz", typeof(string));

            // Barcode size used for every Code128 call below: Large when the configured
            // label-printer DPI is 203, Medium for any other value.
            Artikel.Artikelstamm.LabelSize BCSize = ((ZephirEinrichtung.GetEinrichtung().EtikettenDruckerDPI == 203)
                                                         ? Artikel.Artikelstamm.LabelSize.Large
                                                         : Artikel.Artikelstamm.LabelSize.Medium);


            // Each pass reads stklst.Current and then advances stklst.DataTable, so every row from
            // first to EOF is visited once.
            stklst.DataTable.First();
            while (!stklst.DataTable.EOF) {
                StücklistenPosition Pos = stklst.Current;
                if (Pos.Position > 0) {
                    // && binds tighter than ||, so the first clause is the non-empty object list,
                    // and any one of the three management settings alone also qualifies.
                    if (Pos.Objekte != null && Pos.Objekte.Count > 0
                        || Pos.ChargenNrVerw != Artikel.Artikelstamm.ChargenNrVerw.Keine
                        || Pos.SerienNrVerw != Artikel.Artikelstamm.SerienNrVerw.Keine
                        || Pos.ZeichnungsNrVerw != Artikel.Artikelstamm.ZeichnungsNrVerw.Keine) {
                        DataRow dr = Anlass.NewRow();
                        StringBuilder serial = new StringBuilder();
                        StringBuilder charge = new StringBuilder();
                        StringBuilder znnr1 = new StringBuilder();
                        StringBuilder version1 = new StringBuilder();
                        StringBuilder bcserial = new StringBuilder();
                        StringBuilder bccharge = new StringBuilder();
                        StringBuilder bczeichnung = new StringBuilder();
                        StringBuilder bcgrserial = new StringBuilder();
                        StringBuilder bcgrcharge = new StringBuilder();
                        StringBuilder bcgrzeichnung = new StringBuilder();

                        bool FoundSerial = false;
                        bool FoundCharge = false;
                        bool FoundZeichnung = false;
                        decimal sum = 0;
                        if (Pos.Objekte != null && Pos.Objekte.Count > 0) {
                            foreach (SingleObject Obj in Pos.Objekte) {
                                if (!string.IsNullOrEmpty(Obj.Serial)) {
                                    serial.Append(Obj.Serial).Append(", ");
                                    FoundSerial = true;
                                }
                                if (!string.IsNullOrEmpty(Obj.Charge)) {
                                    charge.Append(Obj.Charge).Append(", ");
                                    FoundCharge = true;
                                }
                                if (!string.IsNullOrEmpty(Obj.Zeichnungsnummer)) {
                                    znnr1.Append(Obj.Zeichnungsnummer).Append(", ");
                                    FoundZeichnung = true;
                                }
                                // A version also sets FoundZeichnung, so the drawing columns are
                                // filled even when only versions exist.
                                if (!string.IsNullOrEmpty(Obj.Version)) {
                                    version1.Append(Obj.Version).Append(", ");
                                    FoundZeichnung = true;
                                }

                                // fpMenge is overwritten on each pass, so it ends as the total
                                // Menge of all objects. MHD and the location are overwritten too:
                                // the last object wins, and for the location only objects with a
                                // valid LagerplatzID count.
                                sum += Obj.Menge;
                                dr[anz] = sum;
                                dr[Haltbarkeitsdatum] = Obj.MHD;
                                if (DatabaseLibrary.Base.DatensatzToolkit.IsValidID(Obj.LagerplatzID)) {
                                    LagerPlatz mlp = Artikel.Lagerverwaltung.LagerManager.GetLagerPlatz(Obj.LagerplatzID);
                                    dr[aLager] = mlp.Lager.Bezeichnung;
                                    dr[aBereich] = mlp.LagerBereich.Bezeichnung;
                                    dr[aPlatz] = mlp.Bezeichnung;
                                }

                            } // foreach Obj
                            // Unlike the lists above, these barcode loops take every object once
                            // any object has a value. An object with an empty value still adds an
                            // entry, so the text and graphic lists each hold one entry per object.
                            if (FoundSerial) {
                                foreach (SingleObject Obj in Pos.Objekte) {
                                    bcserial.Append(Obj.Serial).Append(", ");
                                    bcgrserial
                                        .Append(
                                            LagerBarcode.GeneriereBarcodeUndGrafik_Code128(Obj.Serial, false, BCSize))
                                        .Append(", ");
                                }
                            } //if (FoundSerial)
                            if (FoundCharge) {
                                foreach (SingleObject Obj in Pos.Objekte) {
                                    bccharge.Append(Obj.Charge).Append(", ");
                                    bcgrcharge
                                        .Append(
                                            LagerBarcode.GeneriereBarcodeUndGrafik_Code128(Obj.Charge, false, BCSize))
                                        .Append(", ");
                                }
                            } //if (FoundCharge)
                            if (FoundZeichnung) {
                                foreach (SingleObject Obj in Pos.Objekte) {
                                    bczeichnung.Append(Obj.Zeichnungsnummer).Append(", ");
                                    bcgrzeichnung
                                        .Append(
                                            LagerBarcode.GeneriereBarcodeUndGrafik_Code128(
                                                Obj.Zeichnungsnummer, false, BCSize))
                                        .Append(", ");
                                }
                            } //if (FoundZeichnung)
                            dr[einheit] = Pos.Einheit;

                            // Every entry ends in ", ", so when the second-last character is a
                            // comma the two-character separator is cut; "A, B, " becomes "A, B".
                            // An empty builder fails the length check and stays empty.
                            if (serial.Length > 1 && serial[serial.Length - 2] == ',')
                                serial.Length -= 2;
                            if (charge.Length > 1 && charge[charge.Length - 2] == ',')
                                charge.Length -= 2;
                            if (znnr1.Length > 1 && znnr1[znnr1.Length - 2] == ',')
                                znnr1.Length -= 2;
                            if (version1.Length > 1 && version1[version1.Length - 2] == ',')
                                version1.Length -= 2;

                            if (bcserial.Length > 1 && bcserial[bcserial.Length - 2] == ',')
                                bcserial.Length -= 2;
                            if (bccharge.Length > 1 && bccharge[bccharge.Length - 2] == ',')
                                bccharge.Length -= 2;
                            if (bczeichnung.Length > 1 && bczeichnung[bczeichnung.Length - 2] == ',')
                                bczeichnung.Length -= 2;
                            if (bcgrserial.Length > 1 && bcgrserial[bcgrserial.Length - 2] == ',')
                                bcgrserial.Length -= 2;
                            if (bcgrcharge.Length > 1 && bcgrcharge[bcgrcharge.Length - 2] == ',')
                                bcgrcharge.Length -= 2;
                            if (bcgrzeichnung.Length > 1 && bcgrzeichnung[bcgrzeichnung.Length - 2] == ',')
                                bcgrzeichnung.Length -= 2;

                            // A column stays DBNull unless at least one object supplied a value of
                            // that kind.
                            if (FoundSerial) {
                                dr[srnr] = serial.ToString();
                                dr[serien] = bcserial.ToString();
                                dr[serienb] = bcgrserial.ToString();
                            }
                            if (FoundCharge) {
                                dr[chr] = charge.ToString();
                                dr[chargen] = bccharge.ToString();
                                dr[chargenb] = bcgrcharge.ToString();
                            }
                            if (FoundZeichnung) {
                                dr[znnr] = znnr1.ToString();
                                dr[zeichnug] = bczeichnung.ToString();
                                dr[zeichnugb] = bcgrzeichnung.ToString();
                                dr[version] = version1.ToString();
                            }
                            // The Pos column holds the position's ID, the same key
                            // InitStucklistenReport writes as Stklst_PosID.
                            dr[pos] = Pos.ID;
                            dr[stckid] = Pos.Stückliste.ID;
                        }
                        else {
                            // No objects: "!" marks each managed number type as missing, and the
                            // quantity falls back to the position's own Menge.
                            if (Pos.SerienNrVerw != Artikel.Artikelstamm.SerienNrVerw.Keine) {
                                dr[srnr] = "!";
                            }
                            if (Pos.ChargenNrVerw != Artikel.Artikelstamm.ChargenNrVerw.Keine) {
                                dr[chr] = "!";
                            }
                            if (Pos.ZeichnungsNrVerw != Artikel.Artikelstamm.ZeichnungsNrVerw.Keine) {
                                dr[znnr] = "!";
                            }
                            dr[pos] = Pos.ID;
                            dr[stckid] = Pos.Stückliste.ID;
                            dr[einheit] = Pos.Einheit;
                            dr[anz] = Pos.Menge;
                            dr[version] = "";
                            dr[Haltbarkeitsdatum] = "";
                        }
                        Anlass.Rows.Add(dr);

                    }
                }
                stklst.DataTable.Next();
            }
            return Anlass;
        }
        /// <summary>
        /// Returns a DataSet holding a header table and a positions table. Every row in both tables
        /// gets the ID argument as StuecklistenID, not the ID of the Stückliste the position
        /// belongs to, so all rows share that one key.
        /// </summary>
        public static DataSet InitStucklistenReport(Stückliste stklst, int ID) {
            DataSet State = new DataSet("Stücklisten");

            DataTable Anlass2 = new DataTable("Stücklisten");
            DataColumn stlid = Anlass2.Columns.Add("StuecklistenID", typeof(int));
            DataColumn snr = Anlass2.Columns.Add("aNummer", typeof(string));
            DataColumn sbe = Anlass2.Columns.Add("aBezeichnung", typeof(string));
            DataColumn sbm = Anlass2.Columns.Add("aBemerkung", typeof(string));
            DataColumn sda = Anlass2.Columns.Add("dateDatum", typeof(string));
            DataColumn sne = Anlass2.Columns.Add("bNeu", typeof(bool));
            DataColumn skvk = Anlass2.Columns.Add("StSchl_VK", typeof(int));
            DataColumn sek = Anlass2.Columns.Add("fpEKpreis", typeof(decimal));
            DataColumn snt = Anlass2.Columns.Add("fpNetto", typeof(decimal));
            DataColumn scha = Anlass2.Columns.Add("ChargeAddon", typeof(string));
            DataColumn ssa = Anlass2.Columns.Add("SerialAddon", typeof(string));
            DataColumn scv = Anlass2.Columns.Add("eChargenVorgabe", typeof(string));
            DataColumn ssv = Anlass2.Columns.Add("eSerialVorgabe", typeof(string));
            DataColumn sser = Anlass2.Columns.Add("aSeriennummer", typeof(string));
            DataColumn skä = Anlass2.Columns.Add("aKundenartikelnummer", typeof(string));
            DataColumn sVHash = Anlass2.Columns.Add("VersionHash", typeof(string));

            DataTable Anlass = new DataTable("Stücklisten Positionen");
            DataColumn spid = Anlass.Columns.Add("Stklst_PosID", typeof(int));
            DataColumn ssid = Anlass.Columns.Add("StuecklistenID", typeof(int));
            DataColumn spo = Anlass.Columns.Add("Position", typeof(int));
            DataColumn sai = Anlass.Columns.Add("ArtikelID", typeof(int));
            DataColumn spa = Anlass.Columns.Add("aArtikelnummer", typeof(string));
            DataColumn sar = Anlass.Columns.Add("Art", typeof(int));
            DataColumn spbe = Anlass.Columns.Add("aBezeichnung", typeof(string));
            DataColumn spbm = Anlass.Columns.Add("aBeschreibung", typeof(string));
            DataColumn ssnh = Anlass.Columns.Add("aEinheit", typeof(string));
            DataColumn sfpm = Anlass.Columns.Add("fpMenge", typeof(decimal));
            DataColumn sfpe = Anlass.Columns.Add("fpEK", typeof(decimal));
            DataColumn sfpp = Anlass.Columns.Add("fpEinzelpreis", typeof(decimal));
            DataColumn sfpg = Anlass.Columns.Add("fpGesamtpreis", typeof(decimal));
            DataColumn srtf = Anlass.Columns.Add("tRichText", typeof(string));
            DataColumn sKVK = Anlass.Columns.Add("StSchl_VK", typeof(int));
            DataColumn sScType = Anlass.Columns.Add("SerialChargenType", typeof(int));
            DataColumn sDSZ = Anlass.Columns.Add("DSZ", typeof(int));
            DataColumn sSerZeiNr = Anlass.Columns.Add("aZeichnungsNummer", typeof(string));
            DataColumn sKvZ = Anlass.Columns.Add("aZeichnungsVersion", typeof(string));
            DataColumn saLager = Anlass.Columns.Add("Lager", typeof(string));
            DataColumn saBereich = Anlass.Columns.Add("Lagerbereich", typeof(string));
            DataColumn saPlatz = Anlass.Columns.Add("Lagerplatz", typeof(string));
            DataColumn slnr = Anlass.Columns.Add("Hauptlieferantnummer", typeof(string));
            DataColumn slba = Anlass.Columns.Add("Hauptlieferantbezeichnung", typeof(string));

            State.Tables.Add(Anlass2);
            State.Tables.Add(Anlass);
            Anlass.Clear();

            // Records Stückliste IDs that already have a header row, so each distinct list among
            // the positions yields one header row, written when its first position is met.
            System.Collections.Generic.HashSet<int> learned_stcklst = new System.Collections.Generic.HashSet<int>();

            stklst.DataTable.First();

            while (!stklst.DataTable.EOF) {
                StücklistenPosition SlPos = stklst.Current;
                if (SlPos.Position > 0) {
                    DataRow spr;
                    if (!learned_stcklst.Contains(SlPos.Stückliste.ID)) {
                        DataRow stlr = Anlass2.NewRow();

                        stlr[stlid] = ID;

                        stlr[snr] = SlPos.Stückliste.SL_Nummer;
                        stlr[sbe] = SlPos.Stückliste.SL_Bezeichnung;
                        stlr[sbm] = SlPos.Stückliste.SL_Bemerkung;
                        // Stored as a short date string in the current culture, not as a DateTime.
                        stlr[sda] = SlPos.Stückliste.SL_Datum.ToShortDateString();
                        stlr[sne] = SlPos.Stückliste.SL_Neu;
                        stlr[skvk] = SlPos.Stückliste.SL_StSchl_VK;
                        stlr[snt] = SlPos.Stückliste.SL_Netto;
                        stlr[sek] = SlPos.Stückliste.SL_EkPreis;
                        stlr[scha] = SlPos.Stückliste.SL_ChargenAddon;
                        stlr[ssa] = SlPos.Stückliste.SL_SerialAddon;
                        stlr[scv] = SlPos.Stückliste.SL_ChargenVorgabe;
                        stlr[ssv] = SlPos.Stückliste.SL_SerialVorgabe;
                        stlr[sser] = SlPos.Stückliste.SL_Seriennummer;
                        stlr[skä] = SlPos.Stückliste.SL_Kundenartikelnummer;
                        stlr[sVHash] = SlPos.Stückliste.SL_Versionsnummer;
                        Anlass2.Rows.Add(stlr);
                        learned_stcklst.Add(SlPos.Stückliste.ID);
                    }
                    spr = Anlass.NewRow();

                    spr[spid] = SlPos.ID;
                    spr[ssid] = ID;
                    spr[spo] = SlPos.Position;
                    spr[sai] = SlPos.ArtikelID;
                    spr[spa] = SlPos.Artikelnummer;
                    spr[sar] = SlPos.Art;
                    spr[spbe] = SlPos.Bezeichnung;
                    spr[spbm] = SlPos.Beschreibung;
                    spr[ssnh] = SlPos.Einheit;
                    spr[sfpm] = SlPos.Menge;
                    spr[sfpe] = SlPos.EkPreis;
                    spr[sfpp] = SlPos.Einzelpreis;
                    spr[sfpg] = SlPos.Gesamtpreis;
                    spr[srtf] = SlPos.RichText;
                    spr[sKVK] = SlPos.StSchl_VK;
                    spr[sScType] = SlPos.SerialChargenType;
                    spr[sDSZ] = SlPos.DSZ;
                    // The position's drawing number and version are copied only when
                    // drawing-number management is Keine; otherwise these columns stay DBNull.
                    if (SlPos.ZeichnungsNrVerw == Artikel.Artikelstamm.ZeichnungsNrVerw.Keine) {
                        spr[sSerZeiNr] = SlPos.ZeichnungsNummer;
                        spr[sKvZ] = SlPos.ZeichnungsVersion;
                    }

                    // Location names are filled only for a valid LagerplatzID; otherwise the three
                    // columns stay DBNull.
                    if (DatabaseLibrary.Base.DatensatzToolkit.IsValidID(SlPos.LagerplatzID)) {
                        LagerPlatz mlp = Artikel.Lagerverwaltung.LagerManager.GetLagerPlatz(SlPos.LagerplatzID);
                        spr[saLager] = mlp.Lager.Bezeichnung;
                        spr[saBereich] = mlp.LagerBereich.Bezeichnung;
                        spr[saPlatz] = mlp.Bezeichnung;
                    }

                    // The supplier comes from the base article. The variant's BasisArtikelID is
                    // looked up; a null or missing result becomes 0 and skips the rest. Without a
                    // supplier, both columns get empty strings.
                    if (SlPos.ArtikelID > 0) {
                        int basartid = DbTools.ToNullsafeInt(DbConnection.Current.getScalar( $"SELECT BasisArtikelID FROM varianten WHERE VariantenID={SlPos.ArtikelID}"),0);
                        if (basartid > 0) {
                            Artikel.Artikelstamm.Basisartikel Baart = new Artikel.Artikelstamm.Basisartikel(User.Current, basartid);
                            if (Baart != null) {
                                spr[slnr] = Baart.Lieferant != null ? Baart.Lieferant.Nummer : "";
                                spr[slba] = Baart.Lieferant != null ? Baart.Lieferant.FirmBez1 : "";
                            }
                        }
                    }

                    Anlass.Rows.Add(spr);
                }
                stklst.DataTable.Next();

            }
            return State;
        }
        /// <summary>
        /// Loads the objects of positions with Art 10 or 50 and a non-zero SerialChargenType for
        /// Stückliste ID, and returns rows of (StklstPosID, aCharge, aSerienNummern, eType). Each
        /// position gets one header row and one row per sub-range found by Checker. The header then
        /// either gets labels and the combined type, or is dropped when a single range can carry a
        /// prefix instead.
        /// </summary>
        public static DataTable Init(int ID) {
            DataTable Anlass = new DataTable("Stklst_SerialSubReport");
            DataColumn stlPosId = Anlass.Columns.Add("StklstPosID", typeof(int));
            DataColumn chr = Anlass.Columns.Add("aCharge", typeof(string));
            DataColumn eSerailNr = Anlass.Columns.Add("aSerienNummern", typeof(string));
            DataColumn myType = Anlass.Columns.Add("eType", typeof(int));

            int SCType;

            // Three computed Int columns that Checker fills; further down they are found by name.
            ColumnDescriptor[] CDer = new ColumnDescriptor[3];
            CDer[0] = new ColumnDescriptor("Type", "Int");
            CDer[1] = new ColumnDescriptor("Sum1", "Int");
            CDer[2] = new ColumnDescriptor("Sum2", "Int");
            // Checker depends on this ORDER BY: rows of one position are adjacent and sorted by
            // charge, then serial. The LEFT JOIN keeps a position without objects as one row with
            // null charge and serial.
            ZephirDataTable Zdt = new ZephirDataTable(DbConnection.Current,
                    @"SELECT p.Stklst_PosID,o.aCharge,o.aSerial,p.SerialChargenType "
                    + @" FROM stklst_positionen p"
                    + @" LEFT JOIN stklst_posobj o ON o.StklstPosID=p.Stklst_PosID"
                    + @" WHERE p.Art IN (10, 50)"
                    + @" AND p.SerialChargenType<>0"
                    + @" AND p.StuecklistenID=" + ID
                    + @" ORDER BY p.Stklst_PosID,o.aCharge,o.aSerial", CDer);
            if (Zdt.RowCount == 0)
                return Anlass;

            int tempValue = 0;
            bool flag = false;
            Zdt.First();
            while (!Zdt.EOF) {
                // Nulls from the LEFT JOIN are written back as "" because Checker and the loops
                // below compare against "", not null.
                string cChargen = Zdt.GetString(1);
                if (cChargen == null) {
                    cChargen = "";
                    Zdt[1] = cChargen;
                }
                string cSerilanummer = Zdt.GetString(2);
                if (cSerilanummer == null) {
                    cSerilanummer = "";
                    Zdt[2] = cSerilanummer;
                }
                // For a row with neither charge nor serial, a single space is written depending on
                // the SerialChargenType bits (0x30 for the charge, 0x03 for the serial). A space
                // is not "", so Checker sets the matching type bit for that position.
                if (cChargen == "" && cSerilanummer == "")
                    if (flag) {
                        Zdt.DeleteRow();
                        continue;
                    } else {
                        tempValue = Zdt.GetInt32(3);
                        if ((tempValue & 0x30) > 0)
                            Zdt[1] = " ";
                        if ((tempValue & 0x03) > 0)
                            Zdt[2] = " ";
                    }
                Zdt.Next();
            }
            if (Zdt.RowCount == 0)
                return Anlass;

            // Ordinals of the computed columns, resolved once, passed to Checker, and used again
            // to read Sum1, Sum2 and Type below.
            int sum1 = Zdt.GetOrdinal("Sum1");
            int sum2 = Zdt.GetOrdinal("Sum2");
            int mytype = Zdt.GetOrdinal("Type");
            Checker(ref Zdt, sum1, sum2, mytype);

            StringBuilder buffer1 = new StringBuilder();
            StringBuilder buffer2 = new StringBuilder();
            object[] Hilfe;

            DataRow dr;
            DataRow Last_dr = null;
            int iMax = 0;
            int iMaxs = 0;
            int i, j;
            int bCounter, sCounter, ct;


            Zdt.First();
            // Each outer pass handles one position: Sum2 rows in total, split into ranges of Sum1
            // rows. The inner loop calls Next once per row it reads.
            while (!Zdt.EOF) {
                bCounter = 0;
                sCounter = 0;
                int key = Zdt.GetInt32(0);
                int Zeilen = Zdt.GetInt32(sum2);
                SCType = Zdt.GetInt32(mytype);
                Hilfe = new object[] { key, null, null, null };
                // Header row holding only the key; its label and type cells are set after all
                // ranges are read, or the row is removed.
                dr = Anlass.Rows.Add(Hilfe);
                for (i = 0; i < Zeilen; i++) {
                    // Sum1 is read on the first row of each range; Checker wrote the same count to
                    // every row of that range.
                    iMax = Zdt.GetInt32(sum1);
                    for (j = 0; j < iMax; j++) {
                        string cCharge = Zdt.GetString(1);
                        string cSerialnummer = Zdt.GetString(2);
                        switch (SCType) {
                            case 1:
                                if (cCharge != "") {
                                    buffer1.Append(cCharge);
                                    buffer1.Append(", ");
                                    bCounter++;
                                }
                                break;
                            case 2:
                                if (cSerialnummer != "") {
                                    buffer2.Append(cSerialnummer);
                                    buffer2.Append(", ");
                                    sCounter++;
                                }
                                break;
                            // Mixed type: Checker closes a range at every charge change, so one
                            // range holds one charge. That charge is listed once (j == 0),
                            // followed by all serials of that charge; an empty serial adds "\r"
                            // instead.
                            case 3:
                                if (j == 0 && cCharge != "") {
                                    buffer1.Append(cCharge);
                                    buffer1.Append(", ");
                                    bCounter++;
                                }
                                if (cSerialnummer == "")
                                    buffer2.Append("\r");
                                else {
                                    buffer2.Append(cSerialnummer);
                                    buffer2.Append(", ");
                                    sCounter++;
                                }
                                break;
                        }
                        Zdt.Next();
                    }
                    // Trailing spaces are stripped first, then one trailing comma: "A, B, "
                    // becomes "A, B," and then "A, B".
                    while (buffer1.Length > 0 && buffer1[buffer1.Length - 1] == ' ')
                        buffer1.Length -= 1;
                    while (buffer2.Length > 0 && buffer2[buffer2.Length - 1] == ' ')
                        buffer2.Length -= 1;
                    if (buffer1.Length > 1 && buffer1[buffer1.Length - 1] == ',')
                        buffer1.Length -= 1;
                    if (buffer2.Length > 1 && buffer2[buffer2.Length - 1] == ',')
                        buffer2.Length -= 1;

                    Hilfe = new object[] { key, buffer1.ToString(), buffer2.ToString(), SCType };
                    ct = buffer1.Length;
                    // iMaxs keeps the serial text length of the range row just added; the value
                    // from the last range feeds the merge test below.
                    iMaxs = buffer2.Length;
                    Last_dr = Anlass.Rows.Add(Hilfe);
                    buffer1.Length = 0;
                    buffer2.Length = 0;
                    // Together with the loop's i++, this moves i forward by the whole range, so i
                    // counts rows. Zeilen 5 in ranges of 2 and 3 gives i = 0, then 2, then 5, and
                    // the loop stops.
                    if (iMax > 1)
                        i += iMax - 1;
                }
                // Hilfe starts as the header's values; if neither counter is positive they are
                // written back unchanged and the header keeps only its key.
                Hilfe = dr.ItemArray;
                if (bCounter > 0) {
                    if (sCounter == 0) {
                        // A single range covers the whole position and the last serial text is
                        // under 82 characters. The prefix then goes onto that range row, the
                        // header is removed, and the loop moves on with the cursor already on the
                        // next position. Charges A and B alone give one row "C/N: A, B" with type
                        // Charge.
                        if (Zeilen == iMax && iMaxs < 82 && Last_dr != null) {
                            Hilfe = Last_dr.ItemArray;
                            Hilfe[1] = Sprachtools.Translate("C/N: ") + Hilfe[1];
                            Hilfe[3] = (int)SerialChargenType.Charge;
                            Last_dr.ItemArray = Hilfe;
                            Anlass.Rows.Remove(dr);
                            continue;
                        }
                        Hilfe[3] = (int)SerialChargenType.Charge;
                    } else
                        Hilfe[3] = (int)SerialChargenType.ChargeSerial;
                    // The label is singular for one counted charge and plural for more; when
                    // serials are present too, the header type is ChargeSerial.
                    Hilfe[1] = bCounter < 2 ? Sprachtools.Translate("Chargennummer:") : Sprachtools.Translate("Chargennummern:");
                }
                // Same rules for serials; when both counters are positive, both blocks run and
                // both labels end up in the one header row.
                if (sCounter > 0) {
                    if (bCounter == 0) {
                        if (Zeilen == iMax && iMaxs < 82 && Last_dr != null) {
                            Hilfe = Last_dr.ItemArray;
                            Hilfe[2] = Sprachtools.Translate("S/N: ") + Hilfe[2];
                            Hilfe[3] = (int)SerialChargenType.Serial;
                            Last_dr.ItemArray = Hilfe;
                            Anlass.Rows.Remove(dr);
                            continue;
                        }
                        Hilfe[3] = (int)SerialChargenType.Serial;
                    } else
                        Hilfe[3] = (int)SerialChargenType.ChargeSerial;
                    Hilfe[2] = sCounter < 2 ? Sprachtools.Translate("Seriennummer:") : Sprachtools.Translate("Seriennummern:");
                }
                // Writes the collected labels and type back into the header row; ItemArray
                // replaces all cells at once.
                dr.ItemArray = Hilfe;
            }
            return Anlass;
        }
    }
}
