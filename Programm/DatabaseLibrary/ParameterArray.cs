using System.Collections;
using System.Collections.Generic;

namespace DatabaseLibrary
{
    /// <summary>
    /// Liste von <see cref="Parameter"/>n, die schrittweise aufgebaut und mit ToArray() übergeben wird.
    /// </summary>
    public class ParameterArray : IEnumerable<Parameter>
    {
        private readonly List<Parameter> liste = new List<Parameter>();

        public ParameterArray()
        {
        }

        public ParameterArray(params Parameter[] Parameter)
        {
            AddRange(Parameter);
        }

        public int Count => liste.Count;

        /// <summary>null fügt nichts an: die Save...(true)-Methoden der Positionen liefern null für einen Text ohne Wert,
        /// und ihre Aufrufer schreiben nur, wenn Count danach größer 0 ist.</summary>
        public void Add(Parameter Parameter)
        {
            if (Parameter != null) liste.Add(Parameter);
        }

        public void AddIf(bool Bedingung, Parameter Parameter)
        {
            if (Bedingung) liste.Add(Parameter);
        }

        public void AddRange(IEnumerable<Parameter> Parameter)
        {
            if (Parameter != null) liste.AddRange(Parameter);
        }

        public void AddRange(params Parameter[] Parameter) => AddRange((IEnumerable<Parameter>)Parameter);

        public void Clear() => liste.Clear();

        public Parameter[] ToArray() => liste.ToArray();

        /// <summary>Damit die Liste überall übergeben werden kann, wo Parameter[] (params) erwartet wird.</summary>
        public static implicit operator Parameter[](ParameterArray Liste) => Liste?.ToArray();

        public IEnumerator<Parameter> GetEnumerator() => liste.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => liste.GetEnumerator();
    }
}
