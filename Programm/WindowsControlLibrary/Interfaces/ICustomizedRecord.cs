/*
 * Gives a record access to its IDaten data object through Data.
 */
using DatabaseLibrary;

namespace WindowsControlLibrary.Interfaces
{
    public interface ICustomizedRecord
    {
		IDaten Data { get; }
    }
}
