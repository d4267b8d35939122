/*
 * Keeps a packing plan and its ordered positions in step with the tables vdapackplan and
 * vdapackplanposition. Packplan holds the header fields, a list of PackplanPosition and a row
 * lock. Its constructors either take a new number and save at once, or load an existing row and
 * then create the lock. Move and Lösche change the list and call UpdatePositionen, which renumbers
 * the positions and recomputes the derived flags AutoSingle and IstUnterverpackung. Save writes
 * the header first, then PackplanPosition.Save rewrites every position row, packing the label
 * settings into two small integers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DatabaseLibrary;

namespace WaWi.Pakete
{
    public class Packplan : DatabaseLibrary.Base.ILockableDatensatz
    {
        #region private Fields
        /// <summary>
        /// Null until the plan has an id; it is set by the ID constructor or by the first Save of a
        /// new plan. Editiermodus dereferences it directly, so it is only usable after that point.
        /// </summary>
        private WindowsControlLibrary.Base.Helper.DataRowLocker rowLocker;
        private DbConnection dbConn = DbConnection.Current;
        /// <summary>
        /// Set by the setters and list edits; cleared by Save, Discard and Delete.
        /// </summary>
        private bool modified = false;
        /// <summary>
        /// Zero means no stored row yet; IsNew and the insert-or-update choice in Save depend on
        /// it.
        /// </summary>
        private int id = 0;
        private int nummer = 0;
        private List<PackplanPosition> positionen = new List<PackplanPosition>();
        private string bezeichnung = "";
        #endregion
        #region public Properties
        /// <summary>
        /// Builds a new list each call with only the positions that are not packing aids, in list
        /// order, so changing the result leaves Positionen untouched.
        /// </summary>
        public List<PackplanPosition> PackHierarchie
        {
            get
            {
                List<PackplanPosition> hier = new List<PackplanPosition>();
                for (int i = 0; i < Positionen.Count; i++)
                    if (!Positionen[i].IstPackhilfsmittel)
                        hier.Add(Positionen[i]);
                return hier;
            }
        }
        /// <summary>
        /// Returns the live list; adding to it directly neither renumbers through UpdatePositionen
        /// nor marks the plan modified.
        /// </summary>
        public List<PackplanPosition> Positionen { get { return positionen; } }
        public bool Editiermodus { get { return rowLocker.Editiermodus; } }
        public bool IsNew { get { return id == 0; } }
        public bool Modified { get { return modified; } }
        public int ID { get { return id; } }
        public int Nummer
        {
            get { return nummer; }
            set
            {
                // Only a real change marks the plan modified, so assigning the same value keeps
                // Modified false.
                if (value != nummer)
                {
                    nummer = value;
                    SetModified();
                }
            }
        }
        /// <summary>
        /// Counts the same positions that PackHierarchie returns.
        /// </summary>
        public int Tiefe
        {
            get
            {
                int tiefe = 0;
                foreach(var pos in positionen)
                    if(!pos.IstPackhilfsmittel)
                        tiefe++;
                return tiefe;
            }
        }
        public string Bezeichnung
        {
            get { return bezeichnung; }
            set
            {
                if (value != bezeichnung)
                {
                    bezeichnung = value;
                    SetModified();
                }
            }
        }
        #endregion
        #region Konstruktoren
        /// <summary>
        /// The plan is saved immediately with an empty Bezeichnung so that it gets an id and a row
        /// locker.
        /// </summary>
        public Packplan()
        {
            nummer = GetFreieNummer();
            Save();
        }
        /// <summary>
        /// Throws ApplicationException from Load when no row has this id.
        /// </summary>
        public Packplan(int ID)
        {
            Load(ID);
            rowLocker = ErzeugeDataRowLocker();
        }
        /// <summary>
        /// Each copied position points to the new plan and keeps its source Position number;
        /// AutoSingle and IstUnterverpackung keep their defaults until the next load or list edit.
        /// Save inserts the header first, then the positions under the new id.
        /// </summary>
        public Packplan(Packplan P)
        {
            nummer = GetFreieNummer();
            bezeichnung = P.bezeichnung;
            foreach (var pos in P.positionen)
                Positionen.Add(new PackplanPosition(this, pos));
            Save();
        }
        #endregion
        #region public Methoden
        public void Delete()
        {
            dbConn.nonquery($"DELETE FROM vdapackplan WHERE vdapackplanid={id.ToString()}");
            // With id reset, a later Save would insert the plan again under a new id.
            id = 0; modified = false;
        }
        private WindowsControlLibrary.Base.Helper.DataRowLocker ErzeugeDataRowLocker()
        {
            return new WindowsControlLibrary.Base.Helper.DataRowLocker(WindowsControlLibrary.Benutzerverwaltung.User.Current, "vdapackplan", "vdapackplanid", id);
        }
        /// <summary>
        /// The current id is excluded so the plan's own number counts as free; for a new plan (id
        /// 0) every row is checked.
        /// </summary>
        public bool IsNummerOK(int PackplanNummer)
        {
            using (var res = dbConn.getResultReaderEx($"SELECT vdapackplanid FROM vdapackplan WHERE nummer={PackplanNummer.ToString()} AND NOT vdapackplanid={id.ToString()}"))
                return !res.Read();
        }
        public void LeaveEditmode()
        {
            rowLocker?.LeaveEditmode();
        }
        public void Lösche(PackplanPosition Pos)
        {
            // If Pos is not in the list nothing is removed, but the plan is still marked modified.
            positionen.Remove(Pos);
            UpdatePositionen();
            SetModified();
        }
        private void Load(int packplanID)
        {
            using (var res = dbConn.getResultReaderEx($"SELECT * FROM vdapackplan WHERE vdapackplanid={packplanID.ToString()}"))
            {
                if (!res.Read())
                    throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Packplan wurde nicht gefunden."));
                id = packplanID;
                nummer = res.GetInt32("nummer");
                bezeichnung = res.GetString("abez");
            }
            // Positions are read after id is set because PackplanPosition.Load queries by
            // Packplan.ID.
            positionen = PackplanPosition.Load(this);
            UpdatePositionen();
        }
        /// <summary>
        /// Moves a position one step toward the end. Example: [A,B,C] with Move(B) gives [A,C,B],
        /// renumbered 1,2,3. The last or an unknown position is left as is and the plan is not
        /// marked modified.
        /// </summary>
        public void Move(PackplanPosition Position)
        {
            int index = positionen.IndexOf(Position);
            if (index < 0 || index >= positionen.Count - 1) return;
            var obj = positionen[index];
            positionen.RemoveAt(index);
            positionen.Insert(index + 1, obj);
            UpdatePositionen();
            SetModified();
        }
        public bool QueryEditmode()
        {
            // Without a locker (no id yet) edit mode is refused.
            return rowLocker != null && QueryEditmode(true);
        }
        private bool QueryEditmode(bool Reload)
        {
            try
            {
                if (rowLocker.QueryEditmode())
                {
                    // After the lock is gained, the plan is reloaded so editing starts from the
                    // stored rows; Load replaces the position list, dropping unsaved in-memory
                    // positions.
                    if (Reload)
                        Load(ID);
                    return true;
                }
                return false;
            }
            catch (WindowsControlLibrary.Base.EditmodeFailedException ee)
            {
                // A lock held elsewhere becomes an ApplicationException naming that user.
                throw new ApplicationException(WindowsControlLibrary.Globalization.Sprachtools.Translate("Der Packplan kann nicht bearbeitet werden, weil er bereits von {0} bearbeitet wird", ee.User.VollName));
            }
        }
        public void Discard()
        {
            // Only the flag is cleared; field values and positions keep their edited state.
            modified = false;
        }
        public void Save()
        {
            var parameter = new Parameter[]
            {
                new Parameter("nummer", nummer),
                new Parameter("abez", bezeichnung)
            };
            if (IsNew)
            {
                id = dbConn.InsertValues_ID("vdapackplan", parameter);
                // The locker needs the new id, so it is created right after the insert.
                rowLocker = ErzeugeDataRowLocker();
            }
            else 
                dbConn.UpdateValues("vdapackplan", $"vdapackplanid={id.ToString()}", parameter);
            // Runs after the header write so that Packplan.ID is valid for a new plan.
            PackplanPosition.Save(this);
            modified = false;
        }
        public void SetModified()
        {
            modified = true;
        }
        /// <summary>
        /// First pass, from the end: AutoSingle is true for a position only if no non-aid position
        /// follows it, and Position becomes index+1. Second pass clears IstUnterverpackung from the
        /// start up to and including the first non-aid position. Example: [Aid, A, C] gives
        /// AutoSingle false, false, true and IstUnterverpackung false, false, true.
        /// </summary>
        public void UpdatePositionen()
        {
            bool AutoSingle = true;
            for (int i = positionen.Count - 1; i >= 0; i--)
            {
                positionen[i].AutoSingle = AutoSingle;
                positionen[i].IstUnterverpackung = true;
                positionen[i].Position = i + 1;
                if (!positionen[i].IstPackhilfsmittel)
                    AutoSingle = false;
            }
            for (int i = 0; i < positionen.Count; i++)
            {
                positionen[i].IstUnterverpackung = false;
                if (!positionen[i].IstPackhilfsmittel)
                    break;
            }
        }
        #endregion
        #region Statische Methoden
        /// <summary>
        /// Returns the highest vdapackplanid plus one, or 1 when the table is empty. Only when that
        /// maximum is int.MaxValue are up to 100 random positive values tried until one is unused
        /// as nummer; after 100 tries the last drawn value is returned without a further check.
        /// </summary>
        public static int GetFreieNummer()
        {
            int ID = 0;
            using (var res = DbConnection.Current.getResultReaderEx("SELECT MAX(vdapackplanid) AS vdapackplanid FROM vdapackplan"))
            {
                if (!res.Read() || res.IsDBNull("vdapackplanid"))
                    return 1;
                ID = res.GetInt32("vdapackplanid");
                if (ID != int.MaxValue)
                    return ID + 1; // Normaler Fall: Kleinere ID ist überflüssig
            }
            /*
             * Sonderfall 2147483647 => Zufällige benutzen (was nicht existiert), zur Nummer umwandeln
             * und bei vorhandenem Nummer==ID wieder eine Zufallszahl erzeugen
             */
            Random rnd = new Random();
            for (int i = 0; i < 100; i++)
            {
                ID = rnd.Next();
                if (ID > 0)
                {
                    using (var res = DbConnection.Current.getResultReaderEx(string.Format("SELECT vdapackplanid FROM vdapackplan WHERE nummer={0}", ID)))
                        if (!res.Read())
                            break;
                }
            }
            return ID;
        }
        public static Packplan LoadByNummer(int Nummer)
        {
            // Returns the first matching plan, or null when no row has this number.
            using (var res = DbConnection.Current.getResultReaderEx("SELECT vdapackplanid FROM vdapackplan WHERE nummer=" + Nummer.ToString()))
                if (res.Read())
                    return new Packplan(res.GetInt32("vdapackplanid"));
            return null;
        }
        #endregion
    }

    public class PackplanPosition
    {
        #region private Fields

        private Packplan packplan;

        private WaWi.Artikel.Artikelstamm.Variante artikel;

        /// <summary>
        /// This id is what gets stored; artikel is only a loaded cache of it.
        /// </summary>
        private int variantenID = 0;

        private decimal menge = 1M;

        /// <summary>
        /// This and the next three settings are persisted only through the packed label1 and label2
        /// values.
        /// </summary>
        public WaWi.Belege.Interfaces.VDAlabelkennung VDAlabelkennung = WaWi.Belege.Interfaces.VDAlabelkennung.automatisch;

        public WaWi.Belege.Interfaces.VDApackkennung VDApackkennung = WaWi.Belege.Interfaces.VDApackkennung.kein;

        public WaWi.Belege.Interfaces.EnumLabelkennung EnumLabel = WaWi.Belege.Interfaces.EnumLabelkennung.S;

        public bool AutoLabel = true;

        /// <summary>
        /// Derived by Packplan.UpdatePositionen and not stored.
        /// </summary>
        public bool AutoSingle = true;

        public bool IstPackhilfsmittel = false;

        public bool IstUnterverpackung = false;

        /// <summary>
        /// One-based order within the plan, rewritten by UpdatePositionen.
        /// </summary>
        public int Position = 0;

        #endregion
        #region private Properties
        /// <summary>
        /// Used only by Load, which sets every stored field itself.
        /// </summary>
        private PackplanPosition() { }
        public PackplanPosition(Packplan P)
        {
            packplan = P;
        }
        /// <summary>
        /// AutoSingle and IstUnterverpackung are not copied; they keep their defaults.
        /// </summary>
        public PackplanPosition(Packplan Packplan, PackplanPosition P)
        {
            variantenID = P.variantenID;
            artikel = P.artikel;
            Menge = P.Menge;
            VDAlabelkennung = P.VDAlabelkennung;
            VDApackkennung = P.VDApackkennung;
            EnumLabel = P.EnumLabel;
            AutoLabel = P.AutoLabel;
            IstPackhilfsmittel = P.IstPackhilfsmittel;
            Position = P.Position;
            packplan = Packplan;
        }
        public PackplanPosition(WaWi.Artikel.Artikelstamm.Variante Artikel,
            decimal Menge,
            WaWi.Belege.Interfaces.VDAlabelkennung VdaLabelkennung,
            WaWi.Belege.Interfaces.VDApackkennung VdaPackkennung,
            WaWi.Belege.Interfaces.EnumLabelkennung ELabel,
            bool BLabelAuto,
            bool Packhilfsmittel,
            int PosNummer,
            Packplan Packplan
        )
        {
            this.Artikel = Artikel;
            this.Menge = Menge;
            VDAlabelkennung = VdaLabelkennung;
            VDApackkennung = VdaPackkennung;
            EnumLabel = ELabel;
            AutoLabel = BLabelAuto;
            IstPackhilfsmittel = Packhilfsmittel;
            Position = PosNummer;
            packplan = Packplan;
        }

        public WaWi.Artikel.Artikelstamm.Variante Artikel
        {
            get
            {
                // Loaded lazily on first access, and only when a positive variant id is known.
                if (artikel == null && variantenID > 0)
                    artikel = WaWi.Artikel.Artikelstamm.Variante.Load(variantenID);
                return artikel;
            }
            set
            {
                variantenID = value.ID;
                artikel = value;
            }
        }

        public decimal Menge
        {
            get { return menge; }
            set
            {
                // Zero or negative amounts become 1; for example -3 is stored as 1.
                if (value <= 0)
                    menge = 1;
                else
                    menge = value;
            }
        }
        public int VariantenID { get { return variantenID; } }

        /// <summary>
        /// Packs two ids as decimal digits: pack id in the ones place, label id in the tens.
        /// Example: label id 2 and pack id 3 give 23, and setting 23 yields 2 and 3 again.
        /// </summary>
        private Int16 label1
        {
            get { return (Int16)(VDApackkennung.ID + 10 * VDAlabelkennung.ID); }
            set
            {
                VDAlabelkennung = WaWi.Belege.Interfaces.VDAlabelkennung.GetByID(value / 10);
                VDApackkennung = WaWi.Belege.Interfaces.VDApackkennung.GetByID(value % 10);
            }
        }

        private Int16 label2
        {
            // Packs flags as bits: 0x40 for packing aid, 0x20 for automatic label, plus the enum
            // value below. The setter treats any value of at least 0x40 as a packing aid and
            // clamps the enum part to 0 through 2.
            get { return (Int16)((IstPackhilfsmittel ? 0x40 : 0) + (AutoLabel ? 0x20 : 0) + ((int)EnumLabel)); }
            set
            {
                IstPackhilfsmittel = value >= 0x40;
                AutoLabel = value % 0x40 >= 0x20;
                int SEnum = Math.Max(0, Math.Min(2, value % 0x20));
                EnumLabel = (WaWi.Belege.Interfaces.EnumLabelkennung)SEnum;
            }
        }
        public WaWi.Belege.Interfaces.EnumLabelkennung GetEnumLabelkennung()
        {
            // With automatic labelling, S is chosen for a position with AutoSingle, otherwise M.
            if (AutoLabel)
            {
                if (AutoSingle)
                    return WaWi.Belege.Interfaces.EnumLabelkennung.S;
                return WaWi.Belege.Interfaces.EnumLabelkennung.M;
            }
            return EnumLabel;
        }

        public WaWi.Belege.Interfaces.VDAlabelkennung GetKennung()
        {
            // With automatic labelling, an S label maps to klein and any other to groß.
            if (VDAlabelkennung == WaWi.Belege.Interfaces.VDAlabelkennung.automatisch)
            {
                if (GetEnumLabelkennung() == WaWi.Belege.Interfaces.EnumLabelkennung.S)
                    return WaWi.Belege.Interfaces.VDAlabelkennung.klein;
                return WaWi.Belege.Interfaces.VDAlabelkennung.groß;
            }
            return VDAlabelkennung;
        }
        /// <summary>
        /// Same mapping as GetKennung(), but uses the given label kind instead of computing it.
        /// </summary>
        public WaWi.Belege.Interfaces.VDAlabelkennung GetKennung(WaWi.Belege.Interfaces.EnumLabelkennung EnumLabelkennung)
        {
            if (VDAlabelkennung == WaWi.Belege.Interfaces.VDAlabelkennung.automatisch)
            {
                if (EnumLabelkennung == WaWi.Belege.Interfaces.EnumLabelkennung.S)
                    return WaWi.Belege.Interfaces.VDAlabelkennung.klein;
                return WaWi.Belege.Interfaces.VDAlabelkennung.groß;
            }
            return VDAlabelkennung;
        }
        #endregion
        #region Datenbankbezogene Funktionen

        public static List<PackplanPosition> Load(Packplan Packplan)
        {
            var ret = new List<PackplanPosition>();
            using (var res = DbConnection.Current.getResultReaderEx("SELECT * FROM vdapackplanposition WHERE vdapackplanid=" + Packplan.ID.ToString() + " ORDER BY position"))
                while (res.Read())
                {
                    var P = new PackplanPosition();
                    P.packplan = Packplan;
                    P.variantenID = res.GetInt32("variantenid");
                    // Goes through the Menge setter, so non-positive stored amounts load as 1.
                    P.Menge = res.GetDecimal("fpmenge");
                    P.label1 = res.GetInt16("elabel1");
                    P.label2 = res.GetInt16("elabel2");
                    P.Position = res.GetInt32("position");
                    ret.Add(P);
                }
            return ret;
        }
        public static void Save(Packplan Packplan)
        {
            // Every position row of the plan is deleted and then written anew from the current
            // list.
            DbConnection.Current.nonquery($"DELETE FROM vdapackplanposition WHERE vdapackplanid={Packplan.ID.ToString()}");
            // Menge is written with the invariant culture so the decimal separator is always a
            // point.
            foreach (var pos in Packplan.Positionen)
                DbConnection.Current.nonquery($"INSERT INTO vdapackplanposition (vdapackplanid,variantenid,fpmenge,elabel1,elabel2,position) VALUES ({Packplan.ID.ToString()},{pos.variantenID.ToString()},'{pos.Menge.ToString(System.Globalization.CultureInfo.InvariantCulture)}',{pos.label1.ToString()},{pos.label2.ToString()},{pos.Position.ToString()})");
        }
        #endregion
    }
}
