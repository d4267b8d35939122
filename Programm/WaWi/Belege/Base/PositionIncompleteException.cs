/*
 * Exception with a message that also carries the article position it concerns, exposed read-only
 * through Position.
 */
using WaWi.Belege.Interfaces;

namespace WaWi.Belege.Base
{
    using DatabaseLibrary.Base;

    internal class PositionIncompleteException:ZephirIllegalOperationException 
    {
        private readonly IArtikelPosition pos;
        public IArtikelPosition Position { get { return pos; } }

        public PositionIncompleteException(string MSG, IArtikelPosition Pos):base(MSG) 
        {
            this.pos = Pos;
        }
    }
}
