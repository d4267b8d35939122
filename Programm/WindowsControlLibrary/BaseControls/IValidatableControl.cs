using System;

namespace WindowsControlLibrary.BaseControls
{
    /// <summary>
    /// A single event lets any control signal edits without exposing its own change events.
    /// </summary>
    public interface IContentChangeableControl
    {
        /// <summary>
        /// Plain EventHandler, so listeners learn only that content changed and must read the new
        /// content from the control.
        /// </summary>
        event EventHandler ContentChanged;
    }

    #region IEmptyableControl
    /// <summary>
    /// Interface für BaseControls, die einen Leerungszustand haben und diesen über eine definierte Methode einnehmen können
    /// </summary>
    public interface IEmptyableControl
    {
        /// <summary>
        /// La méthode permettant au controle de vider son contenu
        /// </summary>
        void Empty();
    }
    #endregion

    #region IProtectableEmpfang / ZephierControlV
    /// <summary>
    /// Interface für BaseControls, die einen Schreibschutz bekommen können
    /// </summary>
    public interface IProtectableControl
    {
        /// <summary>
        /// Definiert, ob ein BaseControl einen Schreibschutz bekommen kann.
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        Boolean Protected { get; set; }
    }
    #endregion

    #region IProtectableSperre
    /// <summary>
    /// Interface für BaseControls, die einen Schreibschutz bekommen können
    /// </summary>
    public interface IProtectableSperre
    {
        /// <summary>
        /// Definiert, ob ein BaseControl einen Schreibschutz bekommen kann.
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        Boolean ProtectedSperre { get; set; }
    }
    #endregion

    #region IProtectedHelperMessageEnabled
    /// <summary>
    /// Interface für BaseControls, die eine Hilfemeldung zum Schreibschutz anbieten
    /// </summary>
    public interface IProtectedHelperMessageEnabled
    {
        /// <summary>
        /// Gibt die Hilfemeldung zum Schreibschutz zurück oder setzt sie.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        String ProtectedHelperMessage { get; set; }
    }
    #endregion

    #region ITextbox

    /// <summary>
    /// Die Eigenschaft SucheNachÄnderung bildet eine Schnittstelle dahingehend ab, dass durch ein SqlParameter2 unbedingt aktualisiert werden soll.
    /// </summary>
    public interface ITextBox
    {
        /// <summary>SucheNachÄnderung definiert, ob eine Suche nach Änderungen stattfinden soll oder auf jeden Fall geupdatet wird. Wird letzteres gewünscht muss false gesetzt werden</summary>
        [System.ComponentModel.DefaultValue(true)]
        Boolean SucheNachÄnderung { get; set; }

        /// <summary>Diese ReadOnly-Eigenschaft löst eine Übersetzung des entsprechenden Textes aus. Dieser Text bezieht sich auf PlaceHolder, wenn der entsprechende Schalter SucheNachÄnderung = false ist,
        /// oder einen ToolTip, wenn der Schalter = true ist.</summary>
        Boolean ForceTranslate { get; }
    }
    #endregion
    #region IValidatableControl

    /// <summary>
    /// Die Schnittstelle beschreibt Controls, die validiert werden müssen. 
    /// </summary>
    public interface IValidatableControl
    {
        /// <summary>
        /// Beschreibt die Methode des Controls
        /// </summary>
        /// <returns>true, wenn die Änderung akzeptiert wurde, ansonsten false</returns>
        Boolean ValidateAndAcceptChanges();
    }

    #endregion
}
