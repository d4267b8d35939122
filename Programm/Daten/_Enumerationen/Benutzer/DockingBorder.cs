/*
 * The four edges something can be docked to; Left is the default.
 */
namespace Daten._Enumerationen.Benutzer
{
    public enum DockingBorder
    {
        Left,

        Right,

        Top,

        Bottom
    }
}
