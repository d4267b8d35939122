/*
 * Holds the state and derived figures of one position of a production order, which may be an
 * operation, a material, a technology or the order's main position. Together with the rest of the
 * partial class it also reconciles actual against target quantities. Most flags and progress
 * values are computed on each read from the target and actual quantities, the linked article and
 * the sub-positions, so they track changes without being refreshed. The text properties fall back
 * to the order's technology for the main position, or to stored deletion data for a hidden
 * position, and write that fallback into their backing field. The material reconciliation first
 * works out a quantity, then books it in one of several ways depending on how the article is
 * stock-managed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using PPS.Fertigungsaufträge.Disposition.Programmgesteuert;
using PPS.Fertigungsaufträge.Fremdleistung;
using PPS.Fertigungsaufträge.Lagerverwaltung;
using PPS.Planung.Technologien;
using PPS.Planung.Technologien.PositionenUndCollections;
using PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung;
using WaWi.Artikel;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung;
using WaWi.Artikel.Lagerverwaltung.Lagerplanung;
using WaWi.Belege.Allgemein;
using WaWi.Belege.Base;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.SpecialControls.Einheiten;
using static WindowsControlLibrary.Globalization.Sprachtools;

namespace PPS.Fertigungsaufträge
{
   /// <summary>
   /// Zu jedem Fertigungsauftrag gehören mehrere Positionen, welche die Arbeitsgänge repräsentieren
   /// </summary>
   public partial class FertigungsauftragPosition : ILockableDatensatz, IFertigungsauftragPosition, IFertigungsauftragPositionLight, IFertigungsauftragPositionWCL
   {   
      #region Properties

      //Markierung "Archiviert" von OberPostition auf UnterPosition übertragen
      public bool IstArchiviert
      {
         get
         {
            return bArchiv;
         }
         set
         {
            // The cascade only runs when the value really changes, so setting the same value again
            // does not walk the whole sub-tree a second time.
            if (bArchiv != value)
            {
               bArchiv = value;

               // Visible and hidden sub-positions are both updated, and each of them passes the
               // flag on to its own children through this same setter.
               foreach (FertigungsauftragPosition fertigungsauftragPosition in UnterPositionen)
               {
                  fertigungsauftragPosition.IstArchiviert = value;
               }

               foreach (FertigungsauftragPosition fertigungsauftragPosition in VerdeckteUnterPositionen)
               {
                  fertigungsauftragPosition.IstArchiviert = value;
               }
            }
         }
      }

      /// <summary>
      /// A missing material assignment counts as not customer-supplied rather than raising an
      /// error.
      /// </summary>
      public bool IsKundenbeistellung => TechPosMatzuordnung != null && TechPosMatzuordnung.IsKundenbeistellung;

      public bool IstEigenfertigung => SollMengeEF.Wert != 0;
   
      public bool IstFremdfertigung => SollMengeFF.Wert != 0;

      /// <summary>
      /// Only the position whose ID equals the ID of the order's main position counts as the main
      /// position; this needs Auftrag and its HauptPosition to be set.
      /// </summary>
      public bool IstHauptPosition => ID == Auftrag.HauptPosition.ID;

      public bool IstLagerentnahme
      {
         get
         {
            // An article with VariantenID of 1 or less is never treated as a stock withdrawal,
            // whatever SollMengeLager holds.
            if (WaWiArtikel != null && WaWiArtikel.VariantenID <= 1)
            {
               return false;
            }
            return (SollMengeLager.Wert != 0);
         }
      }

      public bool IstChargennummerpflichtig =>
         WaWiArtikel != null && WaWiArtikel.BasisArtikel.ChargenNrVerw == ChargenNrVerw.LagerPlusVerkauf;
   
      public bool IstSeriennummerpflichtig =>
         WaWiArtikel?.BasisArtikel.SerienNrVerw == SerienNrVerw.LagerPlusVerkauf;

      public bool IstZeichnungsnummerpflichtig =>
         WaWiArtikel?.BasisArtikel.ZeichnungsNrVerw == ZeichnungsNrVerw.LagerPlusVerkauf;

      public bool Modified { get; set; }

      /// <summary>
      /// True when the in-house target quantity is larger than the total target, for example 120 to
      /// be made against a total of 100.
      /// </summary>
      public bool Zusatzproduktion => SollMengeEF > SollGesamtmenge;

      internal decimal KostenCacheEKP { get; set; }

      public decimal BestelltOhneGutschrift
      {
            get
            {
                // Starts from the ordered quantity and subtracts what has already been received
                // against the outsourcing orders.
                decimal bestelltGutschriftenEntgegengerechnet = 0;

                if (IstFremdfertigung && fremdleistungen.Count > 0)
                {
                    foreach (PPS.Fertigungsaufträge.Fremdleistung.Fremdleistung fl in fremdleistungen)
                    {
                        if (fl.BestellArtikelPosition != null)
                        {
                            // Each goods-receipt follow-up position of an outsourcing order line
                            // is converted to the PPS unit with its purchase-to-PPS factor before
                            // it is subtracted. Example: 100 ordered and receipts of 30 and 20
                            // give 50.
                            foreach (FolgeArtikelPosition fap in BelegSuche.FolgeBelegPositionenFinden(fl.BestellArtikelPosition.ID, BelegTyp.Wareneingang))
                            {
                                bestelltGutschriftenEntgegengerechnet += fap.Menge * fap.GetFaktorEkZuPPS();
                            }
                        }
                    }
                }
                return BestellteMenge.Wert - bestelltGutschriftenEntgegengerechnet;
            }
        }
   
      public decimal FixeKosten { get; set; } = 0;

      public decimal FortschrittAnarbeitung
      {
         get
         {
            // Only the main position reports a preparation progress; any other position returns 0.
            if (IstHauptPosition)
            {
               decimal erledigt = 0;//erreichte Gutmenge der Agänge
               decimal gesamt = 0;  //Sollmenge für alle Agänge
               List<FapTyp> typen = new() { FapTyp.Arbeitsgang };

               foreach (FertigungsauftragPosition fertigungsauftragPosition in GetPositionen(typen))
               {
                  // Operations with a target of 0 are skipped, so they add neither to the done
                  // quantity nor to the total.
                  if (fertigungsauftragPosition.SollGesamtmenge.Wert != 0)//Falls Überschneidung zwischen den FAP-Typen
                  {
                     erledigt += fertigungsauftragPosition.IstMenge.Wert;
                     gesamt += fertigungsauftragPosition.SollGesamtmenge.Wert;
                  }
               }

               if (gesamt != 0)
               {
                  // The ratio is capped at 1 before scaling to percent. Example: 30 done of 40
                  // gives 75; 50 done of 40 gives 100.
                  return Math.Min(erledigt / gesamt, 1.0M) * 100.0M;
               }
            }
            return 0;
         }
      }

      public decimal FortschrittStatus
      {
         get
         {
            // A missing target gives 0 percent, while a target of zero counts as fully done at 100
            // percent.
            if (SollGesamtmenge == null)
            {
               return 0;
            }
            if (SollGesamtmenge.Wert == 0)
            {
               return 100;
            }
            // The main position's progress is the average of its operations' progress, each
            // weighted by its target time in the unit with ID 11.
            if (IstHauptPosition)
            {
               WertEinheit sollZeitGesamt = new(EinheitenTabelle.GetEinheitByID(11));
               WertEinheit erreichteSollZeitGesamt = new(EinheitenTabelle.GetEinheitByID(11));

               foreach (FertigungsauftragPosition fertigungsauftragPosition in UnterPositionen.Where(w => w.Typ == FapTyp.Arbeitsgang))
               {
                  // The larger of the two target times weighs the operation; operations whose
                  // weight is not above zero are left out.
                  WertEinheit sollZeitAg = fertigungsauftragPosition.SollzeitTWP > fertigungsauftragPosition.SollzeitTMP ? fertigungsauftragPosition.SollzeitTWP : fertigungsauftragPosition.SollzeitTMP;

                  if (sollZeitAg.Wert > 0)
                  {
                     sollZeitAg.ConvertTo(EinheitenTabelle.GetEinheitByID(11));
                     sollZeitGesamt += sollZeitAg;
                     // Each operation's percentage is multiplied by its weight, so dividing by the
                     // summed weights gives a weighted average. Example: 2 h at 50 and 6 h at 100
                     // give (100 + 600) / 8 = 87.5.
                     erreichteSollZeitGesamt += sollZeitAg * fertigungsauftragPosition.FortschrittStatus;
                  }
               }

               if (sollZeitGesamt.Wert == 0)
               {
                  // Es gibt gar keine Sollzeiten. Dann zählen wir die, von denen es mehr gibt
                  foreach (FertigungsauftragPosition fertigungsauftragPosition in UnterPositionen.Where(w => w.Typ == FapTyp.Arbeitsgang))
                  {
                     // Without any target times, the planned operation runs serve as weights,
                     // applied in the same way.
                     sollZeitGesamt.Wert += fertigungsauftragPosition.SollAgDurchläufe;
                     erreichteSollZeitGesamt.Wert += fertigungsauftragPosition.SollAgDurchläufe * fertigungsauftragPosition.FortschrittStatus;
                  }
               }

               if (sollZeitGesamt.Wert == 0)
               {
                  // When there are neither target times nor runs, the main position reports 100,
                  // the same value as for a target of zero above.
                  return 100;  // Wir passen die zurückgegebene Zahl auch hier an, Rev.Nr. 129987
               }
               return erreichteSollZeitGesamt.Wert / sollZeitGesamt.Wert;
            }
            // Any other position reports good quantity against total target in percent, clamped to
            // 0 to 100; 120 good of 100 gives 100.
            return Math.Max(Math.Min((IstGutmenge / SollGesamtmenge).Wert * 100, 100), 0);
         }
      }

      public decimal IstKosten { get; set; }= 0;

      public decimal SollAgDurchläufe { get; set; }

      public decimal SollAgDurchläufeNurVariabel { get; set; }

      public decimal SollKosten { get; set; } = 0;

      public int AuftragID { get; set; }

      public int AusschussgrundID { get; set; }

      public int FremdleistungID { set => fremdleistungID = value; }

      public int ID { get; set; }
      /// <summary>
      /// The explicit interface member returns the same ID as the public property.
      /// </summary>
      int IDatabaseRow.ID => ID;

      public int KomponentenID
      {
         get => komponentenID;
         set
         {
            // Setting the same component again does nothing; a different component clears
            // StammtechnologieID, so a link to the base technology does not outlive the component
            // it belonged to.
            if (value == komponentenID)
            {
               return;
            }
            komponentenID = value;
            StammtechnologieID = 0;
         }
      }

      public int LieferantenID { get; set; }

      public int OberPositionID { get; set; }

      //für "passende" Synchronisierung mit den Eigenschaften im Technologiebaum
      internal int StammtechnologieID { get; set; }

      internal int SynchronisierenMitTechPos { get; set; }

      public int TechPosID { get; set; }

      public int TechPosMatZuordnungID { get; set; }

      public string Bemerkungen { get; set; }

      public string Bezeichnung
      {
         get
         {
            // A hidden position always shows the name from its deletion data, and that value is
            // also stored in the backing field.
            if (IsHidden)
            {
               bezeichnung = GelöschteFAPDaten.Bezeichnung1;
            }
            // The main position without its own name takes the technology's name once and keeps it
            // in the field for later reads.
            if (bezeichnung == null && IstHauptPosition)
            {
               bezeichnung = Auftrag.Technologie.Bezeichnung;
            }
            return bezeichnung;
         }
         set
         {
            // On a hidden position the assigned value is ignored and the deletion data is kept
            // instead.
            bezeichnung = IsHidden ? GelöschteFAPDaten.Bezeichnung1 : value;
         }
      }

      public string Bezeichnung2
      {
         get
         {
            // Any exception while resolving the fallback leaves the stored value as it is, so the
            // getter never throws and returns an empty string when nothing is known.
            try
            {
               if (IsHidden)
               {
                  bezeichnung2 = GelöschteFAPDaten.Bezeichnung2;
               }
               // The main position falls back to the description of the technology's default
               // variant; technology and material positions fall back to the article's
               // description.
               if (bezeichnung2 == null && IstHauptPosition)
               {
                  bezeichnung2 = Auftrag.Technologie.BasisArtikel.DefaultVariante.Beschreibung;
               }
               else if (WaWiArtikel != null && bezeichnung2 == null && (Typ == FapTyp.Technologie || Typ == FapTyp.Material))
               {
                  bezeichnung2 = WaWiArtikel.Beschreibung;
               }
            }
            catch { }
            return bezeichnung2 ?? "";
         }
         set
         {
            bezeichnung2 = IsHidden ? GelöschteFAPDaten.Bezeichnung1 : value;
         }
      }

      public string KomponentenNummer
      {
         get
         {
            if (IsHidden)
            {
               komponentenNummer = GelöschteFAPDaten.Nummer;
            }
            // As with the name, the main position without its own number borrows the technology
            // number and stores it in the field.
            if (komponentenNummer == null && IstHauptPosition)
            {
               komponentenNummer = Auftrag.Technologie.Nummer;//just for Displaypurpose
            }
            return komponentenNummer;
         }
         set
         {
            komponentenNummer = IsHidden ? GelöschteFAPDaten.Nummer : value;
         }
      }

      public string Lagernummer => Lagerplatz != null ? Lagerplatz.FullNumber : "";

      public string Lagerbezeichnung => Lagerplatz != null ? Lagerplatz.FullName : "";

      public string Lieferant { get; set; }

      public string PositionsNummer
      {
         get
         {
            // The helper runs on both read and write, so the stored number is handled the same way
            // whichever happens first.
            PositionsNummerFürGelöschtePosition();
            return aPositionsNummer;
         }
         set
         {
            aPositionsNummer = value;
            PositionsNummerFürGelöschtePosition();
         }
      }

      public string PositionsNummerText
      {
         get
         {
            if (IsHidden)
            {
               PositionsNummerFürGelöschtePosition();
               // For a hidden position the literal segment "999999" in the number is replaced by
               // the translated word for deleted.
               return aPositionsNummer.Replace("999999", Translate("gelöscht"));
            }
            return aPositionsNummer;
         }
      }

      public string TechPosNummer { get; set; }
   
      ///<summary>
      /// Wenn der Fertigungsauftrag noch nicht abgeschlossen ist, gibt True zurück, falls die Materialmengen des Fertigungsauftrags nicht ausreichend sind.
      ///</summary>
      public bool HatOffeneMaterialPositionen
      {
         get
         {
            // An operation without an outsourcing service is open as soon as any direct
            // sub-position has a target above its actual quantity.
            if ((Typ == FapTyp.Arbeitsgang) && (fremdleistung == null))
            {
               foreach (FertigungsauftragPosition fertigungsauftragPosition in UnterPositionen)
               {
                  if (fertigungsauftragPosition.SollGesamtmenge > fertigungsauftragPosition.fpIstMenge)
                  {
                     return true;
                  }
               }
            }
            // For material and non-main technology positions, the position is open when its
            // target exceeds its actual quantity.
            if (Typ == FapTyp.Material || (Typ == FapTyp.Technologie && !IstHauptPosition))
            {
               return SollGesamtmenge > fpIstMenge;
            }
            // Operations with no open sub-position, the main position and all other types report
            // nothing open.
            return false;
         }
      }

      #region ILockableDatensatz Members

      public bool IsNew { get; set; }

      /// <summary>
      /// A position counts as hidden exactly when deletion data is attached to it.
      /// </summary>
      public bool IsHidden => GelöschteFAPDaten != null;

      #endregion

      #endregion


      #region Methoden

      /// <summary>
      /// Brings the actual quantity of an operation into line with its target, or adds a quantity
      /// to be produced on top of the current actual quantity.
      /// </summary>
      private void AbgleichenArbeitsgangPosition(bool Sollist, WertEinheit ZuProduzierendeMenge)
      {
         // Only operations are allowed here; any other type ends in a
         // ZephirIllegalOperationException that names the position.
         if (Typ != FapTyp.Arbeitsgang)
         {
            throw new ZephirIllegalOperationException(Translate("Übergebene Auftragsposition {0} war kein Arbeitsgang. Arbeitsgangabgleich nicht möglich.", PositionsNummer + " - " + Bezeichnung));
         }
         if (ZuProduzierendeMenge == null)
         {
            // A missing quantity is treated as zero in the unit of the total target, so the
            // addition below always has an operand.
            ZuProduzierendeMenge = new WertEinheit(0, SollGesamtmenge.AktEinheit);
         }
         // Operations without an in-house target quantity are left untouched.
         if (SollMengeEF.Wert <= 0)
         {
            return;
         }

         if (Sollist)
         {
            // In target-equals-actual mode the actual quantity is raised to the target only when
            // it is lower; an actual quantity above the target is kept.
            if (IstMenge < SollGesamtmenge)
            {
               IstMenge = new WertEinheit(SollGesamtmenge);
               return;
            }
         }
         else
         {
            // Otherwise the quantity to be produced is added to the current actual quantity.
            // Example: 40 done plus 10 gives 50.
            fpIstMenge = IstMenge + ZuProduzierendeMenge;
         }
      }

      /// <summary>
      /// Books the material quantity for a material or technology position, working out the
      /// quantity first and then choosing how to book it by how the article is stock-managed.
      /// </summary>
      private void AbgleichenMaterialBaugruppenPosition(WertEinheit ZuProduzierendeMenge,
                                             bool Materialentnehmen,
                                             bool Sollist, bool Mitvorhandenenbdedaten,
                                             bool Bereitsentnommenberücksichtigen,
                                             bool VonMaterialEntnahme)
      {
         if (Typ != FapTyp.Material && Typ != FapTyp.Technologie)
         {
            throw new ZephirIllegalOperationException(
            Translate("Übergebene Auftragsposition {0} war weder Material noch Technologie. Materialmengenabgleich nicht möglich.", PositionsNummer + " - " + Bezeichnung));
         }
         // With material withdrawal turned off nothing is booked at all.
         if (!Materialentnehmen)
         {
            return;
         }
         // A position without a material assignment cannot be reconciled and raises an exception.
         MatZuordnungBase technologieMat = TechPosMatzuordnung ?? throw new Exception(Translate("Kein Material gefunden."));
         // Customer-supplied material is not booked on a stock order; the user is only told when
         // the call comes from the material withdrawal.
         if (technologieMat.IsKundenbeistellung && Auftrag.Art == FertigungsauftragArt.Lagerauftrag)
         {
            if (VonMaterialEntnahme)
            {
               Daten.VerweisManager.SendMessage_OBSOLETE(Translate("Der Artikel '{0}' ist eine Kundenbeistellung." + "\n" + "Kundenbeistellungen können aber nur innerhalb von Kundenaufträgen verwendet werden.", technologieMat.Bezeichnung), S_Achtung, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            return;
         }

         WertEinheit menge = SollIstAbgleichMaterialMenge(technologieMat, ZuProduzierendeMenge, Sollist, Mitvorhandenenbdedaten, Bereitsentnommenberücksichtigen);
         // Articles with VariantenID of 1 or less only have their actual quantity raised, without
         // any withdrawal slip.
         if (WaWiArtikel != null && WaWiArtikel.VariantenID <= 1)
         {
            IstMenge += new WertEinheit(menge);
         }
         else if (WaWiArtikel != null && WaWiArtikel.BasisArtikel.Bestandführung)
         {
            Variante techVariante = Variante.Load(technologieMat.VariantenID);

            // Number-managed variants with a positive quantity go either through the automatic
            // withdrawal or through the manual dialog.
            if (techVariante.NummernverwaltungInLager && menge.Wert > 0)
            {
               // The automatic route needs batch-number management and a known storage strategy;
               // otherwise the manual dialog in the else branch is used.
               if (techVariante.BasisArtikel.ChargenNrVerw != ChargenNrVerw.Keine && ppseinrichtung.Lagerhaltungsstrategie != Lagerhaltungsstrategien.Unbekannt)
               {
                  Materialentnahmeschein me = Auftrag.MaterialEntnahmeSchein;

                  // The order's existing withdrawal slip is reused; if there is none, a new slip
                  // is created for the order and saved before positions are added.
                  if (Auftrag.MaterialEntnahmeSchein == null)
                  {
                     me = new Materialentnahmeschein { Fertigungsauftrag = Auftrag };
                     me.Save();
                  }

                  Entnahmevorschlag Entnahmevorschlag;
                  // Loads the withdrawal proposals for this material; if there are none, they are
                  // generated for this position and loaded again, this time including proposals
                  // with zero quantity.
                  EntnahmevorschlagCollection Entnahmevorschläge = EntnahmevorschlagCollection.Load(technologieMat);//Alle Entnahmevorschläge anlegen
                  if (Entnahmevorschläge.Count == 0)
                  {
                     Auftrag.DispositionManager.EntnahmevorschlagGenerieren(this, true, false);//änderung rev93397
                     Entnahmevorschläge = EntnahmevorschlagCollection.LoadAuchNullmenge(technologieMat);
                  }
                  // If there is still no proposal after generation, the user is told and nothing
                  // is booked.
                  if (Entnahmevorschläge.Count == 0)
                  {
                     // Material ist nicht im Lager vorhanden => manuelle Auswahl ausgeschaltet !
                     Daten.VerweisManager.SendMessage(Translate("Für diese Position gibt es keinen Entnahmevorschlag.")
                                                        , null, null, null, null, Daten.MessageOutput.MsgBox);
                     return; // kein Alivevorschlag zum löschen da
                  }
                  else
                  {
                     // The first proposal is the default, and a proposal whose MatPosID matches
                     // the material assignment replaces it.
                     Entnahmevorschlag = Entnahmevorschläge[0];
                  }
                  foreach (Entnahmevorschlag Entnahmev in Entnahmevorschläge)
                  {
                     if (Entnahmev.MatPosID == technologieMat.MatZuOrdnungID)
                     {
                        Entnahmevorschlag = Entnahmev;
                        break;
                     }
                  }
                  // The quantity already withdrawn for this order and material is written onto the
                  // proposal, with zero in the booking unit when none is found.
                  Entnahmevorschlag.BereitsEntnommeneMenge = PPS.Fertigungsaufträge.Lagerverwaltung.EntnahmeEinlagerungZuo.GetEntnommeneMenge(Auftrag, technologieMat);
                  if (Entnahmevorschlag.BereitsEntnommeneMenge == null)
                  {
                     Entnahmevorschlag.BereitsEntnommeneMenge = new WertEinheit(0, menge.AktEinheit);
                  }
                  if (Entnahmevorschlag.ZuEntnehmendeMenge == null)
                  {
                     Entnahmevorschlag.ZuEntnehmendeMenge = new WertEinheit(0, menge.AktEinheit);
                  }
                  // The quantity to withdraw is set only after the already withdrawn quantity has
                  // been set on the proposal.
                  Entnahmevorschlag.ZuEntnehmendeMenge = menge;  //erst jetzt nach der Ermittlung der bereits entnommenen menge bzw. dem Abgleich
                  Basisartikel artikel = technologieMat.Artikel.BasisArtikel;

                  // Each generated withdrawal assignment is added to the position's numbers and to
                  // the slip, and the slip is withdrawn after each one before the next is added.
                  foreach (PPS.Fertigungsaufträge.Lagerverwaltung.EntnahmeEinlagerungZuo EntnahmeZu in AutomatischeMaterialentnahmeGenerateEntnahmeZuordnungen(me, technologieMat, Entnahmevorschlag, artikel, ppseinrichtung.Lagerhaltungsstrategie))
                  {
                     Nummern.Add(EntnahmeZu);
                     me.Positionen.Add(EntnahmeZu);
                     me.Entnahme(true);
                  }
                  // After booking, the withdrawn quantity is checked against the reconciliation
                  // settings.
                  AutomatischeMaterialEntnahmePruefeEntnahmemenge(technologieMat, Sollist, Mitvorhandenenbdedaten, Bereitsentnommenberücksichtigen);
               }
               else // Ohne Strategie, manuellt
               {
                  // Without a storage strategy or batch management the user picks the stock in a
                  // dialog; any result other than OK counts as a cancel.
                  if (Daten.Pps.VerweisManager.Instanz.ShowMaterialEntnahmeDialog(Auftrag, this, technologieMat, null, null, false) != Daten.MessageOption.OK)
                  {
                     MessageBoxIcon Mi = MessageBoxIcon.Information;
                     string Nachricht = Translate("Sie haben die Materialentnahme abgebrochen.");
                     // When called from outside the material withdrawal, the cancel notice becomes
                     // a question whether to finish the order anyway.
                     if (!VonMaterialEntnahme)
                     {
                        Nachricht += Translate("\n" + "Soll der Fertigungsauftrag wirklich fertiggestellt werden?");
                        Mi = MessageBoxIcon.Question;
                     }
                     // Any answer other than Yes aborts the calling process with an
                     // ApplicationException.
                     if (Daten.VerweisManager.SendMessage_OBSOLETE(Nachricht, Translate("Materialentnahme abgebrochen"), VonMaterialEntnahme ? MessageBoxButtons.OK : MessageBoxButtons.YesNo, Mi) != DialogResult.Yes)
                     {
                        throw new ApplicationException(Translate("Abbruch durch Benutzer."));
                     }
                  }
               }
            }
            else if (menge.Wert > 0)
            {
               // Stock-managed articles without number management in stock and with a positive
               // quantity follow the same automatic steps as above: reuse or create the slip, pick
               // the proposal, set the quantities, book the assignments and check the result.
               Materialentnahmeschein me = Auftrag.MaterialEntnahmeSchein;

               if (Auftrag.MaterialEntnahmeSchein == null)
               {
                  me = new Materialentnahmeschein { Fertigungsauftrag = Auftrag };
                  me.Save();
               }

               Entnahmevorschlag Entnahmevorschlag;
               EntnahmevorschlagCollection Entnahmevorschläge = EntnahmevorschlagCollection.Load(technologieMat);//Alle Entnahmevorschläge anlegen
               if (Entnahmevorschläge.Count == 0)
               {
                  Auftrag.DispositionManager.EntnahmevorschlagGenerieren(this, true, false);//änderung rev93397
                  Entnahmevorschläge = EntnahmevorschlagCollection.LoadAuchNullmenge(technologieMat);
               }
               if (Entnahmevorschläge.Count == 0)
               {
                  // Material ist nicht im Lager vorhanden => manuelle Auswahl ausgeschaltet !
                  Daten.VerweisManager.SendMessage(Translate("Für diese Position gibt es keinen Entnahmevorschlag")
                                                     , null, null, null, null, Daten.MessageOutput.MsgBox);
                  return; // kein Alivevorschlag zum löschen da
               }
               else
               {
                  Entnahmevorschlag = Entnahmevorschläge[0];
               }
               foreach (Entnahmevorschlag Entnahmev in Entnahmevorschläge)
               {
                  if (Entnahmev.MatPosID == technologieMat.MatZuOrdnungID)
                  {
                     Entnahmevorschlag = Entnahmev;
                     break;
                  }
               }
               Entnahmevorschlag.BereitsEntnommeneMenge = PPS.Fertigungsaufträge.Lagerverwaltung.EntnahmeEinlagerungZuo.GetEntnommeneMenge(Auftrag, technologieMat);
               if (Entnahmevorschlag.BereitsEntnommeneMenge == null)
               {
                  Entnahmevorschlag.BereitsEntnommeneMenge = new WertEinheit(0, menge.AktEinheit);
               }
               if (Entnahmevorschlag.ZuEntnehmendeMenge == null)
               {
                  Entnahmevorschlag.ZuEntnehmendeMenge = new WertEinheit(0, menge.AktEinheit);
               }
               Entnahmevorschlag.ZuEntnehmendeMenge = menge;  //erst jetzt nach der Ermittlung der bereits entnommenen menge bzw. dem Abgleich
               Basisartikel artikel = technologieMat.Artikel.BasisArtikel;
               foreach (PPS.Fertigungsaufträge.Lagerverwaltung.EntnahmeEinlagerungZuo EntnahmeZu in AutomatischeMaterialentnahmeGenerateEntnahmeZuordnungen(me, technologieMat, Entnahmevorschlag, artikel, ppseinrichtung.Lagerhaltungsstrategie))
               {
                  Nummern.Add(EntnahmeZu);
                  me.Positionen.Add(EntnahmeZu);
                  me.Entnahme(true);
               }
               AutomatischeMaterialEntnahmePruefeEntnahmemenge(technologieMat, Sollist, Mitvorhandenenbdedaten, Bereitsentnommenberücksichtigen);
            }
         }
         else if (WaWiArtikel != null && !WaWiArtikel.BasisArtikel.Bestandführung)
         {
            // For articles without stock management only the actual quantity is raised, and the
            // matching reservation is reduced.
            IstMenge += new WertEinheit(menge);
            Entnahmevorschlag motoEntnahme = null;
            EntnahmevorschlagCollection entnahmenColl = EntnahmevorschlagCollection.Load(technologieMat);

            if (entnahmenColl != null)
            {
               // With no break here, the last proposal matching the material assignment is the one
               // used.
               foreach (Entnahmevorschlag ent in entnahmenColl)
               {
                  if (ent.MatPosID == technologieMat.MatZuOrdnungID)
                  {
                     motoEntnahme = ent;
                  }
               }
            }

            if (motoEntnahme != null)
            {
               Lagerplanung res = new Lagerplanung(motoEntnahme.ReservID, true);
               // Only a reservation with a quantity above zero is reduced, by the booked quantity
               // converted to the PPS unit and then to the sales unit, and it is saved straight
               // away.
               if (res.Menge > 0)
               {
                  res.Menge -= WaWiArtikel.BasisArtikel.PpsEinheitZuVkEinheit(menge.Convert(WaWiArtikel.BasisArtikel.PPSEinheit).Wert);
                  res.Save();
               }
            }
         }
      }
      #endregion
   }
}
