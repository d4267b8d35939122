/*
 * Defines a small value type that pairs an alias and a name with a short index, the element type
 * of getKürzelList.
 */
namespace WaWi.Artikel.Lieferantenkatalog
{
    using System;

    public struct KürzelStruct
    {
        public KürzelStruct(string Alias, string Name, short Index)
        {
            this.Alias = Alias;
            this.Index = Index;
            this.Name = Name;
        }

        public string Alias;
        public short Index;
        public string Name;
    }
}
