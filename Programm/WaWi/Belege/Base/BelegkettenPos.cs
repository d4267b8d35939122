/*
 * Collects the positions along a document chain and then adds an invoiced quantity to each of them
 * in one database transaction. GetPosList walks predecessor positions from a follow-up position.
 * Main-document positions go into DictHB and follow-up positions into DictFB, each keyed by
 * position ID with the document ID as value. Callers can drop entries with the Remove methods
 * before calling Update_InRechnung. Update_InRechnung reloads each collected position, writes its
 * clamped InRechnung and rechecks its document.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.ExceptionServices;
using DatabaseLibrary;
using WaWi.Belege.Interfaces;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Misc;

namespace WaWi.Belege.Base;

public class BelegkettenPos
{
    private readonly DbConnection dbConn;

    private readonly IBeleg beleg;

    /// <summary>
    /// Position ID to document ID for main-document positions. Update_InRechnung needs both values
    /// to load the position.
    /// </summary>
    public Dictionary<int, int> DictHB = new Dictionary<int, int>();

    public Dictionary<int, int> DictFB = new Dictionary<int, int>();

    public BelegkettenPos(DbConnection DbConn, IBeleg Beleg)
    {
        dbConn = DbConn;
        beleg = Beleg;
    }

    /// <summary>
    /// Recursive walk over predecessor positions that stays on one side, purchase or sales.
    /// Dictionary.Add throws if the same position ID is reached twice before the dictionaries are
    /// cleared.
    /// </summary>
    private void Beleghinzufügen(IArtikelPosition Pos, bool Haupbeleg = false, bool Stornobeleg = false)
    {
        if (Pos == null)
        {
            return;
        }

        if (Haupbeleg)
        {
            DictHB.Add(Pos.ID, Pos.BelegID);

            if (!(Pos.VorgängerPosition != null))
            {
                return;
            }

            // The walk stops at inquiry and quotation documents, which are not recorded as main
            // documents.
            if (Pos.VorgängerPosition.Beleg.BelegTyp != BelegTyp.Anfrage && Pos.VorgängerPosition.Beleg.BelegTyp != WindowsControlLibrary.Belege.BelegTyp.Angebot)
            {
                // For a cancellation, the walk ends before a call-off document, so that document
                // and everything before it are not updated.
                if (BelegTypen.IstAbrufbeleg(Pos.VorgängerPosition.Beleg.BelegTyp) && Stornobeleg)
                {
                    return;
                }

                if ((BelegTypen.IstEinkaufbeleg(Pos.Beleg.BelegTyp) && BelegTypen.IstEinkaufbeleg(Pos.VorgängerPosition.Beleg.BelegTyp)) || (BelegTypen.IstVerkaufbeleg(Pos.Beleg.BelegTyp) && BelegTypen.IstVerkaufbeleg(Pos.VorgängerPosition.Beleg.BelegTyp)))
                {
                    Beleghinzufügen(Pos.VorgängerPosition, Haupbeleg: true, Stornobeleg);
                }
            }
        }
        else if (!BelegTypen.IstHauptbelegOhneRetourenFB(Pos.Beleg.BelegTyp))
        {
            DictFB.Add(Pos.ID, Pos.BelegID);

            if (Pos.VorgängerPosition != null)
            {
                // A return order is recorded, but its predecessors are not followed.
                if (BelegTypen.IstRetoureauftrag(Pos.Beleg.BelegTyp))
                {
                    return;
                }

                if ((BelegTypen.IstEinkaufbeleg(Pos.Beleg.BelegTyp) && BelegTypen.IstEinkaufbeleg(Pos.VorgängerPosition.Beleg.BelegTyp)) || (BelegTypen.IstVerkaufbeleg(Pos.Beleg.BelegTyp) && BelegTypen.IstVerkaufbeleg(Pos.VorgängerPosition.Beleg.BelegTyp)))
                {
                    // The recursion uses the defaults, so every position reached from here is
                    // recorded as a follow-up position.
                    Beleghinzufügen(Pos.VorgängerPosition);
                }
            }
        }
    }

    /// <summary>
    /// Clears both dictionaries and then refills them. The follow-up walk starts at the
    /// predecessor, and the main walk starts at BestellungsPosition unless the position belongs to
    /// a return order.
    /// </summary>
    internal void GetPosList(FolgeArtikelPosition FolgePos, bool Stornobeleg = false, bool Retourenauftrag = false)
    {
        DictFB.Clear();
        DictHB.Clear();

        Beleghinzufügen(FolgePos.VorgängerPosition);

        if (!Retourenauftrag)
        {
            Beleghinzufügen(FolgePos.BestellungsPosition, Haupbeleg: true, Stornobeleg);
        }
    }

    internal void Remove_HBPos(int HBPositionID)
    {
        DictHB.Remove(HBPositionID);
    }

    internal void Remove_FBPos(int FBPositionID)
    {
        DictFB.Remove(FBPositionID);
    }

    /// <summary>
    /// Adds Menge to InRechnung for every collected position; a negative Menge lowers it. It saves
    /// each value with a direct UPDATE, runs the completeness check of the owning document and
    /// commits all of this together.
    /// </summary>
    internal bool Update_InRechnung(decimal Menge, IArtikelPosition VorgängerPos)
    {
        // Starts with the dummy so that catch and finally have an object to call if opening the
        // real transaction throws.
        IDbTransaction transaction = DummyTransaction.Instance;
        try
        {
            BelegController belegController = beleg.Belegcontroller;
            transaction = dbConn.BeginTransaction_OBSOLETE();
            bool istStorno = BelegTypen.IstStornobeleg(beleg.BelegTyp);
            // Main documents locked here stay locked until the follow-up documents below are done:
            // their temporary edit mode needs the main document in edit mode.
            List<BelegBase> gesperrteHauptbelege = new List<BelegBase>();

            // Main documents are updated for a cancellation only when the predecessor is a
            // BasisArtikelPosition.
            if (DictHB.Count > 0 && (!istStorno || VorgängerPos is BasisArtikelPosition))
            {
                foreach (int positionID in DictHB.Keys)
                {
                    IArtikelPosition hauptPosition = belegController.Lade_HauptbelegArtikelPosition(DictHB[positionID], positionID);
                    if (hauptPosition == null)
                    {
                        continue;
                    }

                    if (!istStorno || !beleg.IstGaebBeleg)
                    {
                        // Clamped to the range from 0 to the ordered quantity plus over-delivery.
                        // Example: InRechnung 8, Menge 5, quantity 10, over-delivery 2 gives 13,
                        // which is stored as 12.
                        hauptPosition.InRechnung = FMath.Clamp(hauptPosition.InRechnung + Menge, 0m, hauptPosition.Menge + hauptPosition.Überlieferungsmenge);
                    }

                    BelegBase hauptBeleg = hauptPosition.Beleg as BelegBase;
                    bool editmodusGesetzt = false;
                    // A document already in edit mode takes this document's lock token if it has
                    // none. Otherwise edit mode is requested here and ended after the loop.
                    if (hauptBeleg.Editiermodus)
                    {
                        hauptBeleg.SetRowLockerToken_ISNULL(beleg.RowLockerToken);
                        hauptBeleg.SetModified();
                    }
                    else
                    {
                        editmodusGesetzt = true;
                        hauptBeleg.QueryEditmode(false);
                    }

                    // The fpMenge<>0 filter leaves zero-quantity rows unchanged in the database.
                    // RetoureMenge is written only for cancellations.
                    dbConn.nonquery("UPDATE bestellungartikelpositionen SET fpInRechnung=" + DbTools.ValueToDBValue(hauptPosition.InRechnung) + (istStorno ? ",fpRetoureMenge=" + DbTools.ValueToDBValue(hauptPosition.RetoureMenge) : "") + string.Format(" WHERE fpMenge<>0 AND BestellungArtikelPositionenID={0}", positionID));
                    hauptBeleg.KomplettPrüfung();

                    if (editmodusGesetzt)
                    {
                        gesperrteHauptbelege.Add(hauptBeleg);
                    }
                }
            }

            if (DictFB.Count > 0)
            {
                foreach (int positionID in DictFB.Keys)
                {
                    FolgeArtikelPosition folgePosition = belegController.Lade_FolgebelegArtikelPosition(positionID);
                    if (folgePosition == null)
                    {
                        continue;
                    }

                    BelegBase folgeBeleg = folgePosition.Beleg as BelegBase;
                    // Follow-up positions are clamped to their quantity alone, with no
                    // over-delivery allowance.
                    folgePosition.InRechnung = FMath.Clamp(folgePosition.InRechnung + Menge, 0m, folgePosition.Menge);
                    folgeBeleg.SetRowLockerToken_ISNULL(beleg.RowLockerToken);

                    if (!folgeBeleg.Editiermodus)
                    {
                        folgeBeleg.SetTempEditiermodus(folgePosition);
                    }

                    folgeBeleg.SetModified();

                    dbConn.nonquery("UPDATE einkaufartikelpositionen  SET fpInRechnung=" + DbTools.ValueToDBValue(folgePosition.InRechnung) + string.Format(" WHERE fpMenge<>0 AND EinkaufArtikelPositionenID={0}", positionID));
                    folgeBeleg.KomplettPrüfung();
                }
            }

            foreach (BelegBase hauptBeleg in gesperrteHauptbelege)
            {
                hauptBeleg.LeaveEditmode();
            }

            transaction.Commit();
            return true;
        }
        catch (Exception ex)
        {
            transaction.Rollback();
            // Rethrows the original exception with its stack trace after the rollback, so a
            // failure reaches the caller as an exception, not as false.
            ExceptionDispatchInfo.Capture(ex).Throw();
            return false;
        }
        finally
        {
            transaction.Dispose();
        }
    }
}
