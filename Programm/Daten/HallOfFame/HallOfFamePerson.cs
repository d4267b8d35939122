using System;
using System.Drawing;
using System.IO;

namespace Daten.HallOfFame
{
    /// <summary>
    /// Repräsentiert einen Hall of Fame Eintrag mit Mitarbeiterinformationen
    /// </summary>
    public class HallOfFamePerson
    {
        private string name;
        private string vorname;
        private string funktion;
        private string bearbeiteteModule;
        private string bildpfad;
        private Image foto;
        private DateTime eintrittsdatum;
        private DateTime? austrittsdatum;

        /// <summary>
        /// Konstruktor für HallOfFamePerson
        /// </summary>
        public HallOfFamePerson(string Vorname, string Name, string Funktion, string BearbeiteteModule, 
            string Bildpfad, DateTime Eintrittsdatum, DateTime? Austrittsdatum = null)
        {
            // Name is assigned before Vorname although the parameter order is the reverse; callers
            // pass first name first, surname second.
            this.Name = Name;
            this.Vorname = Vorname;
            this.Funktion = Funktion;
            this.BearbeiteteModule = BearbeiteteModule;
            // Setting Bildpfad triggers LadeFoto, so the photo is read from disk during
            // construction.
            this.Bildpfad = Bildpfad;
            this.Eintrittsdatum = Eintrittsdatum;
            this.Austrittsdatum = Austrittsdatum;
        }

        /// <summary>
        /// Nachname des Mitarbeiters
        /// </summary>
        public string Name { get => name; set => name = value; }

        /// <summary>
        /// Vorname des Mitarbeiters
        /// </summary>
        public string Vorname { get => vorname; set => vorname = value; }

        /// <summary>
        /// Funktion/Position des Mitarbeiters
        /// </summary>
        public string Funktion { get => funktion; set => funktion = value; }

        /// <summary>
        /// Bearbeitete Module
        /// </summary>
        public string BearbeiteteModule { get => bearbeiteteModule; set => bearbeiteteModule = value; }

        /// <summary>
        /// Eintrittsdatum des Mitarbeiters
        /// </summary>
        public DateTime Eintrittsdatum { get => eintrittsdatum; set => eintrittsdatum = value; }

        /// <summary>
        /// Austrittsdatum des Mitarbeiters (null = noch beschäftigt)
        /// </summary>
        public DateTime? Austrittsdatum { get => austrittsdatum; set => austrittsdatum = value; }

        /// <summary>
        /// Bildpfad relativ zum Ordner Images\HallOfFame der Anwendung
        /// </summary>
        public string Bildpfad 
        { 
            get => bildpfad; 
            set 
            { 
                bildpfad = value;
                // Every assignment reloads from disk; a previously loaded Foto is replaced without
                // being disposed. A null or empty path leaves the old Foto in place.
                LadeFoto(); // Lade das Foto automatisch wenn der Pfad gesetzt wird
            } 
        }

        /// <summary>
        /// Das geladene Foto des Mitarbeiters
        /// </summary>
        public Image Foto { get => foto; set => foto = value; }

        /// <summary>
        /// Vollständiger Name für Anzeigezwecke
        /// </summary>
        public string VollständigerName => $"{Vorname} {Name}";

        /// <summary>
        /// Lädt das Foto aus dem Bilderordner der Anwendung
        /// </summary>
        private void LadeFoto()
        {
            try
            {
                // An empty path returns early without clearing Foto.
                if (string.IsNullOrEmpty(Bildpfad))
                    return;

                // The path is resolved against the application base directory, e.g. "max.jpg"
                // becomes <base>\Images\HallOfFame\max.jpg.
                string dmsBildpfad = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Images", "HallOfFame", Bildpfad);
                // A missing file is not an error; Foto keeps whatever value it had before.
                if (File.Exists(dmsBildpfad))
                {
                    // The stream is closed after loading; the image is copied into a new Bitmap so
                    // Foto does not depend on the closed source stream.
                    using (var fs = new FileStream(dmsBildpfad, FileMode.Open, FileAccess.Read))
                    using (var geladen = Image.FromStream(fs))
                    {
                        Foto = new Bitmap(geladen);
                    }
                }
            }
            catch (Exception)
            {
                // Fehler ignorieren - Foto wird null bleiben
                Foto = null;
            }
        }

        /// <summary>
        /// Gibt Ressourcen frei
        /// </summary>
        public void Dispose()
        {
            // The class does not implement IDisposable, so this is only called explicitly and not
            // by a using block.
            Foto?.Dispose();
            Foto = null;
        }
    }
}
