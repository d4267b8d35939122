using Newtonsoft.Json.Linq;

namespace Shopware_6.Data.Singular
{
    /// <summary>
    /// Objekt, das sich selbst als Element eines JSON-Arrays schreibt (siehe <see cref="ShopwareJsonWriter_EXTRA"/>).
    /// </summary>
    public interface ShopwareIToJsonString
    {
        void ToJsonString(JTokenWriter Jtw);
    }
}
