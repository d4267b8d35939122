/*
 * Holds the progress dialog that is passed along when a progress dialog start event is raised.
 */
namespace WindowsControlLibrary.SpecialControls.ProgressDialoge
{
    public class ProgressDialogStartEvent_OBSOLETE
    {
        private IProgressDialog1_OBSLETE ipd;
        public ProgressDialogStartEvent_OBSOLETE(IProgressDialog1_OBSLETE Ipd)
        {
            this.ipd = Ipd;
        }

        public IProgressDialog1_OBSLETE IProgressDialog => this.ipd;
    }
}
