using System;

namespace Programm
{
    static class Programm
    {
        [STAThread]
        static void Main()
        {
        }
    }
}
