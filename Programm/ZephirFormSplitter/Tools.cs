/*
 * Supports forms that remember their window layout. An extension maps a stored window status to a
 * FormWindowState, SendMessage sends window system commands, and ProfilWindow loads and saves one
 * profilwindows row keyed by user profile, module ID and mode. ProfilWindow holds two
 * ProfilWindowParameter sets, normal and maximized; CurrentParameter refers to one of them, and
 * status or splitter changes mark the instance Modified. Load must run first because it reads the
 * row or inserts it; Save only updates, and only after a change. The module ID comes from
 * ProgrammModul, where a missing module name is inserted.
 */
namespace ZephirFormSplitter {
    using System;
    using System.Data;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using DatabaseLibrary;
    using DatabaseLibrary.Base;
    using DatabaseLibrary.Misc;
    using WindowsControlLibrary.Base;
    using WindowsControlLibrary.Benutzerverwaltung;
    using WindowsControlLibrary.Misc;

    public static class Extensions {
        /// <summary>
        /// Only Maximized maps to Maximized; every other status yields Normal.
        /// </summary>
        public static System.Windows.Forms.FormWindowState ToWindowState(this ProfilWindowStatus ProfilWindowStatus) {
            switch(ProfilWindowStatus) {
                case ProfilWindowStatus.Maximized:
                    return FormWindowState.Maximized;
                default:
                    return FormWindowState.Normal;
            }
        }
    }

    public static class TG {
        /// <summary>
        /// With this prefix, Info becomes "&lt;@$@ Info&gt;" and Set_ becomes "&lt;@$@ Set &gt;",
        /// with a space before the closing bracket.
        /// </summary>
        public const string Header = "<@$@ ";
        public static readonly string Info = Header + "Info" + ">";
        public static readonly string Set_ = Header + "Set " + ">";
    }

    public static class SendMessage {
        /// <summary>
        /// Sends WM_SYSCOMMAND (0x112) with SC_RESTORE (0xF120) and returns SendMessage's result.
        /// The sibling methods differ only in the command: SC_MAXIMIZE, SC_NEXTWINDOW and
        /// SC_PREVWINDOW. A zero handle is returned unchanged without sending anything.
        /// </summary>
        public static nint Restore(Form f) {
            nint hWnd = f.Handle;
            if(hWnd != IntPtr.Zero) {
                nint retVal = Win32.SendMessage(hWnd, 0x112, new IntPtr(0xF120), IntPtr.Zero);
                return retVal;
            }
            return hWnd;
        }

        public static nint Maximize(Form f) {
            nint hWnd = f.Handle;
            if(hWnd != IntPtr.Zero) {
                nint retVal = Win32.SendMessage(hWnd, 0x112, new IntPtr(0xF030), IntPtr.Zero);
                return retVal;
            }
            return hWnd;
        }

        public static nint NextWnd(Form f) {
            nint hWnd = f.Handle;
            if(hWnd != IntPtr.Zero) {
                nint retVal = Win32.SendMessage(hWnd, 0x112, new IntPtr(0xF040), IntPtr.Zero);
                return retVal;
            }
            return hWnd;
        }

        public static nint PrevWnd(Form f) {
            nint hWnd = f.Handle;
            if(hWnd != IntPtr.Zero) {
                nint retVal = Win32.SendMessage(hWnd, 0x112, new IntPtr(0xF050), IntPtr.Zero);
                return retVal;
            }
            return hWnd;
        }

        /// <summary>
        /// The nint parameters and return value match the pointer-sized WPARAM, LPARAM and LRESULT
        /// in both 32-bit and 64-bit processes.
        /// </summary>
        private static class Win32 {
            [DllImport("user32.dll", CharSet = CharSet.Auto)]
            public static extern nint SendMessage(nint hWnd, UInt32 Msg, nint wParam, nint lParam);
        }
    }

    public class ProfilWindow : IDatensatz, IDatenbankZeile {
        /// <summary>
        /// Without a current user the constructor returns at once, leaving User null, ModulID 0 and
        /// CurrentParameter null. Load, Save and Delete then skip their database work because
        /// ModulID is 0.
        /// </summary>
        public ProfilWindow(User User, string ModulName, ProfilWindowModus Modus) {
            if(User.Current == null) {
                return;
            }

            this.User = User ?? throw new ArgumentNullException("User");
            this.ModulName = ModulName;
            ModulID = GetModulID(ModulName);
            this.Modus = Modus;

            CurrentParameter = NormalParameter;
        }

        public User User { get; }
        public int ModulID { get; }
        public ProfilWindowModus Modus { get; }
        public string ModulName { get; }
        public string ModulExtension { get; }
        /// <summary>
        /// Both sets live for the whole object. Switching status only changes which one
        /// CurrentParameter references, so each set keeps its own values.
        /// </summary>
        public ProfilWindowParameter NormalParameter { get; } = new ProfilWindowParameter(ProfilWindowStatus.Normal);
        public ProfilWindowParameter MaximizedParameter { get; } = new ProfilWindowParameter(ProfilWindowStatus.Maximized);

        public ProfilWindowStatus CurrentWindowStatus {
            get {
                if(CurrentParameter == null) {
                    return ProfilWindowStatus.Normal;
                } else {
                    return CurrentParameter.ProfilWindowStatus;
                }
            }
        }

        public ProfilWindowParameter CurrentParameter { get; private set; }

        public SplitterStatus CurrentSplitterStatus {
            get {
                return CurrentParameter.SplitterStatus;
            }
            // Remembers the previous status, except when leaving HideDetailPanelAndToolbar, so
            // PrevSplitterStatus keeps the status that was in force before hiding. Example: going
            // from MinSuchPanel to HideDetailPanelAndToolbar stores MinSuchPanel, and moving on to
            // any other status leaves it at MinSuchPanel. Only the current parameter set changes.
            set {
                if(CurrentParameter.SplitterStatus != value) {
                    if(CurrentParameter.SplitterStatus != SplitterStatus.HideDetailPanelAndToolbar) {
                        CurrentParameter.PrevSplitterStatus = CurrentParameter.SplitterStatus;
                    }

                    if(CurrentParameter.SplitterStatus != value) {
                        SetModified();
                        CurrentParameter.SplitterStatus = value;
                    }
                }
            }
        }

        public bool SuppressSave { get; set; }

        public bool Modified { get; private set; }

        public bool MdiAbgehängt { get; set; }

        private static int GetModulID(string ModulName) {
            // Returns 0 when the current user has no open connection.
            if(User.Current?.Datenbankverbindung?.State != ConnectionState.Open) {
                return 0;
            }

            DbConnection DbConn = DbConnection.Current;
            // A missing row or a non-numeric value parses to 0.
            int val = int.TryParse(DbConn.getScalar("SELECT ProgrammModulID FROM ProgrammModul WHERE aModul=" + ModulName.ToDBValue())?.ToString(), out int ModulID) ? ModulID : 0;
            int DatenbankModulID;
            // An unknown module name is registered on first use, and the value from
            // InsertValues_ID is returned. Any insert failure is swallowed and gives 0, which
            // turns off loading, saving and deleting for this window.
            if(val <= 0) {
                try {
                    DatenbankModulID = DbConn.InsertValues_ID("ProgrammModul",
                        new[]{
                     new DatabaseLibrary.Parameter("aModul", ModulName),
                    }
                    );
                } catch {
                    DatenbankModulID = 0;
                }
            } else {
                return val;
            }
            return DatenbankModulID;
        }

        /// <summary>
        /// Builds the column values shared by the insert in Load and the update in Save.
        /// MdiAbgehängt becomes bit 0x1 of eOptionen, matching the HasFlag check in Load. For the
        /// maximized set only DetailWidth and SplitterStatus are stored, and PrevSplitterStatus is
        /// not stored at all.
        /// </summary>
        private Parameter[] GetSaveParameter() {
            return new[]{
                     new DatabaseLibrary.Parameter("ProfilID", User.ProfileID),
                     new DatabaseLibrary.Parameter("ProgrammModulID", ModulID),
                     new DatabaseLibrary.Parameter("eModus", (int)Modus),
                     new DatabaseLibrary.Parameter("eOptionen", MdiAbgehängt ? 1 : 0),
                     new DatabaseLibrary.Parameter("NormalX", NormalParameter.FormLocation.X),
                     new DatabaseLibrary.Parameter("NormalY", NormalParameter.FormLocation.Y),
                     new DatabaseLibrary.Parameter("NormalWidth", NormalParameter.ClientSize.Width),
                     new DatabaseLibrary.Parameter("NormalHeight", NormalParameter.ClientSize.Height),
                     new DatabaseLibrary.Parameter("NormalDetailWidth", NormalParameter.DetailWidth),
                     new DatabaseLibrary.Parameter("eNormalSplitterStatus", (byte)NormalParameter.SplitterStatus),

                     new DatabaseLibrary.Parameter("MaximizedDetailWidth", MaximizedParameter.DetailWidth),
                     new DatabaseLibrary.Parameter("eMaximizedSplitterStatus", (byte)MaximizedParameter.SplitterStatus),

                     new DatabaseLibrary.Parameter("eProfilWindowStatus", (byte)CurrentWindowStatus),
            };
        }

        public void Load() {
            if(User.Current?.Datenbankverbindung?.State == ConnectionState.Open && ModulID != 0) {
                // Save and Delete use the same three-column key.
                using(DataReaderEx DbReader = DbConnection.Current.getResultReaderEx($"SELECT * FROM profilwindows WHERE ProfilID={User.ProfileID} AND ProgrammModulID={ModulID} AND eModus={(int)Modus}")) {
                    if(DbReader.Read()) {
                        int Optionen = DbReader.GetInt32("eOptionen");
                        MdiAbgehängt = Util.HasFlag(Optionen, 0x1);


                        NormalParameter.FormLocation = new Point(DbReader.GetInt32("NormalX"), DbReader.GetInt32("NormalY"));
                        NormalParameter.ClientSize = new Size(DbReader.GetInt32("NormalWidth"), DbReader.GetInt32("NormalHeight"));
                        NormalParameter.DetailWidth = DbReader.GetInt32("NormalDetailWidth");
                        NormalParameter.SplitterStatus = (SplitterStatus)DbReader.GetByte("eNormalSplitterStatus");

                        MaximizedParameter.DetailWidth = DbReader.GetInt32("MaximizedDetailWidth");
                        MaximizedParameter.SplitterStatus = (SplitterStatus)DbReader.GetByte("eMaximizedSplitterStatus");

                        // This may call SetModified, but the flag is cleared at the end of Load.
                        SetCurrentWindowStatus((ProfilWindowStatus)DbReader.GetByte("eProfilWindowStatus"));
                    } else {
                        // No row exists yet, so the current in-memory values are inserted; later
                        // Save calls, which only update, then find a row.
                        DbConnection.Current.InsertValues("profilwindows", GetSaveParameter());
                    }
                }
            }
            // The values just read match the database, so nothing counts as changed; this also
            // runs when nothing was loaded.
            Modified = false;
        }

        public void Save() {
            // Nothing is written unless a change was marked, saving is not suppressed, the module
            // ID is known and the connection is open.
            if(!Modified || SuppressSave || ModulID == 0 || User.Current?.Datenbankverbindung?.State != ConnectionState.Open) {
                return;
            }

            DbConnection.Current.UpdateValues("profilwindows",
                $"ProfilID={User.ProfileID} AND ProgrammModulID={ModulID} AND eModus={(int)Modus}",
                GetSaveParameter());

            Modified = false;
        }

        /// <summary>
        /// Does nothing when the status is unchanged; any status other than Maximized selects the
        /// normal set.
        /// </summary>
        public void SetCurrentWindowStatus(ProfilWindowStatus Status) {
            if(Status != CurrentWindowStatus) {
                SetModified();
                switch(Status) {
                    case ProfilWindowStatus.Maximized:
                        CurrentParameter = MaximizedParameter;
                        break;
                    default:
                        CurrentParameter = NormalParameter;
                        break;
                }
            }
        }

        public void SetModified() {
            Modified = true;
        }

        // IDatensatz: the row is keyed by profile, module and mode and is created by Load, so it is never new.
        public int ID => ModulID;

        public bool IsNew => false;

        /// <summary>
        /// Reloads from the database, overwriting the in-memory values; if the row is gone, Load
        /// inserts the current ones.
        /// </summary>
        public void Discard() {
            Load();
        }

        /// <summary>
        /// Only the database row is removed. The in-memory values stay, and a later Load inserts
        /// them again.
        /// </summary>
        public void Delete() {
            if(ModulID != 0 && User.Current?.Datenbankverbindung?.State == ConnectionState.Open) {
                DbConnection.Current.DeleteRow("profilwindows", $"ProfilID={User.ProfileID} AND ProgrammModulID={ModulID} AND eModus={(int)Modus}");
            }
        }

        /// <summary>
        /// Clamps a window rectangle into the available area: the MDI parent's client area reduced
        /// by 35 in width and 70 in height, or otherwise the screen working area at FormLocation.
        /// The size is clamped first, then the location is shifted. Example: for an area of 0,0
        /// 1000x700, a size of 1200x500 at 300,100 becomes 1000x500 with X 0, since 300+1000
        /// exceeds 1000; Y stays 100 because 100+500 fits within 700.
        /// </summary>
        public static void FitSize(Form? MdiParent, ref Point FormLocation, ref Size ClientSize) {
            Rectangle WorkingArea;
            if(MdiParent != null) {
                WorkingArea = MdiParent.ClientRectangle;
                WorkingArea.Width -= 35;
                WorkingArea.Height -= 70;
            } else {
                WorkingArea = Screen.GetWorkingArea(FormLocation);
            }

            if(ClientSize.Width > WorkingArea.Width) {
                ClientSize.Width = WorkingArea.Width;
            }

            if(ClientSize.Height > WorkingArea.Height) {
                ClientSize.Height = WorkingArea.Height;
            }

            // A left edge before the area is moved in; otherwise a right edge past the area is
            // pulled back. This works because the width already fits.
            if(FormLocation.X < WorkingArea.Left) {
                FormLocation.X = WorkingArea.Left;
            } else if(FormLocation.X + ClientSize.Width > WorkingArea.Right) {
                FormLocation.X = WorkingArea.Right - ClientSize.Width;
            }

            if(FormLocation.Y < WorkingArea.Top) {
                FormLocation.Y = WorkingArea.Top;
            } else if(FormLocation.Y + ClientSize.Height > WorkingArea.Bottom) {
                FormLocation.Y = WorkingArea.Bottom - ClientSize.Height;
            }
        }
    }

    /// <summary>
    /// Holds the layout values for one window status. The status is fixed at construction, and the
    /// rest defaults to empty, 0 and MinSuchPanel until Load fills it.
    /// </summary>
    public class ProfilWindowParameter {
        public ProfilWindowParameter(ProfilWindowStatus ProfilWindowStatus) {
            this.ProfilWindowStatus = ProfilWindowStatus;
        }

        public Point FormLocation { get; set; } = Point.Empty;
        public Size ClientSize { get; set; } = Size.Empty;
        public int DetailWidth { get; set; } = 0;
        public SplitterStatus SplitterStatus { get; set; } = SplitterStatus.MinSuchPanel;
        public SplitterStatus PrevSplitterStatus { get; set; } = SplitterStatus.MinSuchPanel;

        public ProfilWindowStatus ProfilWindowStatus { get; }
    }
}
