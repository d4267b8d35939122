using System.Collections.Generic;

namespace DatabaseLibrary
{
    /// <summary>
    /// Liste von SQL-Parametern, die Name und Wert direkt annimmt (ToArray() für die Abfrage).
    /// </summary>
    public class DbParamList : List<Parameter>
    {
        public void Add(string Name, object Wert) => Add(new Parameter(Name, Wert));
    }
}
