// Plain stand-in: the readers of GAEB 90 (.d83/.d84) and GAEB 2000 (.p83/.p84) files are in the tree nowhere
// and no served package reads these formats. They let GAEBImportBeleg run and refuse such a file with their
// message (FülleBeleg reports it); GAEB DA XML files are read by WaWi.Belege.GAEB.GAEBXMLData.
using System;
using System.Collections.Generic;
using WaWi.Belege.Interfaces;

namespace WaWi.Belege.GAEB
{
    public class GAEB90Data : IGAEBImport
    {
        protected virtual string Format => "GAEB 90";

        public GAEB90Data(IBeleg Beleg) { this.Beleg = Beleg; }

        public IBeleg Beleg { get; set; }

        private NotSupportedException NichtLesbar() => new NotSupportedException(Format + "-Dateien können nicht gelesen werden (kein Leser vorhanden); bitte GAEB DA XML verwenden.");

        public void ImportArtikelVonDatei(string Datei, int Codepage) => throw NichtLesbar();

        public int ErzeugePositionen(IBeleg Beleg) => throw NichtLesbar();

        public Dictionary<string, decimal> ImportPreiseVonDatei(string Datei) => throw NichtLesbar();

        public void MatchPreiseInBeleg(IBeleg Beleg, Dictionary<string, decimal> Preise) => throw NichtLesbar();
    }

    public class GAEB2000Data : GAEB90Data
    {
        protected override string Format => "GAEB 2000";

        public GAEB2000Data(IBeleg Beleg) : base(Beleg) { }
    }
}
