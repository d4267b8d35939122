/*
 * Tells which of up to ten buttons was chosen; Button1 is 0.
 */
namespace Daten._Enumerationen
{
    public enum MultiButtonResult { Button1, Button2, Button3, Button4, Button5, Button6, Button7, Button8, Button9, Button10 }
}
