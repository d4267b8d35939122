/*
 * Small data holders used alongside report generation. SubreportDataSource pairs a subreport name
 * with its data object and is read-only after construction. ReportDocumentErzeugtEventArgs carries
 * a ReportDocumentHolder in a public field that its constructor leaves null. FormParam holds one
 * named value, an optional print value and a special-parameter marker.
 */
using System;

namespace FormularModul
{
    public class SubreportDataSource
    {
        string subreport = "";
        object datasrc = null;

        public string SubReport
        {
            get
            {
                return subreport;
            }
        }

        public object DataSource
        {
            get
            {
                return datasrc;
            }
        }

        /// <summary>
        /// Stores both arguments as given, and there are no setters, so the name and data object
        /// stay paired for the object's lifetime.
        /// </summary>
        public SubreportDataSource(string subreport, object datasrc)
        {
            this.subreport = subreport;
            this.datasrc = datasrc;
        }
    }


    public class ReportDocumentErzeugtEventArgs : System.EventArgs
    {
        public FormularModul.CRXI_R2.ReportDocumentHolder RDH;

        public ReportDocumentErzeugtEventArgs()
        {
        }
    }


    public class FormParam
    {
        /// <summary>
        /// None is what the constructors without an SP argument produce.
        /// </summary>
        public enum SpecialParam
        {
            None,
            Copies
        }

        public object print_val;
        public object val;
        public string name;
        public readonly SpecialParam sp;

        public FormParam(string Name, object Val)
        {
            val = Val;
            name = Name;
            print_val = null;
            sp = SpecialParam.None;
        }

        public FormParam(SpecialParam SP, string Name, object Val)
        {
            sp = SP;
            val = Val;
            name = Name;
            print_val = null;
        }

        /// <summary>
        /// This overload never assigns sp, so it keeps the enum default None. It is the only
        /// constructor that sets print_val; the other two leave it null.
        /// </summary>
        public FormParam(string Name, object Val, object Print_Val)
        {
            name = Name;
            print_val = Print_Val;
            val = Val;
        }
    }
}
