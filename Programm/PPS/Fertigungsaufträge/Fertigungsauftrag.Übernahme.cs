namespace PPS.Fertigungsaufträge
{
  #region Using directives

  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Windows.Forms;
  using System.Data;

  using Daten;
  using Daten.Pps;

  using DatabaseLibrary;
  using DatabaseLibrary.Base;

  using WaWi.Artikel.Artikelstamm;

  using WindowsControlLibrary.Base;
  using WindowsControlLibrary.SpecialControls.Einheiten;
  using WindowsControlLibrary.Globalization;
  using WindowsControlLibrary.Interfaces;

  using PPS.Planung.Arbeitsgänge;
  using PPS.Planung.Technologien;
  using PPS.Planung.Technologien.Kalkulation;
  using PPS.Planung.Technologien.PositionenUndCollections;
  using PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung;
  using PPS.Fertigungsaufträge.ProduktionbedarfListen;

  #endregion

  /// <summary>
  /// Beschreibung für Fertigungsauftrag.
  /// </summary>
  public partial class Fertigungsauftrag : ILockableDatensatz, ICustomizedRecord
  {
    /// <summary>
    /// Erstellt alle materialpositionen aus einem Technologiepositionsobjekt
    /// </summary>
    /// <param name="FapParent">Die vorgesetzte Übergeordnete Position (Baugruppe)</param>
    private int UebernahmeMaterial(int LetzteNummer, FertigungsauftragPosition FapParent)
    {
      int Nummer = LetzteNummer;

      foreach (MaterialPosition IMat in FapParent.TechPosition.MaterialCollection)
      {
        // Positions are numbered in steps of 10 after LetzteNummer. The number comes back to the
        // caller so that the next block, such as resources, carries on the sequence.
        Nummer += 10;
        FertigungsauftragPosition ResultPos = null;

        FapTyp Typ = FapTyp.Material;
        int Komponentenid = IMat.Artikel.ID;

        foreach (FertigungsauftragPosition ResFapPos in FapParent.UnterPositionen)
        {
          //die Pos kommt schon im FAP vor: zumindest auf diese zurückgreifen
          if (ResFapPos.Typ == Typ && ResFapPos.KomponentenID == Komponentenid && ResFapPos.SollGesamtmenge.AktEinheit.Kategorie == IMat.MengeVar.AktEinheit.Kategorie)
          {
            // Component ID 1 seems to be shared by direct articles. It only counts as the same
            // position when the material assignment matches, while any higher ID matches on
            // article alone.
            if (Komponentenid > 1 || (Komponentenid == 1 && IMat.IsDirektArtikel && ResFapPos.TechPosMatZuordnungID == IMat.MatZuOrdnungID))
            {
              if (ResFapPos.SollGesamtmenge.AktEinheit != IMat.MengeVar.AktEinheit)
              {
                ResFapPos.SollGesamtmenge.ConvertTo(IMat.MengeVar.AktEinheit);
              }

              // A reused position is taken back from the delete mark. Positions not matched by any
              // plan material keep the mark.
              ResFapPos.ZumLöschenVormerken = false;
              if (ResFapPos.IstMenge.AktEinheit != IMat.MengeVar.AktEinheit)
              {
                ResFapPos.IstMenge.ConvertTo(IMat.MengeVar.AktEinheit);
              }

              ResultPos = ResFapPos;
              break;
            }
          }
        } // foreach

        // Wenn der oberen Schleife kein Ergebnis geliefert wird,
        // noch einmal die Schleife mit den versteckten unterpositionen durchlaufen
        if (ResultPos == null)
        {
          foreach (FertigungsauftragPosition ResFapPos in FapParent.VerdeckteUnterPositionen)
          {
            //die Pos kommt schon im FAP vor, aber ist wegen andere Materialzuordnung verdeckt: zumindest auf diese zurückgreifen
            if (ResFapPos.Typ == Typ && ResFapPos.KomponentenID == Komponentenid && ResFapPos.SollGesamtmenge.AktEinheit.Kategorie == IMat.MengeVar.AktEinheit.Kategorie)
            {
              // Hidden positions carry a different material assignment, so a direct article here
              // is matched by its description instead of the assignment ID.
              if (Komponentenid > 1 || (Komponentenid == 1 && IMat.IsDirektArtikel && ResFapPos.Bezeichnung == IMat.DirektArtikelBezeichnung))
              {
                if (ResFapPos.SollGesamtmenge.AktEinheit != IMat.MengeVar.AktEinheit)
                {
                  ResFapPos.SollGesamtmenge.ConvertTo(IMat.MengeVar.AktEinheit);
                }
                // The hidden position is reused only if undoing its deletion succeeds. Otherwise
                // the search goes on and may end by creating a new position.
                if (ResFapPos.LöschenRückgängigTechMat(IMat))
                {
                  ResFapPos.ZumLöschenVormerken = false;
                  if (ResFapPos.IstMenge.AktEinheit != IMat.MengeVar.AktEinheit)
                  {
                    ResFapPos.IstMenge.ConvertTo(IMat.MengeVar.AktEinheit);
                  }

                  ResultPos = ResFapPos;
                  break;
                }
              }
            }
          } // foreach
        }

        // Wenn beide Schleifen nichts geliefert haben
        // muss noch eine neue Position erstellt werden
        if (ResultPos == null)
        {
          ResultPos = new FertigungsauftragPosition(this, IMat, FapParent);
        }

        // The assignment ID is written back because a position reused from the hidden list may
        // still hold the old assignment.
        ResultPos.TechPosMatZuordnungID = IMat.MatZuOrdnungID;
        // Example: parent "20" with Nummer 30 becomes "20-30". The number is set again even on
        // reused positions because the plan order may have changed.
        ResultPos.PositionsNummer = FapParent.PositionsNummer + "-" + Nummer.ToString();
        ResultPos.SetModified();
      }

      return Nummer;
    } // UebernahmeMaterial

    /// <summary>
    /// Übernahme der Platzkosten aus der Technologie in den Fertigungsauftrag
    /// </summary>
    private int UebernahmeRessourcen(int LetzteNummer, FertigungsauftragPosition FapParent)
    {
      int Nummer = LetzteNummer;

      foreach (EigenleistungRessourcen Ressource in FapParent.TechPosition.Arbeitsgang.Eigenleistung.Ressourcen)
      {
        Nummer += 10;
        FertigungsauftragPosition ResultPos = null;

        FapTyp Typ = Ressource.Ressource.FapTyp;
        int Komponentenid = Ressource.Ressource.ID;

        foreach (FertigungsauftragPosition ResFapPos in FapParent.UnterPositionen)
        {
          //die Pos kommt schon im FAP vor: zumindest auf diese zurückgreifen
          if (ResFapPos.Typ == Typ && ResFapPos.KomponentenID == Komponentenid)
          {
            ResFapPos.ZumLöschenVormerken = false;
            ResultPos = ResFapPos;
            break;
          }
        } // foreach

        // Wenn der oberen Schleife kein Ergebnis geliefert wird,
        // noch einmal die Schleife mit den versteckten unterpositionen durchlaufen
        if (ResultPos == null)
        {
          foreach (FertigungsauftragPosition ResFapPos in FapParent.VerdeckteUnterPositionen)
          {
            //die Pos kommt schon im FAP vor, aber ist wegen andere eigenleistung verdeckt: zumindest auf diese zurückgreifen
            if (ResFapPos.Typ == Typ && ResFapPos.KomponentenID == Komponentenid && ResFapPos.LöschenRückgängigRess())
            {
              ResFapPos.ZumLöschenVormerken = false;
              ResultPos = ResFapPos;
              break;
            }
          } // foreach
        }

        // Wenn beide Schleifen nichts geliefert haben
        // muss noch eine neue Position erstellt werden
        if (ResultPos == null)
        {
          ResultPos = new FertigungsauftragPosition(this, Ressource, FapParent);
        }

        ResultPos.PositionsNummer = FapParent.PositionsNummer + "-" + Nummer.ToString();
        // Resource positions take the parent's plan position ID, unlike material positions.
        ResultPos.TechPosID = FapParent.TechPosID;

        // Kann beim Übernehmen geändert worden sein
        ResultPos.SetModified();
      }

      return Nummer;
    } // UebernahmeRessourcen

    private int UnterAuftragID(int AuftragID, int MatZuOrdnungID, int ParentFapID, out int Techid)
    {
      Techid = 0;
      // Um den Unterauftrag zu finden müssen wir wissen an welcher Position wir sind. => MatZuOrdnung
      // Leider ist => AD auch möglich (MatZuOrdnung also unbrauchbar => auch auf VaterPosID checken!
      string query =
        "SELECT DISTINCT AuftragID, technologieid FROM fertigungsauftrag " +
        "WHERE root=" + AuftragID + " AND " +
        "(ParentFAPID=" + MatZuOrdnungID + " OR ParentFAP= " + ParentFapID + ") " +
        "ORDER BY AuftragID DESC " +
        "LIMIT 1";

      using (IDataReaderEx ResDataReader = DbConnection.Current.getResultReaderEx(query))
      {
        if (!ResDataReader.Read())
        {
          // 0 means no sub-order was found, and Techid stays 0.
          return 0;
        }
        Techid = ResDataReader.GetInt32("technologieid");
        return ResDataReader.GetInt32("AuftragID");
      }
    }

    public bool UnterPositionenVollständig()
    {
      bool QMFreigabeOK = true;
      foreach (FertigungsauftragPosition HFpos in GetAllePositionen())
      {
        // Stops at the first sub-position whose actual quantity is below its target. Main
        // positions are not checked.
        if (!HFpos.IstHauptPosition && HFpos.IstMenge < HFpos.SollGesamtmenge)
        {
          QMFreigabeOK = false;
          break;
        }
      }

      return QMFreigabeOK;
    }

    public void UpdateBelegZuordnung(WertEinheit IstMenge)
    {
      try
      {
        WertEinheit ResidualMenge = IstMenge;

        // Spreads the actual quantity over the document assignments in collection order. Earlier
        // assignments are filled first, the first one that does not fit is cut down, and all later
        // ones are set to 0. Example: 50 over 30, 30, 30 gives 30, 20, 0.
        foreach (BelegZuordnung ResBelegZuordnung in BelegZuordnungCollection)
        {
          if (ResidualMenge.Wert == 0.0M)
          {
            ResBelegZuordnung.Menge = new WertEinheit(0, ResBelegZuordnung.Menge.AktEinheit);
            ResBelegZuordnung.Menge.SaveWerteinheit("FeAuftragBelegzuordnung", "WHERE ZuordnungID=" + ResBelegZuordnung.ID, "fpMenge", "fpmengeWE");
          }
          else if (ResBelegZuordnung.Menge <= ResidualMenge)
          {
            // Assignments that fit fully stay unchanged and are not saved.
            ResidualMenge -= ResBelegZuordnung.Menge;
          }
          else
          {
            ResBelegZuordnung.Menge = ResidualMenge;
            ResBelegZuordnung.Menge.SaveWerteinheit("FeAuftragBelegzuordnung", "WHERE ZuordnungID=" + ResBelegZuordnung.ID, "fpMenge", "fpmengeWE");
            ResidualMenge = new WertEinheit(0, ResidualMenge.AktEinheit);
          }
        }

      }
      catch (Exception e)
      {
        throw new ApplicationException(e.Message);
      }

    }

    public void UpdateFertigungsauftragsPositionOnÄnderung(FertigungsauftragPosition Fap, TechnologiePosition Techpos, Hashtable Ht)
    {
      if (Ht == null)
      {
        // A null table means no position is treated as changed.
        Ht = new Hashtable();
      }
      // All changes below share one transaction. Any exception that gets out rolls it back.
      DbConnection.Current.BeginTransaction_OBSOLETE();

      try
      {
        InitHistoryEintragBeiÄnderung(Fap);

        foreach (FertigungsauftragPosition ResFertAufPos in Fap.UnterPositionen)
        {
          if (ResFertAufPos.Typ == FapTyp.Material || ResFertAufPos.Typ == FapTyp.Technologie)
          {
            // Stock withdrawals are archived only for positions whose material assignment is in
            // Ht.
            if (Ht.ContainsKey(ResFertAufPos.TechPosMatZuordnungID))
            {
              ResFertAufPos.LagerentnahmeArchivieren();
            }
          }
        }

        // Alle Muß-Materialien der Technologieposition
        technologie.Positioncollection.UpdateSinglePosition(Techpos, true);
        //Alle überschriebenen Unterpositionen der Baugruppen löschen
        BaugruppenPosition.ÜberschriebeneBGTechnologienLöschen();


        // Gibt es auch neue Baugruppen in der Technologie? Die müssen dann übernommen werden!
        string ErrorString = "";
        foreach (BaugruppenPosition BGPos in Techpos.BaugruppenCollection)
        {
          int TempID = 0;

          foreach (FertigungsauftragPosition ResFertAufPos in Fap.UnterPositionen)
          {
            if (ResFertAufPos.Typ == FapTyp.Technologie && ResFertAufPos.KomponentenNummer == BGPos.Nummer)
            {
              TempID = ResFertAufPos.ID;
              break;
            }
          }
          // Nur Bg's können einen UA haben/ einen Unterauftrag erstellen
          if (BGPos.CanEigenleistung)
          {
            int TechID;
            // existiert der Unterauftrag schon?
            if (this.UnterAuftragID(ID, BGPos.MatZuOrdnungID, TempID, out TechID) == 0)
            {
              try
              {
                using (ITechnologieChoozerDialog td = Daten.Pps.VerweisManager.Instanz.GetTechnologieChoozerDialog(BGPos.Technologie, false))
                {
                  if (td.MustShow || td.MustShowMessages())
                  {
                    Daten.VerweisManager.Instanz.SuspendProgressbar_OBSOLETE();
                    td.ShowMessages();
                    if (td.MustShow)
                    {
                      td.ShowDialog();
                    }
                  }
                }
              }
              catch (Exception ex)
              {
                ErrorString += WindowsControlLibrary.Globalization.Sprachtools.Translate("\r\nBaugruppe '{0} - {1}': {2}", new object[] { BGPos.Nummer, BGPos.Bezeichnung, ex.Message });


                //maybe build from child assembly
                BGPos.CanEigenleistung = false;
                BGPos.CanEinkauf = true;
                technologie.Positioncollection.UpdateSinglePosition(Techpos, true);
              }
            }
          }
        }

        // extra abarbeiten Fap.Bezeichnung kann schon anders sein als die des AGs
        Fap.Bezeichnung = Techpos.Arbeitsgang.Bezeichnung;

        Fap.FixeKosten = Techpos.Arbeitsgang.FixeKosten;

        //Auch Nichtmuß-Positionen/ überschriebene/nicht mehr existierende Techpositionen übernehmen
        PositionÜbernehmen(Fap, Ht);

        try
        {
          MengenVerrechnen(Fap.OberPosition, POSITIONEN_UND_UA_SPEICHERN);
        }
        catch (Exception ex)
        {
          // Quantity calculation errors are reported without aborting the update.
          Load(true); //Damit der Fap noch einen alten Timestamp bekommt
          Daten.VerweisManager.SendException(ex);
        }

        try
        {
          // immer ua generieren, muss der einkauf machen!
          Fap.Auftrag.CreateUnteraufträge(false, false);

          // immer fehler raisen
          if (ErrorString != "")
            throw new Exception(ErrorString);
        }
        catch (Exception exUA)
        {
          Daten.VerweisManager.SendMessage_OBSOLETE(WindowsControlLibrary.Globalization.Sprachtools.Translate("Kann Unterauftrag nicht erstellen.\r\n", new object[] { }) + exUA.Message, WindowsControlLibrary.Globalization.Sprachtools.S_Fehler, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        SchreibeHistoryEintragBeiÄnderung(Fap);

        // Commit am Ende der Technologieänderung
        DbConnection.Current.Commit_OBSOLETE();
      }
      catch (Exception ex)
      {
        DbConnection.Current.Rollback_OBSOLETE();
        throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Fehler beim Aktualisieren der Fertigungsauftragsposition:\r\n", new object[] { ex.Message }));
      }
      finally
      {
        // Runs on success and on failure alike.
        LeereÄnderungsHistory();
      }
    } //UpdateFertigungsauftragsPositionOnÄnderung

    /// <summary>
    ///  Ermittelt für alle Fertigungsauftragspositionen aufgrund der zu produzierenden Menge
    ///  die restlich zu melende Menge.
    /// </summary>
    public Dictionary<int, decimal> ZuMeldendeMenge(decimal ZuProd)
    {
      Dictionary<int, decimal> ZuMelden = new Dictionary<int, decimal>();
      decimal Buchung;
      Buchung = 0;
      decimal TB;
      TB = 0;
      decimal bewmengeKor;
      bewmengeKor = 0;

      // Walks the direct sub-positions from last to first, so each position's remaining quantity
      // builds on the one computed for the position after it.
      for (int iD = HauptPosition.UnterPositionen.Count - 1; iD >= 0; iD--)
      {
        FertigungsauftragPosition ResFertAufPos = HauptPosition.UnterPositionen[iD];

        if (ResFertAufPos.ID == ResFertAufPos.Auftrag.LetztePosition.ID)
        {
          // The last work step of the order starts from the full quantity still to produce,
          // ZuProd. It does not subtract its own reported quantity.
          TB = ZuProd;
          // Dictionary.Add throws on a duplicate key, so every sub-position ID must occur only
          // once in UnterPositionen.
          ZuMelden.Add(ResFertAufPos.ID, TB);

          if (ResFertAufPos.VorgängerArbeitsgangFAP != null)
          {
            // Scrap reported here is scaled by the predecessor's Bearbeitungsmenge. That makes it
            // count as extra quantity the predecessor still has to report.
            Buchung = ResFertAufPos.IstAusschuss.Wert * ResFertAufPos.VorgängerArbeitsgangFAP.TechPosition.BearbeitungsMenge.Wert;

            // Good quantity plus extra quantity reported here, scaled the same way. The next,
            // earlier position adds this back before subtracting its own reports.
            bewmengeKor = (ResFertAufPos.IstMenge.Wert + ResFertAufPos.IstMehrmenge.Wert) * ResFertAufPos.VorgängerArbeitsgangFAP.TechPosition.BearbeitungsMenge.Wert;

            // 13.Rework#297.Buchungsmenge Direkter Vorgänger mit Mo-SolZ in StMo
            TB *= ResFertAufPos.VorgängerArbeitsgangFAP.TechPosition.BearbeitungsMenge.Wert;
          }
        }
        else
        {
          // The value is clamped at zero, so a position that over-reported shows nothing left to
          // report and never a negative amount. Example: TB 100, bewmengeKor 40, Buchung 5,
          // IstMenge 120, IstMehrmenge 0 gives max(25, 0) = 25.
          TB = Math.Max(TB + bewmengeKor + Buchung - ResFertAufPos.IstMenge.Wert - ResFertAufPos.IstMehrmenge.Wert, 0);
          ZuMelden.Add(ResFertAufPos.ID, TB);

          if (ResFertAufPos.VorgängerArbeitsgangFAP != null)
          {
            Buchung = ResFertAufPos.IstAusschuss.Wert * ResFertAufPos.VorgängerArbeitsgangFAP.TechPosition.BearbeitungsMenge.Wert;

            bewmengeKor = (ResFertAufPos.IstMenge.Wert + ResFertAufPos.IstMehrmenge.Wert) * ResFertAufPos.VorgängerArbeitsgangFAP.TechPosition.BearbeitungsMenge.Wert;

            // 13.Rework#297.Buchungsmenge Direkter Vorgänger mit Mo-SolZ in StMo
            TB *= ResFertAufPos.VorgängerArbeitsgangFAP.TechPosition.BearbeitungsMenge.Wert;
          }
        }
      }
      return ZuMelden;
    }

    public bool Abschliessen(bool Automatisch)
    {
      DatabaseLibrary.DbConnection conn = DbConnection.Current;
      try
      {
        // Darf der Auftrag abgeschlossen werden? Macht der Auftragsmanager vielleicht sowieso schon alles?
        if (Vorkalkulation == null)
        {
          if (Daten.VerweisManager.SendMessage_OBSOLETE(WindowsControlLibrary.Globalization.Sprachtools.Translate("Es ist noch keine Vorkalkulation vorhanden." +
                                                                 "Soll automatisch eine Vorkalkulation der Staffelgröße {0} generiert werden.\nKlicken Sie 'Nein', falls Sie eine benutzerdefinierte Vorkalkulation erstellen möchten.", new object[] { MengeGesamt }), Sprachtools.S_Hinweis,
            MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
          {
            // AutoVK erstellen
            // Kalkulationstab und die Rückgabekalkulation ist gleich:
            Kalkulation kalk = Daten.Pps.VerweisManager.Instanz.CreateKalkulation(this, MengeGesamt, Technologie, this.AusschussNachProduktionsmenge, null);
            if (kalk != null && DatensatzToolkit.IsValidID(kalk.ID))
            {
              Technologie.AktKalkulation = kalk;

              VorkalkulationID = kalk.ID;
              // Diese als aktuelle Kalkulation in der Technologie speichern
              Kalkulation.SetAktuelleKalkulation(kalk.ID, Technologie.ID);

              SetModified();
              Save();
            }
          }
          else
          {
            // Dem Anwender die Kalkulationsauswahl Anzeigen
            Technologie.AktKalkulation = Daten.Pps.VerweisManager.Instanz.ShowKalkulationForm(Technologie, MengeGesamt, KalkFormModus.KalkulierenErlauben, KalkFormAutoNeu.Immer);
            if (Technologie.AktKalkulation != null)
            {
              VorkalkulationID = Technologie.AktKalkulation.ID;
              SetModified();
              Save();
            }
          }
        }

        // jetzt erneut prüfen:
        if (Vorkalkulation == null)
        {
          throw new Exception(WindowsControlLibrary.Globalization.Sprachtools.Translate("Für den Auftrag {0} wurde noch keine Vorkalkulation durchgeführt." +
                                                                   "\nBitte führen Sie zuerst eine Vorkalkulation aus.", new object[] { AuftragNummer }));
        }

        QueryEditmode();

        conn.BeginTransaction_OBSOLETE();

        FertigungsauftragPosition hauptPos = HauptPosition;
        FertigungsauftragPosition letztePos = LetztePosition;
        if (hauptPos == null || letztePos == null)
        {
          throw new Exception(WindowsControlLibrary.Globalization.Sprachtools.Translate("Erste oder letzte Fertigungsauftragposition sind fehlerhaft.", new object[] { }));
        }

        MessageResult<(bool UnterAufträgeAbschließen, bool FertigstellenOhneIstUndSollmengenAbgleich, bool SollIstAChgl, WertEinheit AbgleichMenge, bool AutomatischEinlagern, bool Archivieren, Hashtable IstMengenÜbersicht)> fertigstellen =
          Daten.Pps.VerweisManager.Instanz.ShowFertigstellenDialog(Automatisch, this);

        if (fertigstellen.Option == MessageOption.OK)
        {
          ArrayList badPositions = new ArrayList();

          // Eingesteuerte Unterfertigungsaufträge ebenfalls abschließen.
          if (fertigstellen.Value.UnterAufträgeAbschließen)
          {
            foreach (Fertigungsauftrag UA in UnterAufträge)
            {
              if (UA.Status == FertigungsauftragStatus.Eingesteuert)
              {
                // Sub-orders are closed automatically and without a dialog. Only sub-orders with
                // status Eingesteuert are handled.
                UA.Abschliessen(true);
              }
            }
          }

          // Positionen abarbeiten - BDE durchführen
          try
          {
            // The variant cache is on only during the reconciliation and is always turned off in
            // finally.
            WaWi.Artikel.Artikelstamm.Variante.CacheDataFromDB = true;
            if (!fertigstellen.Value.FertigstellenOhneIstUndSollmengenAbgleich)
            {
              foreach (FertigungsauftragPosition ResFapPos in GetDirekteAGPositionen())
              {
                ResFapPos.BDEIstSollAbgleich(fertigstellen.Value.SollIstAChgl, (WertEinheit) fertigstellen.Value.IstMengenÜbersicht[ResFapPos.ID]);
              }
            }
            else
            {
              foreach (FertigungsauftragPosition ResFapPos in GetDirekteAGPositionen())
              {
                ResFapPos.BDEIstSollAbgleich(fertigstellen.Value.SollIstAChgl);
              }
            }

            IstSollAbgleichUnterpositionen(badPositions, fertigstellen.Value.AbgleichMenge, fertigstellen.Value.FertigstellenOhneIstUndSollmengenAbgleich, !fertigstellen.Value.SollIstAChgl,
                                           true, PPS.Einrichtung.PPSEinrichtung.GetEinrichtung().AutomatischAuslagernBeiBDE);
          }
          finally
          {
            WaWi.Artikel.Artikelstamm.Variante.CacheDataFromDB = false;
          }

          // Any unmet condition rolls back the whole close after listing the reasons.
          if (badPositions.Count > 0)
          {
            ProtokollCache.BeginCache(false);
            Daten.VerweisManager.SendMessage(WindowsControlLibrary.Globalization.Sprachtools.Translate("Es sind einige Bedingungen noch nicht erfüllt um alle Positionen abzugleichen:", new object[] { }),
                                            null, null, null, null, MessageOutput.FlowDocument);
            Daten.VerweisManager.SendMessage(WindowsControlLibrary.Globalization.Sprachtools.Translate("\n", new object[] { }),
                                            null, null, null, null, MessageOutput.FlowDocument);
            foreach (object ObjMessage in badPositions)
            {
              Daten.VerweisManager.SendMessage((String) ObjMessage, null, null, null, null, MessageOutput.FlowDocument);
              Daten.VerweisManager.SendMessage(WindowsControlLibrary.Globalization.Sprachtools.Translate("\n", new object[] { }),
                                              null, null, null, null, MessageOutput.FlowDocument);
            }
            ProtokollCache.EndCache(true, null);
            conn.Rollback_OBSOLETE();
            return false;
          }

          // The main position takes its actual, extra, scrap and rework quantities from the last
          // work step, converted into the main position's target unit.
          hauptPos.IstMenge = letztePos.IstMenge;
          hauptPos.IstMenge.ConvertTo(hauptPos.SollGesamtmenge.AktEinheit);
          hauptPos.IstMehrmenge = letztePos.IstMehrmenge;
          hauptPos.IstMehrmenge.ConvertTo(hauptPos.SollGesamtmenge.AktEinheit);
          hauptPos.IstAusschuss = letztePos.IstAusschuss;
          hauptPos.IstAusschuss.ConvertTo(hauptPos.SollGesamtmenge.AktEinheit);
          hauptPos.Nacharbeit = letztePos.Nacharbeit;
          hauptPos.Nacharbeit.ConvertTo(hauptPos.SollGesamtmenge.AktEinheit);

          hauptPos.KorrigiereIstUndMehrMenge();
          hauptPos.SetModified(); // Hier ein Update, die benutzerdefinierten Werte oben könnten geändert worden sein

          // Automatisch einlagern, wenn ...
          WertEinheit restMenge = hauptPos.IstMenge + hauptPos.IstMehrmenge - hauptPos.Eingelagert;

          if (fertigstellen.Value.AutomatischEinlagern && Technologie.BasisArtikel.Bestandführung && restMenge.Wert > 0)
          {
            try
            {
              // Articles with serial, batch or drawing numbers are stored through the dialog,
              // which repeats until everything is stored or the user declines.
              if (Technologie.BasisArtikel.SerienNrVerw == SerienNrVerw.LagerPlusVerkauf ||
                  Technologie.BasisArtikel.ChargenNrVerw == ChargenNrVerw.LagerPlusVerkauf ||
                  Technologie.BasisArtikel.ZeichnungsNrVerw == ZeichnungsNrVerw.LagerPlusVerkauf)
              {
                // per dialog einlagern
                do
                {
                  // Einlagerungsdialog
                  Daten.Pps.VerweisManager.Instanz.ShowEinlagerungsDialog(this, restMenge);
                  restMenge = hauptPos.IstMenge + hauptPos.IstMehrmenge - hauptPos.Eingelagert;
                  if (restMenge.Wert <= 0)
                    break;
                } while (Daten.VerweisManager.SendMessage_OBSOLETE(WindowsControlLibrary.Globalization.Sprachtools.Translate("Es wurde noch nicht die gesamte Produktionsmenge eingelagert.\r\nSoll der Einlagerungsdialog erneut geöffnet werden?", new object[] { }),
                  WindowsControlLibrary.Globalization.Sprachtools.Translate("{0} fertigstellen", new object[] { VolleNummer }), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes);
              }
              else
              {
                hauptPos.Einlagern(restMenge, hauptPos.Lagerplatz);
              }
            }
            catch
            {
            }

            hauptPos.SetModified(); // nicht nur der Fap, auch die Positionen muessen aktualisiert werdeb
          }

          FertiggestelltAm = new ZephirDate(DbConnection.Current.GetDateTime(false));
          Daten.VerweisManager.Instanz.StartProgressbar_OBSOLETE(null, WindowsControlLibrary.Globalization.Sprachtools.Translate("{0} wird abgeschlossen...", new object[] { VolleNummer }));

          // Fertigungsauftrag abschließen
          FAStatiChanger.Eingesteuert2Abgeschlossen(this);

          // Belegzuordnungen ggf. anpassen
          if (Sollmenge > hauptPos.IstMenge)
          {
            UpdateBelegZuordnung(hauptPos.IstMenge);
          }

          Daten.VerweisManager.Instanz.DisposeProgressbar_OBSOLETE();

          if (fertigstellen.Value.Archivieren)
            Archivieren();

          SetModified();
          Save();

          conn.Commit_OBSOLETE();
          return true;
        }
        conn.Rollback_OBSOLETE();
        return false;
      }
      catch (Exception ex)
      {
        // Every failure rolls back and is reported, and the method returns false.
        conn.Rollback_OBSOLETE();
        Daten.VerweisManager.SendException(ex);
        return false;
      }
      finally
      {
        Daten.VerweisManager.Instanz.DisposeProgressbar_OBSOLETE();
        LeaveEditmode();
      }
    }
  } // Fertigungsauftrag
} // namespace PPS.Fertigungsauftraege
