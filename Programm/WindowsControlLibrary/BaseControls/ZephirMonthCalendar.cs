using System.Windows.Forms;
using Daten;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Benutzerverwaltung;

namespace WindowsControlLibrary.BaseControls
{
    /// <summary>
    /// Stellt einen modifizierten MonthCalendar von Microsoft dar
    /// </summary>
    public class ZephirMonthCalendar
        : MonthCalendar
    {
        private System.ComponentModel.IContainer components;

        #region Konstruktoren
        /// <summary>
        /// Initialisiert eine neue Instanz der ZephirMonthCalendar-Klasse.
        /// </summary>
        public ZephirMonthCalendar()
            : base()
        {
            // The components are created before the user check, so the control still builds in the
            // designer, where no user is logged in.
            InitializeComponent();
            User User;
            // With no current user (for example in the designer) the constructor stops here and
            // the workaround is not applied.
            if( ( User = User.Current ) == null )
                return;
            // Runs only when a user is logged in, so designer instances skip it.
            SystemEventsMemoryLeak.Workaround(this);
        }
        #endregion

        #region Protected Methoden

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only the managed components are released on an explicit dispose; the base class
            // still runs in both cases.
            if( disposing && components != null )
                components.Dispose();

            base.Dispose( disposing );
        }

        #endregion

        #region Private Methoden

        #region InitializeComponent

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            // 
            // ZephirMonthCalendar
            // 

        }
        #endregion

        #endregion
    }
}
