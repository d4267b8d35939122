/*
 * Holds four fixed font presets, each backed by one row of the schriftartvoreinstellungen table:
 * the static instances are built when the type initializes, and each constructor calls Load, so
 * the database connection must be usable by then. Load picks the row by preset ID, and for
 * user-specific presets also by the current user; if no row exists it falls back to built-in
 * defaults. Callers change FontSize, FontFamily or SchriftFarbe and then call Save, which inserts
 * or updates depending on whether Load found a row. Reload re-reads every preset, for example
 * after the current user changes.
 */
using System.Drawing;

using DatabaseLibrary;

using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary
{
    namespace ZephirEinrichtung
    {
        public class SchriftartVoreinstellungen : EnumWrapper
        {
            /// <summary>
            /// Only Termine is user-specific, so only it gets a row per user; the other three share
            /// one row whose UserID is NULL.
            /// </summary>
            public static SchriftartVoreinstellungen BelegTextzeilen = new SchriftartVoreinstellungen(1, Sprachtools.Translate("Belegtextzeilen"), false);
            public static SchriftartVoreinstellungen ArtikelTexte = new SchriftartVoreinstellungen(2, Sprachtools.Translate("Artikeltexte"), false);
            public static SchriftartVoreinstellungen Kontakte = new SchriftartVoreinstellungen(3, Sprachtools.Translate("Kontaktebeschreibungen"), false);
            public static SchriftartVoreinstellungen Termine = new SchriftartVoreinstellungen(4, Sprachtools.Translate("Terminbeschreibungen"), true);

            private Color schriftFarbe;
            /// <summary>
            /// True while no database row exists for this preset, so the next Save must insert
            /// rather than update.
            /// </summary>
            private bool isNew;
            private bool userSpezifisch;
            private int fontSize;
            private string fontFamily;

            SchriftartVoreinstellungen(int ID, string Bez, bool UserSpezifisch)
                : base(ID, Bez)
            {
                userSpezifisch = UserSpezifisch;
                Load();
            }

            public Font Font
            {
                get
                {
                    // Builds a new Font on every call from the stored family and size, so each
                    // caller gets its own instance, which is IDisposable.
                    return new Font(this.fontFamily, this.fontSize);
                }
            }

            public Color SchriftFarbe
            {
                get { return this.schriftFarbe; }
                set { this.schriftFarbe = value; }
            }

            public bool IsUserspezifisch
            {
                get { return userSpezifisch; }
            }

            public int FontSize
            {
                get { return this.fontSize; }
                set { this.fontSize = value; }
            }

            public string FontFamily
            {
                get { return this.fontFamily; }
                set { this.fontFamily = value; }
            }

            void Load()
            {
                string Where = "";
                // A user-specific preset with no logged-in user falls back to the shared row with
                // UserID NULL, the same row the non-user presets use.
                if (userSpezifisch && User.Current != null)
                {
                    Where = " AND userID=" + User.Current.ID.ToString();
                }
                else
                {
                    Where = " AND UserID IS NULL";
                }
                using (IDataReaderEx idr = DbConnection.Current.getResultReaderEx("SELECT * FROM schriftartvoreinstellungen WHERE SchriftartVoreinstellungsTypID=" + this.ID.ToString() + " " + Where))
                {
                    // Only the first matching row is read; the early return skips the defaults
                    // below.
                    if (idr.Read())
                    {
                        this.FontSize = idr.GetInt32("FontSize");
                        this.SchriftFarbe = Color.FromArgb(idr.GetInt32("SchriftFarbe"));
                        this.FontFamily = idr.GetString("aFontFamily");
                        this.isNew = false;
                        return;
                    }

                    // No row found: the defaults of 11 point Times New Roman in black apply, and
                    // isNew makes the next Save insert them.
                    this.isNew = true;
                    this.FontSize = 11;
                    this.FontFamily = "Times New Roman";
                    this.SchriftFarbe = Color.Black;
                }
            }

            public void Save()
            {
                if (this.isNew == true)
                {
                    DbConnection.Current.InsertValues("schriftartvoreinstellungen",
                        new Parameter("SchriftartVoreinstellungsTypID", this.ID),
                        new Parameter("FontSize", this.FontSize),
                        new Parameter("SchriftFarbe", this.SchriftFarbe.ToArgb()),
                        new Parameter("aFontFamily", this.FontFamily),
                        new Parameter("UserID", userSpezifisch ? User.Current : null));
                    // After one insert the preset counts as stored, so later Saves on the same
                    // instance update that row instead of inserting again.
                    this.isNew = false;
                }
                else
                {
                    string Where = "";
                    // The update must hit the same row Load or the insert chose, so the user
                    // filter is built the same way as in Load.
                    if (userSpezifisch)
                    {
                        Where = " AND UserID=" + User.Current.ID.ToString();
                    }
                    else
                    {
                        Where = " AND UserID IS NULL";
                    }
                    DbConnection.Current.UpdateValues("schriftartvoreinstellungen", "SchriftartVoreinstellungsTypID=" + this.ID.ToString() + " " + Where,
                        new Parameter("FontSize", this.FontSize),
                        new Parameter("SchriftFarbe", this.SchriftFarbe.ToArgb()),
                        new Parameter("aFontFamily", this.FontFamily));
                }
            }

            public static SchriftartVoreinstellungen GetByID(int Val)
            {
                // Looks up the instance registered under this ID in the base class and casts it to
                // this type.
                return (SchriftartVoreinstellungen)EnumWrapper.GetByID(typeof(SchriftartVoreinstellungen), Val);
            }

            public static SchriftartVoreinstellungen[] GetValues()
            {
                return (SchriftartVoreinstellungen[])EnumWrapper.GetValues(typeof(SchriftartVoreinstellungen));
            }

            public static void Reload()
            {
                // Loads again into the existing instances rather than creating new ones, so
                // references held elsewhere see the refreshed values.
                foreach (SchriftartVoreinstellungen V in SchriftartVoreinstellungen.GetValues())
                {
                    V.Load();
                }
            }
        }
    }
}
