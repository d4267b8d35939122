/*
 * Loads tab pages lazily. Each page of one TabControl is registered with a load method and a
 * loaded flag, and its method runs only when the page is requested while unloaded, for example
 * when it is the selected tab. The first registered page fixes the TabControl, and pages of any
 * other parent are refused. Flags can be cleared for one page or for all pages to force a reload
 * on the next request. AlleTabpagesLaden runs every unloaded page's method at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using WindowsControlLibrary.BaseControls;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Misc;

namespace WindowsControlLibrary.Base.Helper
{
    public class TabPageLadeToolkit
    {
        /// <summary>
        /// Registered pages with their load method and flag; registering the same page twice throws
        /// from Dictionary.Add.
        /// </summary>
        readonly Dictionary<TabPage, TabData> tabPageMethodenZuordnung = new Dictionary<TabPage, TabData>();

        TabControl tc;

        public void Add(TabPage TabPage, MethodInvoker LadeMethode)
        {
            // TabPage.Parent must already be set when registering, since the first page's parent
            // becomes the control that all later pages are checked against.
            if (this.tc == null)
            {
                this.tc = (TabControl)TabPage.Parent;
            }
            else if (this.tc != TabPage.Parent)
            {
                throw new InvalidOperationException(Sprachtools.Translate("tabpage gehört nicht zu diesem tabcontrol"));
            }
            TabData TD = new TabData
            {
                LadeMethode = LadeMethode,
            };
            this.tabPageMethodenZuordnung.Add(TabPage, TD);
        }

        public void AlleTabpagesAufUngeladenZurücksetzen()
        {
            this.AssertValid();
            foreach ((TabPage TabPage, TabData TabData) in this.tabPageMethodenZuordnung)
            {
                TabData.IsLoaded = false;
            }
        }

        public void AlleTabpagesLaden(bool markieren)
        {
            this.AssertValid();
            // With markieren false the methods run but the pages stay unloaded, so a later call or
            // a tab switch runs them again.
            foreach ((TabPage _, TabData TD) in this.tabPageMethodenZuordnung)
            {
                if (!TD.IsLoaded)
                {
                    this.TabPageLaden(TD, markieren);
                }
            }
        }

        private void AssertValid()
        {
            // A plain TabControl must have a load method registered for every page. A
            // FenvitoTabControl skips this count check.
            if (!(this.tc is FenvitoTabControl) && (this.tc == null || this.tabPageMethodenZuordnung.Count < this.tc.TabCount))
            {
                throw new InvalidOperationException(Sprachtools.Translate("Es wurden nicht alle TabPages registriert!"));
            }
        }

        public void SichtbareTabpageAnzeigen()
        {
            if (this.tc != null && this.tc.SelectedTab != null)
            {
                // A selected page that was never registered is ignored.
                if (this.tabPageMethodenZuordnung.TryGetValue(this.tc.SelectedTab, out TabData TD) && TD != null)
                {
                    if (!TD.IsLoaded)
                    {
                        this.TabPageLaden(TD, true);
                    }
                }
            }
        }

        public void TabPageAlsNichtGeladenMarkieren(TabPage TP)
        {
            if (!this.tabPageMethodenZuordnung.TryGetValue(TP, out TabData TD))
            {
                return;
            }
            TD.IsLoaded = false;
        }

        private void TabPageLaden(TabData TD, bool Markieren)
        {
            // The flag is set before the load method runs, so a load request for the same page
            // made during loading doesn't run it a second time.
            if (Markieren)
            {
                TD.IsLoaded = true;
            }
            TD.LadeMethode();
        }

        public void TabPageLaden(TabPage tabPage)
        {
            if (!this.tabPageMethodenZuordnung.TryGetValue(tabPage, out TabData TD))
            {
                return;
            }
            if (TD != null)
            {
                if (!TD.IsLoaded)
                {
                    this.TabPageLaden(TD, true);
                }
            }
        }

        class TabData
        {
            public MethodInvoker LadeMethode;
            public bool IsLoaded;
        }
    }
}
