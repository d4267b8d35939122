/*
 * Loads user groups and their parent-child links (RootID to NodeID) into in-memory tables, and
 * edits, saves, duplicates and deletes them. Loading happens under a read table lock, together
 * with each table's version counter from lockedtables. QueryEditmode takes write locks on three
 * tables and reloads any table whose version changed since loading. Save and Delete bump those
 * versions so other instances notice the change. Read_Gruppen walks the link tree from one group
 * and merges the role rights of every reachable subgroup and of the group itself. curCursor marks
 * the selected group row, and ID, Name and Beschreibung all read from it.
 */
using DatabaseLibrary;
using DatabaseLibrary.Base;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Linq;

namespace WindowsControlLibrary.Benutzerverwaltung
{

    public class Gruppe : ILockableDatensatz
    {
        /// <summary>
        /// Rights blob of the selected group. Add and Select set it, and Save compares it with the
        /// stored row and writes it back if different.
        /// </summary>
        internal byte[] blobRollenRechte = new byte[0];//Eigene Gruppenrechte
        internal List<KeyValuePair<Rolle, byte>> listRollenRechteGruppen = new List<KeyValuePair<Rolle, byte>>();
        /// <summary>
        /// RootID/NodeID pairs copied from the link table. They are sorted by RootID because the
        /// loading query orders them that way.
        /// </summary>
        internal int[,] gb1;
        internal ZephirDataTable zdtGroup;
        internal ZephirDataTable zdtGroupRef;
        /// <summary>
        /// Merged and masked rights per role, as produced by Read_Gruppen.
        /// </summary>
        internal SortedList<Rolle, RolleAccess> slRollenRechte;

        private DbConnection dbConn;
        /// <summary>
        /// Row index of the selected group; -1 means no selection.
        /// </summary>
        private int curCursor = -1;
        private int iName, iGruppenID, iBeschreibung, iRollenRechte;
        private bool editierModus, modified, isnew;

        private LockedTable[] lck;
        private int gruppenID;
        /// <summary>
        /// Versions seen at the last load, compared with lockedtables to detect changes by other
        /// instances.
        /// </summary>
        private int ugVersion, grpVersion, refVersion;

        public Gruppe()
        {

            dbConn = DbConnection.Current;
            try
            {
                // The read lock keeps both tables and the version numbers consistent with each
                // other. The finally block releases it even if a query throws.
                dbConn.Datenbankverbindung.LockTables("lockedtables", " READ, benutzergruppen READ, benutzergruppenref READ, user_gruppen READ");

                zdtGroup = new ZephirDataTable(dbConn, "benutzergruppen", "SELECT * FROM benutzergruppen", null, "GruppenID");
                zdtGroupRef = new ZephirDataTable(dbConn, "benutzergruppenref", "SELECT RootID,NodeID FROM benutzergruppenref ORDER BY RootID,NodeID", null, true, "RootID", "NodeID");

                ugVersion = Convert.ToInt32(dbConn.getScalar("SELECT Version FROM lockedtables WHERE aTabelle='user_gruppen'"));
                grpVersion = Convert.ToInt32(dbConn.getScalar("SELECT Version FROM lockedtables WHERE aTabelle='benutzergruppen'"));
                refVersion = Convert.ToInt32(dbConn.getScalar("SELECT Version FROM lockedtables WHERE aTabelle='benutzergruppenref'"));
            }
            finally
            {
                dbConn.UnlockTables();
            }

            // Link rows have a composite RootID/NodeID key whose values are set explicitly, so no
            // automatic numbering is used.
            zdtGroupRef.AutoInc = false;

            iName = zdtGroup.GetOrdinal("aName");
            iGruppenID = zdtGroup.GetOrdinal("GruppenID");
            iBeschreibung = zdtGroup.GetOrdinal("aBeschreibung");
            iRollenRechte = zdtGroup.GetOrdinal("blobRollenRechte");
        }

        #region "Eigenschaften"

        public bool Editiermodus
        {
            get { return editierModus; }
        }

        public bool IsNew
        {
            get { return isnew; }
        }

        public bool Modified
        {
            get { return modified; }
        }

        public int ID
        {
            // Moves the table cursor to the selection as a side effect, and caches the ID in
            // gruppenID.
            get
            {
                if (curCursor == -1) return -1;
                zdtGroup.MoveTo(curCursor);
                gruppenID = zdtGroup.GetInt32(iGruppenID);
                return gruppenID;
            }
        }

        public string Beschreibung
        {
            // Returns an empty string when the table has no rows.
            get
            {
                zdtGroup.MoveTo(curCursor);
                if (zdtGroup.RowCount > 0)
                    return zdtGroup.GetString(iBeschreibung);
                else return "";
            }
        }

        public string Name
        {
            get
            {
                zdtGroup.MoveTo(curCursor);

                if (zdtGroup.RowCount > 0)
                    return zdtGroup.GetString(iName);
                else return "";

            }
        }

        #endregion

        #region "Methoden"

        /// <summary>
        /// Appends a new row with group ID 0 as a placeholder until Save assigns the real one. The
        /// row receives its own copy of the rights array, and a null array becomes empty.
        /// </summary>
        public void Add(string Name, string Beschreibung, byte[] RollenRechte)
        {
            curCursor = zdtGroup.AddRow() - 1;
            zdtGroup[iGruppenID] = 0;
            zdtGroup[iName] = Name;
            zdtGroup[iBeschreibung] = Beschreibung;

            blobRollenRechte = RollenRechte ?? new byte[0];
            byte[] _blobRollenRechte = new byte[blobRollenRechte.Length];

            if (_blobRollenRechte.Length > 0)
                blobRollenRechte.CopyTo(_blobRollenRechte, 0);
            zdtGroup[iRollenRechte] = _blobRollenRechte;
            isnew = true;
        }

        public void Delete()
        {
            // Unsaved link rows are removed first, walking from the last row back to the start.
            int GruppenID = this.ID;

            zdtGroupRef.Last();
            while (!zdtGroupRef.BOF)
            {
                if (zdtGroupRef.IsNew())
                {
                    if (zdtGroupRef.DeleteRow() > zdtGroupRef.Cursor + 1)
                        zdtGroupRef.Prior();
                }
                else
                    zdtGroupRef.Prior();
            }

            zdtGroup.DeleteRow();

            // Each flag marks a table whose version must be bumped: the first is set when
            // user-to-group assignments still reference this group, the others when the group or
            // link table has pending changes.
            bool UpdúsersGRP = dbConn.gettext($"SELECT COUNT(GruppenID) FROM user_gruppen WHERE GruppenID={GruppenID}") != "0";
            bool UpdroupsGRP = zdtGroup.IsTableModified();
            bool UpdelationsGRP = zdtGroupRef.IsTableModified();

            if (UpdúsersGRP || UpdroupsGRP || UpdelationsGRP)
            {
                // Outside edit mode the locks are taken here, so that lck exists for IncVersion.
                if (!editierModus) Lock();

                try
                {
                    zdtGroup.Update();

                    if (UpdúsersGRP) ugVersion = lck[0].IncVersion();
                    if (UpdroupsGRP) grpVersion = lck[1].IncVersion();
                    if (UpdelationsGRP) refVersion = lck[2].IncVersion();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            // Clears the selection and leaves edit mode, which also releases the locks.
            curCursor = -1;
            modified = false;
            LeaveEditmode();
        }

        public void Dispose()
        {
            Unlock();
        }

        /// <summary>
        /// Copies the row in the database under the new name and returns the new ID. The in-memory
        /// table then gets a matching row, marked unmodified because it already exists in the
        /// database.
        /// </summary>
        public int Duplicate(int ID, string Name)
        {
            int Gruppeneu = dbConn.InsertSelect_ID("benutzergruppen", "benutzergruppen",
                "GruppenID=" + ID, new Parameter("aName", Name), new Parameter("aBeschreibung", null),
                new Parameter("blobRollenRechte", null, OdbcType.Binary));

            // Description and rights are taken from the table's current row before AddRow moves
            // the cursor.
            string aBeschreibung = zdtGroup.GetString(iBeschreibung);
            byte[] blobRollenRechte = zdtGroup.GetArray(iRollenRechte);

            curCursor = zdtGroup.AddRow() - 1;

            zdtGroup[iBeschreibung] = aBeschreibung;
            zdtGroup[iRollenRechte] = blobRollenRechte;
            zdtGroup[iGruppenID] = Gruppeneu;
            zdtGroup[iName] = Name;

            isnew = false;
            zdtGroup.SetRowUnmodified();
            return Gruppeneu;
        }

        /// <summary>
        /// Releases the locks before clearing the flag.
        /// </summary>
        public void LeaveEditmode()
        {
            Unlock();
            editierModus = false;
        }

        #endregion

        #region "Interne Methoden"

        /// <summary>
        /// Locks are kept at fixed indices: 0 user assignments, 1 groups, 2 links. Other methods
        /// rely on these indices for Version and IncVersion. If any lock fails, the ones already
        /// taken are released.
        /// </summary>
        private bool Lock()
        {
            lck = new LockedTable[3];
            try
            {
                lck[0] = new LockedTable("user_gruppen");
                lck[1] = new LockedTable("benutzergruppen");
                lck[2] = new LockedTable("benutzergruppenref");
            }
            catch (Exception)
            {
                Unlock();
                throw;
            }

            return true;
        }

        /// <summary>
        /// Depth-first walk from Idx. Because gb1 is sorted by RootID, the rows for Idx are
        /// contiguous, so the loop returns at the first non-matching row after a match. Each
        /// reachable group is added under its column 0 text with its column 3 bytes as rights, and
        /// the first occurrence wins. Level stops recursion beyond 32. Example: with gb1
        /// [(1,2),(1,3),(2,4)] and Idx 1, the walk visits 2, then 4, then 3.
        /// </summary>
        private void NextLeaf(ref SortedList<string, RolleAccess[]> SoLi, int Idx, ref int Level)
        {
            if (gb1 == null || Level > 32) return;

            bool found = false;
            for (int i = 0; i < gb1.GetLength(0); i++)
            {
                if (gb1[i, 0] != Idx)
                {
                    if (found)
                        return;
                }
                else
                {
                    found = true;
                    int nodeid = gb1[i, 1];

                    if (zdtGroup.Locate("GruppenID", nodeid.ToString()))
                    {
                        var strGruppenname = zdtGroup.GetString(0);

                        if (!SoLi.ContainsKey(strGruppenname))
                            SoLi.Add(strGruppenname, zdtGroup.GetArray(3).Select(s => (RolleAccess)s).ToArray());

                        Level++;
                        NextLeaf(ref SoLi, nodeid, ref Level);
                        Level--;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Takes the write locks, then reloads any table whose version moved while keeping the
        /// selected group. Returns true when something was reloaded, so the caller can refresh its
        /// display. The user assignment version is only adopted, with no reload.
        /// </summary>
        public bool QueryEditmode()
        {
            bool Refreshed = false;

            // Verbindung serialisieren
            Lock();

            ugVersion = lck[0].Version;

            int Version = lck[1].Version;

            if (grpVersion != Version)
            {
                grpVersion = Version;
                var slctId = zdtGroup.GetString(0);
                zdtGroup.Resync();
                // After the reload the selected row is found again by its key; if it has gone, the
                // selection becomes -1.
                curCursor = zdtGroup.Locate("GruppenID", slctId) ? zdtGroup.Cursor : -1;
                Refreshed = true;
            }

            Version = lck[2].Version;

            if (refVersion != Version)
            {
                refVersion = Version;
                zdtGroupRef.Resync();
                Refreshed = true;
            }

            editierModus = true;

            return Refreshed;
        }

        /// <summary>
        /// Collects every group reachable below GrpID and ORs each role's rights across them, then
        /// ORs in the group's own rights.
        /// </summary>
        internal void Read_Gruppen(int GrpID)
        {
            gb1 = Load_gb1(zdtGroupRef);
            var SoLi = new SortedList<string, RolleAccess[]>();

            int Level = 0;
            NextLeaf(ref SoLi, GrpID, ref Level);

            var Gruppenrechte = new SortedList<Rolle, RolleAccess>();  //Rechte der Untergruppen
            byte[] arrBlob;
            foreach (var G in SoLi)
            {
                if (G.Value != null)
                {
                    arrBlob = G.Value.Cast<byte>().ToArray();

                    if (arrBlob.Length > 0)
                    {
                        // The dictionary key is converted to an int and passed along with the
                        // blob.
                        var listRollenRechte = Rolle.Unroll(arrBlob, Convert.ToInt32(G.Key));
                        foreach (var Rül in listRollenRechte)
                        {
                            var rolle = Rül.Key;
                            if (Gruppenrechte.ContainsKey(Rül.Key))
                                Gruppenrechte[rolle] |= Rül.Value;
                            else
                                Gruppenrechte.Add(rolle, Rül.Value);
                        }
                    }
                }
            }

            zdtGroup.Locate("GruppenID", GrpID.ToString());
            var blobRollenRechteGruppen = zdtGroup.GetArray("blobRollenRechte");
            if (blobRollenRechteGruppen.Length > 0)
            {
                var listRollenRechteGruppen = Rolle.Unroll(blobRollenRechteGruppen, GrpID);
                foreach (var Rül in listRollenRechteGruppen)
                {
                    var rolle = Rül.Key;
                    if (Gruppenrechte.ContainsKey(Rül.Key))
                        Gruppenrechte[rolle] |= Rül.Value;
                    else
                        Gruppenrechte.Add(rolle, Rül.Value);
                }
            }

            // Assigning to keys that already exist leaves the key list unchanged, so walking it by
            // index visits each role once.
            var rolles = Gruppenrechte.Keys;
            for (var ri = 0; ri < rolles.Count; ri++)
            {
                var R = rolles[ri];
                var rac = Gruppenrechte[R];
                // Keeps the low four bits and clears each one whose matching bit in the high four
                // bits is set. Example: 0x35 has low bits 0101 and high bits 0011, so the result
                // is 0101 AND NOT 0011, which is 0x04.
                Gruppenrechte[R] = (RolleAccess)((byte)rac & 15 & ~((byte)rac >> 4));
            }

            slRollenRechte = Gruppenrechte;
        }

        /// <summary>
        /// Under a read lock, reloads each table whose version changed, or both tables when Force
        /// is set. If a table has no version row, it is left as loaded.
        /// </summary>
        private void Refresh_Grp(bool Force)
        {
            try
            {
                dbConn.Datenbankverbindung.LockTables("lockedtables", " READ,benutzergruppen READ,benutzergruppenref READ,user_gruppen READ");
                ugVersion = Convert.ToInt32(dbConn.getScalar("SELECT Version FROM lockedtables WHERE aTabelle='user_gruppen'"));

                object ob;

                ob = dbConn.getScalar("SELECT Version FROM lockedtables WHERE aTabelle='benutzergruppen'");
                if (ob != null)
                {
                    int Vers = Convert.ToInt32(ob);
                    if (Force || Vers != grpVersion)
                    {
                        zdtGroup.Resync();
                        grpVersion = Vers;
                    }
                }

                ob = dbConn.getScalar("SELECT Version FROM lockedtables WHERE aTabelle='benutzergruppenref'");
                if (ob != null)
                {
                    int Vers = Convert.ToInt32(ob);
                    if (Force || Vers != refVersion)
                    {
                        zdtGroupRef.Resync();
                        refVersion = Vers;
                    }
                }
            }
            finally
            {
                dbConn.UnlockTables();
            }
        }

        public void Discard()
        {
            // A new group is deleted outright. For an existing group, its column 0 value is kept
            // so the row can be found again after the forced reload.
            var slctId = "";

            if (isnew)
            {
                Delete();
                curCursor = -1;
            }
            else
            {
                zdtGroup.MoveTo(curCursor);
                slctId = zdtGroup.GetString(0);
            }

            LeaveEditmode();
            Refresh_Grp(true);

            if (!isnew)
                curCursor = zdtGroup.Locate("GruppenID", slctId) ? zdtGroup.Cursor : -1;

            isnew = false;
            modified = false;
        }

        /// <summary>
        /// All writes run in one transaction, which is rolled back if any step throws.
        /// </summary>
        public void Save()
        {
            try
            {
                dbConn.BeginTransaction();

                {//Änderungen an den Rechten
                    // The call with a null buffer is used only for the stored length. The stored
                    // bytes are compared with the in-memory blob, and the column is reassigned
                    // only if they differ.
                    int loBytes = (int)zdtGroup.GetBytes(iRollenRechte, 0, null, 0, 0);
                    if (loBytes != blobRollenRechte.Length)
                    {
                        zdtGroup[iRollenRechte] = blobRollenRechte;
                    }
                    else if (loBytes != 0)
                    {
                        var objBytes = new byte[loBytes];
                        zdtGroup.GetBytes(iRollenRechte, 0, objBytes, 0, 0);
                        for (var i = 0; i < loBytes; i++)
                            if (objBytes[i] != blobRollenRechte[i])
                            {
                                zdtGroup[iRollenRechte] = blobRollenRechte;
                                break;
                            }
                    }
                }

                if (zdtGroup.IsTableModified())
                {
                    zdtGroup.Update();
                    grpVersion = lck[1].IncVersion();
                    int GruppenID = this.ID;

                    byte[] dlb = zdtGroup.GetArray(iRollenRechte);
                    // Re-encodes the blob. The first three bytes, the same size as the header
                    // written below, are dropped and the 4-byte group ID is put in front. The
                    // result is encrypted, then a magic number and version byte are added.
                    // Example: a 10-byte blob gives 11 bytes to encrypt: 4 bytes of ID plus 7
                    // payload bytes.
                    if (dlb != null && dlb.Length >= 3)
                    {
                        byte[] dlb2 = new byte[dlb.Length - 3 + 4];
                        Array.Copy(BitConverter.GetBytes(GruppenID), 0, dlb2, 0, 4);
                        Array.Copy(dlb, 3, dlb2, 4, dlb2.Length - 4);

                        var crypted = CallaTia.Basis.PublicCryptoClass.Encrypt(dlb2, null, 2);
                        byte[] final;
                        using (var ms = new WindowsControlLibrary.Misc.MemoryStreamEx(crypted.Length + 3))
                        {
                            ms.WriteUInt16(Rolle.magicHeader);
                            ms.WriteByte(Rolle.RechteBlobVersion3);
                            ms.Write(crypted, 0, crypted.Length);
                            final = ms.ToArray();
                        }

                        dbConn.UpdateValues("benutzergruppen", "GruppenID=" + GruppenID,
                            new Parameter("blobRollenRechte", final));
                    }
                }


                // For a new group, the ID now known after Update replaces the placeholder 0 in
                // link rows. The link rows can be written only after this.
                if (isnew)
                {
                    zdtGroup.MoveTo(curCursor);
                    gruppenID = zdtGroup.GetInt32(iGruppenID);
                    zdtGroupRef.First();
                    while (!zdtGroupRef.EOF)
                    {
                        if (zdtGroupRef.GetInt32(0) == 0)
                            zdtGroupRef[0] = gruppenID;

                        zdtGroupRef.Next();
                    }
                    isnew = false;
                }

                if (zdtGroupRef.IsTableModified())
                {
                    zdtGroupRef.Update();
                    refVersion = lck[2].IncVersion();
                }

                dbConn.Commit();

                modified = false;
            }
            catch (Exception ex)
            {
                dbConn.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Makes the table's current row the selection and loads its rights blob.
        /// </summary>
        public int Select()
        {
            curCursor = zdtGroup.Cursor;
            blobRollenRechte = zdtGroup.GetArray(iRollenRechte);
            return curCursor;
        }

        public void SetModified()
        {
            modified = true;
        }

        /// <summary>
        /// Disposes each lock and clears the array, so repeated calls do nothing.
        /// </summary>
        public void Unlock()
        {
            if (lck != null)
            {
                if (lck[0] != null) lck[0].Dispose();
                if (lck[1] != null) lck[1].Dispose();
                if (lck[2] != null) lck[2].Dispose();
                lck = null;
            }
        }

        /// <summary>
        /// Copies the link rows into an N×2 array. An empty table gives a 0×0 array, which
        /// NextLeaf's loop then skips.
        /// </summary>
        internal static int[,] Load_gb1(ZephirDataTable ZdtGroupRef)
        {
            int Xyz = ZdtGroupRef.RowCount;
            if (Xyz == 0) return new int[0, 0];

            var gb1 = new int[Xyz, 2];
            Xyz = 0;
            ZdtGroupRef.First();
            while (!ZdtGroupRef.EOF)
            {
                gb1[Xyz, 0] = ZdtGroupRef.GetInt32(0);
                gb1[Xyz++, 1] = ZdtGroupRef.GetInt32(1);
                ZdtGroupRef.Next();
            }
            return gb1;
        }
    }
}
