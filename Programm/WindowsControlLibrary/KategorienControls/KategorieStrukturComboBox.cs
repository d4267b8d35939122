/*
 * Fills a drop-down-only combo box with category types, optionally followed by structure objects,
 * and binds it through the KatTyp and Name members. Each of the three fill methods builds a list
 * of every category except KategorieTyp.None, sorted by Bezeichnung without regard to case, and
 * assigns that list as DataSource. All three share the loaded flag, so only the first fill call on
 * an instance has any effect and later calls of any fill method return at once. KategorieEntry
 * pairs a display name with its category type and shows that name through ToString.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using Daten;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;
using System.ComponentModel;

namespace WindowsControlLibrary.KategorienControls
{
	public class KategorieStrukturComboBox : BaseControls.ZephirComboBox
	{
		/// <summary>
		/// Set by whichever fill method runs first; no method resets it, so the list cannot be
		/// refilled.
		/// </summary>
		bool loaded = false;
		private IContainer components;

		/// <summary>
		/// Erzeugt eine neue KategoriecomboBox
		/// </summary>
		public KategorieStrukturComboBox()
		{
			InitializeComponent();
			var user = User.Current;
		}

		/// <summary>
		/// Reads the selected item's value as a category type, giving null when nothing is selected
		/// or the value is not a KategorieTyp; setting it selects the entry whose KatTyp equals the
		/// value.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public KategorieTyp SelectedKategorienTyp
		{
			get { return SelectedValue as KategorieTyp; }
			set { SelectedValue = value; }
		}

		public void Fill()
		{
			if( loaded )
				return;
			var entries = new List<KategorieEntry>();
			foreach (KategorieTyp t in KategorieTyp.GetValues())
			{
				if (t != KategorieTyp.None)
				{
					// Insertion sort: i stops at the first entry whose name sorts after the new
					// one, so equal names keep their GetValues order. Example: with names B and D
					// already listed, C compares greater than B and less than D, so it is inserted
					// at index 1.
					int i;
					for (i = 0; i < entries.Count; i++)
					{
						if (string.Compare(entries[i].Name, t.Bezeichnung, true) > 0)
							break;
					}
					entries.Insert(i, new KategorieEntry(t.Bezeichnung, t));
				}
			}
			DataSource = entries;
			ValueMember = "KatTyp";
			DisplayMember = "Name";

			loaded = true;
		}
        public void FillmitStrukturtypen()
        {
            if (loaded)
                return;

            var entries = new List<object>();
            // In standalone mode only the Personal category passes the filter; otherwise every
            // category does.
            foreach (KategorieTyp t in KategorieTyp.GetValues().Where(w => !Tools.CurrentAnwendung.RalvenorStandloneModus || w == KategorieTyp.Personal))
            {
                if (t != KategorieTyp.None)
                {
                    int i;
                    for (i = 0; i < entries.Count; i++)
                    {
                        if (string.Compare(((KategorieEntry)entries[i]).Name, t.Bezeichnung, true) > 0)
                            break;
                    }
                    entries.Insert(i, new KategorieEntry(t.Bezeichnung, t));
                }
            }

            // Structures are appended after the sorted categories in GetValues order, without
            // sorting; in standalone mode only the SchichtKategorien structure is added.
            foreach (var strukturtyp in WindowsControlLibrary.Strukturen.StrukturTyp.GetValues().Where(w => !Tools.CurrentAnwendung.RalvenorStandloneModus || w == WindowsControlLibrary.Strukturen.StrukturTyp.SchichtKategorien))
            {
                var struk = new Strukturen.Struktur(User.Current, strukturtyp);
                entries.Insert(entries.Count, struk);
            }
            DataSource = entries;
            ValueMember = "KatTyp";
            DisplayMember = "Name";

            loaded = true;
        }

        public void FillmitStrukturtypenFürArtikel()
        {
            if (loaded)
                return;


            var entries = new List<object>();
            foreach (KategorieTyp t in KategorieTyp.GetValues())
            {
                if (t != KategorieTyp.None)
                {
                    int i;
                    for (i = 0; i < entries.Count; i++)
                    {
                        if (string.Compare(((KategorieEntry)entries[i]).Name, t.Bezeichnung, true) > 0)
                            break;
                    }
                    entries.Insert(i, new KategorieEntry(t.Bezeichnung, t));
                }
            }
            // Only four structure types are added here; every other type is skipped by the final
            // continue.
            foreach (var strukturtyp in WindowsControlLibrary.Strukturen.StrukturTyp.GetValues())
            {
                Strukturen.Struktur struk;
                if (strukturtyp == Strukturen.StrukturTyp.ArbeitsgangKategorien)
                    struk = new Strukturen.Struktur(User.Current, strukturtyp);
                else if (strukturtyp == Strukturen.StrukturTyp.Material)
                    struk = new Strukturen.Struktur(User.Current, strukturtyp);
                else if (strukturtyp == Strukturen.StrukturTyp.NutzungsKategorien)
                    struk = new Strukturen.Struktur(User.Current, strukturtyp);
                else if (strukturtyp == Strukturen.StrukturTyp.PPSStückliste)
                    struk = new Strukturen.Struktur(User.Current, strukturtyp);
                else
                    continue;

                entries.Insert(entries.Count, struk);
            }
            DataSource = entries;
            ValueMember = "KatTyp";
            DisplayMember = "Name";

            loaded = true;
        }

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// DropDownList lets the user pick only listed entries, not type free text.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();
			DropDownStyle = ComboBoxStyle.DropDownList;
			ResumeLayout(false);
		}

    }
    public class KategorieEntry
    {
        /// <summary>
        /// Without a current user the constructor returns early, leaving Name null and KatTyp at
        /// its default.
        /// </summary>
        public KategorieEntry(string Name, KategorieTyp Typ)
        {
            if (User.Current == null)
                return;

            this.Name = Name;
            this.KatTyp = Typ;

        }


        public KategorieTyp KatTyp { get; set; }
        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }


}
