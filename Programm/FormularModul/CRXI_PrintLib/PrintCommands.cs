/*
 * Describes a printer's control commands. An abstract base holds text command strings for text
 * styles, print quality, print direction, paper, slots, fonts and custom entries, together with
 * per-font scale and offset values. It also declares two methods that turn cursor movements into
 * raw bytes. Two subclasses fill in the strings for a PCL printer and for an Epson FX/LX printer,
 * and each encodes movements in its own byte format. The base also tracks whether the record is
 * new or modified, and it reads its ID from a backing table row.
 */
using System.Text;
using DatabaseLibrary;
using DatabaseLibrary.Base;

namespace FormularModul.CRXI_PrintLib
{
    /// <summary>
    /// Subclasses set the command strings in their constructors and implement both movement
    /// methods; state handling and the ID are shared here.
    /// </summary>
    public abstract class CC : IDatensatz, IDatenbankZeile
    {
        internal CC BaseCC;
        /// <summary>
        /// Backing table for the stored record; ID and Delete read and change its current row.
        /// </summary>
        internal ZephirDataTable zdt;

        public bool CP850;
        /// <summary>
        /// is_new and modified are the only state behind IsNew and Modified; SetModified sets the
        /// flag, and Save, Discard and Delete clear it.
        /// </summary>
        internal bool is_new;
        internal bool modified;

        public float Font1_Offset;
        public float Font2_Offset;
        public float Font3_Offset;
        public float Font4_Offset;
        public float Font5_Offset;
        public int DpiX;
        public int DpiY;
        public int OffsetX;

        public int OffsetY;
        public string AsgPrinter;

        public string Bidir;
        public string Bold_Off;
        public string Bold_On;
        public string Comment;
        public string Cust1;
        public string Cust2;
        public string Cust3;
        public string Cust4;
        public string Cust5;
        public string Cust6;
        public string DraftQ;
        public string Epilog;
        public string Font1;
        public string Font2;
        public string Font3;
        public string Font4;
        public string Font5;
        public string Italic_Off;
        public string Italic_On;
        public string LetterQ;
        public string Paper1;
        public string Paper2;
        public string Paper3;
        public string Prolog;
        public string Slot1;
        public string Slot2;
        public string Slot3;
        public string Underline_Off;
        public string Underline_On;
        public string Unidir;

        public bool IsNew
        {
            get
            {
                return this.is_new;
            }
        }

        public bool Modified
        {
            get
            {
                return this.modified;
            }
        }

        public int ID
        {
            get
            {
                // An unattached table and an empty table both read as ID 0.
                if (this.zdt != null && this.zdt.RowCount > 0)
                {
                    return this.zdt.GetInt32("CCID");
                }
                return 0;
            }
        }

        /// <summary>
        /// Needs zdt to be set. The row is removed and Update writes the deletion through before
        /// the flag is cleared, so a failing Update leaves modified unchanged.
        /// </summary>
        public void Delete()
        {
            this.zdt.DeleteRow();
            this.zdt.Update();
            this.modified = false;
        }

        /// <summary>
        /// Only clears the flag; the public fields keep whatever values were changed.
        /// </summary>
        public void Discard()
        {
            this.modified = false;
        }

        /// <summary>
        /// Overrides replace this; the base version writes nothing and only clears the flag.
        /// </summary>
        public virtual void Save()
        {
            this.modified = false;
        }

        public void SetModified()
        {
            this.modified = true;
        }

        /// <summary>
        /// The real escape control character, used by the PCL movement commands; the string fields
        /// instead start with the two-character text held in esc.
        /// </summary>
        public readonly char esc_c = '\x001B';
        public float Font1_Scale = -0.5f;
        public float Font2_Scale = -0.5f;
        public float Font3_Scale = -0.5f;
        public float Font4_Scale = -0.5f;
        public float Font5_Scale = -0.5f;
        public readonly string esc = "^[";

        /// <summary>
        /// Each subclass constructor overwrites this with its own display name.
        /// </summary>
        public string Name = "Base";
        /// <summary>
        /// Both implementations here clamp positions below 1 to 1, so every movement command moves
        /// at least one unit.
        /// </summary>
        public abstract byte[] MoveAbs_X(int XPos);
        public abstract byte[] MoveRel_Y(int YPos);
    }

    public class CC_PCL_III : CC
    {
        public CC_PCL_III()
            : base()
        {
            this.Name = "PCL III";
            this.Italic_On = esc + "(s1S";
            this.Italic_Off = esc + "(s0S";
            this.Bold_On = esc + "(s3B";
            this.Bold_Off = esc + "(s0B";
            this.Underline_On = esc + "&d0D";
            this.Underline_Off = esc + "&d@";
            this.DraftQ = esc + "(s1Q";
            this.LetterQ = esc + "(s2Q";

            this.Prolog = "";
            this.Epilog = "";
            this.Unidir = esc + "&k0W";
            this.Bidir = esc + "&k1W";
            this.Paper1 = "";
            this.Paper2 = "";
            this.Paper3 = "";
            this.Font1 = "";
            this.Font2 = "";
            this.Font3 = "";
            this.Font4 = "";
            this.Font5 = "";

            this.Font1_Scale = -0.5f;
            this.Font2_Scale = -0.5f;
            this.Font3_Scale = -0.5f;
            this.Font4_Scale = -0.5f;
            this.Font5_Scale = -0.5f;

            this.Font1_Offset = 0.0f;
            this.Font2_Offset = 0.0f;
            this.Font3_Offset = 0.0f;
            this.Font4_Offset = 0.0f;
            this.Font5_Offset = 0.0f;

            this.Slot1 = "";
            this.Slot2 = "";
            this.Slot3 = "";

            this.Cust1 = "";
            this.Cust2 = "";
            this.Cust3 = "";
            this.Cust4 = "";
            this.Cust5 = "";
            this.Cust6 = "";
        }

        /// <summary>
        /// Builds the text ESC*p&lt;x&gt;X and encodes it with Encoding.Default; for example, XPos
        /// 0 is clamped to 1 and yields ESC*p1X.
        /// </summary>
        public override byte[] MoveAbs_X(int XPos)
        {
            int x = XPos;
            if (x < 1) x = 1;
            return Encoding.Default.GetBytes(esc_c.ToString() + "*p"
                                                 + x.ToString() + "X");
        }

        /// <summary>
        /// Works like MoveAbs_X, but a plus sign goes before the number; for example, YPos 40
        /// yields ESC*p+40Y.
        /// </summary>
        public override byte[] MoveRel_Y(int YPos)
        {
            int y = YPos;

            if (y < 1) y = 1;

            return Encoding.Default.GetBytes(esc_c.ToString() + "*p+"
                                                 + y.ToString() + "Y");
        }
    }

    public class CC_Epson_FX_LX : CC
    {
        public CC_Epson_FX_LX()
            : base()
        {
            this.Name = "Epson FX/LX";
            this.Italic_On = esc + "4";
            this.Italic_Off = esc + "5";
            this.Bold_On = esc + "G";
            this.Bold_Off = esc + "H";
            this.Underline_On = esc + "-1";
            this.Underline_Off = esc + "-0";

            this.DraftQ = esc + "x<0>";
            this.LetterQ = esc + "x<1>";

            this.Prolog = "";
            this.Epilog = "";
            this.Unidir = esc + "U<1>";
            this.Bidir = esc + "U<0>";
            this.Paper1 = "";
            this.Paper2 = "";
            this.Paper3 = "";
            this.Font1 = "";
            this.Font2 = "";
            this.Font3 = "";
            this.Font4 = "";
            this.Font5 = "";
            this.Font1_Scale = -0.5f;
            this.Font2_Scale = -0.5f;
            this.Font3_Scale = -0.5f;
            this.Font4_Scale = -0.5f;
            this.Font5_Scale = -0.5f;

            this.Font1_Offset = 0.0f;
            this.Font2_Offset = 0.0f;
            this.Font3_Offset = 0.0f;
            this.Font4_Offset = 0.0f;
            this.Font5_Offset = 0.0f;

            this.Slot1 = "";
            this.Slot2 = "";
            this.Slot3 = "";

            this.Cust1 = "";
            this.Cust2 = "";
            this.Cust3 = "";
            this.Cust4 = "";
            this.Cust5 = "";
            this.Cust6 = "";
        }

        /// <summary>
        /// Sends byte 27, then byte 36, then the position as two bytes with the low byte first. For
        /// example, XPos 300 gives 27, 36, 44, 1, because 300 = 1*256 + 44; the two bytes carry
        /// positions up to 65535.
        /// </summary>
        public override byte[] MoveAbs_X(int XPos)
        {
            int x = XPos;
            if (x < 1) x = 1;

            return new byte[] { 27, 36, (byte)(x % 256), (byte)(x / 256) };
        }

        public override byte[] MoveRel_Y(int YPos)
        {
            int y = YPos;
            if (y < 1) y = 1;

            // Each command carries the distance in a single byte, so larger distances are split
            // into several commands.
            var Result = new System.IO.MemoryStream();
            int step;

            // Emits full 255-unit steps until the rest fits. For example, YPos 600 gives steps
            // 255, 255 and 90: three commands of the form 27, 74, n, nine bytes in total.
            while (y > 0)
            {
                if (y > 255)
                {
                    step = 255;
                    y -= 255;
                }
                else
                {
                    step = y;
                    y = 0;
                }

                Result.WriteByte(27);
                Result.WriteByte(74);
                Result.WriteByte((byte)step);
            }

            return Result.ToArray();
        }
    }
}
