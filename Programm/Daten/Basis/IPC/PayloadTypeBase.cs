/*
 * Payload data types for IPC messages, each a byte code paired with a name, with the built-in
 * codes as constants and a matching static instance for most of them. Convert maps a byte to its
 * built-in instance and, for an unmatched byte, falls back to PayloadType_KVP.Convert over the
 * attributes that each constructor call has collected into ListOfIPCAttributes.
 */
using System;
using Valnefen.Support;
using System.Collections.Generic;
using System.Linq;

namespace Daten.Basis.IPC
{
    [DataTypeIPC]
    public class PayloadTypeBase : PayloadType_KVP
    {
        public const byte cEmpty = 0;
        public const byte cString = 1;
        public const byte cInt32 = 2;
        public const byte cDateTime = 3;
        public const byte cDouble = 4;
        public const byte cArray = 5;

        public const byte cInt32Array = 6;
        public const byte cStringArray = 7;

        public const byte cByte = 8;
        public const byte cBlob = 9;
        public const byte cBool = 10;

        /// <summary>
        /// cSpare is not in Convert's switch, so the byte 254 goes through the attribute lookup
        /// like any unmatched byte.
        /// </summary>
        public const byte cSpare = 254;
        public const byte cInvalid = 255;

        public static readonly PayloadTypeBase Empty = new PayloadTypeBase(cEmpty, nameof(Empty));
        public static readonly PayloadTypeBase Int32 = new PayloadTypeBase(cInt32, nameof(Int32));
        public static readonly PayloadTypeBase String = new PayloadTypeBase(cString, nameof(String));
        public static readonly PayloadTypeBase DateTime = new PayloadTypeBase(cDateTime, nameof(DateTime));
        public static readonly PayloadTypeBase Double = new PayloadTypeBase(cDouble, nameof(Double));
        public static readonly PayloadTypeBase Array = new PayloadTypeBase(cArray, nameof(Array));

        public static readonly PayloadTypeBase Int32Array = new PayloadTypeBase(cInt32Array, nameof(Int32Array));
        public static readonly PayloadTypeBase StringArray = new PayloadTypeBase(cStringArray, nameof(StringArray));

        public static readonly PayloadTypeBase Blob = new PayloadTypeBase(cBlob, "BLOB");
        public static readonly PayloadTypeBase Bool = new PayloadTypeBase(cBool, nameof(Bool));
        public static readonly PayloadTypeBase Byte = new PayloadTypeBase(cByte, nameof(Byte));

        public static readonly PayloadTypeBase Spare = new PayloadTypeBase(cSpare, nameof(Spare));
        public static readonly PayloadTypeBase Invalid = new PayloadTypeBase(cInvalid, nameof(Invalid));

        /// <summary>
        /// This field has no initializer, so the list that the constructors create while the static
        /// instances above are built is kept. Static initializers run in textual order, so adding
        /// one here would run after those instances and replace what they collected.
        /// </summary>
        public static List<IPCAttribute> ListOfIPCAttributes;

        public PayloadTypeBase(int ID, string Bezeichnung) : base(ID, Bezeichnung)
        {
            if (ListOfIPCAttributes == null)
            {
                ListOfIPCAttributes = new List<IPCAttribute>();
            }
            // Adds only the attributes not already in the list, so building many instances does
            // not repeat entries.
            ListOfIPCAttributes.AddRange(this.GetCustomIPCAttributesIEnum<PayloadTypeBase>().Where(A => !ListOfIPCAttributes.Contains(A)));
        }

        public static PayloadTypeBase Convert(byte Value)
        {
            PayloadTypeBase result = Value switch
            {
                cEmpty => Empty,
                cInt32 => Int32,
                cString => String,
                cDateTime => DateTime,
                cDouble => Double,
                cArray => Array,

                cInt32Array => Int32Array,
                cStringArray => StringArray,

                cBlob => Blob,
                cBool => Bool,
                cByte => Byte,
                _ => Invalid,
            };
            // If the lookup throws, result stays Invalid. If it returns something that is not a
            // PayloadTypeBase, the as cast makes result null, so callers must handle both
            // outcomes.
            if (result == Invalid)
            {
                try
                {
                    result = PayloadType_KVP.Convert(Value, ListOfIPCAttributes) as PayloadTypeBase;
                }
#pragma warning disable CA1031 // Do not catch general exception types
                catch (Exception ex)
                {
                    string dummy = ex.Message;
                }
#pragma warning restore CA1031 // Do not catch general exception types
            }
            return result;
        }
    }
}
