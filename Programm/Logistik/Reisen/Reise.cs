/*
 * A record object for one journey (Reise) of the vehicle logbook, built on LockableDatensatz. It
 * holds a number, a name and an Aufschlag date. LoadFieldsRaw fills them from a data reader, and
 * GetSaveParameter hands them back as parameters on the same Fahrtenbuchreise columns. The Nummer
 * and ReiseName setters refuse empty strings.
 */
using System;
using System.Text;

using DatabaseLibrary;
using DatabaseLibrary.Base;

using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Mandanten;

using Fenvito.Dal.Schema;


namespace Logistik.Reisen
{
    /// <summary>
    /// Klasse, welche ein Datensatzobjet für eine Reise aus den Fahrtenbuch darstellt.
    /// </summary>
    public class Reise : LockableDatensatz
    {
        #region verwendete Objekte

        private DatabaseLibrary.DbConnection dbConn = DatabaseLibrary.DbConnection.Current;
        /// <summary>
        /// Schema of the Fahrtenbuchreise table, whose column names are used for both reading and
        /// writing.
        /// </summary>
        private FahrtenbuchreiseTable table = Tables.Fahrtenbuchreise;
        private FahrtenbuchreisezuordnungTable reizutab = Tables.Fahrtenbuchreisezuordnung;

        #endregion

        private string nummer = "", reiseName = "";
        private ZephirDate aufschlag;

        public ZephirDate Aufschlag
        {
            get { return aufschlag; }
            set { aufschlag = value; }
        }

        public string Nummer
        {
            get { return nummer; }
            set {
                // An empty value throws a translated ArgumentException and leaves the previous
                // number in place.
                if (value != "")
                {
                    nummer = value;
                }
                else
                {
                    throw new ArgumentException(Sprachtools.Translate("Die Reise braucht eine Nummer."));
                }
            }
        }

        public string ReiseName
        {
            get { return reiseName; }
            set
            {
                // Same rule as Nummer: an empty name throws and the old name is kept.
                if (value != "")
                {
                    reiseName = value;
                }
                else
                {
                    throw new ArgumentException(Sprachtools.Translate("Die Reise braucht einen Namen."));
                }
            }
        }

        public override WindowsControlLibrary.Base.Helper.TableDefinition TableDefinition { get; } = new WindowsControlLibrary.Base.Helper.TableDefinition( Tables.Fahrtenbuchreise, Sprachtools.Translate( "Reise" ) );

        public Reise(User User)
        {
            // A new journey starts with a DateTime.MinValue date, so there is a date to save
            // before Aufschlag is ever set.
            aufschlag = new ZephirDate(DateTime.MinValue);
        }

        public Reise(User User, int ID)
            : base(ID, true)
        {
        }

        /// <summary>
        /// Reads straight into the fields, bypassing the setters' empty checks, so stored values
        /// are taken exactly as they are.
        /// </summary>
        protected override void LoadFieldsRaw(IDataReaderEx RD)
        {
            this.reiseName = RD.GetString(this.table.aReiseName.ColumnName);
            this.nummer = RD.GetString(this.table.aNummer.ColumnName);
            this.aufschlag = RD.GetZephirDate(this.table.DatetimeAufschlag.ColumnName);
        }

        /// <summary>
        /// Writes the same three columns LoadFieldsRaw reads, again from the fields and not through
        /// the setters.
        /// </summary>
        protected override Parameter[] GetSaveParameter()
        {
            return new Parameter[]{
                new Parameter(this.table.aNummer, this.nummer),
                new Parameter(this.table.aReiseName, this.reiseName),
                new Parameter(this.table.DatetimeAufschlag, this.aufschlag)
            };
        }
    }
}
