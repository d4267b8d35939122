/*
 * Manages the colours of one profile, read from the farbtabelle table into an in-memory dictionary
 * while a data table keeps the rows for writing back. The indexer answers from that dictionary
 * first, then from the standard profile's colour set, and finally from the static defaults in
 * sDict. Setting a colour updates both the dictionary and the data table, and Save writes the
 * table to the database after stamping every row with this profile's ID. The static Delete and
 * GetValue work without an instance: one removes all colour rows of a profile, the other returns a
 * built-in default only.
 */
using System;
using System.Text;
using System.Data;
using System.Diagnostics;
using System.Drawing;

using DatabaseLibrary;

using WindowsControlLibrary.Misc;
using WindowsControlLibrary.Benutzerverwaltung;

namespace WindowsControlLibrary.ZephirEinrichtung
{
    public class ZephirColorSet
    {
        Profile profile;
        ZephirDataTable zdt;
        DbConnection dbConn;
        ZDictionary<eZephirColors, Color> dict;
        /// <summary>
        /// Built-in defaults shared by all instances; the SystemColors entries follow the current
        /// Windows colour scheme.
        /// </summary>
        static ZDictionary<eZephirColors, Color> sDict = new ZDictionary<eZephirColors, Color>();

        static ZephirColorSet()
        {
            sDict.Add(eZephirColors.GridColor_AD1, Color.FromArgb(0, 255, 255));
            sDict.Add(eZephirColors.GridColor_AH1, Color.FromArgb(200, 255, 255));
            sDict.Add(eZephirColors.GridColor_PD1, Color.FromArgb(240, 240, 240));
            sDict.Add(eZephirColors.GridColor_PH1, Color.White);

            // These four entries are Color.Empty, so they have no real default colour of their
            // own.
            sDict.Add(eZephirColors.GridColor_AH2, Color.Empty);
            sDict.Add(eZephirColors.GridColor_PD2, Color.Empty);
            sDict.Add(eZephirColors.GridColor_AD2, Color.Empty);
            sDict.Add(eZephirColors.GridColor_PH2, Color.Empty);

            sDict.Add(eZephirColors.Scrollfarbe, SystemColors.Highlight);
            sDict.Add(eZephirColors.ZephirBackColor, SystemColors.Window);
            sDict.Add(eZephirColors.DefaultBackText, SystemColors.Control);
            sDict.Add(eZephirColors.DefaultBackColor, SystemColors.Window);
            sDict.Add(eZephirColors.DefaultFontColor, SystemColors.ControlText);
            sDict.Add(eZephirColors.ProtectedFontColor, SystemColors.ControlText);
            sDict.Add(eZephirColors.TextBackgroundColor, SystemColors.Window);
            sDict.Add(eZephirColors.ProtectedBackColor, Color.Beige);
        }

        public ZephirColorSet(int ID)
        {
            profile = new Profile(ID);
            this.dbConn = DbConnection.Current;
            // The ID overload creates its own Profile and uses the current connection, while the
            // Profile overload uses that profile's own database connection.
            Load("ProfileID=" + this.profile.ID.ToString());
        }

        public ZephirColorSet(Profile P)
        {
            this.profile = P;
            this.dbConn = P.Datenbankverbindung;
            Load("ProfileID=" + this.profile.ID.ToString());
        }

        public Profile Profile
        {
            get { return this.profile; }
        }

        public Color this[eZephirColors E]
        {
            get
            {
                if (this.dict.ContainsKey(E))
                {
                    return this.dict[E];
                }


                Profile P = Profile.StandardProfile;
                // This check keeps the standard profile's own set from handing the lookup back to
                // itself; it and the case without a standard profile go straight to the built-in
                // defaults.
                if (P == null || this.Equals(P.ZephirColorSet))
                {
                    Color C;
                    if (!sDict.TryGetValue(E, out C))
                    {
                        Trace.Assert(false, "Wert für Enumeration '" + E.ToString() + "' nicht definiert!");
                        return Color.Empty;
                    }

                    return C;
                }
                else
                {
                    return P.ZephirColorSet[E];
                }
            }
            set
            {
                // The dictionary is updated at once, so reads see the new colour before Save is
                // called.
                this.dict.Add_Update(E, value);

                // Locate moves the table to the existing row for this colour, so the assignment
                // below overwrites it; otherwise a new row is appended and filled in.
                if (this.zdt.Locate("eBezeichnung", E.ToString()))
                {
                    this.zdt["Farbe"] = value.ToArgb();
                }
                else
                {
                    this.zdt.AddRow();
                    this.zdt["Farbe"] = value.ToArgb();
                    this.zdt["eBezeichnung"] = E.ToString();
                    this.zdt["ProfileID"] = this.profile.ID;
                }
            }
        }

        void Load(string Where)
        {
            this.dict = new ZDictionary<eZephirColors, Color>();
            zdt = new ZephirDataTable(dbConn, "farbtabelle", "SELECT * FROM farbtabelle WHERE " + Where, null, "FarbID");

            this.zdt.First();
            while (!this.zdt.EOF)
            {
                try
                {
                    // The name must match an enum member exactly, since ignoreCase is false; a row
                    // that fails to parse or add throws and is skipped by the empty catch. ORing
                    // in 0xFF000000 makes the colour fully opaque, so a stored 0x00FF0000 becomes
                    // opaque red 0xFFFF0000.
                    dict.Add((eZephirColors)Enum.Parse(typeof(eZephirColors), zdt.GetString("eBezeichnung"), false), Color.FromArgb(zdt.GetInt32("Farbe") | unchecked((int)0xFF000000)));
                }
                catch { }

                zdt.Next();
            }
        }

        public void Save()
        {
            int PID = this.profile.ID;
            //sichergehen, dass profilID für alle Zeilen auf Profile ID gesetzt ist
            if (this.zdt.RowCount > 0)
            {
                this.zdt.First();
                while (!this.zdt.EOF)
                {
                    // A row whose ProfileID differs from this profile's ID is rewritten to it
                    // before Update saves the changes.
                    if (this.zdt.GetInt32("ProfileID") != PID)
                        this.zdt["ProfileID"] = PID;
                    this.zdt.Next();
                }
            }
            this.zdt.Update();
        }

        public static void Delete(Profile P)
        {
            P.Datenbankverbindung.DeleteMultipleRows("farbtabelle", "ProfileID=" + P.ID.ToString());
        }

        public static Color GetValue(eZephirColors E)
        {
            // Looks only at the built-in defaults and ignores every profile, asserting when a
            // member has no default entry.
            Color C;
            if (!sDict.TryGetValue(E, out C))
            {
                Trace.Assert(false, "Wert für Enumeration '" + E.ToString() + "' nicht definiert!");
                return Color.Empty;
            }

            return C;
        }
    }
}
