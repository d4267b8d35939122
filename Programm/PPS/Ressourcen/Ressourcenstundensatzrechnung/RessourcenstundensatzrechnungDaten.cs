/*
 * Wraps one IKostenRessource and exposes the inputs of the hourly-rate calculation as read-only
 * properties, each read at access time from the resource, its Werkbereich, the current Mandant's
 * energy tariff or the database clock. The AnlagengutDatenÜbernehmen switch redirects the
 * depreciation-related values (replacement cost, scrap value, both periods, acquisition cost and
 * year, interest rate) to the assigned AnlagenGut and the AbuParameter instead of the resource's
 * own fields. AbweichendeAnlagenbuchhaltungWerteVonRessourcenWerten compares those two sources
 * field by field. Prüfen checks the minimum inputs, sends its messages through VerweisManager
 * inside a ProtokollCache bracket, and returns whether the calculation can go ahead.
 */
using System;
using System.Windows.Forms;
using Tasks = System.Threading.Tasks;

using DatabaseLibrary;
using Daten;
using WindowsControlLibrary;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.SpecialControls.Einheiten;
using AnlagenBuchhaltung.AbuEinrichtung;

namespace PPS.Ressourcen.Ressourcenstundensatzrechnung
{
    /// <summary>
	/// Steuert die Datenuebergabe von der GUI in die Dll und gleichzeitig die Validierung
	/// </summary>
	public class RessourcenstundensatzrechnungDaten
    {
        /// <summary>
        /// Every getter below dereferences this reference, so it must be set for any property to
        /// return a value.
        /// </summary>
        private readonly IKostenRessource ressource = null;

        /// <summary>
        /// Defaults to false, so the resource's own fields are used until a caller switches to the
        /// AnlagenGut values.
        /// </summary>
        private bool anlagengutDatenÜbernehmen = false;
        /// <summary>
        /// Sind die Anlagengut Daten der Ressource zu übernehmen oder sind die Daten aus der Ressource zu übernehmen?
        /// </summary>
        public bool AnlagengutDatenÜbernehmen
        {
            get { return this.anlagengutDatenÜbernehmen; }
            set { this.anlagengutDatenÜbernehmen = value; }
        }

        /// <summary>
        /// Only the reference is stored; nothing is cached, so each property reflects the
        /// resource's state at the moment it is read.
        /// </summary>
        public RessourcenstundensatzrechnungDaten(IKostenRessource ressource)
        {
            this.ressource = ressource;
        }

        public IKostenRessource Ressource
        {
            get { return this.ressource; }
        }

        #region Eingabedaten

        /// <summary>
        /// Prüfen treats a Wert of 0 here as a missing run time.
        /// </summary>
        public WertEinheit LaufzeitTageProJahr
        {
            get { return this.ressource.LaufzeitTageProJahr; }
        }

        public WertEinheit RüststundenProTag
        {
            get { return this.ressource.RüstenStundenProTag; }
        }

        public WertEinheit BearbeitungsstundenProTag
        {
            get { return this.ressource.BearbeitenStundenProTag; }
        }

        public WertEinheit Flächenbedarf
        {
            get { return this.ressource.FlächenBedarfQm; }
        }

        /// <summary>
        /// Sonstige Kosten bei jährlichen fixen Kosten
        /// </summary>
        public decimal SonstigeKostenProJahrFixeKosten
        {
            get { return this.ressource.SonstigeKostenJahr; }
        }

        /// <summary>
        /// Stromverbrauch pro Stunde für Rüsten / Nutzstunden
        /// </summary>
        public decimal StromverbrauchRüstzeit
        {
            get { return this.ressource.StromRüsten; }
        }

        /// <summary>
        /// Stromverbrauch pro Stunde für Bearbeiten  / Nutzstunden
        /// </summary>
        public decimal StromverbrauchBearbeitungszeit
        {
            get { return this.ressource.StromBearbeiten; }
        }

        /// <summary>
        /// Stomkosten pro Kilowattstunde
        /// </summary>
        public decimal Stromkosten
        {
            // Taken from the current Mandant rather than the resource; GetEnergiekosten* multiply
            // it by the per-hour consumption, so it is used as a price per kilowatt hour.
            get { return Mandant.Current.EnergieTarif; }
        }

        /// <summary>
        /// Mietpreis für Raumkostenbasis in Euro pro Quadratmeter
        /// </summary>
        public decimal Mietpreis
        {
            // Taken from the resource's Werkbereich; GetRaumkosten multiplies it by 12, so it is
            // used as a monthly price per square metre.
            get { return this.ressource.Werkbereich.FlächenKostenProQm; }
        }

        /// <summary>
        /// Sonstige Kosten pro Stunde beim Rüsten
        /// </summary>
        public decimal SonstigeKostenProStundeRüstzeit
        {
            get { return this.ressource.SonstigeKostenStundeRüsten; }
        }

        /// <summary>
        /// Sonstige Kosten pro Stunde beim Bearbeiten
        /// </summary>
        public decimal SonstigeKostenProStundeBearbeitungszeit
        {
            get { return this.ressource.SonstigeKostenStundeBearbeiten; }
        }

        /// <summary>
        /// Wiederbeschaffungskosten in Euro
        /// </summary>
        public decimal Wiederbeschaffungskosten
        {
            // With the switch on, this and the other switched properties read through
            // ressource.AnlagenGut, so an AnlagenGut must be assigned before they are read.
            get { if (!anlagengutDatenÜbernehmen) { return ressource.Wiederbeschaffungskosten; } else { return ressource.AnlagenGut.Wiederbeschaffungswert; } }
        }

        /// <summary>
        /// Schrottwert in Euro
        /// </summary>
        public decimal Schrottwert
        {
            get { if (!anlagengutDatenÜbernehmen) { return ressource.Schrottwert; } else { return ressource.AnlagenGut.Schrottwert; } }
        }

        /// <summary>
        /// Kalkulatorische Nutzungsdauer in Jahren
        /// </summary>
        public int NutzungsdauerKalkulatorisch
        {
            get { if (!anlagengutDatenÜbernehmen) { return ressource.NutzungsdauerKalkulatorisch; } else { return ressource.AnlagenGut.NutzungsdauerKalkulatorisch; } }
        }

        /// <summary>
        /// Zinssatz in Prozent
        /// </summary>
        public decimal Zinssatz
        {
            // With the switch on, the rate comes from the global AbuParameter, not from the
            // AnlagenGut, so it is the same for every asset.
            get { if (!anlagengutDatenÜbernehmen) { return ressource.Zinssatz; } else { return AbuParameter.GetAbuParameter().KalkulatorischerZinssatz; } }
        }

        /// <summary>
        /// Instandhaltungskosten in Euro
        /// </summary>
        public decimal InstandhaltungskostenProJahr
        {
            // Not affected by AnlagengutDatenÜbernehmen; like run time, hours, area and the other
            // cost inputs, it comes from the resource either way.
            get { return this.ressource.InstandhaltungKostenJahr; }
        }

        /// <summary>
        /// Anschaffungskosten in Euro
        /// </summary>
        public decimal Anschaffungskosten
        {
            get { if (!anlagengutDatenÜbernehmen) { return ressource.Anschaffungskosten; } else { return ressource.AnlagenGut.Anschaffungskosten; } }
        }

        /// <summary>
        /// Anschaffungsjahr in Jahren
        /// </summary>
        public int Anschaffungsjahr
        {
            // With the switch on, only the year part of the AnlagenGut purchase date is used.
            get { if (!anlagengutDatenÜbernehmen) { return ressource.Anschaffungsjahr; } else { return ressource.AnlagenGut.DateKaufdatum.Datum.Year; } }
        }

        /// <summary>
        /// Aktuelles Jahr in Jahren
        /// </summary>
        public int AktuellesJahr
        {
            // Read from DbConnection.Current instead of DateTime.Now; this is the current year
            // that GetRestnutzungsdauer subtracts the acquisition year from.
            get { return DbConnection.Current.GetDateTime(false).Year; }
        }

        /// <summary>
        /// Bilanzielle Nutzungsdauer in Jahren
        /// </summary>
        public int NutzungsdauerBilanziell
        {
            get { if (!anlagengutDatenÜbernehmen) { return ressource.NutzungsdauerBilanziell; } else { return ressource.AnlagenGut.Nutzungsdauer; } }
        }

        /// <summary>
        /// Returns false when no AnlagenGut is assigned; otherwise it returns true at the first of
        /// seven mismatching fields, using the same pairing as the switched properties. It reads
        /// the resource fields directly, so the result does not depend on
        /// AnlagengutDatenÜbernehmen. Example: resource bilanzielle Nutzungsdauer 8 and AnlagenGut
        /// Nutzungsdauer 10 returns true without checking the rest.
        /// </summary>
        public bool AbweichendeAnlagenbuchhaltungWerteVonRessourcenWerten()
        {
            if (this.ressource.AnlagenGut == null)
            {
                return false;
            }
            if (this.ressource.NutzungsdauerBilanziell != this.ressource.AnlagenGut.Nutzungsdauer)
            {
                return true;
            }
            if (this.ressource.Wiederbeschaffungskosten != this.ressource.AnlagenGut.Wiederbeschaffungswert)
            {
                return true;
            }
            if (this.ressource.Schrottwert != this.ressource.AnlagenGut.Schrottwert)
            {
                return true;
            }
            if (this.ressource.NutzungsdauerKalkulatorisch != this.ressource.AnlagenGut.NutzungsdauerKalkulatorisch)
            {
                return true;
            }
            // The interest rate is compared with AbuParameter, not with the AnlagenGut, matching
            // the source the Zinssatz property switches to.
            if (this.ressource.Zinssatz != AbuParameter.GetAbuParameter().KalkulatorischerZinssatz)
            {
                return true;
            }
            if (this.ressource.Anschaffungskosten != this.ressource.AnlagenGut.Anschaffungskosten)
            {
                return true;
            }
            if (this.ressource.Anschaffungsjahr != this.ressource.AnlagenGut.DateKaufdatum.Datum.Year)
            {
                return true;
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Returns false only when the run time is zero or both setup and processing hours are
        /// zero. The Abu checks further down only send messages and never change the result.
        /// </summary>
        public bool Prüfen(Form parent)
        {
            // Starts as true and is cleared only by the two checks that follow.
            bool i = true;

            // Opens the ProtokollCache bracket that EndCache closes before the return; every
            // message of this check is sent between the two.
            ProtokollCache.BeginCache(false);
            try
            {
                // An exception while reading the value is swallowed here, so this check then
                // neither fails nor reports anything.
                if (this.LaufzeitTageProJahr.Wert == 0)
                {
                    i = false;
                    VerweisManager.SendMessage(Sprachtools.Translate("Bitte geben Sie die Laufzeit ein. (Faktura / Laufzeit und Flächenbedarf / Ø Laufzeit)"));
                }
            } catch (Exception exc)
            { }
            try
            {
                // Fails only when both are zero; one of the two is enough. This matches
                // GetNutzungszeit, which throws only when the sum is zero.
                if (this.RüststundenProTag.Wert == 0 && this.BearbeitungsstundenProTag.Wert == 0)
                {
                    i = false;
                    VerweisManager.SendMessage(Sprachtools.Translate("Bitte geben Sie die Rüst- oder Bearbeitungszeit ein. (Faktura / Laufzeit und Flächenbedarf)"));
                }
            }
            catch (Exception exc) { }

            // Wenn alles das erfasst wird, wenn Abu vorhanden
			if (i && CallaTia.Lizenzen.GetLicenseCount(CallaTia.Basis.LizenzTyp.PPS_Abu_Base) > 0)
			{
				// Runs only when both basic checks passed and an Abu base licence exists. Without
				// an AnlagenGut, a header is sent and each block below lists only a bare field
				// name. With one, each block asks for the missing value in the AnlagenGut.
				if (this.ressource.AnlagenGut == null)
				{
                    VerweisManager.SendMessage("");
                    VerweisManager.SendMessage(Sprachtools.Translate("Sie haben kein Anlagengut zugeordnet. Bitte geben Sie die folgende Werte in der Kartei \"Fixe Kosten\" in der Ressourcenkostensatzrechnung ein:"));
                    VerweisManager.SendMessage("");
				}
                try
                {
                    // Because of the null test, the field name is listed whenever no AnlagenGut
                    // exists, even if the resource has a nonzero value. Example: switch off, no
                    // AnlagenGut, resource replacement cost 50000 still lists
                    // "Wiederbeschaffungskosten". The value is read through the switched property,
                    // so with the switch on and no AnlagenGut the read throws, and the exception
                    // is swallowed before any message is sent.
                    if (this.Wiederbeschaffungskosten == 0 || this.ressource.AnlagenGut == null)
                    {
                        if (this.ressource.AnlagenGut == null)
                        {
                            VerweisManager.SendMessage(Sprachtools.Translate("Wiederbeschaffungskosten"));
                        }
                        else
                        {
                            VerweisManager.SendMessage(Sprachtools.Translate("Bitte geben Sie die Wiederbeschaffungskosten im Anlagengut ein."));
                        }
                    }
                } catch (Exception exc)
                { }
                try
                {
                    if (this.NutzungsdauerKalkulatorisch == 0 || this.ressource.AnlagenGut == null)
                    {
                        if (this.ressource.AnlagenGut == null)
                        {
                            VerweisManager.SendMessage(Sprachtools.Translate("Kalkulatorische Nutzungsdauer"));
                        }
                        else
                        {
                            VerweisManager.SendMessage(Sprachtools.Translate("Bitte geben Sie kalkulatorische Nutzungsdauer im Anlagengut ein."));
                        }
                    }
                }
                catch (Exception exc)
                { }
                try
                {
                    if (this.Anschaffungskosten == 0 || this.ressource.AnlagenGut == null)
                    {
                        if (this.ressource.AnlagenGut == null)
                        {
                            VerweisManager.SendMessage(Sprachtools.Translate("Anschaffungskosten"));
                        }
                        else
                        {
                            VerweisManager.SendMessage(Sprachtools.Translate("Bitte geben Sie die Anschaffungskosten im Anlagengut ein."));
                        }
                    }
                } catch (Exception exc)
                { }
                try
                {
                    // With an AnlagenGut, the message asks for the purchase date, because the
                    // Anschaffungsjahr property takes its year from that date.
                    if (this.Anschaffungsjahr == 0 || this.ressource.AnlagenGut == null)
                    {
                        if (this.ressource.AnlagenGut == null)
                        {
                            VerweisManager.SendMessage(Sprachtools.Translate("Anschaffungsjahr"));
                        }
                        else
                        {
                            VerweisManager.SendMessage(Sprachtools.Translate("Bitte geben Sie das Kaufdatum im Anlagengut ein."));
                        }
                    }
                }
                catch (Exception exc)
                { }
                try
                {
                    if (this.NutzungsdauerBilanziell == 0 || this.ressource.AnlagenGut == null)
                    {
                        if (this.ressource.AnlagenGut == null)
                        {
                            VerweisManager.SendMessage(Sprachtools.Translate("Bilanzielle Nutzungsdauer"));
                        }
                        else
                        {
                            VerweisManager.SendMessage(Sprachtools.Translate("Bitte geben Sie die bilanzielle Nutzungsdauer im Anlagengut ein."));
                        }
                    }
                }
                catch (Exception exc)
                { }
            }
            // Closes the bracket opened at the start before the result is returned.
            ProtokollCache.EndCache(true, null);

            // True lets the calculation proceed even if Abu messages were sent above.
            return i;
        }
    }
}
