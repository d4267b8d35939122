/*
 * A TabPage subclass with no members of its own. Its constructor runs the designer initialization,
 * whose partial half is empty, and then reads the currently logged-in user.
 */
using System.Windows.Forms;
using System.ComponentModel.Design;
using WindowsControlLibrary.Base;
using Daten;
using DatabaseLibrary;
using WindowsControlLibrary.Customizing;
using WindowsControlLibrary.Interfaces;
using System.Xml.Serialization;
using System.Xml.Schema;
using WindowsControlLibrary.Globalization;

namespace WindowsControlLibrary.BaseControls
{
    public partial class FenvitoTabPage : System.Windows.Forms.TabPage
    {
        public FenvitoTabPage()
        {
            InitializeComponent();
            var tmp = Benutzerverwaltung.User.Current;
        }
    }
}
