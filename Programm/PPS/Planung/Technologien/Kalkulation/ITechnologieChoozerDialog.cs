using System;
using System.Windows.Forms;

namespace PPS.Planung.Technologien.Kalkulation
{
    /// <summary>
    /// Interface, das die Schnittstelle einer ChoozorForm zeigt, die den Nutzer fragt, ob er eine Technologie beziehen möchte 
    /// </summary>
    public interface ITechnologieChoozerDialog : IDisposable
    {
        
            bool MustShowMessages();


            bool MustShow
        { get; }

        void ShowMessages();

        DialogResult ShowDialog();

        void CreateTechnologieForFertigungsauftragFromKalkulationTreeView();

        Technologie Technologie
        { get; }
    }
}
