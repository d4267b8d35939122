using System;
using System.Collections.Generic;
using System.Linq;

namespace SyneLin
{
    /// <summary>
    /// Die Mandanten, die eine Admin-Installation verwaltet: der Haupteintrag (die zentrale Datenbank
    /// "mandanten"), die Mandanten-Einträge und die Einstellungen der Installation.
    /// </summary>
    public class MandantenListe
    {
        private readonly List<MandantenEintrag> einträge;

        public MandantenListe(AdminEinstellungen AdminEinstellungen, MandantenEintrag MainEntry, IEnumerable<MandantenEintrag> Einträge)
        {
            this.AdminEinstellungen = AdminEinstellungen;
            this.MainEntry = MainEntry;
            einträge = new List<MandantenEintrag>(Einträge ?? Enumerable.Empty<MandantenEintrag>());
        }

        public AdminEinstellungen AdminEinstellungen { get; }

        /// <summary>Der Eintrag der zentralen Datenbank (Server, an dem die Mandanten stehen).</summary>
        public MandantenEintrag MainEntry { get; }

        public IReadOnlyList<MandantenEintrag> MandantEntries => einträge;

        /// <summary>
        /// Wirft, wenn ein anderer Eintrag dieselbe Bezeichnung oder dieselbe Datenbank auf demselben
        /// Server hat.
        /// </summary>
        public void CheckUnique(MandantenEintrag Eintrag)
        {
            foreach (var e in einträge.Where(e => !ReferenceEquals(e, Eintrag)))
            {
                if (string.Equals(e.Bezeichnung, Eintrag.Bezeichnung, StringComparison.OrdinalIgnoreCase))
                    throw new InvalidOperationException($"Ein Mandant mit der Bezeichnung '{Eintrag.Bezeichnung}' ist bereits vorhanden.");
                if (GleicheDatenbank(e, Eintrag))
                    throw new InvalidOperationException($"Die Datenbank '{Eintrag.Datenbank}' auf {Eintrag.Host}:{Eintrag.Port} gehört bereits zum Mandanten '{e.Bezeichnung}'.");
            }
        }

        /// <summary>Fügt den Eintrag hinzu; einer mit derselben Datenbank auf demselben Server wird ersetzt.</summary>
        public void FügeHinzuOderErsetze(MandantenEintrag Eintrag)
        {
            int i = einträge.FindIndex(e => GleicheDatenbank(e, Eintrag));
            if (i >= 0)
                einträge[i] = Eintrag;
            else
                einträge.Add(Eintrag);
        }

        public void Entferne(MandantenEintrag Eintrag)
        {
            einträge.RemoveAll(e => ReferenceEquals(e, Eintrag) || GleicheDatenbank(e, Eintrag));
        }

        private static bool GleicheDatenbank(MandantenEintrag A, MandantenEintrag B)
            => string.Equals(A.Datenbank, B.Datenbank, StringComparison.OrdinalIgnoreCase)
               && string.Equals(A.Host, B.Host, StringComparison.OrdinalIgnoreCase) && A.Port == B.Port;
    }
}
