/*
 * Profile entry implementing IProfilAuswahlItem that holds a name, description, ID and optional
 * preview image. Each setter raises BaseModel's OnPropertyChanged with the property's name.
 */
using System.Drawing;
using WindowsControlLibrary.Misc;

namespace Daten.Einrichtung
{
    /// <summary>
    /// Einfache Auswahl-Klasse für IProfilAuswahlItem
    /// </summary>
    public class SimpleProfilAuswahlItem : BaseModel, IProfilAuswahlItem
    {
        private string _profilBezeichnung;
        private string _profilBeschreibung;
        private int _profilID;
        private Image _previewBild;

        /// <summary>
        /// Starts with empty texts, no image and ProfilID -1.
        /// </summary>
        public SimpleProfilAuswahlItem()
        {
            _profilBezeichnung = string.Empty;
            _profilBeschreibung = string.Empty;
            _profilID = -1;
            _previewBild = null;
        }

        /// <summary>
        /// Stores the given values unchecked, so name or description can be null here; ProfilID
        /// stays -1 until it is set.
        /// </summary>
        public SimpleProfilAuswahlItem(string bezeichnung, string beschreibung, Image previewBild)
        {
            // Both constructors write the backing fields directly, so no change notification is
            // raised during construction.
            _profilBezeichnung = bezeichnung;
            _profilBeschreibung = beschreibung;
            _profilID = -1;
            _previewBild = previewBild;
        }

        /// <summary>
        /// Preview-Bild des Profils.
        /// Kann null sein.
        /// </summary>
        public Image PreviewBild
        {
            get => _previewBild;
            // Setters notify on every assignment, even when the new value equals the old one.
            set
            {
                _previewBild = value;
                OnPropertyChanged(nameof(PreviewBild));
            }
        }

        /// <summary>
        /// Bezeichnung des Profils
        /// </summary>
        public string ProfilBezeichnung
        {
            get => _profilBezeichnung;
            set
            {
                _profilBezeichnung = value;
                OnPropertyChanged(nameof(ProfilBezeichnung));
            }
        }

        /// <summary>
        /// Beschreibung des Profils (optional)
        /// </summary>
        public string ProfilBeschreibung
        {
            get => _profilBeschreibung;
            set
            {
                _profilBeschreibung = value;
                OnPropertyChanged(nameof(ProfilBeschreibung));
            }
        }

        /// <summary>
        /// ID des Profils
        /// </summary>
        public int ProfilID
        {
            get => _profilID;
            set
            {
                _profilID = value;
                OnPropertyChanged(nameof(ProfilID));
            }
        }
    }
}
