/*
 * Looks up KVP entries by ID within a list of IPC attributes. Convert(int) uses a list holding
 * only DataTypeIPCAttribute.A, while the other overload lets callers such as PayloadTypeBase pass
 * their own list.
 */
using System.Collections.Generic;

namespace Daten.Basis.IPC
{
    public class PayloadType_KVP : KVP
    {
        protected PayloadType_KVP(int ID, string Bezeichnung, string Shorty = null) : base(ID, Bezeichnung, Shorty) { }
        private static readonly List<IPCAttribute> attrbList = new List<IPCAttribute>() { DataTypeIPCAttribute.A };
        public static KVP Convert(int ID)
        {
            return Convert(ID, attrbList);
        }
        public static KVP Convert(int ID, List<IPCAttribute> AttrbList)
        {
            return KVP.GetByID(ID, AttrbList);
        }
    }
}
