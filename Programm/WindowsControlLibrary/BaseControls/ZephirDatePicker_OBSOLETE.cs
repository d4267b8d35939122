using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Daten;

namespace WindowsControlLibrary.BaseControls
{
    /// <summary>
    /// Zephir-UI-Steuerelement zur Auswahl eines Datums (ohne Uhrzeit)
    /// </summary>
    [ToolboxItem( false )]
    public class ZephirDatePicker_OBSOLETE : ZephirDateTimePicker
    {
        #region Konstruktor

        /// <summary>
        /// Initialisiert eine neue Instanz der ZephirDatePicker-Klasse.
        /// </summary>
        public
        ZephirDatePicker_OBSOLETE()
        {
            // The constructor sets only the time part to none, so this picker shows a date without
            // a time of day.
            FormatTime = TimeFormat.None;
        }

        #endregion

        #region Properties

        #region FormatTime

        /// <summary>
        /// Gets or sets the format-type, which is shown.
        /// </summary>
        /// <value>The format-type.</value>
        [DefaultValue( TimeFormat.None )]
        public override TimeFormat FormatTime
        {
            get
            {
                return base.FormatTime;
            }
            set
            {
                base.FormatTime = value;
            }
        }
        #endregion

        #endregion
    }
}
