using System;

namespace Daten.Basis.RALVENOR
{
    /// <summary>Datensatz, der einem Mandanten des Zeitservers zugeordnet ist.</summary>
    public interface IMandantGuid
    {
        Guid MandantGuid { get; set; }
    }
}
