using System.Collections;
using System.Collections.Generic;

namespace WaWi.Belege.Serials
{
    /// <summary>
    /// Die Einzelobjekte (Serien-, Chargen-, Zeichnungsnummern) einer Basis- oder Folgeartikelposition.
    /// </summary>
    public interface IPositionsObjektCollection : IEnumerable<IPositionsEinzelObjekt>
    {
        IPositionsEinzelObjekt this[int Index] { get; }

        int Count { get; }

        decimal GesamtMenge { get; }

        void Save();

        void Save(bool Verify);

        void Validate();
    }
}
