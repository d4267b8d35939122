using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using CallaTia;
using DatabaseLibrary;
using SyneLin;
using Tools;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Mandanten;

namespace Forms._Main
{
    /// <summary>
    /// Der Start nach dem VerweisManager: Anwendung, Modul-Verweise, Mandantenliste, Lizenzprüfung,
    /// Anmeldung, Versionsprüfung, Hauptlizenz und Hauptfenster; beim Ende die Abmeldung.
    /// </summary>
    public partial class MainHelper
    {
        private static MainLizenz mainLizenz;

        /// <summary>Die Lizenz der Anmeldung (null, solange keine geöffnet ist).</summary>
        internal static Lizenz Hauptlizenz => mainLizenz?.BasisLizenz;

        private bool PostMainRelease()
        {
            SetzeAnwendung();

            // Mandantenliste aus der zentralen Datenbank (Server und Port aus den Einstellungen)
            DbConnectionRaw dbcMandanten = MandantenServerHelper.Verbinde(true);
            if (dbcMandanten == null)
                return false;
            List<MandantenEintrag> mandanten = LadeMandanten(dbcMandanten);

            MainLizenz.OpenInitLizenz();

            try
            {
                using (var dialog = new AnmeldeDialog(mandanten))
                {
                    while (User.Current == null)
                    {
                        if (dialog.ShowDialog() != DialogResult.OK)
                            return false;
                        try
                        {
                            Anmelden(dialog.Mandant, dialog.Benutzername, dialog.Passwort);
                            mainLizenz = new MainLizenz(User.Current);
                            mainLizenz.Init(false, out bool _);
                        }
                        catch (Exception ex)
                        {
                            Abmelden();
                            Daten.VerweisManager.SendeAusnahme(ex, ex.Message, Sprachtools.Translate("Anmeldung"));
                        }
                    }
                }
                using (var fenster = ÖffneHauptfenster())
                    Application.Run(fenster);
            }
            finally
            {
                Abmelden();
            }
            return true;
        }

        /// <summary>
        /// Setzt die Version der laufenden Anwendung (die der Programm-Assembly) und die Instanzen der
        /// Modul-VerweisManager, zu denen es eine Klasse der Oberfläche gibt.
        /// </summary>
        public static void SetzeAnwendung()
        {
            CurrentAnwendung.Version = typeof(MainHelper).Assembly.GetName().Version;
            Daten.Mgmt.Pim.VerweisManager.Instanz = new Forms.Mgmt.Pim.VerweisManager();
            Daten.Mgmt.Personal.VerweisManager.Instanz = new Forms.Mgmt.Personal.VerweisManager();
            Daten.Rewe.VerweisManager.Instanz = new Forms.Rewe.VerweisManager();
            Daten.Wawi.VerweisManager.Instanz = new Forms.Wawi.VerweisManager();
            Daten.Pps.VerweisManager.Instanz = new Logik.Pps.VerweisManager();
            Daten.Basis.Formulare.VerweisManager.Instanz = new Forms.Basis.Formulare.VerweisManager();
            Daten.Basis.Dms.VerweisManager.Instanz = new Forms.Basis.Dms.VerweisManager();
            Daten.Rewe.Fibu.VerweisManager.Instanz = new Forms.Rewe.Fibu.VerweisManager();
            Daten.Rewe.Zahlungsverkehr.VerweisManager.Instanz = new Forms.Rewe.Zahlungsverkehr.VerweisManager();
        }

        /// <summary>Die nicht gesperrten Mandanten der zentralen Datenbank, nach Name.</summary>
        public static List<MandantenEintrag> LadeMandanten(DbConnectionRaw DbcMandanten)
        {
            var liste = new List<MandantenEintrag>();
            ZephirDataTable dt = MandantenServerHelper.Erstelle(DbcMandanten, "bSperre = 0", true, 0, true);
            for (int i = 0; i < dt.RowCount; i++)
            {
                dt.MoveTo(i);
                var eintrag = new MandantenEintrag();
                eintrag.Laden(dt);
                liste.Add(eintrag);
            }
            return liste;
        }

        /// <summary>
        /// Meldet den Benutzer am Mandanten an und prüft die Datenbankversion gegen die der Anwendung.
        /// </summary>
        public static User Anmelden(MandantenEintrag Mandant, string Benutzername, string Passwort)
        {
            var user = new User(new LogonData(Mandant.Schnittstelle, Mandant.Host, Mandant.Datenbank, Mandant.Port, Benutzername, Passwort));
            Version dbVersion = VersionHelper.TryParse(DbConnection.Current.gettext("SELECT aZephirVersion FROM mandant"), true);
            if (dbVersion != VersionHelper.Convert(CurrentAnwendung.Version, 0))
                throw new InvalidOperationException(Sprachtools.Translate("Die Datenbank-Version '{0}' weicht von der Anwendungs-Version '{1}' ab.",
                    VersionHelper.Format(dbVersion, false), VersionHelper.Format(CurrentAnwendung.Version, false)));
            return user;
        }

        /// <summary>Das Hauptfenster mit dem Menü nach den Rechten des angemeldeten Benutzers.</summary>
        public static Hauptfenster ÖffneHauptfenster()
        {
            return new Hauptfenster(User.Current);
        }

        /// <summary>Hauptlizenz schließen, Lizenzen freigeben, Benutzer abmelden.</summary>
        public static void Abmelden()
        {
            mainLizenz?.Dispose();
            mainLizenz = null;
            Lizenzen.Free(true);
            User.Current?.LogoutEx(true);
        }
    }
}
