/*
 * Removes stock of an article variant from a storage place and reads stock totals. Auslagern_Inv
 * walks the lots of a place in the order given by a stock-keeping strategy, Auslagern_Inventur
 * reduces one lot chosen by ID, Auslagern_PPS hands its work to Aus_Um_lagern, and
 * AuslagernBeistellung_2ndFnkt consumes the lots held for a business partner. Each removal first
 * calls CheckAuslagernArguments, which throws on locks or missing stock and sets the static flags
 * meldunganzeigen, inventurmeldunganzeigen, LetzterArtikel, LetzterLagerPlatz and LetzteWarnung.
 * The lots are then changed inside a transaction, a movement is booked with LagerBewegungBuchen,
 * and the LagerVariante stock is adjusted through BestandAnpassen. Every removal sets
 * inventurmeldunganzeigen back to true in its finally block.
 */
using System.Data;
using Daten;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.OleDb;
using DatabaseLibrary;
using System.Windows.Forms;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary;
using WindowsControlLibrary.Globalization;
using WaWi.Artikel.Artikelstamm;
using WaWi.Artikel.Lagerverwaltung.Lagerhistory;
using WaWi.Belege;
using WaWi.Belege.Konsignation;
using WaWi.Belege.Interfaces;

namespace WaWi.Artikel.Lagerverwaltung
{
    /// <summary>
    /// Das Lager
    /// </summary>
    public sealed partial class Lagerverwaltung
    {
        #region Public static functions

        /// <summary>
        /// Removes Menge from the place by using up lots in strategy order, or stores -Menge
        /// through Ein_lagern when Menge is negative. When ZUO is given, each amount taken from a
        /// lot is recorded through ZUO.Create. Any quantity that no lot covers is booked as a new
        /// lot with negative quantity. Errors roll the transaction back and are rethrown unchanged.
        /// </summary>
        public static void Auslagern_Inv(
            Variante Artikel,
            LagerPlatz LagerPlatz,
            Lagerhaltungsstrategien LHS,
            decimal Menge,
            decimal EKP,
            Bewegungsobjekt Bewegungsobjekt,
            IEntnahmeEinlagerungZuo ZUO,
            WaWi.Geschäftspartner.Geschäftspartner BeistellungGeschäftspartner)
        {
            Basisartikel a = Artikel.BasisArtikel;
            // Articles without stock keeping are ignored silently. No check, booking or
            // transaction happens for them.
            if (a.Bestandführung == false) return;
            // For customer or supplier provision places, only lots belonging to particular
            // partners are eligible. The same flag decides whether the partner is passed on when a
            // negative Menge is stored.
            bool BeistellungsArt = LagerPlatz.IsKundenbeistellung || LagerPlatz.IsLieferantenbeistellung;
            if (Menge < 0)
            {
                // A negative Menge is handled as a return: -5 stores 5 units, using EKP and the
                // article's EKFaktorID as purchase data.
                Ein_lagern(Artikel, LagerPlatz, null, PositionsTyp.Leerposition,
                    new EinkaufDaten(EKP, a.EKFaktorID), Bewegungsobjekt, -Menge,
                    BeistellungsArt ? BeistellungGeschäftspartner : null, Option.Normal,
                    LEOTyp.Bestand, false, false, null, LHS, false);
            }
            else
            {
                int[] KBSKundenList = new int[0];
                if (BeistellungsArt)
                {
                    if (ZUO != null)
                    {
                        // With an allocation object, the eligible partners come from its order.
                        // Otherwise only the single given partner is used. With neither, the list
                        // stays empty and no partner filter is applied.
                        KBSKundenList = GetKundenIDsFürBeistellungen(ZUO.AuftragID);
                    }
                    else if (BeistellungGeschäftspartner != null)
                    {
                        KBSKundenList = new int[] { BeistellungGeschäftspartner.ID };
                    }
                }

                decimal BestandKBS;
                // Runs before the transaction is opened, so a lock, a zero quantity or too little
                // stock throws here without any rollback being needed.
                LagerVariante lv = CheckAuslagernArguments(Artikel, LagerPlatz, Menge, Bewegungsobjekt, KBSKundenList, out BestandKBS);

                IDbTransaction DbTransaction = null;
                DbConnection DbConn = DbConnection.Current;
                ZephirDate TempDate = null;
                try
                {
                    DbTransaction = DbConn.BeginTransaction_OBSOLETE();
                    // This is the stock before the removal. LagerBewegungBuchen records it next to
                    // the moved quantity.
                    decimal BestandalterObjekte = lv.Bestand;

                    System.Text.StringBuilder sb2 = new System.Text.StringBuilder();
                    // Selects the lots of this variant on this place whose quantity is not
                    // negative and whose xNullMengeFlag is 0, excluding rows with a FapID. KBS is
                    // computed as true when the lot's LieferantID refers to a kunden row of eTyp
                    // 1.
                    sb2.AppendFormat("SELECT leo.*,(IFNULL(k.eTyp,0)=1) AS KBS FROM lagereinzelobjekte leo JOIN lagerplatz p USING (LagerplatzID) LEFT JOIN kunden k ON leo.LieferantID=k.KundenID WHERE leo.fpMenge>=0 AND leo.xNullMengeFlag=0 AND leo.VariantenID={0} AND p.LagerplatzID={1} AND FapID IS NULL", Artikel.VariantenID, LagerPlatz.ID);
                    if (BeistellungsArt && KBSKundenList.Length > 0)
                    {
                        sb2.Append(" AND leo.LieferantID IN (");
                        for (int i = 0; i < KBSKundenList.Length; i++)
                        {
                            sb2.AppendFormat("{0},", KBSKundenList[i]);
                        }
                        // Overwrites the trailing comma with the closing bracket. This is only
                        // safe because the list was checked to be non-empty above; an empty list
                        // would otherwise corrupt the SQL.
                        sb2[sb2.Length - 1] = ')';
                    }
                    // The ordering clause from the strategy must come before LIMIT. The paging
                    // below relies on LIMIT being the last clause of the statement.
                    sb2.Append("\r\n " + LagerEinzelobjekt.Lagerhaltungsstrategie(LHS));

                    // Lots are loaded in pages of nr rows.
                    const int nr = 20;
                    bool letzteSeite = false;
                    int js = 0;
                    int übersprungen = 0;
                    // x is the quantity still to be removed. It falls as lots are used up and is 0
                    // once the request is covered.
                    decimal x = Menge;
                    // Lots on the default place of the supplier consignment storage type also get
                    // a Verbrauchsobjekte record when they are consumed.
                    LagerPlatz TempPlatz = LagerManager.Get_LagerDefaultPlatz(LagerTyp.Lieferantenkonsignationslager);
                    sb2 = sb2.AppendFormat("\r\n LIMIT {0},{1}", js * nr, nr);
                    do
                    {
                        if (js > 0)
                        {
                            // Cuts everything from the last LIMIT onward and appends a new LIMIT.
                            // The offset is übersprungen, not the page number times nr, because
                            // lots deleted in this pass no longer appear in the result. Only the
                            // zero-quantity rows already seen have to be skipped.
                            int startIndex = sb2.ToString().LastIndexOf("LIMIT");
                            int length = sb2.Length;
                            sb2 = sb2.Remove(startIndex, length - startIndex);
                            sb2 = sb2.AppendFormat("LIMIT {0},{1}", übersprungen, nr);
                        }
                        // js is only tested for being above 0, which tells the loop that the first
                        // page has been loaded.
                        js += nr;

                        LEOList tab = LagerEinzelobjekt.LoadMultipleDataSets(sb2.ToString());
                        // A short page means the query has no further rows, so the loop ends after
                        // this page.
                        if (tab.Count < nr)
                        {
                            letzteSeite = true;
                        }

                        foreach (LagerEinzelobjekt loe in tab)
                        {
                            
                            // Zero-quantity rows stay in the result set, so they are counted to
                            // move the next page's offset past them.
                            if (loe.Menge == 0) übersprungen++;
                            if (loe.Menge != 0)
                            {
                                // This lot covers the rest of the request. Example: x = 6 and a
                                // lot of 8 leaves 2 in the lot, x becomes 0 and the paging stops.
                                if (loe.Menge - x >= 0)
                                {
                                    // Without an allocation object, a lot that ends at zero is
                                    // deleted. With one, the row stays because ZUO.Create refers
                                    // to its ID.
                                    bool folgendeBlockÜberprüfen = (ZUO == null);
                                    if (ZUO != null)
                                    {
                                        ZUO.Create(loe.ID, x);
                                    }

                                    // The reduced quantity is saved first. Menge is then set to
                                    // the removed amount x only while the consumption record is
                                    // created, and restored to the saved remainder afterwards.
                                    loe.Menge -= x;
                                    if (loe.LagerplatzID == TempPlatz.ID)
                                    {
                                        // A consignment lot is flagged through
                                        // SetNullMengeSperrFlag before it is saved.
                                        loe.SetNullMengeSperrFlag(true);
                                    }
                                    loe.Save();
                                    decimal Test = loe.Menge;
                                    loe.Menge = x;
                                    x = 0;
                                    letzteSeite = true;

                                    if (loe.LagerplatzID == TempPlatz.ID)
                                    {
                                        new Verbrauchsobjekte(loe, Bewegungsobjekt);
                                    }
                                    loe.Menge = Test;
                                    if (folgendeBlockÜberprüfen && loe.Menge == 0)
                                    {
                                        loe.Delete();
                                    }

                                    // The best-before date of the last lot touched is passed to
                                    // the movement booking.
                                    TempDate = loe.MHD;
                                    break;
                                }
                                else if (loe.Menge - x < 0)
                                {
                                    TempDate = loe.MHD;
                                    x -= loe.Menge;
                                    if (ZUO != null)
                                    {
                                        // With an allocation object, the lot's full quantity is
                                        // allocated. The lot is then kept with quantity 0 and
                                        // flagged rather than deleted.
                                        ZUO.Create(loe.ID, loe.Menge);
                                        decimal NeueMenge = loe.Menge;
                                        loe.Menge = 0;
                                        loe.SetNullMengeSperrFlag(true);
                                        loe.Save();
                                        if (loe.LagerplatzID == TempPlatz.ID)
                                        {
                                            // The consumption record needs the consumed quantity,
                                            // so the old value is put back only for that call and
                                            // reset to 0 afterwards.
                                            loe.Menge = NeueMenge;
                                            new Verbrauchsobjekte(loe, Bewegungsobjekt);
                                            loe.Menge = 0;
                                        }
                                    }
                                    else
                                    {
                                        if (loe.LagerplatzID == TempPlatz.ID)
                                        {
                                            new Verbrauchsobjekte(loe, Bewegungsobjekt);
                                        }
                                        // Without an allocation object, a fully used lot is
                                        // removed entirely.
                                        loe.Delete();
                                    }
                                }
                            }
                        }
                    }
                    while (!letzteSeite);
                    // Reduces the variant's stock on the place by the full Menge, even when the
                    // lots did not cover all of it.
                    lv.BestandAnpassen(-Menge);
                    if (ZUO == null)
                    {
                        // Without an allocation object, the booking carries no serial, batch,
                        // drawing, version or container number.
                        WaWi.Artikel.Lagerverwaltung.Lagerhistory.Lagerbewegung.LagerBewegungBuchen(DbConn,
                            Menge, BestandalterObjekte, LagerPlatz, Bewegungsobjekt, Artikel, "", "", "", "", "", false, TempDate);
                    }
                    else
                    {
                        // When no container is found for ZUO.GebindeID, an empty container number
                        // is booked.
                        WaWi.Artikel.Gebindeverwaltung.Gebinde Gebinde = WaWi.Artikel.Gebindeverwaltung.Gebinde.LadenMitGebindeID(ZUO.GebindeID);
                        WaWi.Artikel.Lagerverwaltung.Lagerhistory.Lagerbewegung.LagerBewegungBuchen(DbConn,
                           Menge, BestandalterObjekte, LagerPlatz, Bewegungsobjekt, Artikel, ZUO.Serial,
                           ZUO.Charge, ZUO.Zeichnungsnummer, ZUO.Version, Gebinde == null ? "" : Gebinde.Gebindenummer, false,TempDate);
                    }

                    // A rest that no lot covered becomes a new lot with quantity -x, so the lots
                    // add up to the reduced stock. Example: Menge 10 against lots of 4 and 3
                    // creates a lot of -3. The allocation object receives that remainder as well.
                    if(x > 0)
                    {
                        LagerEinzelobjekt loe = LagereinzelobjektErzeugen(Artikel, LagerPlatz, -x, "", "", "", "", EKP, 0);
                        if (ZUO != null)
                        {
                            ZUO.Create(loe.ID, x);
                        }
                    }

                    // Unused lots are only cleaned up for plain removals, not for transfers or
                    // inventory movements.
                    if (!Bewegungsobjekt.Umlagerung)
                    {
                        if (Bewegungsobjekt.Bewegungsbereich != Lagerhistory.Bewegungsbereich.Inventur)
                        {
                            LagerEinzelobjekt.LöscheUnbenutzteObjekte(Artikel.ID, a);
                        }
                    }
                    DbTransaction.Commit();
                }
                catch (Exception)
                {
                    if (DbTransaction != null)
                    {
                        DbTransaction.Rollback();
                    }
                    throw;
                }
                finally
                {
                    // Runs on success and on failure, so the next CheckAuslagernArguments call can
                    // show the inventory warning again.
                    inventurmeldunganzeigen = true;
                }
            }
        }

        /// <summary>
        /// Same as Auslagern_Inv without purchase price, allocation object or partner. A negative
        /// Menge is rejected here instead of being stored as a return.
        /// </summary>
        public static void Auslagern_Inv2(
            Variante Artikel,
            LagerPlatz LagerPlatz,
            Lagerhaltungsstrategien LHS,
            decimal Menge,
            Bewegungsobjekt Bewegungsobjekt)
        {
            if (Menge < 0) throw new ArgumentOutOfRangeException(Sprachtools.Translate("Die Menge darf nicht negativ sein.", System.Array.Empty<object>()));
            Auslagern_Inv(Artikel, LagerPlatz, LHS, Menge, 0, Bewegungsobjekt, null, null);
        }

        /// <summary>
        /// Reduces one lot, chosen by LagereinzelobjektID, by Menge, and books the movement with
        /// that lot's serial, batch and best-before date. It returns false for articles without
        /// stock keeping, and when the lot is missing and IgnoreLostLEO is set. Read errors surface
        /// as ZephirRecordNotFoundException; any other error becomes an ApplicationException. The
        /// transaction is rolled back unless donotrollback was set.
        /// </summary>
        public static bool Auslagern_Inventur(Variante Artikel, LagerPlatz LagerPlatz, int LagereinzelobjektID, decimal Menge, Bewegungsobjekt Bewegungsobjekt, bool IgnoreLostLEO)
        {
            Basisartikel a = Artikel.BasisArtikel;

            if (a.Bestandführung == false) return false;
            decimal BestandKBS;
            // An empty partner list skips the provision-specific stock query, so the check uses
            // the variant's stock on the place.
            LagerVariante lv = CheckAuslagernArguments(Artikel, LagerPlatz, Menge, Bewegungsobjekt, new int[0], out BestandKBS);


            // The connection belongs to the user of the warehouse that owns the place, not
            // DbConnection.Current.
            User User = LagerPlatz.LagerBereich.Lager.User;
            DbConnection DbConn = User.Datenbankverbindung;

            IDbTransaction DbTransaction = null;
            bool donotrollback = false;
            try
            {
                DbTransaction = DbConn.BeginTransaction_OBSOLETE();

                decimal toatlFpMenge = 0;
                string tempSerial;
                string chargennr;
                decimal tempFpEKP;
                ZephirDate tempMHD;
                try
                {
                    // FOR UPDATE locks the lot row until the transaction ends, so its quantity
                    // cannot change between this read and the update below.
                    using (IDataReaderEx dr = DbConn.getResultReaderEx("SELECT aSeriennummer,aChargennummer,fpMenge,fpEKP,dateMHD" +
                             " \nFROM lagereinzelobjekte" +
                             " \nWHERE LagerObjektID=" + LagereinzelobjektID.ToString() + " FOR UPDATE"))
                    {
                        if (dr.Read())
                        {
                            toatlFpMenge = dr.GetDecimal("fpMenge");
                            tempFpEKP = dr.GetDecimal("fpEKP");
                            tempSerial = dr.GetString("aSeriennummer");
                            chargennr = dr.GetString("aChargennummer");
                            tempMHD = dr.GetZephirDate("dateMHD");
                        }
                        else
                        {
                            if (IgnoreLostLEO)
                            {
                                // With IgnoreLostLEO, a missing lot ends the call with false. The
                                // empty transaction is committed, and donotrollback keeps the
                                // finally block from rolling it back.
                                DbTransaction.Commit();
                                donotrollback = true;
                                return false;
                            }
                            // This exception is caught just below and replaced by
                            // ZephirRecordNotFoundException.
                            throw new Exception();
                        }
                    }
                }
                catch (Exception)
                {
                    // Any failure while reading the lot, including a missing row, is reported as
                    // this exception type. The outer handler rethrows it unchanged.
                    throw new DatabaseLibrary.ZephirRecordNotFoundException(Sprachtools.Translate("Fehler beim Lesen aus Lagereinzelobjekt#{0} aufgetreten.", LagereinzelobjektID));
                }

                // The booking needs the stock from before BestandAnpassen changes it.
                decimal BestandalterObjekte = lv.Bestand;
                lv.BestandAnpassen(-Menge);
                WaWi.Artikel.Lagerverwaltung.Lagerhistory.Lagerbewegung.LagerBewegungBuchen(DbConn,
                    Menge, BestandalterObjekte, LagerPlatz, Bewegungsobjekt, Artikel, tempSerial, chargennr, "", "", "", false, tempMHD);

                // Example: a lot of 5 with Menge 5 gives 0 and the row is deleted; with Menge 3
                // the row keeps 2.
                decimal resultingFpMenge = toatlFpMenge - Menge;

                if (resultingFpMenge == 0)
                {
                    LagerEinzelobjekt.Delete(User, LagereinzelobjektID);
                }
                else
                {
                    DbConn.UpdateValues("lagereinzelobjekte", "LagerObjektID=" + LagereinzelobjektID.ToString(), new Parameter("fpMenge", resultingFpMenge));
                }

                if (!Bewegungsobjekt.Umlagerung && Artikel != null)
                {
                    if (Bewegungsobjekt.Bewegungsbereich != Lagerhistory.Bewegungsbereich.Inventur)
                    {
                        LagerEinzelobjekt.LöscheUnbenutzteObjekte(Artikel.ID, a);
                    }
                }
                DbTransaction.Commit();
                // Set after Commit so the finally block skips the rollback.
                donotrollback = true;
            }
            catch (DatabaseLibrary.ZephirRecordNotFoundException)
            {
                throw;
            }
            catch (Exception)
            {
                // Every other error is replaced by this message, and the original exception is not
                // attached.
                throw new ApplicationException(Sprachtools.Translate("Fehler beim Auslagern im Lagereinzelobjekt#{0} aufgetreten.", new object[] { LagereinzelobjektID }));
            }
            finally
            {
                inventurmeldunganzeigen = true;
                if (!donotrollback && DbTransaction != null)
                {
                    DbTransaction.Rollback();
                }
            }
            return true;
        }

        /// <summary>
        /// Checks stock keeping, builds purchase data with the current date, and passes everything
        /// to Aus_Um_lagern. The position type comes from LeoEntnahme when it implements
        /// IArtikelPosition and is Leerposition otherwise. The partner is LeoEntnahme's supplier,
        /// or null when no lot is given.
        /// </summary>
        public static void Auslagern_PPS(Variante Artikel, LagerPlatz LagerPlatz, decimal Menge, WaWi.Artikel.Lagerverwaltung.Lagerhistory.Bewegungsobjekt Bewegungsobjekt, LagerEinzelobjekt LeoEntnahme, LEOTyp LeoTyp, Lagerhaltungsstrategien LHS, bool KBSPrüfen = true)
        {
            if (!Artikel.BasisArtikel.Bestandführung) return;
            EinkaufDaten ED = new EinkaufDaten();
            ED.SetzteAkuellesDatum();
            decimal TempT;
            Aus_Um_lagern(Artikel, LagerPlatz, null, LeoEntnahme, ED, (LeoEntnahme is IArtikelPosition ? ((IArtikelPosition)LeoEntnahme).Positionstyp : PositionsTyp.Leerposition), Bewegungsobjekt, Menge, (LeoEntnahme == null ? null : LeoEntnahme.Lieferant), Option.Normal, out TempT, LeoTyp, false, false, null, LHS, false, false);
        }

        /// <summary>
        /// Removes Menge from the lots held for partner GP. It chooses one place and variant from
        /// the lots it finds, takes the quantity from those lots and books one movement. It returns
        /// false when no lots are found. Cancellations and errors are rethrown after a rollback,
        /// and true is returned only after the commit.
        /// </summary>
        public static bool AuslagernBeistellung_2ndFnkt(Variante Artikel, WaWi.Artikel.Lagerverwaltung.LagerPlatz Lagerplatz, WaWi.Artikel.Lagerverwaltung.Lagerhistory.Bewegungsobjekt Bewegungsobjekt, decimal Menge, WaWi.Geschäftspartner.Geschäftspartner GP, IEntnahmeEinlagerungZuo ZUO, bool InterneLB, bool AutoBestandNull, ZephirDate MHD, Lagerhaltungsstrategien LHS)
        {
            decimal Originalmenge = Menge;
            LagerEinzelobjekt.LöscheUnbenutzteObjekte();
            LEOList LEOtab = null;
            LagerPlatz TempLagPlatz = Lagerplatz;
            LagerBereich lb = Lagerplatz.LagerBereich;
            // With place management, each place of the area that holds the article is searched in
            // turn. The first place that yields lots is used.
            if (Artikel.BasisArtikel.LagerplatzFührung)
            {
                foreach (LagerPlatz tmpLagPlatz in lb.LagerplätzeFürArtikel(Artikel))
                {
                    LEOtab = LagerEinzelobjekt.Suchen(Artikel, tmpLagPlatz, Originalmenge, false, GP, LEOTyp.Bestand, null, MHD);
                    if (LEOtab != null && LEOtab.Count != 0)
                    {
                        TempLagPlatz = tmpLagPlatz;
                        break;
                    }
                }
            }
            else
            {
                LEOList score;
                LEOList_Score temp = new LEOList_Score();
                // Without place management, the lots are searched only on the given place, using
                // the partner derived from GP, the target document type and the strategy LHS.
                LEOtab = LagerEinzelobjekt.Suchen2_Ext(Artikel, new List<string>(), new List<string>(), new List<string>(), null, true, TempLagPlatz, null, null, null, -1, Originalmenge, true, false, Bewegungsobjekt.Einkauf,
                    GetGeschäftspartner(GP, TempLagPlatz, Bewegungsobjekt.ZielBelegTyp, null, PositionsTyp.Leerposition), LEOTyp.Bestand, null, out score, ref temp, 0, false, false, null, MHD, LHS);
            }

            string ArtBezeichnung;
            if (InterneLB)
            {
                ArtBezeichnung = "Kundenbeistellung {0}-{1} zum Kunden {2}";
            }
            else
            {
                ArtBezeichnung = "Lieferantenbeistellung {0}-{1} zum Lieferanten {2}";
            }

            decimal Gesamtbestand = 0;
            LagerEinzelobjekt temp2 = null;
            if (LEOtab == null || LEOtab.Count == 0)
            {
                if (Artikel.BasisArtikel.LagerplatzFührung)
                {
                    // Only articles with place management produce this message. The others return
                    // false silently.
                    VerweisManager.SendMessage(Sprachtools.Translate("Es wurde keine {3} gefunden.\r\nBitte überprüfen Sie, ob der Artikel nicht bereits verbraucht oder ausgebucht wurde.", new object[] { Artikel.Nummer, Artikel.Bezeichnung, GP.Firmenname, ArtBezeichnung }), Sprachtools.Translate("Achtung!", System.Array.Empty<object>()), null, null, null, MessageOutput.Messagebox);
                }
                return false;
            }
            else
            {
                // Stock is summed only for non-zero lots with the same place and variant as the
                // first non-zero lot. That place is used for the booking.
                foreach (LagerEinzelobjekt loe in LEOtab)
                {
                    if (loe.Menge != 0)
                    {
                        // Example: lots A(place 1, 0), B(place 1, 3), C(place 2, 5), D(place 1, 2)
                        // give Gesamtbestand 5 from B and D. C is skipped and temp2 ends as D, the
                        // last matching lot.
                        if (temp2 == null || (temp2.LagerplatzID == loe.LagerplatzID && temp2.VariantenID == loe.VariantenID))
                        {
                            Gesamtbestand += loe.Menge;
                            TempLagPlatz = LagerManager.GetLagerPlatz(loe.LagerplatzID);
                            temp2 = loe;
                        }
                    }
                }

                // When every lot found has quantity 0, the first lot and its place are used, with
                // a total of 0.
                if (temp2 == null)
                {
                    temp2 = LEOtab[0];
                    TempLagPlatz = LagerManager.GetLagerPlatz(temp2.LagerplatzID);
                    Gesamtbestand = temp2.Menge;
                }
            }

            decimal BestandKBS;
            // Validated against the chosen place with GP's ID as the partner filter. This may
            // throw before the transaction begins.
            LagerVariante lv = CheckAuslagernArguments(Artikel, TempLagPlatz, Originalmenge, Bewegungsobjekt, GP == null ? new int[] { } : new int[] { GP.ID }, out BestandKBS);

            bool Done = false;
            try
            {
                // The transaction is held by the current connection itself, so commit and rollback
                // below go through DbConnection.Current.
                DbConnection.Current.BeginTransaction_OBSOLETE();

                // Handles a request larger than the summed stock of the chosen lots.
                if (temp2 == null || Originalmenge > Gesamtbestand)
                {
                    if (!Artikel.BasisArtikel.NegativbestandZulassen)
                    {
                        if (!AutoBestandNull)
                        {
                            string BasisEinheit = Artikel != null && Artikel.BasisArtikel != null ? Artikel.BasisArtikel.VKEinheit : "";
                            VerweisManager.SendMessage(Sprachtools.Translate("Es wurde kein ausreichender Bestand der {5} gefunden.\r\nDer aktuelle Bestand ist {3} {4}.", new object[] { Artikel.Nummer, Artikel.Bezeichnung, GP.Firmenname, Gesamtbestand.ToString("n4"), BasisEinheit, ArtBezeichnung }), Sprachtools.S_Achtung, MessageType.Warning, null, null, MessageOutput.Messagebox);
                            // Without AutoBestandNull a shortfall cancels the removal. The finally
                            // block rolls back and the exception reaches the caller.
                            throw new Exception("Abgebrochen!");
                        }
                        else if (lv.Bestand > Originalmenge)
                        {
                            // The user is asked only when the variant's stock on the place exceeds
                            // the requested quantity. Otherwise the quantity is cut without
                            // asking. Answering No cancels the removal.
                            if (VerweisManager.SendMessage_OBSOLETE(Sprachtools.Translate("Der Bestand der {6} im Lager '{3}' ({4}) ist geringer als die auszubuchende Menge ({5}).\r\nDer Bestand wird in diesem Fall auf 0 gesetzt. Das kann zu Inkonsistenzen führen. Möchten Sie fortfahren?", new object[] { Artikel.Nummer, Artikel.Bezeichnung, GP.Firmenname, lv.LagerBereich.Bezeichnung, Gesamtbestand.ToString("n4"), Originalmenge.ToString("n4"), ArtBezeichnung }), "Achtung", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.No)
                            {
                                throw new Exception("Abgebrochen!");
                            }
                        }
                        // Both AutoBestandNull paths cut the quantity to what the lots hold.
                        // Example: a request of 10 against lots of 6 books 6.
                        Originalmenge = Gesamtbestand;
                    }
                    else
                    {
                        // When negative stock is allowed the quantity stays unchanged. The lot
                        // loop below never takes more than a lot holds, so any excess is booked
                        // and subtracted from the stock but left out of the lots.
                        if (!LagerbestandsWarnungIgnorieren && Artikel.BasisArtikel.Negativbestandwarnung)
                        {
                            Message_Negativbestand(Artikel, TempLagPlatz, Menge);
                        }
                    }
                }

                // The single lot temp2 is enough, so the whole quantity is taken from it alone.
                if (temp2.Menge >= Originalmenge)
                {
                    if (ZUO != null)
                    {
                        ZUO.Create(temp2.ID, Originalmenge);
                    }

                    temp2.Menge -= Originalmenge;
                    temp2.Save();
                }
                else
                {
                    decimal mengeCopy = Originalmenge;
                    int temp_LagerplatzID = temp2.LagerplatzID;
                    int temp_VarianteID = temp2.VariantenID;

                    // Otherwise the quantity is spread over all lots with temp2's place and
                    // variant, in list order.
                    foreach (LagerEinzelobjekt loe in LEOtab)
                    {
                        if (loe.VariantenID == temp_VarianteID && loe.LagerplatzID == temp_LagerplatzID)
                        {
                            // Example: 7 needed from lots of 3 and 5 takes 3, then 4, leaving 1 in
                            // the second lot.
                            decimal loe_Anzahl = Math.Min(mengeCopy, loe.Menge);

                            if (ZUO != null)
                            {
                                ZUO.Create(loe.ID, loe_Anzahl);
                            }

                            mengeCopy -= loe_Anzahl;
                            loe.Menge -= loe_Anzahl;
                            loe.Save();

                            if (mengeCopy <= 0)
                            {
                                break;
                            }

                        }
                    }
                }

                // Books the movement with the stock from before BestandAnpassen, and with temp2's
                // serial, batch, drawing number and version.
                WaWi.Artikel.Lagerverwaltung.Lagerhistory.Lagerbewegung.LagerBewegungBuchen(DbConnection.Current,
                    Originalmenge, lv.Bestand, TempLagPlatz, Bewegungsobjekt, Artikel, temp2.Serial, temp2.Charge, temp2.Zeichnungsnummer, temp2.Version, "", false, MHD);

                lv.BestandAnpassen(-Originalmenge);
                // Unused lots are removed inside the transaction, after the booking and the stock
                // adjustment.
                LagerEinzelobjekt.LöscheUnbenutzteObjekte();
                DbConnection.Current.Commit_OBSOLETE();
                Done = true;
            }
            finally
            {
                inventurmeldunganzeigen = true;
                // Done is set only after the commit, so any exception thrown before it leads to a
                // rollback.
                if (!Done)
                {
                    DbConnection.Current.Rollback_OBSOLETE();
                }
            }

            return Done;
        }

        public static decimal Bestand(Variante Artikel, LagerPlatz Lagerplatz)
        {
            // Reads the variant's stock on the place through GetLagerInfo.
            return GetLagerInfo(Artikel.ID, Lagerplatz, false).Bestand;
        }

        /// <summary>
        /// Liefert den Bestand eines Artikels im angegebenen Lagerplatz
        /// </summary>
        /// <param name="Lagerplatz">Das zu prüfende Lager.</param>
        /// <returns>Der Lagerbestand als Dezimalwert.</returns>
        public static decimal Bestand(int ArtikelID, LagerPlatz Lagerplatz)
        {
            return GetLagerInfo(ArtikelID, Lagerplatz, false).Bestand;
        }

        /// <summary>
        /// Liefert den Bestand eines Artikels in gegebenem Lagerplatz oder Gesamt
        /// </summary>
        /// <param name="LagerplatzID">ID des Lagerplatzes wenn 0 dann gesamt</param>
        public static decimal Bestand(int ArtikelID, string Chargennummer, int LagerplatzID)
        {
            // Sums the quantities of one batch, counting only rows with xNullMengeFlag 0 and no
            // FapID. A LagerplatzID of 0 or less sums the batch over all places.
            IList R;
            string sql = "SELECT SUM(fpMenge) AS Bestand FROM lagereinzelobjekte" +
                " WHERE FapID IS NULL AND xNullMengeFlag=0 AND VariantenID=" + ArtikelID.ToString() +
                " AND aChargenNummer=" + DbTools.ValueToDBValue(Chargennummer);

            if (LagerplatzID > 0) sql += " AND LagerplatzID=" + LagerplatzID.ToString();

            R = DbConnection.Current.getSingleColumn(sql);
            if (R != null && R.Count > 0)
            {
                return Convert.ToDecimal(R[0]);
            }
            else return 0;
        }

        /// <summary>
        /// Überprüft Parameter der Funktion AuslagernPPS.
        /// Es werden alle Parameter geprüft, die später zu Buchungsfehlern führen können.
        /// </summary>
        private static LagerVariante CheckAuslagernArguments(Variante Artikel, LagerPlatz LagerPlatz, decimal Menge,
            Bewegungsobjekt Bewegungsobjekt, int[] KBSKundenIDs, out decimal BestandKBS, bool KBSPrüfen = true)
        {
            if (LagerPlatz == null)
            {
                throw new DatabaseLibrary.Base.ZephirIllegalOperationException(Sprachtools.Translate("Sie müssen ein Ziellager für '{0}' ({1}) festlegen.", Artikel.Bezeichnung, Artikel.Artikelnummer));
            }

            // The minimum-stock message is shown again only when the article or the place differs
            // from the previous call. Repeated removals of the same pair warn once.
            if (!(LetzterArtikel == Artikel.QualifizierteNummer && LetzterLagerPlatz == LagerPlatz.ToString()))
            {
                meldunganzeigen = true;
            }

            LetzterArtikel = Artikel.QualifizierteNummer;
            LetzterLagerPlatz = LagerPlatz.ToString();

            // LetzteWarnung is 0 after a clean check. 1 means below minimum or stock cut to what
            // is on hand, 2 means negative stock with a warning, and 4 means the cut left nothing.
            LetzteWarnung = 0;

            if (LagerPlatz.LagerSperre)
            {
                throw new DatabaseLibrary.Base.ZephirIllegalOperationException(Sprachtools.Translate("Das Lager ist gesperrt!\nEs dürfen keine Lagerbewegungen stattfinden!\nArtikelNr.: {0} Lager: {1}", Artikel.Artikelnummer, LagerPlatz.LagerBereich.Lager.ToString()));
            }
            if (LagerPlatz.LagerBereichSperre)
            {
                throw new DatabaseLibrary.Base.ZephirIllegalOperationException(Sprachtools.Translate("Der Lagerbereich ist gesperrt!\nEs dürfen keine Lagerbewegungen stattfinden!\nArtikelNr.: {0} Lager: {1}", Artikel.Artikelnummer, LagerPlatz.LagerBereich.ToString()));
            }
            if (Menge <= 0 && !Artikel.BasisArtikel.NegativbestandZulassen)
            {
                throw new ArgumentOutOfRangeException(Sprachtools.Translate("Die Menge für den Artikel '{0}' ({1}) muss größer null sein.", Artikel.Bezeichnung, Artikel.Artikelnummer));
            }

            LagerVariante lv =
                 GetLagerVariante(LagerPlatz, Artikel);

            if (lv.Gesperrt)
            {
                throw new DatabaseLibrary.Base.ZephirIllegalOperationException(Sprachtools.Translate("Die Aktion kann nicht ausgeführt werden, da das Lager für den Artikel '{0}' ({1}) gesperrt wurde.", Artikel.Bezeichnung, Artikel.Artikelnummer));
            }

            bool InterneBeistellung = LagerPlatz.IsKundenbeistellung;
            decimal Bestand = lv.Bestand;

            // On a customer provision place with partner IDs, the check uses only those partners'
            // lots instead of the variant's whole stock on the place. A first ID of 0 disables
            // this filter.
            if ((KBSPrüfen) && InterneBeistellung && KBSKundenIDs.Length > 0 && KBSKundenIDs[0] != 0)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.AppendFormat("SELECT SUM(leo.fpMenge) AS Menge FROM lagereinzelobjekte leo JOIN lagerplatz p USING (LagerplatzID) WHERE p.LagerplatzID={0} AND leo.xNullMengeFlag=0 AND leo.VariantenID={1} AND leo.FAPID IS NULL AND leo.LieferantID IN (", LagerPlatz.ID, Artikel.VariantenID);
                foreach (int KundenID in KBSKundenIDs)
                {
                    sb.AppendFormat("{0},", KundenID);
                }
                // The guard above makes sure at least one ID was appended before the trailing
                // comma is replaced.
                sb[sb.Length - 1] = ')';
                object obj = DbConnection.Current.getScalar(sb.ToString());
                // A null result means no matching lots and counts as 0.
                Bestand = (obj == null ? 0 : Convert.ToDecimal(obj));
            }

            // Example: Min 10, Bestand 12, Menge 5 gives 7, which is below 10 and warns. A Min of
            // 0 turns the check off.
            if (lv.Min != 0
                && Bestand - Menge < lv.Min
                && !LagerbestandsWarnungIgnorieren
                && meldunganzeigen)
            {
                // Terminal_PPS users get no message, and meldunganzeigen stays true for them.
                if (User.Current.Benutzertyp != Benutzertyp.Terminal_PPS)
                {
                    VerweisManager.SendMessage(Sprachtools.Translate("Achtung: Der Lagerbestand des Artikels {0} ({1}) im Lagerplatz {2} ({3}) befindet sich unter dem Minimumbestand.", Artikel.Bezeichnung, Artikel.Artikelnummer, LagerPlatz.FullName, LagerPlatz.FullNumber), null, null, null, null, MessageOutput.Messagebox);
                    meldunganzeigen = false;
                }
            }
            if (lv.Min != 0 && Bestand - Menge < lv.Min)
            {
                LetzteWarnung = 1;
            }
            // Shown once until a removal resets inventurmeldunganzeigen in its finally block.
            // Inventory movements themselves never trigger it.
            if (inventurmeldunganzeigen && lv.Inventursperre == true
                     && Bewegungsobjekt.Bewegungsbereich != Lagerhistory.Bewegungsbereich.Inventur)
            {
                if (User.Current.Benutzertyp != Benutzertyp.Terminal_PPS)
                {
                    VerweisManager.SendMessage(Sprachtools.Translate("Der Artikel {0} befindet sich in dem angegebenen Lager gerade in der Inventur. Es kann zu Fehlern bei der Zählung kommen.", Artikel.Bezeichnung), null, null, null, null, MessageOutput.Messagebox);
                    inventurmeldunganzeigen = false;
                }
            }
            if (Bestand - Menge < 0)
            {
                if (!Artikel.BasisArtikel.NegativbestandZulassen)
                {
                    // When warnings are ignored and no exception is demanded, the check passes.
                    // Because Menge is a value parameter, cutting it to Bestand only decides
                    // LetzteWarnung; the caller's quantity is unchanged.
                    if (LagerbestandsWarnungIgnorieren && !TrotzdemAusnahmeWerfen)
                    {
                        Menge = Bestand;
                        LetzteWarnung = Menge == 0 ? 4 : 1;
                    }
                    else
                    {
                        // On customer provision places a shortfall always throws here. On other
                        // places it throws only when the article requires negative-stock checks,
                        // and otherwise passes silently.
                        if (InterneBeistellung)
                        {
                            throw new LagerbestandWirdNegativException(Artikel, LagerPlatz, Sprachtools.Translate("Der Bestand des Kundenbeistellartikels {0} im angegebenen Lager reicht nicht aus.", Artikel.Nummer));
                        }
                        else if (Artikel.Negativbestandprüfen)
                        {
                            throw new LagerbestandWirdNegativException(
                                Sprachtools.Translate("Der Lagerbestand des Artikels ist zu klein.\r\n") +
                                Sprachtools.Translate(" • Artikel-Nr.: {0}\r\n", Artikel.Artikelnummer) +
                                Sprachtools.Translate(" • Artikel-Bez.: {0}\r\n", Artikel.Bezeichnung) +
                                Sprachtools.Translate(" • Lager-Nr.: {0}\r\n", (LagerPlatz == null ? Sprachtools.Translate("[leer]") : LagerPlatz.FullNumber)) +
                                Sprachtools.Translate(" • Lager: {0}\r\n", (LagerPlatz == null ? Sprachtools.Translate("[leer]") : LagerPlatz.FullName)) +
                                Sprachtools.Translate(" • Lagerbestand: {0}\r\n", (LagerPlatz == null ? Sprachtools.Translate("[unbekannt]") : GetLagerInfo(Artikel.ID, LagerPlatz, true).Bestand.ToString())) +
                                Sprachtools.Translate(" ( Artikelbestand: {0} )", GetLagerInfo(Artikel.ID).Bestand));
                        }
                    }
                }
                else
                {
                    // When negative stock is allowed the check never throws, and at most a warning
                    // is shown.
                    if (Artikel.BasisArtikel.Negativbestandwarnung)
                    {
                        LetzteWarnung = 2;
                        if (!LagerbestandsWarnungIgnorieren && User.Current.Benutzertyp != Benutzertyp.Terminal_PPS)
                        {
                            if (InterneBeistellung)
                            {
                                VerweisManager.SendMessage(Sprachtools.Translate("Achtung: Der Lagerbestand des Artikels {0} reicht nicht aus.", Artikel.Artikelnummer), null, null, null, null, MessageOutput.Messagebox);
                            }
                            else if (Bewegungsobjekt.Negativwarnung && Artikel.Negativbestandprüfen)
                            {
                                Message_Negativbestand(Artikel, LagerPlatz, Menge);
                                // The negative-stock message is shown once per movement object,
                                // because its Negativwarnung flag is cleared after the first
                                // message.
                                Bewegungsobjekt.Negativwarnung = false;
                            }
                        }
                    }
                }
            }
            // This is the provision-specific sum when the partner filter applied, and the
            // variant's stock on the place otherwise.
            BestandKBS = Bestand;
            return lv;
        }
        #endregion
    }
}
