/*
 * Keeps the folder paths where each document area stores its files, and maps each area index both
 * to a document table name and to that area's folder. The paths are static fields, so every
 * instance reads and writes the same values. The first instance built with a non-null user loads
 * them from the table DokumentenPfade. If that table is empty, it uses defaults under c:\temp\
 * instead, and later instances skip the load. Each instance then copies the static paths into its
 * own DocPfadZuordnung through DokTabelleSetzen. Save writes the paths back to the table, and
 * AllDirectoryExists checks them against the file system.
 */
using DatabaseLibrary;
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.Benutzerverwaltung;
namespace WindowsControlLibrary.SpecialControls.Dokumentenverwaltung
{
    /// <summary>
    /// The instance members are thin wrappers over static state: only user, DocPfadZuordnung and
    /// bNeuInitialisiert belong to one instance, and everything else is shared.
    /// </summary>
    public class DocPfad
    {
        /// <summary>
        /// Created by the first constructor that runs with a user and kept for every later
        /// constructor and for Save; it stays null until then.
        /// </summary>
        static ZephirDataTable zdt;
        /// <summary>
        /// Set only when the constructor receives a non-null user; Save checks this user's role
        /// rights.
        /// </summary>
        readonly User user;
        /// <summary>
        /// Per-instance map from area index to folder path, filled by DokTabelleSetzen. It holds
        /// the path strings as they were at that moment, so a later change through an internal
        /// setter does not reach it.
        /// </summary>
        public readonly MirroredDictionary<int, string> DocPfadZuordnung = new MirroredDictionary<int, string>();
        /// <summary>
        /// Static map from area index to document table name, filled once by the static constructor
        /// and never changed in this class.
        /// </summary>
        public static readonly Dictionary<int, string> DocTabellenZuordnung;
        /// <summary>
        /// True only when this instance's own constructor found the table empty and used the
        /// defaults; an instance that takes the early return for an already loaded state reports
        /// false.
        /// </summary>
        bool bNeuInitialisiert;
        /// <summary>
        /// Becomes true after the first full load, so later constructors skip the database read and
        /// Validiere and only fill their own DocPfadZuordnung.
        /// </summary>
        static bool initialized;

        /// <summary>
        /// Area indexes used as keys in DocTabellenZuordnung and DocPfadZuordnung. Their values are
        /// assigned in the static constructor, not in declaration order: Fahrzeug is 22, the two
        /// PPS resource subtypes are 23 and 24, and Belegeinrichtung is 25.
        /// </summary>
        public static int IndexAktionen;
        public static int IndexAnlagengut;
        public static int IndexArtikel;
        public static int IndexBelegeinrichtung;
        public static int IndexBriefe;
        public static int IndexFahrzeug;
        public static int IndexImport;
        public static int IndexKunde;
        public static int IndexLeihpersonal;
        public static int IndexLieferanten;
        public static int IndexMandanten;
        public static int IndexPersonal;
        public static int IndexPlanung;
        public static int IndexPostbuch;
        public static int IndexPPS_AG;
        public static int IndexPPS_Fertigung;
        public static int IndexPPS_ressourcen;
        public static int IndexPPS_ressourcen_Maschinen;
        public static int IndexPPS_ressourcen_Werkzeuge;
        public static int IndexProjekte;
        public static int IndexPruefauftraege;
        public static int IndexPruefplaene;
        public static int IndexRechnungswesen;
        public static int IndexTechnologie;
        public static int IndexVerträgeEinkauf;
        public static int IndexVerträgeVerkauf;

        /// <summary>
        /// Runs once before any member is used. It assigns indexes 0 to 25 and registers a table
        /// name for every area except the two PPS resource subtypes (23 and 24), which get an index
        /// but no table entry. Dictionary.Add throws on a duplicate key, so two indexes set to the
        /// same number would make the static constructor fail and the type unusable.
        /// </summary>
        static DocPfad()
        {
            DocTabellenZuordnung = new Dictionary<int, string>();
            IndexAktionen = 0;
            IndexAnlagengut = 1;
            IndexArtikel = 2;
            IndexBelegeinrichtung = 25;
            IndexBriefe = 3;
            IndexFahrzeug = 22;
            IndexImport = 4;
            IndexKunde = 5;
            IndexLeihpersonal = 6;
            IndexLieferanten = 7;
            IndexMandanten = 8;
            IndexPersonal = 9;
            IndexPlanung = 10;
            IndexPostbuch = 11;
            IndexPPS_AG = 12;
            IndexPPS_Fertigung = 13;
            IndexPPS_ressourcen = 14;
            IndexPPS_ressourcen_Maschinen = 23;
            IndexPPS_ressourcen_Werkzeuge = 24;
            IndexProjekte = 15;
            IndexPruefauftraege = 16;
            IndexPruefplaene = 17;
            IndexRechnungswesen = 18;
            IndexTechnologie = 19;
            IndexVerträgeEinkauf = 20;
            IndexVerträgeVerkauf = 21;

            DocTabellenZuordnung.Add(IndexAktionen, "aktionsdokumente");
            DocTabellenZuordnung.Add(IndexAnlagengut, "anlagengutdokumente");
            DocTabellenZuordnung.Add(IndexArtikel, "artikeldokumente");
            DocTabellenZuordnung.Add(IndexBriefe, "briefdokumente");
            DocTabellenZuordnung.Add(IndexFahrzeug, "fahrzeugdokumente");
            // ImportDokumente is a static field with an initializer; such initializers run before
            // the static constructor body, so it already holds its value here.
            DocTabellenZuordnung.Add(IndexImport, ImportDokumente);
            DocTabellenZuordnung.Add(IndexKunde, "kundendokumente");
            DocTabellenZuordnung.Add(IndexLeihpersonal, "leiharbeiterdokumente");
            // Lieferanten is registered with the same table name as Kunde, so both indexes lead to
            // one table.
            DocTabellenZuordnung.Add(IndexLieferanten, "kundendokumente");
            DocTabellenZuordnung.Add(IndexMandanten, "mandantendokumente");
            DocTabellenZuordnung.Add(IndexPersonal, "personaldokumente");
            DocTabellenZuordnung.Add(IndexPlanung, "");
            DocTabellenZuordnung.Add(IndexPostbuch, "postbuchdokumente");
            DocTabellenZuordnung.Add(IndexPPS_AG, "arbeitsgangdokumente");
            DocTabellenZuordnung.Add(IndexPPS_Fertigung, "fertigungsdokumente");
            DocTabellenZuordnung.Add(IndexPPS_ressourcen, "ppsressourcendokumente");
            DocTabellenZuordnung.Add(IndexProjekte, "projektdokumente");
            DocTabellenZuordnung.Add(IndexPruefauftraege, "pruefauftragdokumente");
            DocTabellenZuordnung.Add(IndexPruefplaene, "pruefplandokumente");
            DocTabellenZuordnung.Add(IndexRechnungswesen, "rechnungswesendokumente");
            DocTabellenZuordnung.Add(IndexTechnologie, "technologiedokumente");
            DocTabellenZuordnung.Add(IndexVerträgeEinkauf, "vertraege_einkauf_dokumente");
            DocTabellenZuordnung.Add(IndexVerträgeVerkauf, "vertraege_verkauf_dokumente");
            DocTabellenZuordnung.Add(IndexBelegeinrichtung, "belegdruckeinstellungendokumente");

        }

        /// <summary>
        /// Passes the current user on; the next constructor describes what happens when that is
        /// null.
        /// </summary>
        public DocPfad() : this(User.Current)
        {
        }

        public DocPfad(User User)
        {
            // Without a user the instance stays empty: nothing is loaded, DocPfadZuordnung gets no
            // entries, and the static state is not touched.
            if (User == null) { return; }
            this.user = User;

            bNeuInitialisiert = false;

            // After the first full load, later instances return here. They still see the static
            // paths and fill their own DocPfadZuordnung from them.
            if (initialized) { DokTabelleSetzen(); return; }

            // Only the first full load creates the table object; later code reuses it from the
            // static field.
            if (zdt == null)
            {
                // Reads all rows of DokumentenPfade with ID as the key column, using the database
                // connection of the user that reaches this point first.
                zdt = new ZephirDataTable(user.Datenbankverbindung, "DokumentenPfade", "SELECT * FROM DokumentenPfade", null, new string[] { "ID" });
            }

            // An empty table means no paths have been stored yet, so defaults are used and
            // NeuInitialisiert then reports true for this instance.
            if (zdt.RowCount == 0)
            {
                // Every default appends a fixed subfolder to allgemein, so allgemein must be
                // assigned first; for example, aktionen becomes c:\temp\Marketing\Aktionen\. These
                // subfolders are the same ones Validiere uses for empty columns.
                allgemein = "c:\\temp\\"; import = allgemein + @"Import\"; mandanten = allgemein + @"Mandant\"; aktionen = allgemein + @"Marketing\Aktionen\"; personal = allgemein + @"Personal\Personal\"; leihpersonal = allgemein + @"Personal\Leihpersonal\"; briefe = allgemein + @"Post\Briefe\"; postbuch = allgemein + @"Post\Postbücher\"; planung = allgemein + @"PPS\Planungen\"; pps_ressourcen = allgemein + @"PPS\Ressourcen\"; pps_AG = allgemein + @"PPS\Arbeitsgänge\"; pps_Fertigung = allgemein + @"PPS\Fertigung\"; artikel = allgemein + @"WaWi\Artikel\"; kunde = allgemein + @"WaWi\Kunden\"; lieferanten = allgemein + @"WaWi\Lieferanten\"; projekte = allgemein + @"WaWi\Projekte\"; verträgeEinkauf = allgemein + @"WaWi\Verträge_Einkauf\"; verträgeVerkauf = allgemein + @"WaWi\Verträge_Verkauf\"; anlagengut = allgemein + @"Anlagenbuchhaltung\Anlagengüter\"; pruefauftraege = allgemein + @"QMS\Prüfaufträge\"; pruefplaene = allgemein + @"QMS\Prüfpläne\"; rechnungswesen = allgemein + @"Rechnungswesen\"; belegeinrichtung = allgemein + @"Belegeinrichtung\";

                // Technologie has no default folder of its own and shares the Artikel path, so
                // this must come after the artikel assignment.
                technologie = artikel;

                bNeuInitialisiert = true;
            }
            else
            {
                // Columns are read by name; any path column left empty in the table is filled from
                // Allgemein by Validiere below.
                allgemein = zdt.GetString("Allgemein");
                kunde = zdt.GetString("Kunden");
                lieferanten = zdt.GetString("Lieferanten");
                artikel = zdt.GetString("Artikel");
                mandanten = zdt.GetString("Mandanten");
                personal = zdt.GetString("Personal");
                leihpersonal = zdt.GetString("Leiharbeiter");
                projekte = zdt.GetString("Projekte");
                planung = zdt.GetString("Planung");
                postbuch = zdt.GetString("Postbuch");
                briefe = zdt.GetString("Briefe");
                aktionen = zdt.GetString("Aktionen");
                pps_ressourcen = zdt.GetString("PPS_Ressourcen");
                pps_AG = zdt.GetString("PPS_AG");
                pps_Fertigung = zdt.GetString("PPS_Fertigung");
                import = zdt.GetString("Import");
                verträgeEinkauf = zdt.GetString("Vertraege_Einkauf");
                verträgeVerkauf = zdt.GetString("Vertraege_Verkauf");
                anlagengut = zdt.GetString("Anlagengut");
                pruefauftraege = zdt.GetString("Pruefauftraege");
                pruefplaene = zdt.GetString("Pruefplaene");
                rechnungswesen = zdt.GetString("Rechnungswesen");
                belegeinrichtung = zdt.GetString("belegeinrichtung");

                technologie = zdt.GetString("Technologie");

                // Must run after all columns are read, because it only replaces values that are
                // still null or empty.
                Validiere();

                // A stored configuration exists, so this instance does not report itself as newly
                // initialized.
                bNeuInitialisiert = false;
            }

            // Both branches end here, so the paths just set, defaults or loaded, reach this
            // instance's DocPfadZuordnung.
            DokTabelleSetzen();

            // Set last: if anything above throws, the flag stays false and the next constructor
            // tries the full load again.
            initialized = true;
        }

        /// <summary>
        /// Returns false at the first listed path whose folder is missing. Directory.Exists also
        /// returns false for null or empty strings, so an unset path counts as missing.
        /// Twenty-three paths are checked; Planung is not among them, and Fahrzeug has no path
        /// field.
        /// </summary>
        public bool AllDirectoryExists
        {
            get
            {
                if (!Directory.Exists(allgemein)) { return false; }
                if (!Directory.Exists(anlagengut)) { return false; }
                if (!Directory.Exists(artikel)) { return false; }
                if (!Directory.Exists(aktionen)) { return false; }
                if (!Directory.Exists(briefe)) { return false; }
                if (!Directory.Exists(import)) { return false; }
                if (!Directory.Exists(kunde)) { return false; }
                if (!Directory.Exists(leihpersonal)) { return false; }
                if (!Directory.Exists(lieferanten)) { return false; }
                if (!Directory.Exists(mandanten)) { return false; }
                if (!Directory.Exists(personal)) { return false; }
                if (!Directory.Exists(postbuch)) { return false; }
                if (!Directory.Exists(pps_AG)) { return false; }
                if (!Directory.Exists(pps_ressourcen)) { return false; }
                if (!Directory.Exists(pps_Fertigung)) { return false; }
                if (!Directory.Exists(projekte)) { return false; }
                if (!Directory.Exists(verträgeEinkauf)) { return false; }
                if (!Directory.Exists(verträgeVerkauf)) { return false; }
                if (!Directory.Exists(pruefauftraege)) { return false; }
                if (!Directory.Exists(pruefplaene)) { return false; }
                if (!Directory.Exists(rechnungswesen)) { return false; }
                if (!Directory.Exists(technologie)) { return false; }
                if (!Directory.Exists(belegeinrichtung)) { return false; }

                return true;
            }
        }

        /// <summary>
        /// True only for an instance whose constructor found DokumentenPfade empty and used the
        /// defaults.
        /// </summary>
        public bool NeuInitialisiert { get { return bNeuInitialisiert; } }
        /// <summary>
        /// These properties read and write the static fields below, so a value set through one
        /// instance is seen by every instance and by Save. The setters are internal to this
        /// assembly.
        /// </summary>
        public string Aktionen { get => aktionen; internal set => aktionen = value; }
        public string Allgemein { get => allgemein; internal set => allgemein = value; }
        public string Anlagengut { get => anlagengut; internal set => anlagengut = value; }
        public string Artikel { get => artikel; internal set => artikel = value; }
        public string Belegeinrichtung { get => belegeinrichtung; internal set => belegeinrichtung = value; }
        public string Briefe { get => briefe; internal set => briefe = value; }
        public string Import { get => import; internal set => import = value; }
        public string Kunde { get => kunde; internal set => kunde = value; }
        public string Leihpersonal { get => leihpersonal; internal set => leihpersonal = value; }
        public string Lieferanten { get => lieferanten; internal set => lieferanten = value; }
        public string Mandanten { get => mandanten; internal set => mandanten = value; }
        public string Personal { get => personal; internal set => personal = value; }
        public string Planung { get => planung; internal set => planung = value; }
        public string Postbuch { get => postbuch; internal set => postbuch = value; }
        public string PPS_AG { get => pps_AG; internal set => pps_AG = value; }
        public string PPS_Fertigung { get => pps_Fertigung; internal set => pps_Fertigung = value; }
        public string PPS_Ressourcen { get => pps_ressourcen; internal set => pps_ressourcen = value; }
        public string Projekte { get => projekte; internal set => projekte = value; }
        public string Pruefauftraege { get => pruefauftraege; internal set => pruefauftraege = value; }
        public string Pruefplaene { get => pruefplaene; internal set => pruefplaene = value; }
        public string Technologie { get => technologie; internal set => technologie = value; }
        public string Rechnungswesen { get => rechnungswesen; internal set => rechnungswesen = value; }
        public string VerträgeEinkauf { get => verträgeEinkauf; internal set => verträgeEinkauf = value; }
        public string VerträgeVerkauf { get => verträgeVerkauf; internal set => verträgeVerkauf = value; }

        /// <summary>
        /// Shared path fields. They stay null until the first constructor with a user loads them,
        /// so every path property returns null before that.
        /// </summary>
        static string aktionen;
        static string allgemein;
        static string anlagengut;
        static string artikel;
        static string belegeinrichtung;
        static string briefe;
        public static string BriefeDokumente = "briefdokumente";
        static string import;
        public static string ImportDokumente = "importdokumente";
        static string kunde;
        public static string KundenDokumente = "kundendokumente";
        static string leihpersonal;
        static string lieferanten;
        static string mandanten;
        static string personal;
        static string planung;
        static string postbuch;
        static string pps_AG;
        static string pps_Fertigung;
        static string pps_ressourcen;
        /// <summary>
        /// Differs from the instance property PPS_Ressourcen only in letter case, which C# treats
        /// as a separate member; it holds a fixed string, not a folder path.
        /// </summary>
        public static string PPS_ressourcen = "PPS_Ressourcen";
        static string projekte;
        static string pruefauftraege;
        static string pruefplaene;
        static string rechnungswesen;
        static string technologie;
        static string verträgeEinkauf;
        static string verträgeVerkauf;

        /// <summary>
        /// DocPfad.DocPfadZuordnung muss gesetzt sein.
        /// DocPfad.Aktionen muss gesetzt sein.
        /// DocPfad.Anlagengut muss gesetzt sein.
        /// DocPfad.Artikel muss gesetzt sein.
        /// DocPfad.Briefe muss gesetzt sein.
        /// DocPfad.Allgemein muss gesetzt sein.
        /// DocPfad.Import muss gesetzt sein.
        /// DocPfad.Kunde muss gesetzt sein.
        /// DocPfad.Leihpersonal muss gesetzt sein.
        /// DocPfad.Lieferanten muss gesetzt sein.
        /// DocPfad.Mandanten muss gesetzt sein.
        /// DocPfad.Personal muss gesetzt sein.
        /// DocPfad.Planung muss gesetzt sein.
        /// DocPfad.Postbuch muss gesetzt sein.
        /// DocPfad.PPS_AG muss gesetzt sein.
        /// DocPfad.PPS_Fertigung muss gesetzt sein.
        /// DocPfad.PPS_ressourcen muss gesetzt sein.
        /// DocPfad.Projekte muss gesetzt sein.
        /// DocPfad.Pruefauftraege muss gesetzt sein.
        /// DocPfad.Pruefplaene muss gesetzt sein.
        /// DocPfad.Rechnungswesen muss gesetzt sein.
        /// DocPfad.Belegeinrichtung muss gesetzt sein.
        /// </summary>
        public void DokTabelleSetzen()
        {
            // Copies the current static paths into this instance's map, 21 entries in all;
            // Technologie and the two contract areas are not added. It takes whatever the fields
            // hold at the moment of the call, so it must run after the paths are loaded or
            // defaulted, as both constructor paths do.
            DocPfadZuordnung.Add(IndexAktionen, Aktionen, MirroredDictionaryAddOrder.KeyValue);
            DocPfadZuordnung.Add(IndexAnlagengut, Anlagengut, MirroredDictionaryAddOrder.KeyValue);
            DocPfadZuordnung.Add(IndexArtikel, Artikel, MirroredDictionaryAddOrder.KeyValue);
            DocPfadZuordnung.Add(IndexBriefe, Briefe, MirroredDictionaryAddOrder.KeyValue);
            // Fahrzeug has no folder of its own and uses the base folder Allgemein.
            DocPfadZuordnung.Add(IndexFahrzeug, Allgemein, MirroredDictionaryAddOrder.KeyValue);
            DocPfadZuordnung.Add(IndexImport, Import, MirroredDictionaryAddOrder.KeyValue);
            DocPfadZuordnung.Add(IndexKunde, Kunde, MirroredDictionaryAddOrder.KeyValue);
            DocPfadZuordnung.Add(IndexLeihpersonal, Leihpersonal, MirroredDictionaryAddOrder.KeyValue);
            DocPfadZuordnung.Add(IndexLieferanten, Lieferanten, MirroredDictionaryAddOrder.KeyValue);
            DocPfadZuordnung.Add(IndexMandanten, Mandanten, MirroredDictionaryAddOrder.KeyValue);
            DocPfadZuordnung.Add(IndexPersonal, Personal, MirroredDictionaryAddOrder.KeyValue);
            DocPfadZuordnung.Add(IndexPlanung, Planung, MirroredDictionaryAddOrder.KeyValue);
            DocPfadZuordnung.Add(IndexPostbuch, Postbuch, MirroredDictionaryAddOrder.KeyValue);
            DocPfadZuordnung.Add(IndexPPS_AG, PPS_AG, MirroredDictionaryAddOrder.KeyValue);
            DocPfadZuordnung.Add(IndexPPS_Fertigung, PPS_Fertigung, MirroredDictionaryAddOrder.KeyValue);
            DocPfadZuordnung.Add(IndexPPS_ressourcen, PPS_Ressourcen, MirroredDictionaryAddOrder.KeyValue);
            DocPfadZuordnung.Add(IndexProjekte, Projekte, MirroredDictionaryAddOrder.KeyValue);
            DocPfadZuordnung.Add(IndexPruefauftraege, Pruefauftraege, MirroredDictionaryAddOrder.KeyValue);
            DocPfadZuordnung.Add(IndexPruefplaene, Pruefplaene, MirroredDictionaryAddOrder.KeyValue);
            DocPfadZuordnung.Add(IndexRechnungswesen, Rechnungswesen, MirroredDictionaryAddOrder.KeyValue);
            DocPfadZuordnung.Add(IndexBelegeinrichtung, Belegeinrichtung, MirroredDictionaryAddOrder.KeyValue);
        }

        /// <summary>
        /// Only a user with the DeleteX right on the System_Mandant_Admin role may save; any other
        /// user falls through to Rechte.SecurityMB() and nothing is written.
        /// </summary>
        public void Save()
        {
            if (user.RollePermission(Rolle.System_Mandant_Admin, RolleAccess.DeleteX))
            {
                // After a load that used the defaults the table has no rows, so one is added
                // before the columns are assigned.
                if (zdt.RowCount == 0) { zdt.AddRow(); }

                zdt["Allgemein"] = allgemein;
                zdt["Kunden"] = kunde;
                zdt["Lieferanten"] = lieferanten;
                zdt["Artikel"] = artikel;
                zdt["Mandanten"] = mandanten;
                zdt["Personal"] = personal;
                zdt["Leiharbeiter"] = leihpersonal;
                zdt["Projekte"] = projekte;
                zdt["Planung"] = planung;
                zdt["Postbuch"] = postbuch;
                zdt["Briefe"] = briefe;
                zdt["Aktionen"] = aktionen;
                zdt["PPS_Ressourcen"] = pps_ressourcen;
                zdt["Import"] = import;
                zdt["PPS_AG"] = pps_AG;
                zdt["PPS_Fertigung"] = pps_Fertigung;
                zdt["Anlagengut"] = anlagengut;
                zdt["Vertraege_Einkauf"] = verträgeEinkauf;
                zdt["Vertraege_Verkauf"] = verträgeVerkauf;
                zdt["Pruefauftraege"] = pruefauftraege;
                zdt["Pruefplaene"] = pruefplaene;
                zdt["Rechnungswesen"] = rechnungswesen;
                zdt["belegeinrichtung"] = belegeinrichtung;
                
                // Called once after all columns are assigned. DocPfadZuordnung of existing
                // instances is not rebuilt here, so it keeps the paths it was filled with.
                zdt.Update();

                // Returning here keeps the permission message below for users without the right.
                return;
            }
            Rechte.SecurityMB();
        }

        /// <summary>
        /// Fills each empty path with allgemein plus the same subfolder the defaults use. For
        /// example, with allgemein D:\Dok\ an empty Kunden column becomes D:\Dok\WaWi\Kunden\.
        /// Allgemein is joined without a separator, so it is expected to end with a backslash. When
        /// allgemein itself is null or empty, nothing is filled and the empty paths stay as read.
        /// </summary>
        private void Validiere()
        {
            if (!String.IsNullOrEmpty(allgemein))
            {
                if (String.IsNullOrEmpty(kunde))
                {
                    kunde = allgemein + @"WaWi\Kunden\";
                }
                if (String.IsNullOrEmpty(artikel))
                {
                    artikel = allgemein + @"WaWi\Artikel\";
                }
                if (String.IsNullOrEmpty(projekte))
                {
                    projekte = allgemein + @"WaWi\Projekte\";
                }
                if (String.IsNullOrEmpty(leihpersonal))
                {
                    leihpersonal = allgemein + @"Personal\Leihpersonal\";
                }
                if (String.IsNullOrEmpty(personal))
                {
                    personal = allgemein + @"Personal\Personal\";
                }
                if (String.IsNullOrEmpty(mandanten))
                {
                    mandanten = allgemein + @"Mandant\";
                }
                if (String.IsNullOrEmpty(lieferanten))
                {
                    lieferanten = allgemein + @"WaWi\Lieferanten\";
                }
                if (String.IsNullOrEmpty(planung))
                {
                    planung = allgemein + @"PPS\Planungen\";
                }
                if (String.IsNullOrEmpty(postbuch))
                {
                    postbuch = allgemein + @"Post\Postbücher\";
                }
                if (String.IsNullOrEmpty(pps_AG))
                {
                    pps_AG = allgemein + @"PPS\Arbeitsgänge\";
                }
                if (String.IsNullOrEmpty(briefe))
                {
                    briefe = allgemein + @"Post\Briefe\";
                }
                if (String.IsNullOrEmpty(aktionen))
                {
                    aktionen = allgemein + @"Marketing\Aktionen\";
                }
                if (String.IsNullOrEmpty(pps_ressourcen))
                {
                    pps_ressourcen = allgemein + @"PPS\Ressourcen\";
                }
                if (String.IsNullOrEmpty(pps_Fertigung))
                {
                    pps_Fertigung = allgemein + @"PPS\Fertigung\";
                }
                if (String.IsNullOrEmpty(import))
                {
                    import = allgemein + @"Import\";
                }
                if (String.IsNullOrEmpty(anlagengut))
                {
                    anlagengut = allgemein + @"Anlagenbuchhaltung\Anlagengüter\";
                }
                if (String.IsNullOrEmpty(verträgeEinkauf))
                {
                    verträgeEinkauf = allgemein + @"WaWi\Verträge_Einkauf\";
                }
                if (String.IsNullOrEmpty(verträgeVerkauf))
                {
                    verträgeVerkauf = allgemein + @"WaWi\Verträge_Verkauf\";
                }
                if (String.IsNullOrEmpty(pruefauftraege))
                {
                    pruefauftraege = allgemein + @"QMS\Prüfaufträge\";
                }
                if (String.IsNullOrEmpty(pruefplaene))
                {
                    pruefplaene = allgemein + @"QMS\Prüfpläne\";
                }
                if (String.IsNullOrEmpty(rechnungswesen))
                {
                    rechnungswesen = allgemein + @"Rechnungswesen\";
                }
                if (String.IsNullOrEmpty(belegeinrichtung))
                {
                    belegeinrichtung = allgemein + @"Belegeinrichtung\";
                }
                // Checked last, so artikel has already been filled above when it was empty;
                // technologie then takes the Artikel folder, as in the defaults.
                if (String.IsNullOrEmpty(technologie))
                {
                    technologie = artikel;
                }
            }
        }
    }
}
