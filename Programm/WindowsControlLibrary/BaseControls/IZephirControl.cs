namespace WindowsControlLibrary.BaseControls
{
    /// <summary>
    /// Kennzeichnet die Steuerelemente der Zephir-Bibliothek (ZephirTextBox, ZephirComboBox, Picker, ...).
    /// Die Fähigkeiten selbst beschreiben IProtectableControl, IContentChangeableControl und IValidatableControl.
    /// </summary>
    public interface IZephirControl
    {
    }
}
