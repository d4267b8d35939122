/*
 * Shows a ZephirMessage's heading and text in a popup. Without a current user the constructor
 * stops early, leaving Nachricht null and the designer's placeholder texts in place.
 */
using System.Windows.Forms;
using Daten;
using WindowsControlLibrary.Benutzerverwaltung;

namespace WindowsControlLibrary.Notifications {
    public partial class MessagePopupForm : BasisPopupForm {

        public ZephirMessage Nachricht { get; }

        public MessagePopupForm(ZephirMessage Nachricht) {
            InitializeComponent();

            if(User.Current == null) {
                return;
            }

            this.Nachricht = Nachricht;

            this.laTitle.Text = Nachricht.AnzeigeÜberschrift;
            this.laText.Text = Nachricht.AnzeigeNachricht;
        }
    }
}
