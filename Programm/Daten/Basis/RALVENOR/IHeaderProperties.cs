using System.Text;

namespace Daten.Basis.RALVENOR
{
    /// <summary>Kopfeigenschaften eines Protokollsatzes: die Textkodierung seiner Zeichenketten.</summary>
    public interface IHeaderProperties
    {
        Encoding encoding { get; set; }
    }
}
