/*
 * Plain data holder for one commission share: the share value, a representative ID, a linked
 * condition ID and its linkage type; it has no behaviour of its own.
 */
using System.Windows.Forms;
using DatabaseLibrary;
using DatabaseLibrary.Base;
using WindowsControlLibrary.LaufendeNummern;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Benutzerverwaltung;

namespace WaWi.Geschäftspartner.ProvisionsgruppenModul
{
    #region  Provisionsanteil Struktur

    public class Anteil
    {
        public KonditionenVerknüpfungsTyp VerknüpfungsTyp;
        public int anteil;
        public int vertreterID;
        public int VertreterKonditionID;

        public Anteil()
        {
        }
    }

    #endregion
}
