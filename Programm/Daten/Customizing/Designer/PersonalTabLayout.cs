/*
 * Holds the designer fields shown on one named tab; the field list starts empty rather than null.
 */
using System.Collections.Generic;

namespace Daten.Customizing.Designer
{
    public class PersonalTabLayout
    {
        public PersonalTabLayout(string tabName = "")
        {
            TabName = tabName;
        }

        public string TabName { get; set; }

        public List<DesignerDefinierteFeld> Felder { get; set; } = new List<DesignerDefinierteFeld>();
    }
}
