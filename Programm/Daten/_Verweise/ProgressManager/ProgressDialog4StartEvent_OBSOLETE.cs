/*
 * Holds a progress dialog reference exposed as IProgressDialog2. The reference is stored only when
 * User.Current is set; otherwise the property returns null.
 */
using WindowsControlLibrary.Benutzerverwaltung;
using WindowsControlLibrary.SpecialControls.ProgressDialoge;

namespace Daten._Verweise.ProgressManager {

   public class ProgressDialog4StartEvent_OBSOLETE {
      private IProgressDialog4_OBSOLETE ipd;
      public ProgressDialog4StartEvent_OBSOLETE(IProgressDialog4_OBSOLETE Ipd) {
         if(User.Current==null)
            return;
         ipd=Ipd;
      }
      public IProgressDialog4_OBSOLETE IProgressDialog2 => ipd;
   }
}
