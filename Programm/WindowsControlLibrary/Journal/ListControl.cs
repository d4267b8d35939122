using System.Collections.Generic;
using System.Windows.Forms;

namespace WindowsControlLibrary.Journal
{
    /// <summary>Anzeige eines Journalfelds, das eine Liste von Einträgen hält (<see cref="JournalfeldAttribute.ControlTyp"/>).</summary>
    public class ListControl<T> : ListBox
    {
        public IEnumerable<T> Einträge
        {
            set
            {
                Items.Clear();
                if (value != null)
                    foreach (var eintrag in value)
                        Items.Add(eintrag);
            }
        }
    }
}
