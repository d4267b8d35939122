/*
 * Attribute giving a property or field a parameter name; at most one per member, and it is
 * inherited.
 */
using System;

namespace WaWi.Belege.Belegautomation.ParameterPanel
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class BelegaktionParameter : System.Attribute
    {
        String paramName;

        public BelegaktionParameter(String ParamName)
        {
            this.paramName = ParamName;
        }

        public String ParameterName
        {
            get { return paramName; }
            set { paramName = value; }
        }
    }
}
