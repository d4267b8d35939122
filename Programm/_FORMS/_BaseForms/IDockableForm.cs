using System;
using System.Collections.Generic;
using System.Drawing;
using Daten._Enumerationen.Benutzer;

namespace _FORMS._BaseForms
{
    /// <summary>
    /// Ein Fenster, das an eine Grenze eines anderen andocken und selbst Kinder angedockt haben kann.
    /// </summary>
    public interface IDockableForm
    {
        IDockableForm DockParent { get; set; }
        DockingBorder? CurrentDockingBorder { get; set; }
        ICollection<IDockableForm> DockChildren { get; set; }
        Rectangle FormRectangle { get; }
        Size FormSize { get; set; }
        Point FormLocation { get; set; }
        bool EnableDocking { get; }
        void SnapToBorder(IDockableForm Andockbar, DockingBorder Grenze);
        void OnDockchildDockedOn(object sender, EventArgs e);
        void OnDockchildUndocked(object sender, EventArgs e);
        void OnDockingBorderChanged(object sender, EventArgs e);
    }
}
