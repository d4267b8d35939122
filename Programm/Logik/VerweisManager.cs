using System;
using System.Windows.Forms;
using WindowsControlLibrary.Base;

namespace Logik
{
    /// <summary>
    /// Verweise auf andere Logik für die Logic.
    /// </summary>
    public abstract class VerweisManager : Daten.VerweisManager
    {
        /// <summary>
        /// Die SInstanz der Logic.
        /// </summary>
        public new static VerweisManager Instanz { get => (VerweisManager)Daten.VerweisManager.Instanz; set => Daten.VerweisManager.Instanz = value; }

        /// <summary>
        ///  Konstruktor.
        /// </summary>
        public VerweisManager(Tools.ZephirPaket AktuellesZephirPaket) : base(AktuellesZephirPaket)
        {
        }

        /// <summary>
        /// Zeigt einen Dialog für die Auswahl des ecoDMS - Handbuch.pdf beim ersten Starten des Programms an.
        /// </summary>
        public abstract bool ShowHandbücherecoDMS(bool IstAdminConsole, bool ErlaubeAbbrechen = false);

        /// <summary>
        /// Zeigt den Start-Dialog an, falls es in der DB-Settings Tabelle neue Nachrichten gibt. Dieser kann temporär über die NeuigkeitAbruf-Tabelle deaktiviert werden.
        /// </summary>
        public abstract bool ShowNewsDialog(Version AktuelleHauptversion, bool IstAdminConsole, bool ErlaubeAbbrechen = false);
    }
}
