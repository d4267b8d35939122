/*
 * Holds the data for one stock movement: the target document's type string, number and ID, a
 * second record ID, its Bewegungsbereich, and public flags and fields that callers read and change
 * directly. The target type is kept as a string and only turned into a BelegTyp when
 * ZielBelegTypOriginal is read. The origin type is set separately through UrsprungsbelegTyp. The
 * static constructor calls Translate on the two constant names and keeps none of the results.
 */
using System.Diagnostics;

using DatabaseLibrary;

using WindowsControlLibrary.Base;
using WindowsControlLibrary.Belege;
using WindowsControlLibrary.Globalization;

namespace WaWi.Artikel.Lagerverwaltung.Lagerhistory
{
    public class Bewegungsobjekt
    {
        #region members

        private BelegTyp ursprungsbelegTyp;
        private string nr;
        private int ds2ID, dsID;
        private Bewegungsbereich bereich;

        public WaWi.Belege.Interfaces.IArtikelPosition ArtPos;
        public bool Einkauf = false, WirdGelöscht = false, Inventurwarnung = true, Negativwarnung = true;
        /// <summary>
        /// Public fields with defaults; warnings start enabled, while Einkauf and WirdGelöscht
        /// start off.
        /// </summary>
        public int Stages = 1;
        public static readonly string FEAUFTRAG = "FEAuftrag", VERLADUNG = "Verladung";
        private bool bUmlagerung;
        private string zielbelegTyp;

        #endregion

        #region constructor

        static Bewegungsobjekt()
        {
            Sprachtools.Translate("FEAuftrag");
            Sprachtools.Translate("Verladung");
        }
        public Bewegungsobjekt(string BelegTyp, string BelegNr, int BelegID, int Datensatz2ID, Bewegungsbereich Bereich)
        {
            nr = BelegNr;
            dsID = BelegID;
            ds2ID = Datensatz2ID;
            bereich = Bereich;
            zielbelegTyp = BelegTyp;
            // A new object never starts as a relocation; Umlagerung has to be set afterwards.
            bUmlagerung = false;
        }

        #endregion

        #region properties

        public BelegTyp UrsprungsbelegTyp { get { return ursprungsbelegTyp; } set { ursprungsbelegTyp = value; } }

        /// <summary>
        /// Looked up through BelegTypenEnum on every read rather than once in the constructor.
        /// </summary>
        public BelegTyp ZielBelegTypOriginal { get { return BelegTypenEnum.GetByBelegtyp(zielbelegTyp).BelegTyp; } }
        public Bewegungsbereich Bewegungsbereich { [DebuggerStepThrough] get { return bereich; } }
        public bool Umlagerung { [DebuggerStepThrough] get { return bUmlagerung; } set { bUmlagerung = value; } }
        /// <summary>
        /// Only the constructor sets the two record IDs, the number and the area; they have getters
        /// only.
        /// </summary>
        public int LBDatensatz2ID { [DebuggerStepThrough] get { return ds2ID; } }
        public int LBDatensatzID { [DebuggerStepThrough] get { return dsID; } }
        public string ZielBelegNr { [DebuggerStepThrough] get { return nr; } }
        public string ZielBelegTyp { [DebuggerStepThrough] get { return zielbelegTyp; } }

        #endregion
    }
}
