using System;

namespace WindowsControlLibrary.BaseControls
{
    /// <summary>
    /// Steuerelement, das die Befehle Neu/Bearbeiten/Löschen/... der Fenster-Symbolleiste selbst ausführt
    /// (FocusableGroupBox leitet sie an das erste solche Kind weiter).
    /// </summary>
    public interface ICommandableControl
    {
        /// <summary>Gibt an, ob der Befehl im jetzigen Zustand ausgeführt werden kann.</summary>
        bool CanExecuteCommand(ControlCommand Cmd);

        /// <summary>Führt den Befehl aus.</summary>
        void ExecuteCommand(ControlCommand Cmd);

        /// <summary>Wird ausgelöst, wenn sich ändert, welche Befehle ausführbar sind.</summary>
        event EventHandler StateChanged;
    }
}
