/*
 * Builds and shows a print preview of one or more projects, with optional sections for contacts,
 * appointments, documents, per-entry hours and hours summed per person. The constructor loads
 * every print option from the current user's stored settings, and Save writes them back under the
 * same key names. CreateDataSet first picks the projects to print, then rebuilds six DataSets held
 * in fields, one table each, and returns copies of those tables in a single export set.
 * DruckVorschau calls CreateDataSet for that rebuild and hands the main project set plus the five
 * sub-sets to a PreviewForm, together with the option flags as form parameters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using DatabaseLibrary;
using Daten.Basis.Dms;
using Daten.Mgmt.Projekt;
using FormularModul;
using MapiSupport;
using PersonalModul;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.DruckEinstellungen;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Misc;

namespace ProjektModul.Drucken
{
    public class ProjektDruck
    {
        /// <summary>
        /// Each DataSet field holds exactly one table, rebuilt on every CreateDataSet call; the
        /// names given here are the DataSet names, not the table names.
        /// </summary>
        private readonly DataSet dsBeleg = new DataSet("Beleg");
        private readonly DataSet dsGesamtZeit = new DataSet("GesamtZeit");
        private readonly DataSet dsKontakt = new DataSet("Kontakt");
        /// <summary>
        /// IDs of all projects that can be printed; used unless only the current project is
        /// requested.
        /// </summary>
        public readonly List<int> projektIDs;
        private readonly DataSet dsProjekt = new DataSet("Projekt");
        private readonly DataSet dsTermin = new DataSet("Termin");
        private readonly DataSet dsZeit = new DataSet("Zeit");
        private string query;
        /// <summary>
        /// Projects actually printed in the current run; every InitDs method iterates this list, so
        /// it must be set before they run.
        /// </summary>
        private List<Projekt> projekte = new List<Projekt>();
        public string Überschrift { get; set; } = Sprachtools.Translate("Projektakte");

        /// <summary>
        /// Every option gets its stored per-user value or the default given here; the date bounds
        /// default to the database's current time, and the three periods are looked up by their
        /// stored numeric ID.
        /// </summary>
        public ProjektDruck(List<int> ProjektIDs, Projekt AktProjekt = null)
        {
            projektIDs = ProjektIDs;
            this.AktProjekt = AktProjekt;
            ProjektInfo = GetBool("ProjektInfo", true);
            Beschreibung1 = GetBool("Beschreibung1", true);
            Beschreibung2 = GetBool("Beschreibung2", true);
            SeitenumbruchNachJedemProjekt = GetBool("SeitenumbruchNachJedemProjekt", false);
            NurAusgewähltesProjektAnzeigen = GetBool("NurAusgewähltesProjektAnzeigen", true);
            ProjektTermine = GetBool("ProjektTermine", false);
            ProjektKontakte = GetBool("ProjektKontakte", false);
            ProjektBelege = GetBool("ProjektBelege", false);
            ProjektZeitdaten = GetBool("ProjektZeitdaten", false);
            ProjektGesamteZeitdaten = GetBool("ProjektGesamteZeitdaten", false);
            Beschreibung1Limit = GetInt("Beschreibung1Limit", 0);
            Beschreibung2Limit = GetInt("Beschreibung2Limit", 0);
            KontaktdatenLimit = GetInt("KontaktdatenLimit", 0);
            TermindatenLimit = GetInt("TermindatenLimit", 0);
            TermineZeitraum = Zeitraum.GetByID(GetInt("TermineZeitraum", 0));
            KontakteZeitraum = Zeitraum.GetByID(GetInt("KontakteZeitraum", 0));
            BelegeZeitraum = Zeitraum.GetByID(GetInt("BelegeZeitraum", 0));
            TermineVon = GetDate("TermineVon", DbConnection.Current.GetDateTime(false));
            TermineBis = GetDate("TermineBis", DbConnection.Current.GetDateTime(false));
            KontakteVon = GetDate("KontakteVon", DbConnection.Current.GetDateTime(false));
            KontakteBis = GetDate("KontakteBis", DbConnection.Current.GetDateTime(false));
            BelegeVon = GetDate("BelegeVon", DbConnection.Current.GetDateTime(false));
            BelegeBis = GetDate("BelegeBis", DbConnection.Current.GetDateTime(false));
        }

        public Projekt AktProjekt { get; }
        public bool Beschreibung1 { get; set; }
        public bool Beschreibung2 { get; set; }
        public bool ProjektBelege { get; set; }
        public bool ProjektGesamteZeitdaten { get; set; }
        public bool ProjektInfo { get; set; }
        public bool ProjektKontakte { get; set; }
        public bool ProjektTermine { get; set; }
        public bool ProjektZeitdaten { get; set; }
        public bool NurAusgewähltesProjektAnzeigen { get; set; }
        public bool SeitenumbruchNachJedemProjekt { get; set; }
        public int Beschreibung1Limit { get; set; }
        public int Beschreibung2Limit { get; set; }
        public int KontaktdatenLimit { get; set; }
        public int TermindatenLimit { get; set; }
        public Zeitraum BelegeZeitraum { get; set; }
        public Zeitraum KontakteZeitraum { get; set; }
        public Zeitraum TermineZeitraum { get; set; }
        public DateTime BelegeBis { get; set; }
        public DateTime BelegeVon { get; set; }
        public DateTime KontakteBis { get; set; }
        public DateTime KontakteVon { get; set; }
        public DateTime TermineBis { get; set; }
        public DateTime TermineVon { get; set; }

        /// <summary>
        /// Returns one record per booked hours row for every task below the project's main task,
        /// found recursively through the task tree. The joins take person number and name from the
        /// staff row when present, otherwise from the temporary worker row. With Kumuliere, rows
        /// for the same person and type are merged by adding their hours, e.g. two rows for person
        /// 12 with 3.5 and 2 hours give one record with 5.5.
        /// </summary>
        private List<RessourceDatensatz> GetRessourcen(Projekt Projekt, bool Kumuliere)
        {
            string query =
                $" SELECT IFNULL(pers.nummer, l.nummer) AS nummer, IFNULL(pers.aVName, l.aVName) AS aVName, IFNULL(pers.aName, l.aName) AS aName, ps.fpstunden, ps.aBemerkungen,pers.PersID,l.LeihArbID FROM ProjektRessourcen pr JOIN Projektstunden ps ON ps.projektressourcenid=pr.projektressourcenid LEFT JOIN Personal pers ON pr.persid=pers.persid LEFT JOIN leiharbeiter l ON pr.LeihArbID=l.LeihArbID WHERE pr.AufgabenID IN ("
                + string.Join(",", Projekt.Hauptaufgabe.Node.AllRekursiv.Select(s => s.ID)) + ")";

            using (IDataReaderEx RD = DbConnection.Current.getResultReaderEx(query))
            {
                List<RessourceDatensatz> Res = new List<RessourceDatensatz>();
                while (RD.Read())
                {
                    // A row is typed as staff when no temporary worker ID is set, otherwise as
                    // temporary worker; nummer is read as an int, so the person number must not be
                    // null.
                    RessourceDatensatz RD2 = new RessourceDatensatz(RD.GetInt32("nummer"), RD.GetNullsafeString("aVName"), RD.GetNullsafeString("aName"), RD.GetDecimal("fpstunden"), RD.GetNullsafeString("abemerkungen"),
                        RD.IsDBNull("LeihArbID") ? PersonalTable.Mitarbeiter : PersonalTable.Leiharbeiter, Projekt.ID);
                    if (Kumuliere)
                    {
                        // IndexOf uses the overridden Equals, so a match means same person number
                        // and same type, whatever the hours or remark.
                        int Index = Res.IndexOf(RD2);
                        if (Index == -1)
                        {
                            Res.Add(RD2);
                        }
                        else
                        {
                            Res[Index].Add2Stunden(RD2.Stunden);
                        }
                    }
                    else
                    {
                        Res.Add(RD2);
                    }
                }
                return Res;
            }
        }

        /// <summary>
        /// Builds the export set. Each table is added to the returned set with Copy because a
        /// DataTable that already belongs to the field DataSet cannot be added to a second DataSet.
        /// The tables are read by name, which is why every InitDs method adds its table even when
        /// its section is switched off.
        /// </summary>
        public DataSet CreateDataSet()
        {
            // The current project alone is printed only when that option is on and a current
            // project exists; otherwise all projects from projektIDs are loaded by ID.
            if (!NurAusgewähltesProjektAnzeigen || AktProjekt == null)
            {
                projekte = projektIDs.Select(s => new Projekt(s)).ToList();
            }
            else
            {
                // projekte is a field. It is replaced on each call of CreateDataSet so that only
                // the selected project is printed.
                projekte = new List<Projekt> { AktProjekt };
            }

            // Clearing first keeps repeated calls from adding a second table with the same name,
            // which a DataSet rejects.
            dsProjekt.Tables.Clear();
            dsKontakt.Tables.Clear();
            dsTermin.Tables.Clear();
            dsBeleg.Tables.Clear();
            dsZeit.Tables.Clear();
            dsGesamtZeit.Tables.Clear();
            // Order matters only in that projekte is already set; the six builders do not depend
            // on each other.
            InitDsProjekt();
            InitDsKontakt();
            InitDsTermin();
            InitDsBeleg();
            InitDsZeit();
            InitDsGesamtZeit();

            DataSet ExprtDataSet = new DataSet("ExportDataSet");
            ExprtDataSet.Tables.AddRange(new[]
            {
                dsProjekt.Tables["Projekt"].Copy(), dsZeit.Tables["ZeitDatenTable"].Copy(), dsTermin.Tables["Termine"].Copy(), dsBeleg.Tables["Belege"].Copy(), dsKontakt.Tables["Kontakte"].Copy(), dsGesamtZeit.Tables["GesamtZeitDatenTable"].Copy()
            });
            return ExprtDataSet;
        }

        /// <summary>
        /// The returned export set is not used here; CreateDataSet is called for its side effect of
        /// refilling the DataSet fields that are passed on below.
        /// </summary>
        public PreviewForm DruckVorschau()
        {
            CreateDataSet();
            // The boolean flags are handed to the form as parameters so the layout can show or
            // hide each section; the tables behind a switched-off section are present but empty.
            ArrayList Params = new ArrayList
            {
                new FormParam("BerichtsInformationen", Überschrift),
                new FormParam("ProjektdatenAnzeigen", ProjektInfo),
                new FormParam("Beschreibung1Anzeigen", Beschreibung1),
                new FormParam("Beschreibung2Anzeigen", Beschreibung2),
                new FormParam("SeitenumbruchNachJedemProjekt", SeitenumbruchNachJedemProjekt),
                new FormParam("ProjektKontakte", ProjektKontakte),
                new FormParam("ProjektTermine", ProjektTermine),
                new FormParam("ProjektBelege", ProjektBelege),
                new FormParam("ProjektZeitdaten", ProjektZeitdaten),
                new FormParam("ProjektGesamteZeitdaten", ProjektGesamteZeitdaten)
            };

            // dsProjekt is the main data source; the other sets are bound to subreports by the
            // names given in the array.
            return new PreviewForm(User.Current, ModulNummer.ProjektModul, Formularmasken.Maske.Projektdruck, Formularmasken.SubMaske.Projektdruck, 0, Params, string.Empty, dsProjekt, null, true, true, false, null, null, -1, DmsOrdnerEnum.Projekte, 0, false, true,
                new[]
                {
                    new SubreportDataSource("ZeitdatenUnterbericht", dsZeit), new SubreportDataSource("KontakteUnterbericht", dsKontakt), new SubreportDataSource("TermineUnterbericht", dsTermin), new SubreportDataSource("BelegeUnterbericht", dsBeleg), new SubreportDataSource("GesamtZeit", dsGesamtZeit)
                });
        }

        /// <summary>
        /// Shortens a text for the report. With Limit 0 the trimmed text is returned whole.
        /// Otherwise at most Limit lines are kept, each trimmed and ended with CRLF, and the result
        /// is cut to Limit * 120 characters and trimmed at the end. Example: Limit 2 with five
        /// lines keeps the first two, at most 240 characters.
        /// </summary>
        private string LimitString(string S, int Limit)
        {
            S = S.Trim();
            if (Limit == 0)
                return S;
            string[] L = S.Split('\n');
            StringBuilder SB = new StringBuilder(80 * Limit);

            for (int I = 0; I < Math.Min(Limit, L.Length); I++)
            {
                SB.Append(L[I].Trim());
                SB.Append("\r\n");
            }
            S = SB.ToString().Substring(0, Math.Min(SB.ToString().Length, Limit * 120)).TrimEnd();
            return S;
        }

        /// <summary>
        /// Writes every option back under the same keys the constructor reads; the periods are
        /// stored by their ID.
        /// </summary>
        public void Save()
        {
            SetBool("ProjektInfo", ProjektInfo);
            SetBool("Beschreibung1", Beschreibung1);
            SetBool("Beschreibung2", Beschreibung2);
            SetBool("SeitenumbruchNachJedemProjekt", SeitenumbruchNachJedemProjekt);
            // The "only selected project" choice is written only when a current project was given,
            // so a print started without one leaves the stored choice unchanged.
            if (AktProjekt != null)
            {
                SetBool("NurAusgewähltesProjektAnzeigen", NurAusgewähltesProjektAnzeigen);
            }
            SetBool("ProjektTermine", ProjektTermine);
            SetBool("ProjektKontakte", ProjektKontakte);
            SetBool("ProjektBelege", ProjektBelege);
            SetBool("ProjektZeitdaten", ProjektZeitdaten);
            SetBool("ProjektGesamteZeitdaten", ProjektGesamteZeitdaten);
            SetInt("Beschreibung1Limit", Beschreibung1Limit);
            SetInt("Beschreibung2Limit", Beschreibung2Limit);
            SetInt("KontaktdatenLimit", KontaktdatenLimit);
            SetInt("TermindatenLimit", TermindatenLimit);
            SetDate("TermineVon", TermineVon);
            SetDate("TermineBis", TermineBis);
            SetDate("KontakteVon", KontakteVon);
            SetDate("KontakteBis", KontakteBis);
            SetDate("BelegeVon", BelegeVon);
            SetDate("BelegeBis", BelegeBis);
            SetInt("TermineZeitraum", TermineZeitraum.ID);
            SetInt("KontakteZeitraum", KontakteZeitraum.ID);
            SetInt("BelegeZeitraum", BelegeZeitraum.ID);
        }

        /// <summary>
        /// Summed hours per person and type for each project, built from GetRessourcen with merging
        /// on; same columns as the per-entry table in InitDsZeit.
        /// </summary>
        private void InitDsGesamtZeit()
        {
            DataTable t = new DataTable("GesamtZeitDatenTable");

            DataColumn ID = t.Columns.Add("ProjektID", typeof(int));
            DataColumn Typ = t.Columns.Add("Typ", typeof(string));
            DataColumn PersNummer = t.Columns.Add("PersNummer", typeof(string));
            DataColumn Vorname = t.Columns.Add("Vorname", typeof(string));
            DataColumn Name = t.Columns.Add("Name", typeof(string));
            DataColumn Stunden = t.Columns.Add("Stunden", typeof(string));
            DataColumn Bezeichnung = t.Columns.Add("Bezeichnung", typeof(string));
            dsGesamtZeit.Tables.Add(t);

            if (ProjektGesamteZeitdaten)
            {
                foreach (Projekt P in projekte)
                {
                    foreach (RessourceDatensatz RD in GetRessourcen(P, true))
                    {
                        DataRow R = t.NewRow();
                        // ProjektID comes from the record, which GetRessourcen sets from the
                        // project it was called for.
                        R[ID] = RD.ProjektID;
                        R[Typ] = RD.Art.Bezeichnung;
                        R[PersNummer] = RD.PersonNummer;
                        R[Vorname] = RD.VorName;
                        R[Name] = RD.Name;
                        R[Stunden] = RD.Stunden.ToString();
                        R[Bezeichnung] = RD.Bezeichnung;
                        t.Rows.Add(R);
                    }
                }
            }
        }

        /// <summary>
        /// Contacts of each project, fetched through a static method of another assembly called by
        /// reflection by type and method name; its result is cast to an IKontakt array.
        /// </summary>
        private void InitDsKontakt()
        {
            DataTable t = new DataTable("Kontakte");

            DataColumn ID = t.Columns.Add("ProjektID", typeof(int));
            DataColumn AnsprechpartnerID = t.Columns.Add("AnsprechpartnerID", typeof(int));
            DataColumn Art = t.Columns.Add("Art", typeof(string));
            DataColumn Zeit = t.Columns.Add("Zeit", typeof(string));
            DataColumn Betreff = t.Columns.Add("Betreff", typeof(string));
            DataColumn Daten = t.Columns.Add("Daten", typeof(string));
            dsKontakt.Tables.Add(t);

            if (ProjektKontakte)
            {
                foreach (Projekt P in projekte)
                {
                    foreach (IKontakt K in (IKontakt[]) ObjectSupport.InvokeStaticMethod(Dlls.Daten_Wawi, "WaWi.Geschäftspartner.MarketingModul.Kontakt", "ProjektKontakte", new object[]
                    {
                        P,
                        KontakteVon == DateTime.MinValue ? null : new ZephirDate(KontakteVon),
                        KontakteBis == DateTime.MinValue ? null : new ZephirDate(KontakteBis)
                    }))
                    {
                        DataRow R = t.NewRow();
                        R[ID] = P.ID;
                        // Date and time are joined into one text column, e.g. the short date, a
                        // space and the stored time text.
                        R[Zeit] = K.Date.Datum.ToShortDateString() + " " + K.Uhrzeit;
                        R[Art] = K.Kontaktart;
                        R[Betreff] = K.Betreff;
                        // Rich text remarks are turned into plain text first, then cut to
                        // KontaktdatenLimit lines.
                        R[Daten] = LimitString(RichTextConverter.ConvertToTextIfNot(K.Bemerkungen), KontaktdatenLimit);
                        t.Rows.Add(R);
                    }
                }
            }
        }

        /// <summary>
        /// Every printed project gets a row with its ID even when ProjektInfo is off, since the
        /// other tables reference projects through their ProjektID column; the descriptive columns
        /// are filled only when ProjektInfo is on.
        /// </summary>
        private void InitDsProjekt()
        {
            DataTable t = new DataTable("Projekt");
            DataColumn ID = t.Columns.Add("ID", typeof(int));
            DataColumn nummer = t.Columns.Add("nummer", typeof(string));
            DataColumn Bezeichnung = t.Columns.Add("Bezeichnung", typeof(string));
            DataColumn DateStart = t.Columns.Add("DateStart", typeof(string));
            DataColumn DateEnde = t.Columns.Add("DateEnde", typeof(string));
            DataColumn Bearbeiter = t.Columns.Add("Bearbeiter", typeof(string));
            DataColumn BeschreibungSp1 = t.Columns.Add("Beschreibung1", typeof(string));
            DataColumn BeschreibungSp2 = t.Columns.Add("Beschreibung2", typeof(string));
            dsProjekt.Tables.Add(t);

            foreach (Projekt P in projekte)
            {
                DataRow R = t.NewRow();
                R[ID] = P.ID;
                if (ProjektInfo)
                {
                    R[nummer] = P.Nummer;
                    R[BeschreibungSp1] = P.Hauptaufgabe.Beschreibung;
                    // Item3 of the responsible person tuple is used as the display name, with an
                    // empty string when it is null.
                    R[Bearbeiter] = P.Hauptaufgabe.VerantwortlicherLight.Item3 ?? "";
                    R[Bezeichnung] = P.Bezeichnung;
                    R[DateStart] = P.Hauptaufgabe.StartFormatted;
                    R[DateEnde] = P.Hauptaufgabe.EndeFormatted;
                }
                t.Rows.Add(R);
            }
        }

        /// <summary>
        /// Appointments linked to any task of the project tree, fetched by reflection from another
        /// assembly; the task IDs are collected recursively from the main task.
        /// </summary>
        private void InitDsTermin()
        {
            DataTable t = new DataTable("Termine");

            DataColumn ID = t.Columns.Add("ProjektID", typeof(int));
            DataColumn Zeit = t.Columns.Add("Zeit", typeof(string));
            DataColumn Betreff = t.Columns.Add("Betreff", typeof(string));
            DataColumn Daten = t.Columns.Add("Daten", typeof(string));
            dsTermin.Tables.Add(t);

            if (ProjektTermine)
            {
                foreach (Projekt P in projekte)
                {
                    foreach (ITermin T in (List<ITermin>) ObjectSupport.InvokeStaticMethod(Dlls.Daten_Pim, "PIMModul.Termin", "AufgabenTermine", new object[]
                    {
                        P.Hauptaufgabe.Node.AllRekursiv.Select(s => s.ID).ToList(),
                        TermineVon == DateTime.MinValue ? null : TermineVon,
                        TermineBis == DateTime.MinValue ? null : TermineBis
                    }))
                    {
                        DataRow R = t.NewRow();
                        R[ID] = P.ID;
                        R[Betreff] = T.Betreff;
                        R[Daten] = LimitString(RichTextConverter.ConvertToTextIfNot(T.Bemerkungen), TermindatenLimit);
                        // The time of day is appended only for appointments that have one, e.g.
                        // the short date, a space and the short time, or the date alone when
                        // OhneUhrzeit is set.
                        R[Zeit] = T.TerminBeginn.Date.ToShortDateString() + (!T.OhneUhrzeit ? " " + T.TerminBeginn.ToShortTimeString() : "");
                        t.Rows.Add(R);
                    }
                }
            }
        }

        /// <summary>
        /// Documents of each project. Another assembly builds the SQL text for a project ID and an
        /// optional date range, and it is run here; the column names read below must match what
        /// that query returns.
        /// </summary>
        private void InitDsBeleg()
        {
            DataTable t = new DataTable {TableName = "Belege"};
            DataColumn ID = t.Columns.Add("ProjektID", typeof(int));
            DataColumn BelegArt = t.Columns.Add("BelegTyp", typeof(string));
            DataColumn Ansprechpartner = t.Columns.Add("Objekt", typeof(string));
            DataColumn Positionencount = t.Columns.Add("Positionen", typeof(int));
            DataColumn Nummer = t.Columns.Add("Belegnummer", typeof(string));
            DataColumn Belegdatum = t.Columns.Add("BelegDatum", typeof(DateTime));
            DataColumn Faelligkeitsdatum = t.Columns.Add("Fälligkeitsdatum", typeof(DateTime));
            DataColumn Gesamtwert = t.Columns.Add("Gesamtwert", typeof(decimal));
            dsBeleg.Tables.Add(t);

            if (ProjektBelege)
            {
                foreach (Projekt PR in projekte)
                {
                    string Q = (string) ObjectSupport.InvokeStaticMethod(Dlls.Daten_Wawi, "WaWi.Belege.Allgemein.BelegSuche", "ProjektBelegeLaden", new object[]
                    {
                        PR.ID,
                        BelegeVon == DateTime.MinValue ? null : new ZephirDate(BelegeVon),
                        BelegeBis == DateTime.MinValue ? null : new ZephirDate(BelegeBis)
                    });
                    using (IDataReaderEx RD = DbConnection.Current.getResultReaderEx(Q))
                    {
                        while (RD.Read())
                        {
                            DataRow R = t.NewRow();
                            R[ID] = PR.ID;
                            // The stored integer is cast to BelegTyp and shown as its short code.
                            BelegTyp Typ = (BelegTyp) RD.GetInt32("BelegTyp");
                            R[BelegArt] = BelegeToolkit.BelegTypKurzzeichen(Typ);
                            R[Nummer] = RD.GetString("belegnummer");
                            R[Positionencount] = RD.GetString("positionen");
                            R[Ansprechpartner] = RD.GetString("aObjektBez");
                            R[Belegdatum] = RD.GetDateTime("dateAusgang");
                            R[Faelligkeitsdatum] = RD.GetDateTime("dateFaellig");
                            // The displayed total depends on how the document is priced: for net
                            // documents the stored total is used as is, otherwise the tax amount
                            // is added, e.g. 100 plus 19 tax gives 119.00.
                            decimal Ganzewert = RD.GetDecimal("fpGesamtwert");
                            BruttoNetto BN = BruttoNetto.GetByID(RD.GetInt32("eBruttoNetto"));
                            R[Gesamtwert] = BN == BruttoNetto.Netto ? Ganzewert : (Ganzewert + RD.GetDecimal("fpSteuerBetrag")).ToString("n2");
                            t.Rows.Add(R);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hours per booked row, not merged, for each project; leaves the table empty when
        /// ProjektZeitdaten is off.
        /// </summary>
        private void InitDsZeit()
        {
            DataTable t = new DataTable("ZeitDatenTable");

            DataColumn ID = t.Columns.Add("ProjektID", typeof(int));
            DataColumn Typ = t.Columns.Add("Typ", typeof(string));
            DataColumn PersNummer = t.Columns.Add("PersNummer", typeof(string));
            DataColumn Vorname = t.Columns.Add("Vorname", typeof(string));
            DataColumn Name = t.Columns.Add("Name", typeof(string));
            DataColumn Stunden = t.Columns.Add("Stunden", typeof(string));
            DataColumn Bezeichnung = t.Columns.Add("Bezeichnung", typeof(string));
            dsZeit.Tables.Add(t);

            if (!ProjektZeitdaten)
                return;
            foreach (Projekt P in projekte)
            {
                foreach (RessourceDatensatz RD in GetRessourcen(P, false))
                {
                    DataRow R = t.NewRow();
                    R[ID] = RD.ProjektID;
                    R[Typ] = RD.Art.Bezeichnung;
                    R[PersNummer] = RD.PersonNummer;
                    R[Vorname] = RD.VorName;
                    R[Name] = RD.Name;
                    R[Stunden] = RD.Stunden.ToString();
                    R[Bezeichnung] = RD.Bezeichnung;
                    t.Rows.Add(R);
                }
            }
        }

        /// <summary>
        /// Reads a per-user setting stored under this class and the given key, returning Defval
        /// when nothing is stored; GetDate and GetInt work the same way for their types.
        /// </summary>
        private bool GetBool(string Keyname, bool Defval)
        {
            return User.Current.GetBoolValue(typeof(ProjektDruck), Keyname, Defval);
        }

        private DateTime GetDate(string Keyname, DateTime Defval)
        {
            return User.Current.GetDateValue(typeof(ProjektDruck), Keyname, Defval);
        }

        private int GetInt(string Keyname, int Defval)
        {
            return User.Current.GetIntValue(typeof(ProjektDruck), Keyname, Defval);
        }

        /// <summary>
        /// Stores a per-user setting under this class and the given key; SetDate and SetInt do the
        /// same for their types.
        /// </summary>
        private void SetBool(string Keyname, bool Val)
        {
            User.Current.SetBoolValue(typeof(ProjektDruck), Keyname, Val);
        }

        private void SetDate(string Keyname, DateTime Val)
        {
            User.Current.SetDateValue(typeof(ProjektDruck), Keyname, Val);
        }

        private void SetInt(string Keyname, int Val)
        {
            User.Current.SetIntValue(typeof(ProjektDruck), Keyname, Val);
        }

        #region Nested type: RessourceDatensatz

        /// <summary>
        /// One hours entry for a person in a project; identity for merging is person number plus
        /// type, so the same number can appear once as staff and once as temporary worker.
        /// </summary>
        private class RessourceDatensatz
        {
            public RessourceDatensatz(int PersonNummer, string VorName, string Name, decimal Stunden, string Bezeichnung, PersonalTable Art, int ProjektID)
            {
                this.PersonNummer = PersonNummer;
                this.VorName = VorName;
                this.Name = Name;
                this.Stunden = Stunden;
                this.Bezeichnung = Bezeichnung;
                this.Art = Art;
                this.ProjektID = ProjektID;
            }

            /// <summary>
            /// Hours are the only mutable value and change only through Add2Stunden when entries
            /// are merged.
            /// </summary>
            public decimal Stunden { get; private set; }
            public int PersonNummer { get; }
            public int ProjektID { get; }
            public string Bezeichnung { get; }
            public string Name { get; }
            public PersonalTable Art { get; }
            public string VorName { get; }

            public void Add2Stunden(decimal H)
            {
                Stunden += H;
            }

            /// <summary>
            /// Equality ignores name, hours, remark and project, which lets IndexOf in
            /// GetRessourcen find the entry to merge into.
            /// </summary>
            public override bool Equals(object Obj)
            {
                RessourceDatensatz RD = Obj as RessourceDatensatz;
                return RD != null && PersonNummer == RD.PersonNummer && Art == RD.Art;
            }

            /// <summary>
            /// Consistent with Equals: staff use the person number, other types its negative, so
            /// equal records always share a hash.
            /// </summary>
            public override int GetHashCode()
            {
                return Art == PersonalTable.Mitarbeiter ? PersonNummer : -PersonNummer;
            }

            /// <summary>
            /// Text form is first name, last name and the remark, e.g. "Anna Berg, Montage" for
            /// those three values.
            /// </summary>
            public override string ToString()
            {
                return VorName + " " + Name + ", " + Bezeichnung;
            }
        }

        #endregion Nested type: RessourceDatensatz
    }
}
