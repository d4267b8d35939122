/*
 * Shows profile entries in a three-column list view. The constructor binds the ID, Bezeichnung and
 * Beschreibung columns to the item properties, and each add or remove changes the internal list
 * and hands the whole list to the view again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Daten.Einrichtung;
using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.BaseControls.ListViewControl;
using WindowsControlLibrary.Benutzerverwaltung;

namespace Forms.Einrichtung
{
    public partial class ProfilAuswahlListView : UserControl
    {
        private List<IProfilAuswahlItem> profilAuswahlItems = new List<IProfilAuswahlItem>();

        #region contructor
        public ProfilAuswahlListView()
        {
            InitializeComponent();

            // Without a current user the columns stay unbound.
            if (User.Current == null) return;

            listView1.InitSpalte<IProfilAuswahlItem, int?>(chProfilID, ColumnType.Int, auswahlItem => auswahlItem.ProfilID);
            listView1.InitSpalte<IProfilAuswahlItem, string>(chProfilBezeichnung, ColumnType.String, auswahlItem => auswahlItem.ProfilBezeichnung);
            listView1.InitSpalte<IProfilAuswahlItem, string>(chProfilBeschreibung, ColumnType.String, auswahlItem => auswahlItem.ProfilBeschreibung);

        }
        #endregion

        #region methods

        public void AddProfilAuswahlItem(IProfilAuswahlItem ProfilAuswahlItem)
        {
            profilAuswahlItems.Add(ProfilAuswahlItem);
            listView1.InitDatensätze(profilAuswahlItems);
        }

        public void RemoveProfilAuswahlItem(int Index)
        {
            // Out-of-range indexes are ignored, so Index 3 on a list of three items changes
            // nothing.
            if (Index < 0 || Index >= profilAuswahlItems.Count) return;
            profilAuswahlItems.RemoveAt(Index);
            listView1.InitDatensätze(profilAuswahlItems);
        }
        #endregion

    }
}
