/*
 * Builds the report datasets for printing a technology (a routing of operations) and its cost
 * calculation, and opens a preview form for each. The technology path writes one header row into a
 * TechnologieDataSet and then, through a private recursive overload, a flat table of position
 * rows. Their hierarchical numbers such as "10-20-10" record how operations, resources, materials
 * and sub-assemblies nest. The calculation path calls CreateDataSet, which calculates each
 * requested quantity tier, writes one tier row per successful tier, and then fills position rows
 * through the recursive KalkulationDrucken overload, linked to the tier by its ID. Which rows and
 * texts appear is controlled by bit flags in tech.Druckoptionen and kalk.DruckFlags. Both preview
 * methods attach a mail message whose subject and attachment name are built from the record
 * numbers.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using PPS.Enumerations;
using PPS.Planung.Arbeitsgänge;
using PPS.Planung.Technologien.PositionenUndCollections;
using PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung;
using PPS.Planung.Technologien.Kalkulation;
using PPS.Planung.Technologien.Kalkulation.Datenklassen;
using PPS.Planung.Technologien.Druckoptionen;
using PPS.PPSUtils;

using FormularModul;

using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.SpecialControls;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.SmtpMail;
using WindowsControlLibrary.Mandanten;
using WindowsControlLibrary.Benutzerverwaltung;
using PPS.Einrichtung;
using WindowsControlLibrary.Misc;
using Daten;

using MapiSupport.SmtpMail;
using WindowsControlLibrary.Base;
using WindowsControlLibrary;
using WindowsControlLibrary.Interfaces;
using ZephirEinrichtung = WindowsControlLibrary.ZephirEinrichtung;

namespace PPS.Planung.Technologien
{
    /// <summary>
    /// Holds only static print helpers. Instances carry no state, and every method works on the
    /// dataset it creates or is handed.
    /// </summary>
    public class TechnologieDruck
    {

        public TechnologieDruck()
        {
        }
        /// <summary>
        /// Druck-Vorschau der Technologie
        /// </summary>
        public static PreviewForm TechDrucken(Technologie tech)
        {
            // A new dataset is built per call. The header table receives exactly one row here, and
            // the position table is filled by the private overload.
            TechnologieDataSet techDS = new TechnologieDataSet();
            // The row is created detached and is only added to the table after all header fields
            // are set.
            TechnologieDataSet.TechnologieRow baseRow = techDS.Technologie.NewTechnologieRow();

            // Only the date is guarded. The next lines still read tech and BasisArtikel directly,
            // so both must be non-null.
            if ((tech != null) && (tech.BasisArtikel != null) && (tech.BasisArtikel.VersionVon != null))
            {
                // Only the date part of the base article's version start is copied into the header
                // row.
                baseRow.DatumVon = tech.BasisArtikel.VersionVon.Datum;
            }

            baseRow.Nummer = tech.Nummer;
            baseRow.Bezeichnung = tech.Bezeichnung;
            // The drawing number comes from the base article, not from the technology itself.
            baseRow.ZeichNummer = tech.BasisArtikel.Zeichnungsnummer;

            #region Neue Druckart (PPSTechDrafNeu)
            // Validity start and end are optional. When either is null, the matching column is
            // simply not assigned.
            if (tech.GültigAb != null)
                baseRow.GültigVon = tech.GültigAb.Datum;
            if (tech.GültigBis != null)
                baseRow.GültigBis = tech.GültigBis.Datum;

            // The editor must be set, because its full name is read without a null check.
            baseRow.Bearbeiter = tech.Bearbeiter.VollName;
            // The format string is "n" followed by the configured number of decimal places for
            // quantities. For example, a setting of 2 gives "n2", so the lot size is printed with
            // two decimals and group separators of the current culture.
            baseRow.Losgröße = tech.Losgröße.ToString("n" + ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().MengenAngabenNKS_PPS.ToString());
            baseRow.Version = tech.Version;
            #endregion
            // Takes the first text in the tenant's language. Empty RTF is stored as an empty
            // string. A text in another language leaves Kurztext unset.
            if ((tech.Druckoptionen & (int)TechPrintOptions.TechKurzText) != 0 && tech.KurzBeschreibung.Texte.Count > 0)
            {
                // The loop stops at the first text whose language matches the current tenant, so
                // later texts in the same language are ignored.
                foreach (SprachText text in tech.KurzBeschreibung.Texte)
                {
                    if (text.SprachID == Mandant.Current.SprachID)
                    {
                        // The RTF is converted to plain text only to test whether it has visible
                        // content. The converted text itself is not stored.
                        if (RichTextConverter.ConvertRtfToText(text.Rtf) == "")
                        {
                            baseRow.Kurztext = "";
                            break;
                        }
                        else
                        {
                            // The original RTF is stored, with its formatting kept.
                            baseRow.Kurztext = text.Rtf;
                            break;
                        }
                    }
                }
            }
            // Same selection as for the short text: the tenant's language, the first match, and an
            // empty string for RTF without visible text.
            if ((tech.Druckoptionen & (int)TechPrintOptions.TechLangText) != 0 && tech.LangBeschreibung.Texte.Count > 0)
            {
                foreach (SprachText text in tech.LangBeschreibung.Texte)
                {
                    if (text.SprachID == Mandant.Current.SprachID)
                    {
                        if (RichTextConverter.ConvertRtfToText(text.Rtf) == "")
                        {
                            baseRow.Langtext = "";
                            break;
                        }
                        else
                        {
                            baseRow.Langtext = text.Rtf;
                            break;
                        }
                    }
                }
            }
            // The header row is added before any position rows, so header data is in place when
            // the positions follow.
            techDS.Technologie.AddTechnologieRow(baseRow);
            // Position rows are added only after the header row, so the report's routing table
            // follows the header.
            if ((tech.Druckoptionen & (int)TechPrintOptions.TechPosition) != 0)
                TechDrucken(tech, "", techDS);

            try
            {
                // The filled dataset is handed to the preview form together with the user, module
                // and form mask identifiers for the technology report.
                PreviewForm prevForm = new PreviewForm(User.Current, ModulNummer.PPSModul, Formularmasken.Maske.Schnelldruck, Formularmasken.SubMaske.PPSTechDrafNeu, 0, true, null, -1, techDS, 0, false, true);
                // In quick print mode no preview is returned and no mail is prepared.
                if (!prevForm.Schnelldruck)
                {
                    // The mail is attached to the preview form so it can be sent from there. Its
                    // subject is the translated prefix followed by the technology number.
                    MapiSupport.SmtpMail.ZephirMailMessage message = new MapiSupport.SmtpMail.ZephirMailMessage();
                    message.Betreff = Sprachtools.Translate("Technologie ") + tech.Nummer;
                    Dictionary<string, IEcoDmsDokument> dic = new Dictionary<string, IEcoDmsDokument>();
                    // One attachment is named by key with no document behind it. For technology
                    // number 4711, the key is the translated word plus "_4711".
                    dic.Add(Sprachtools.Translate("Technologie") + "_" + tech.Nummer, null);
                    message.Anhänge.Add(new MailAttachment(dic));

                    prevForm.MailMessage = message;
                    return prevForm;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Errors while creating the preview are reported through VerweisManager as a
                // message box. The caller then gets null, the same result as in quick print mode.
                VerweisManager.SendException(ex, null, null, null, null, null, false, MessageOutput.MessageBox);
                return null;
            }
        }

        /// <summary>
        /// Appends rows for every position of tech to techDS.TechnologiePosition. Each operation
        /// row is followed directly by its resources, materials and assemblies, and each assembly
        /// row by the assembly's own routing. The result is a depth-first ordering. positionString
        /// is the prefix for this level: empty at the top and ending in "-" below.
        /// </summary>
        private static void TechDrucken(Technologie tech, string positionString, TechnologieDataSet techDS)
        {
            // The counter is local to each call, so every nesting level starts again at 10.
            int posCount = 0;
            foreach (TechnologiePosition pos in tech.Positioncollection)
            {
                #region Technologieposition
                TechnologieDataSet.TechnologiePositionRow posRow = techDS.TechnologiePosition.NewTechnologiePositionRow();
                // Positions count in steps of 10 with the caller's prefix. Top-level operations
                // are "10", "20"; nested ones are for example "10-30-10".
                posRow.PositionsNummer = positionString + (++posCount * 10).ToString();
                // Operation rows carry the operation type label. Child rows use the label of their
                // own kind.
                posRow.Typ = FapTyp.Arbeitsgang.Bezeichnung;
                posRow.Nummer = pos.Arbeitsgang.Nummer;
                posRow.Bezeichnung = pos.Arbeitsgang.Bezeichnung;
                // The description is whatever the position's ToString produces.
                posRow.Beschreibung = pos.ToString();

                #region KurzText
                // The position short text is written only when its print flag is set. Otherwise
                // the column stays unassigned.
                if ((tech.Druckoptionen & (int)TechPrintOptions.TechPositionKurzText) != 0)
                {
                    // RTF whose plain text is empty is stored as an empty string, so the report
                    // shows nothing instead of empty formatting.
                    if (RichTextConverter.ConvertRtfToText(pos.BeschreibungRTF) == "")
                        posRow.Kurztext = "";
                    else
                        posRow.Kurztext = pos.BeschreibungRTF;
                }
                #endregion

                #region LangText
                if ((tech.Druckoptionen & (int)TechPrintOptions.TechPositionLangText) != 0)
                {
                    // Same empty-content rule as the short text, applied to the position's long
                    // text.
                    if (RichTextConverter.ConvertRtfToText(pos.Langtext) == "")
                        posRow.Langtext = "";
                    else
                        posRow.Langtext = pos.Langtext;
                }
                #endregion
                // The operation row is added before its children, which keeps the table in
                // depth-first order.
                techDS.TechnologiePosition.AddTechnologiePositionRow(posRow);
                #endregion

                // One counter serves resources, materials and assemblies. Together they are
                // numbered "-10", "-20", … under the operation, in that order.
                int childCount = 0;
                #region Ressourcen
                // Resource rows are printed only with the Res flag.
                if ((tech.Druckoptionen & (int)TechPrintOptions.Res) != 0)
                {
                    // Resources are taken from the operation's in-house part (Eigenleistung).
                    foreach (EigenleistungRessourcen ress in pos.Arbeitsgang.Eigenleistung.Ressourcen)
                    {
                        TechnologieDataSet.TechnologiePositionRow ressRow = techDS.TechnologiePosition.NewTechnologiePositionRow();

                        // For operation "20", the first resource becomes "20-10" and the second
                        // "20-20".
                        ressRow.PositionsNummer = posRow.PositionsNummer + "-" + (++childCount * 10).ToString();
                        ressRow.Typ = ress.Ressource.FapTyp.Bezeichnung;
                        ressRow.Nummer = ress.Ressource.Nummer;
                        ressRow.Bezeichnung = ress.Ressource.Bezeichnung;
                        ressRow.Beschreibung = ress.ToString();
                        // The resource remark is passed through ConvertToRtfIfNot before storing.
                        // The operation texts above are instead stored as they are or blanked.
                        if ((tech.Druckoptionen & (int)TechPrintOptions.ResBem) != 0)
                            ressRow.Kurztext = RichTextConverter.ConvertToRtfIfNot(ress.KurzText);

                        techDS.TechnologiePosition.AddTechnologiePositionRow(ressRow);
                    }
                }
                #endregion

                #region Material
                // Material rows are printed only with the MatPos flag.
                if ((tech.Druckoptionen & (int)TechPrintOptions.MatPos) != 0)
                {
                    foreach (MaterialPosition mat in pos.MaterialCollection)
                    {
                        TechnologieDataSet.TechnologiePositionRow matRow = techDS.TechnologiePosition.NewTechnologiePositionRow();

                        // The numbering continues after the resources. With two resources under
                        // "20", the first material becomes "20-30".
                        matRow.PositionsNummer = posRow.PositionsNummer + "-" + (++childCount * 10).ToString();
                        // Material rows use the material type label, not a type read from the
                        // material position.
                        matRow.Typ = FapTyp.Material.Bezeichnung;
                        matRow.Nummer = mat.Nummer;
                        matRow.Bezeichnung = mat.Bezeichnung;
                        matRow.Beschreibung = mat.ToString();
                        // The material remark is printed only with the MatPosBem flag.
                        if ((tech.Druckoptionen & (int)TechPrintOptions.MatPosBem) != 0)
                            matRow.Kurztext = RichTextConverter.ConvertToRtfIfNot(mat.Bemerkung);

                        techDS.TechnologiePosition.AddTechnologiePositionRow(matRow);
                    }
                }
                #endregion

                #region Baugruppe
                // Assembly rows are printed only with the BgPos flag. Without it, the assemblies'
                // own routings are not printed either, because the recursion happens inside this
                // block.
                if ((tech.Druckoptionen & (int)TechPrintOptions.BgPos) != 0)
                {
                    foreach (BaugruppenPosition bgp in pos.BaugruppenCollection)
                    {
                        TechnologieDataSet.TechnologiePositionRow bgRow = techDS.TechnologiePosition.NewTechnologiePositionRow();

                        bgRow.PositionsNummer = posRow.PositionsNummer + "-" + (++childCount * 10).ToString();
                        // An assembly is labelled with the technology type, since its content is
                        // itself a technology.
                        bgRow.Typ = FapTyp.Technologie.Bezeichnung;
                        bgRow.Nummer = bgp.Nummer;
                        bgRow.Bezeichnung = bgp.Bezeichnung;
                        // The assembly description comes from its ToString.
                        bgRow.Beschreibung = bgp.ToString();
                        if ((tech.Druckoptionen & (int)TechPrintOptions.BgPosBem) != 0)
                            bgRow.Kurztext = RichTextConverter.ConvertToRtfIfNot(bgp.Bemerkung);

                        // The assembly row is added before the recursive call, so its nested
                        // operations follow it directly in the table.
                        techDS.TechnologiePosition.AddTechnologiePositionRow(bgRow);
                        // Prints the sub-assembly's own routing under this assembly row, using the
                        // assembly's position plus "-" as prefix. Nesting depth follows the
                        // assembly structure.
                        TechDrucken(bgp.Technologie, bgRow.PositionsNummer + "-", techDS);
                    }
                }
                #endregion
            }
        }
        /// <summary>
        /// Collects, recursively through sub-assemblies, the operations that can be done in-house
        /// but are blocked from calculation. Results are appended to the caller's list, so
        /// duplicates can appear when an assembly occurs several times.
        /// </summary>
        public static void NichtKalkuliert(Technologie aktTechnologie,ArrayList positionen)
        {
            // Only positions of the given technology and, through recursion, of its assemblies are
            // visited. Nothing is removed from or cleared in the list.
            foreach(TechnologiePosition pos in aktTechnologie.Positioncollection)
            {
                // An operation is collected only when it can be done in-house and also carries the
                // calculation block.
                if(pos.Arbeitsgang.CanEigen && pos.Kalkulationssperre)
                    positionen.Add(pos.Arbeitsgang);
                // Each assembly's technology is searched with the same list, so results from all
                // levels end up in one flat list.
                foreach(BaugruppenPosition bgp in pos.BaugruppenCollection)
                    NichtKalkuliert(bgp.Technologie,positionen);
            }
        }
        /// <summary>
        /// Builds one tier row per quantity tier that calculates successfully. Tiers where
        /// KalkulierenOptional returns false are left out of the report entirely.
        /// </summary>
        public static KalkulationDataSet CreateDataSet(Technologie technologie, Kalkulation.Kalkulation kalk, ArrayList kms2Print)
        {
            // A new calculation dataset is built on every call and returned to the caller.
            KalkulationDataSet kalkDS = new KalkulationDataSet();

            #region NichtKalkulierteArbeitsgänge
            // The count of blocked operations is stored on every tier row as NichtKalkuliert.
            int nichtKalk = 0;
            // Only the top-level calculation bases of kalk are scanned here. Blocked operations
            // inside sub-assemblies are neither listed nor counted.
            foreach (KalkAGGrundlagen ag in kalk.KalkulationsGrundlagen)
            {
                if (ag.Kalkulationssperre)
                {
                    KalkulationDataSet.NichtKalkPositionenRow agRow = kalkDS.NichtKalkPositionen.NewNichtKalkPositionenRow();
                    agRow.ArbeitsgangNummer = ag.Nummer;
                    agRow.Bezeichnung = ag.Bezeichnung;
                    kalkDS.NichtKalkPositionen.AddNichtKalkPositionenRow(agRow);
                    // Each blocked operation gets one row in NichtKalkPositionen and adds one to
                    // the count.
                    nichtKalk++;
                }
            }
            #endregion
            // One matrix is shared by all tiers of this calculation.
            KalkulationMatrix koppelMatrix = new KalkulationMatrix(kalk);
            // Each entry of kms2Print is cast to KalkMengenStaffel by the foreach, so an entry of
            // another type throws an InvalidCastException.
            foreach (KalkMengenStaffel kms in kms2Print)
            {
                // The tier's cost and time properties are read only after this call has returned
                // true. A tier that fails produces no tier row and no position rows.
                if (Kalkulator.KalkulierenOptional(kms, kalk, false,koppelMatrix,null,true))
                {
                    #region Kalkstaffel
                    KalkulationDataSet.KalkulationsStaffelRow kalkStRow = kalkDS.KalkulationsStaffel.NewKalkulationsStaffelRow();

                    #region ID
                    // The tier ID links this row to its position rows through KalkStaffelID.
                    kalkStRow.ID = kms.ID;
                    #endregion
                    #region MengeWert
                    // The tier's starting quantity is stored as a value and a unit label in
                    // separate columns.
                    kalkStRow.MengeWert = kms.MengeAb.Wert;
                    #endregion
                    #region MengeEinheit
                    kalkStRow.MengeEinheit = kms.MengeAb.AktEinheit.Bezeichnung;
                    #endregion
                    #region KostenGesamtOhneZuschlag
                    // Cost totals are copied both without and with surcharges.
                    kalkStRow.KostenGesamtOhneZuschlag = kms.Selbstkosten;
                    #endregion
                    #region KostenGesamtMitZuschlag
                    kalkStRow.KostenGesamtMitZuschlag = kms.SelbstkostenMitZuschlag;
                    #endregion
                    #region Durchlaufzeit
                    // The total lead time is formatted as text using the largest time unit from
                    // the PPS settings.
                    kalkStRow.GesamtDurchlaufzeit = WertEinheit.Time2String(kms.GesamtDurchlaufzeit, PPSEinrichtung.GetEinrichtung().MaxZeitEinheit);
                    #endregion
                    #region Kurztext
                    // The short text comes from the technology parameter's default text, not from
                    // AktuelleTechnologie, and only when the print flag is set. Otherwise it is an
                    // empty string.
                    if ((kalk.DruckFlags & (int)KalkPrintOptions.TechnologieKurztext) != 0)
                        kalkStRow.Kurztext = technologie.KurzBeschreibung.DefaultText;
                    else
                        kalkStRow.Kurztext = "";
                    #endregion
                    #region Ausschussgenauigkeit
                    // This states whether scrap is subtracted from the production quantity or
                    // added to the good quantity, as a translated label.
                    if (kalk.AusschussNachProduktionsmenge)
                        kalkStRow.AusschussGenauigkeit = Sprachtools.Translate("abzügl. von Produktionsmenge");
                    else
                        kalkStRow.AusschussGenauigkeit = Sprachtools.Translate("zuzügl. zu Gutmenge");
                    #endregion
                    #region Strategie
                    // The calculation schema is mapped to a translated label. Any value not listed
                    // here prints as "Unbekannt".
                    if (kalk.GetPPSKalkulationsSchema() == PPSEinrichtungKalkSchema.BilligsterAnbieter)
                        kalkStRow.Strategie = Sprachtools.Translate("Günstigster Anbieter");
                    else if (kalk.GetPPSKalkulationsSchema() == PPSEinrichtungKalkSchema.FesterAnbieter)
                        kalkStRow.Strategie = Sprachtools.Translate("Frei gewählter Anbieter");
                    else if (kalk.GetPPSKalkulationsSchema() == PPSEinrichtungKalkSchema.Lagerdurchschnitt)
                        kalkStRow.Strategie = Sprachtools.Translate("Lagerdurchschnitt");
                    else if (kalk.GetPPSKalkulationsSchema() == PPSEinrichtungKalkSchema.Hauptlieferant)
                        kalkStRow.Strategie = Sprachtools.Translate("Immer Hauptlieferant");
                    else if (kalk.GetPPSKalkulationsSchema() == PPSEinrichtungKalkSchema.MinimaleLieferzeit)
                        kalkStRow.Strategie = Sprachtools.Translate("Minimale Lieferzeit");
                    else if (kalk.GetPPSKalkulationsSchema() == PPSEinrichtungKalkSchema.EKPDurchschnitt)
                        kalkStRow.Strategie = Sprachtools.Translate("EKP Durchschnitt");
                    else if (kalk.GetPPSKalkulationsSchema() == PPSEinrichtungKalkSchema.EKPManuell)
                        kalkStRow.Strategie = Sprachtools.Translate("EKP manuell");
                    else if (kalk.GetPPSKalkulationsSchema() == PPSEinrichtungKalkSchema.EKP)
                        kalkStRow.Strategie = Sprachtools.Translate("EKP aus Artikelstamm");
                    else 
                        kalkStRow.Strategie = Sprachtools.Translate("Unbekannt");
                    #endregion
                    #region KostenFL(MitZuschlag)
                    // The external-service costs are copied both without and with surcharges.
                    kalkStRow.KostenFLOhneZuschlag = kms.GesamtKostenFremdleistung;
                    kalkStRow.KostenFLMitZuschlag = kms.GesamtKostenFremdleistungMitZuschlag;
                    #endregion
                    #region KostenMasch(MitZuschlag)
                    // The machine costs are copied both without and with surcharges.
                    kalkStRow.KostenMaschOhneZuschlag = kms.GesamtKostenMaschine;
                    kalkStRow.KostenMaschMitZuschlag = kms.GesamtKostenMaschineMitZuschlag;
                    #endregion
                    #region KostenLohn(MitZuschlag)
                    // The labour costs are copied both without and with surcharges.
                    kalkStRow.KostenLohnOhneZuschlag = kms.GesamtKostenLohn;
                    kalkStRow.KostenLohnMitZuschlag = kms.GesamtKostenLohnMitZuschlag;
                     #endregion
                    #region KostenMaterial(MitZuschlag)
                    // The material costs are copied both without and with surcharges.
                    kalkStRow.KostenMaterialOhneZuschlag = kms.GesamtKostenMaterial;
                    kalkStRow.KostenMaterialMitZuschlag = kms.GesamtKostenMaterialMitZuschlag;
                    #endregion
                    #region Zuschläge
                    // The surcharge factors come from the calculation. They are the same on every
                    // tier row.
                    kalkStRow.ZuschlagFL = kalk.FaktorFremdleistung;
                    kalkStRow.ZuschlagMasch = kalk.FaktorRessourcen;
                    kalkStRow.ZuschlagLohn = kalk.FaktorPersonal;
                    kalkStRow.ZuschlagMaterial = kalk.FaktorMaterial;
                    #endregion

                    #region Tech
                    // The technology fields are copied only when a current technology is set, and
                    // each field only when it is non-null.
                    if (kalk.AktuelleTechnologie != null)
                    {
                        #region TechBezeichnung
                        if (kalk.AktuelleTechnologie.Bezeichnung != null)
                            kalkStRow.TechBezeichnung = kalk.AktuelleTechnologie.Bezeichnung;
                        #endregion
                        #region TechNummer
                        if (kalk.AktuelleTechnologie.Nummer != null)
                            kalkStRow.TechNummer = kalk.AktuelleTechnologie.Nummer;
                        #endregion
                        #region ZeichNummer
                        if (kalk.AktuelleTechnologie.BasisArtikel != null && kalk.AktuelleTechnologie.BasisArtikel.Zeichnungsnummer != null)
                            kalkStRow.ZeichnNummer = kalk.AktuelleTechnologie.BasisArtikel.Zeichnungsnummer;
                        #endregion
                    }
                    #endregion

                    #region KalkuliertAm
                    // The calculation date is written only when one is set.
                    if (kalk.ZuletztKalkAm != null)
                    {
                        kalkStRow.KalkuliertAm = kalk.ZuletztKalkAm.Datum;
                    }
                    #endregion
                    #region Kalkuliert DURCH
                    // The editor must be set, because its full name is read without a null check.
                    kalkStRow.KalkuliertDurch = kalk.Bearbeiter.VollName;
                    #endregion
                    // These switches record which cost kinds the calculation includes. The same
                    // switches decide which sub-positions the recursive writer prints.
                    kalkStRow.MaterialKostenberechnung = kalk.MaterialKosten;
                    kalkStRow.LohnKostenberechnung = kalk.LohnKosten;
                    kalkStRow.MaschinenKostenberechnung = kalk.MaschinenKosten;
                    kalkStRow.FremdleistungsKostenBerechnung = kalk.FremdleistungsKosten;
                    #region Kommentar
                    // The comment is taken only when a long text with at least one entry exists.
                    if ((kalk.LangText != null &&  kalk.LangText.Texte != null) && kalk.LangText.Texte.Count > 0)
                    {
                        // Takes the first text directly rather than looking one up by language.
                        SprachText text = kalk.LangText.Texte[0]; //Methode getTxt wirft bei neuer Kalkulation Exceptions... 
                        if (text != null)
                        {
                            kalkStRow.Kommentar = text.Rtf;
                        }
                    }
                    #endregion
                    // The same top-level count of blocked operations is stored on every tier row.
                    kalkStRow.NichtKalkuliert = nichtKalk;
                    // The tier row is added before its position rows.
                    kalkDS.KalkulationsStaffel.AddKalkulationsStaffelRow(kalkStRow);
                    #endregion
                    #region KalkPositionen
                    // The top-level call starts with an empty prefix. It passes the calculation's
                    // lot size and the tier's starting quantity as the reference quantities for
                    // the first level.
                    if ((kalk.DruckFlags & (int)KalkPrintOptions.TechnologiePosition) != 0)
                    {
                        KalkulationDrucken(kms, kalkDS, kalk.KalkulationsGrundlagen, kalk.Losgröße, kms.MengeAb, "", kalk);
                    }
                    else
                    {
                        // Without position printing, each tier still gets one empty position row
                        // linked by its ID, so the report has a child row per tier.
                        KalkulationDataSet.KalkPositionenRow kalkPosRow = kalkDS.KalkPositionen.NewKalkPositionenRow();
                        // This row carries only the tier link. All other columns stay unassigned.
                        kalkPosRow.KalkStaffelID = kms.ID;
                        kalkDS.KalkPositionen.AddKalkPositionenRow(kalkPosRow);
                    }
                    #endregion
                }
            }
            // If no tier calculates, the dataset holds only the rows for blocked operations.
            return kalkDS;
        }
        /// <summary>
        /// Druck-Vorschau der Kalkulation
        /// </summary>
        public static PreviewForm KalkulationDrucken(ArrayList kms2Print, Kalkulation.Kalkulation kalk)
        {
            // Assumes AktuelleTechnologie is set. Its number is also used in the subject and
            // attachment name below.
            KalkulationDataSet kalkDS = CreateDataSet(kalk.AktuelleTechnologie, kalk, kms2Print);
            
            try
            {
                // Unlike the technology print, the quick-print state is not checked here. A form
                // with a mail is returned whenever no exception occurs.
                PreviewForm prevForm = new PreviewForm(User.Current, ModulNummer.PPSModul, Formularmasken.Maske.Schnelldruck, Formularmasken.SubMaske.PPSKalkulationDraf, 0, true, null, -1, kalkDS, 0, false, true);

                MapiSupport.SmtpMail.ZephirMailMessage message = new MapiSupport.SmtpMail.ZephirMailMessage();
                // The subject is a translated template. For calculation 12 and technology 4711, it
                // reads "Kalk. 12 / Techn. 4711" before translation.
                message.Betreff = Sprachtools.Translate("Kalk. {0} / Techn. {1}", kalk.Nummer, kalk.AktuelleTechnologie.Nummer);
                Dictionary<string, IEcoDmsDokument> dic = new Dictionary<string, IEcoDmsDokument>();
                // The attachment key follows the same pattern, for example "Kalk_12_Tech_4711",
                // and has no document behind it.
                dic.Add(Sprachtools.Translate("Kalk_{0}_Tech_{1}", kalk.Nummer, kalk.AktuelleTechnologie.Nummer), null);
                message.Anhänge.Add(new MailAttachment(dic));

                prevForm.MailMessage = message;
                return prevForm;
            }
            catch (Exception ex)
            {
                // Errors are reported as a message box, and the caller receives null.
                VerweisManager.SendException(ex, null, null, null, null, null, false, MessageOutput.MessageBox);
                return null;
            }
        }
        /// <summary>
        /// Writes calculation position rows for one quantity tier. It recurses into sub-assembly
        /// operations with a hierarchical position prefix. Operations blocked from calculation are
        /// skipped.
        /// </summary>
        public static void KalkulationDrucken(KalkMengenStaffel kms, KalkulationDataSet kalkDS, ArrayList kalkAGGrundlagen, WertEinheit losgröße, WertEinheit oberMenge, string positionsNummer, Kalkulation.Kalkulation kalk)
        {
            // This numbers the operation rows of this level as 10, 20, and so on, after the
            // prefix. In-house operations and external-service operations share the sequence.
            int positionsCounter = 0;
            // The cost switches are read once per call and decide which setup, processing,
            // material and service rows appear.
            bool lohnKosten = kalk.LohnKosten;
            bool materialKosten = kalk.MaterialKosten;
            bool maschinenKosten = kalk.MaschinenKosten;
            bool fremdLeistungsKosten = kalk.FremdleistungsKosten;
            // This holds the most recent operation row and serves as the parent for child position
            // numbers. It is local to this call, so a recursive call starts again with null.
            KalkulationDataSet.KalkPositionenRow kalkPosRow = null;
            // This child counter is shared by all operations in this call. It is only reset
            // further down when sub-positions are printed.
            int childCounter = 0;
            // Uses the currency code and falls back to the short name when the code is empty.
            string wkz = Mandant.Current.Währung.WKZ != "" ? Mandant.Current.Währung.WKZ : Mandant.Current.Währung.Kurzbez;
            foreach (KalkAGGrundlagen kag in kalkAGGrundlagen)
            {
                // A blocked operation is skipped completely, including its resources, materials
                // and sub-assemblies.
                if (!kag.Kalkulationssperre)
                {
                    #region ArbeitsGang
                    // Operations with an external service get their row only in the sub-position
                    // block below. They are left out when sub-positions are not printed.
                    if (kag.KalkFremdleistung == null)
                    {
                        kalkPosRow = kalkDS.KalkPositionen.NewKalkPositionenRow();
                        // Every position row carries the tier ID so the report can group it under
                        // its tier.
                        kalkPosRow.KalkStaffelID = kms.ID;
                        kalkPosRow.Nummer = kag.Nummer;
                        kalkPosRow.Bezeichnung = kag.Bezeichnung;
                        kalkPosRow.Typ = FapTyp.Arbeitsgang.Bezeichnung;
                        #region Durchlaufzeit
                        WertEinheit durchlaufzeit;
                        // Uses machine per-piece time when it is set and otherwise labour time.
                        // Example: quantity 50, per-piece 2 min, waiting 1 min, transport 0, setup
                        // 30 min gives 50 * 3 + 30 = 180 min.
                        if (kag.TSMaschine.Wert != 0)
                            durchlaufzeit = kag.MengeAGSoll * (kag.TSMaschine + kag.Wartezeit + kag.Transportzeit) + kag.TA;
                        else
                            durchlaufzeit = kag.MengeAGSoll * (kag.TSLohn + kag.Wartezeit + kag.Transportzeit) + kag.TA;
                        // The description is the operation text followed by the translated " in "
                        // and the formatted lead time. The same time text also goes into its own
                        // column.
                        kalkPosRow.Beschreibung = kag.ToString() + Sprachtools.Translate(" in ") + WertEinheit.Time2String(durchlaufzeit, PPSEinrichtung.GetEinrichtung().MaxZeitEinheit);
                        kalkPosRow.Durchlaufzeit = WertEinheit.Time2String(durchlaufzeit, PPSEinrichtung.GetEinrichtung().MaxZeitEinheit);
                        #endregion
                        // Operation rows show the total operation cost as a sum cost.
                        kalkPosRow.Summenkosten = kag.Kosten;
                        // -1 marks the cost column as not applicable for this row. Rows carry
                        // either a single cost or a sum cost, never both.
                        kalkPosRow.Einzelkosten = -1.0M;
                        // For the third operation under prefix "10-30-", this gives "10-30-30".
                        kalkPosRow.Position = positionsNummer + (++positionsCounter * 10).ToString();
                        // The scrap rate is formatted with two decimals and a percent sign, so 3.5
                        // prints as "3.50 %" in cultures that use a dot.
                        kalkPosRow.AusschussQuote = kag.AusschussQuote.ToString("n2") + " %";
                        // The fixed scrap quantity is printed through its own ToString.
                        kalkPosRow.AusschussFix = kag.Ausschuss.ToString();
                        kalkDS.KalkPositionen.AddKalkPositionenRow(kalkPosRow);
                        // A fixed-cost row is written only when the operation has a nonzero fixed
                        // cost per run.
                        if (kag.FixeKosten != 0.0m)
                        {
                            KalkulationDataSet.KalkPositionenRow fixeKostenRow = kalkDS.KalkPositionen.NewKalkPositionenRow();
                            fixeKostenRow.KalkStaffelID = kms.ID;
                            fixeKostenRow.Typ = "fixe AG-Kosten pro Durchführung";
                            fixeKostenRow.Summenkosten = -1.0m;
                            // Fixed cost applies per run, so it is multiplied by the planned run
                            // quantity. Example: 4 runs at 12.50 gives 50.00.
                            fixeKostenRow.Einzelkosten = kag.FixeKosten * kag.MengeAGSoll;
                            // The description shows the run count, the cost per run with the
                            // configured price decimals, and the currency.
                            fixeKostenRow.Beschreibung = Sprachtools.Translate("Kosten: {0} Durchläufe * {1}  {2} / Durchlauf", kag.MengeAGSoll, kag.FixeKosten.ToString("n" + ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().EinzelpreiseNKS_PPS.ToString()), wkz);
                            // The fixed-cost row is numbered as a child of the operation row just
                            // written.
                            fixeKostenRow.Position = kalkPosRow.Position + "-" + (++childCounter * 10).ToString();
                            kalkDS.KalkPositionen.AddKalkPositionenRow(fixeKostenRow);
                        }
                    }
                    #endregion

                    #region Unterpositionen
                    // Setup, processing, material, assembly and external-service rows are printed
                    // only with the UnterPositionen flag.
                    if ((kalk.DruckFlags & (int)KalkPrintOptions.UnterPositionen) != 0)
                    {
                        // Child numbering restarts for each operation whenever sub-positions are
                        // printed. Without this, children of the second operation would continue
                        // the first operation's sequence.
                        childCounter = 0;
                        #region FremdleistungsKosten
                        // An operation with an external service gets its own operation row here,
                        // but only when external-service costs are included in the calculation.
                        if (fremdLeistungsKosten && kag.KalkFremdleistung != null)
                        {
                            kalkPosRow = kalkDS.KalkPositionen.NewKalkPositionenRow();
                            kalkPosRow.KalkStaffelID = kms.ID;
                            kalkPosRow.Nummer = kag.Nummer;
                            kalkPosRow.Bezeichnung = kag.Bezeichnung;
                            kalkPosRow.Typ = FapTyp.Arbeitsgang.Bezeichnung;
                            kalkPosRow.Beschreibung = kag.ToString();
                            kalkPosRow.Summenkosten = kag.Kosten;
                            kalkPosRow.Einzelkosten = -1.0M;
                            // This uses the same level counter as in-house operations, so both
                            // kinds are numbered in their original order.
                            kalkPosRow.Position = positionsNummer + (++positionsCounter * 10).ToString();
                            WertEinheit lieferZeit;
                            // Without a delivery time from the supplier side, a zero duration is
                            // printed instead.
                            if (kag.KalkFremdleistung.Lieferzeit != null)
                                lieferZeit = kag.KalkFremdleistung.Lieferzeit;
                            else
                                lieferZeit = new WertEinheit(0, EinheitenTabelle.GetEinheitByID(11));
                            // For external services, the printed time is the delivery time, not a
                            // lead time computed from per-piece times.
                            kalkPosRow.Beschreibung = kag.ToString() + " in " + WertEinheit.Time2String(lieferZeit, PPSEinrichtung.GetEinrichtung().MaxZeitEinheit);
                            kalkPosRow.Durchlaufzeit = WertEinheit.Time2String(lieferZeit, PPSEinrichtung.GetEinrichtung().MaxZeitEinheit);
                            kalkDS.KalkPositionen.AddKalkPositionenRow(kalkPosRow);
                            if (kag.FixeKosten != 0.0m)
                            {
                                KalkulationDataSet.KalkPositionenRow fixeKostenRow = kalkDS.KalkPositionen.NewKalkPositionenRow();
                                fixeKostenRow.KalkStaffelID = kms.ID;
                                fixeKostenRow.Typ = "fixe AG-Kosten pro Durchführung";
                                fixeKostenRow.Summenkosten = -1.0m;
                                fixeKostenRow.Einzelkosten = kag.FixeKosten * kag.MengeAGSoll;
                                fixeKostenRow.Beschreibung = Sprachtools.Translate("Kosten: {0} Durchläufe * {1}  {2} / Durchlauf", kag.MengeAGSoll, kag.FixeKosten.ToString("n" + ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().EinzelpreiseNKS_PPS.ToString()), wkz);
                                // The fixed-cost child comes first. Under operation "30", it is
                                // "30-10" and the service row is "30-20".
                                fixeKostenRow.Position = kalkPosRow.Position + "-" + (++childCounter * 10).ToString();
                                kalkDS.KalkPositionen.AddKalkPositionenRow(fixeKostenRow);
                            }
                            KalkulationDataSet.KalkPositionenRow fremdRow = kalkDS.KalkPositionen.NewKalkPositionenRow();
                            fremdRow.KalkStaffelID = kms.ID;
                            fremdRow.Nummer = kag.KalkFremdleistung.ArtikelNummer;
                            fremdRow.Bezeichnung = kag.KalkFremdleistung.ArtikelBezeichnung;
                            fremdRow.Typ = "Fremdleistung";
                            fremdRow.Summenkosten = -1.0M;
                            // The external-service cost appears as a single cost on the child row,
                            // while the operation row above carries the sum cost.
                            fremdRow.Einzelkosten = kag.KalkFremdleistung.Kosten;
                            // The service description is built from the planned operation
                            // quantity.
                            fremdRow.Beschreibung = kag.KalkFremdleistung.ToString(kag.MengeAGSoll);
                            fremdRow.Position = kalkPosRow.Position + "-" + (++childCounter * 10).ToString();
                            kalkDS.KalkPositionen.AddKalkPositionenRow(fremdRow);
                        }
                        #endregion
                        #region Kosten
                        else
                        {
                            // Resource rows are written for operations without an external
                            // service. This also covers the case where such a service exists but
                            // its costs are not included.
                            foreach (KalkResGrundlagen krg in kag.KalkRessourcen)
                            {
                                // kalkPosRow still holds the row from an earlier operation, or
                                // from an earlier call, when this operation wrote none of its own.
                                // It is null only if no operation row exists yet, and then no cost
                                // rows are added.
                                if (kalkPosRow != null)
                                {
                                    // This records whether a setup row was written for the current
                                    // resource. It controls whether the processing row gets a new
                                    // number.
                                    bool letzterHit = false;
                                    #region Rüstkosten
                                    // A setup row is written for a human resource only when labour
                                    // costs are on, and for a machine resource only when machine
                                    // costs are on.
                                    if ((lohnKosten && krg.IsRüster && krg.RessourcenTyp.IsHumanRessource) || (maschinenKosten && krg.IsRüster && !krg.RessourcenTyp.IsHumanRessource))
                                    {
                                        KalkulationDataSet.KalkPositionenRow ressRow = kalkDS.KalkPositionen.NewKalkPositionenRow();
                                        ressRow.KalkStaffelID = kms.ID;
                                        ressRow.Nummer = krg.Nummer;
                                        ressRow.Bezeichnung = krg.Bezeichnung;
                                        ressRow.Typ = krg.RessourcenTyp.ToString();
                                        // The setup description is built from the operation's
                                        // setup time (TA) and the planned quantity.
                                        ressRow.Beschreibung = krg.ToString(kag.TA, true, kag.MengeAGSoll);
                                        ressRow.Einzelkosten = krg.KostenRüsten;
                                        ressRow.Summenkosten = -1.0M;
                                        ressRow.Position = kalkPosRow.Position + "-" + (++childCounter * 10).ToString();
                                        letzterHit = true;
                                        kalkDS.KalkPositionen.AddKalkPositionenRow(ressRow);
                                    }
                                    #endregion
                                    #region Bearbeitungskosten
                                    if (lohnKosten && krg.IsBearbeiter && krg.RessourcenTyp.IsHumanRessource)
                                    {
                                        KalkulationDataSet.KalkPositionenRow ressRow = kalkDS.KalkPositionen.NewKalkPositionenRow();
                                        ressRow.KalkStaffelID = kms.ID;
                                        ressRow.Nummer = krg.Nummer;
                                        ressRow.Bezeichnung = krg.Bezeichnung;
                                        ressRow.Typ = krg.RessourcenTyp.ToString();
                                        // The labour processing description uses the labour
                                        // per-piece time.
                                        ressRow.Beschreibung = krg.ToString(kag.TSLohn, false, kag.MengeAGSoll);
                                        ressRow.Einzelkosten = krg.KostenBearbeiten;
                                        ressRow.Summenkosten = -1.0M;
                                        // A resource that is both setup and processing shares one
                                        // position number. The counter only advances here when no
                                        // setup row was written for this resource just before.
                                        // With a setup row at "10-20", the processing row is also
                                        // "10-20" rather than "10-30".
                                        if (!letzterHit)
                                            childCounter++;
                                        ressRow.Position = kalkPosRow.Position + "-" + (childCounter * 10).ToString();
                                        kalkDS.KalkPositionen.AddKalkPositionenRow(ressRow);
                                    }
                                    else if (maschinenKosten && krg.IsBearbeiter && !krg.RessourcenTyp.IsHumanRessource)
                                    {
                                        KalkulationDataSet.KalkPositionenRow ressRow = kalkDS.KalkPositionen.NewKalkPositionenRow();
                                        ressRow.KalkStaffelID = kms.ID;
                                        ressRow.Nummer = krg.Nummer;
                                        ressRow.Bezeichnung = krg.Bezeichnung;
                                        ressRow.Typ = krg.RessourcenTyp.ToString();
                                        // The machine processing description uses the machine
                                        // per-piece time instead of the labour time.
                                        ressRow.Beschreibung = krg.ToString(kag.TSMaschine, false, kag.MengeAGSoll);
                                        ressRow.Einzelkosten = krg.KostenBearbeiten;
                                        ressRow.Summenkosten = -1.0M;
                                        // Same numbering rule as for labour: setup and processing
                                        // of one machine resource share a position number.
                                        if (!letzterHit)
                                            childCounter++;
                                        ressRow.Position = kalkPosRow.Position + "-" + (childCounter * 10).ToString();
                                        kalkDS.KalkPositionen.AddKalkPositionenRow(ressRow);
                                    }
                                    #endregion
                                }
                            }
                            // Materials are listed only when material costs are included. The
                            // assembly loop below is inside this block, so assemblies and their
                            // nested operations need the same switch.
                            if (materialKosten && kalkPosRow != null)
                            {
                                foreach (KalkMatGrundlagen kmg in kag.KalkMaterialien)
                                {
                                    KalkulationDataSet.KalkPositionenRow matRow = kalkDS.KalkPositionen.NewKalkPositionenRow();
                                    matRow.KalkStaffelID = kms.ID;
                                    matRow.Nummer = kmg.Nummer;
                                    matRow.Bezeichnung = kmg.Bezeichnung;
                                    matRow.Typ = FapTyp.Material.Bezeichnung;
                                    // Material rows show their cost as a single cost.
                                    matRow.Einzelkosten = kmg.Kosten;
                                    matRow.Summenkosten = -1.0M;
                                    matRow.Position = kalkPosRow.Position + "-" + (++childCounter * 10).ToString();
                                    // The factor starts at zero in the unit of the variable
                                    // quantity.
                                    WertEinheit tempNeeded = new WertEinheit(0, kmg.MengeVar.AktEinheit);
                                    // Only variant IDs above 1 have a material factor. Otherwise
                                    // the needed factor stays zero in the material's unit.
                                    if (kmg.VariantenID > 1)
                                        tempNeeded = kmg.GetMaterialFaktorMitEinheit();

                                        #region VarMat
                                        WertEinheit tempBenötigt;
                                    // The required quantity is based on the output quantity or on
                                    // the planned operation quantity, depending on the material's
                                    // reference setting.
                                    if (kmg.MaterialBezug == MatBgBezug.BezugAufAusbringgröße)
                                        tempBenötigt = KalkulationMatrix.BerechneMaterialMenge(kag.Ausbringmenge, kmg.MengeVar, kmg.MengeFix, tempNeeded);
                                    else
                                        tempBenötigt = KalkulationMatrix.BerechneMaterialMenge(kag.MengeAGSoll, kmg.MengeVar, kmg.MengeFix, tempNeeded);
                                    if (kmg.VariantenID > 1)
                                    {
                                        // Supplier quantity and unit are loaded once and then
                                        // reused. This writes to the material basis as a side
                                        // effect of printing.
                                        if (kmg.KatalogartikelEinheit == null)
                                            kmg.SaveKatalogartikelMengeUndEinheit(kalk);
                                        // Converts the required quantity into the supplier's
                                        // catalogue quantity under its quantity tier. The
                                        // description shows both figures.
                                        decimal menge = kmg.GetKatalogartikelMengeNachMengenstaffel(tempBenötigt);
                                        // The unit was loaded by SaveKatalogartikelMengeUndEinheit
                                        // when it was still null.
                                        String einheit = kmg.KatalogartikelEinheit;
                                        // The placeholders are, in order: supplier, required
                                        // quantity, catalogue quantity, catalogue unit, purchase
                                        // price with price decimals, currency, and unit again for
                                        // the per-unit price.
                                        matRow.Beschreibung = Sprachtools.Translate("Lieferant: {0} - {1} ({2} {3} * {4} {5}/{6})", kmg.Lieferant, tempBenötigt.ToString("n" + ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().MengenAngabenNKS_PPS.ToString()), menge.ToString("n" + ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().MengenAngabenNKS_PPS.ToString()), einheit, kmg.EK.ToString("n" + ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().EinzelpreiseNKS_PPS.ToString()), wkz, einheit);
                                    }
                                    else
                                    {
                                        // Materials that are not supplier variants show only the
                                        // required quantity, the purchase price and the currency.
                                        matRow.Beschreibung = Sprachtools.Translate("Direktartikel: {0} * {1}  {2}", tempBenötigt.ToString("n" + ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().MengenAngabenNKS_PPS.ToString()), kmg.EK.ToString("n" + ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().EinzelpreiseNKS_PPS.ToString()), wkz);
                                    }
                                    #endregion
                                    kalkDS.KalkPositionen.AddKalkPositionenRow(matRow);
                                }
                                // Assemblies are numbered under the same operation row and
                                // continue the child sequence after the materials.
                                foreach (KalkBgGrundlagen bgrok in kag.KalkBaugruppen)
                                {
                                    KalkulationDataSet.KalkPositionenRow bgRow = kalkDS.KalkPositionen.NewKalkPositionenRow();
                                    bgRow.KalkStaffelID = kms.ID;
                                    bgRow.Nummer = bgrok.Nummer;
                                    bgRow.Bezeichnung = bgrok.Bezeichnung;
                                    bgRow.Typ = FapTyp.Technologie.Bezeichnung;
                                    // The first description comes from ToString with the lot size,
                                    // the reference quantity and the planned operation quantity.
                                    // It is replaced below only for variant IDs above 1 with a
                                    // matching reference kind.
                                    bgRow.Beschreibung = bgrok.ToString(losgröße, oberMenge, kag.MengeAGSoll);
                                    bgRow.Position = kalkPosRow.Position + "-" + (++childCounter * 10).ToString();
                                    // The drawing number is copied for assembly rows only.
                                    bgRow.ZeichnungsNummer = bgrok.Zeichnungsnummer;
                                    // Self-made assemblies show a sum cost. Stock withdrawals show
                                    // a single cost. Any other reference kind leaves both columns
                                    // unset.
                                    if (bgrok.Baugruppenbezugsart == BaugruppenBezugsArt.Eigenfertigung)
                                    {
                                        bgRow.Einzelkosten = -1.0m;
                                        bgRow.Summenkosten = bgrok.Kosten;
                                    }
                                    else if (bgrok.Baugruppenbezugsart == BaugruppenBezugsArt.Lagerentnahme)
                                    {
                                        bgRow.Einzelkosten = bgrok.Kosten;
                                        bgRow.Summenkosten = -1.0m;
                                    }

                                    #region Beschreibung
                                    WertEinheit menge;
                                    // The quantity uses the same reference rule as materials. No
                                    // factor is passed here.
                                    if (bgrok.BaugruppenBezug == MatBgBezug.BezugAufAusbringgröße)
                                        menge = KalkulationMatrix.BerechneMaterialMenge(kag.Ausbringmenge, bgrok.MengeVar, bgrok.MengeFix, null);
                                    else
                                        menge = KalkulationMatrix.BerechneMaterialMenge(kag.MengeAGSoll, bgrok.MengeVar, bgrok.MengeFix, null);
                                    // Variant IDs of 1 or below keep the description produced by
                                    // ToString above.
                                    if (bgrok.VariantenID > 1)
                                    {
                                        // As with materials, the supplier quantity and unit are
                                        // loaded once when still missing.
                                        if (bgrok.KatalogartikelEinheit == null)
                                            bgrok.SaveKatalogartikelMengeUndEinheit(kalk);
                                        // This converts the computed quantity into the supplier's
                                        // catalogue quantity under its quantity tier.
                                        decimal KalkMenge = bgrok.GetKatalogartikelMengeNachMengenstaffel(menge);
                                        String einheit = bgrok.KatalogartikelEinheit;
                                        if (bgrok.Baugruppenbezugsart == BaugruppenBezugsArt.Lagerentnahme)
                                        {
                                            // Stock withdrawals show the supplier, both
                                            // quantities, the unit and the price with currency per
                                            // unit.
                                            bgRow.Beschreibung = Sprachtools.Translate("Lieferant: {0}-{1} ({2} {3} * {4} {5} / {6})", bgrok.Lieferant, menge.ToString("n" + ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().MengenAngabenNKS_PPS.ToString()), KalkMenge.ToString("n" + ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().MengenAngabenNKS_PPS.ToString()), einheit, bgrok.EK.ToString("n" + ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().EinzelpreiseNKS_PPS.ToString()), wkz, einheit);
                                        }
                                        else if (bgrok.Baugruppenbezugsart == BaugruppenBezugsArt.Eigenfertigung)
                                        {
                                            // Self-made assemblies show only the computed
                                            // quantity.
                                            bgRow.Beschreibung = Sprachtools.Translate("Eigenfertigung: {0}", menge.ToString("n" + ZephirEinrichtung.ZephirEinrichtung.GetEinrichtung().MengenAngabenNKS_PPS.ToString()));

                                        }
                                    }
                                    #endregion
                                    kalkDS.KalkPositionen.AddKalkPositionenRow(bgRow);
                                    // The variable quantity for the given reference quantities
                                    // plus the fixed quantity becomes the reference quantity for
                                    // the assembly's own operations.
                                    WertEinheit VarMenge = bgrok.GetMengeVar(losgröße, oberMenge, kag.MengeAGSoll) + bgrok.MengeFix;

                                    // Recurses into the sub-assembly's own operations. The
                                    // position prefix is this row's number plus "-", so children
                                    // of "10-30" become "10-30-10", "10-30-20", and so on. The
                                    // sub-assembly's lot size and its variable quantity plus fixed
                                    // quantity are passed down as the new reference quantities for
                                    // the next level.
                                    KalkulationDrucken(kms, kalkDS, bgrok.KalkArbeitsgänge, bgrok.Losgroesse, VarMenge, bgRow.Position + "-", kalk);
                                }
                            }
                        }
                        #endregion
                    }
                    #endregion
                }
            }
            // Runs once per recursion level, including after each nested sub-assembly call.
            // Callers that rely on cached supplier data must not expect it to survive this method.
            KalkulationLieferantenCache.ClearCache();
        }
    }
}
