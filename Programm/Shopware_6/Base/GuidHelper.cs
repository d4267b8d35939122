/*
 * Converts GUIDs between Guid values, 32-character lowercase hex strings and byte arrays whose
 * order matches that hex text. FromByteArray and ToByteArray reverse the first three groups
 * because Guid stores them little-endian, which makes the two methods inverses of each other.
 */
using Shopware_6.Data.Interfaces;
using System;
using System.Diagnostics;
using System.Text;

// Design-Entscheidung: Sämtliche GUID-Referenzen werden wie im folgenden Beispiel immer im "vollen Format" gehalten.

// Beispiel:
//   00112233445566778899aabbccddeeff

namespace Shopware_6.Base
{
    public class GuidHelper
    {
        [DebuggerStepThrough]
        public static string ToHexString(Guid guid)
        {
            // Guid.ToString() yields lowercase 8-4-4-4-12 groups; dropping the hyphens leaves 32
            // hex digits.
            return guid.ToString().Replace("-", "");
        }

        [DebuggerStepThrough]
        public static Guid[] Convert(string[] Array)
        {
            // Null or empty input yields an empty array; a string that Guid cannot parse throws
            // FormatException.
            if (Array == null || Array.Length == 0) return System.Array.Empty<Guid>();

            var length = Array.Length;
            var result = new Guid[length];


            for (int ii = 0; ii < length; ii++)
            {
                result[ii] = new Guid(Array[ii]);
            }

            return result;
        }

        [DebuggerStepThrough]
        public static Guid FromByteArray(byte[] Array)
        {
            // Input shorter than 16 bytes leaves zeros at the end, and longer input makes CopyTo
            // throw.
            var result = new byte[16];

            Array.CopyTo(result, 0);
            // For example, bytes 00 11 22 33 become 33 22 11 00, which Guid reads back as the
            // group 00112233, so the text keeps the byte order.
            System.Array.Reverse(result, 0, 4);
            System.Array.Reverse(result, 4, 2);
            System.Array.Reverse(result, 6, 2);

            return new Guid(result);
        }

        [DebuggerStepThrough]
        public static Guid[] GetIDs(IGuid[] Array)
        {
            // A null array yields an empty result, while a null element throws when its Guid is
            // read.
            if (Array != null)
            {
                var length = Array.Length;
                var result = new Guid[length];

                for (int ii = 0; ii < length; ii++)
                {
                    result[ii] = Array[ii].Guid;
                }

                return result;
            }

            return System.Array.Empty<Guid>();
        }

        [DebuggerStepThrough]
        public static byte[] ToByteArray(Guid Guid)
        {
            var result = Guid.ToByteArray();
            System.Array.Reverse(result, 0, 4);
            System.Array.Reverse(result, 4, 2);
            System.Array.Reverse(result, 6, 2);
            return result;
        }

        [DebuggerStepThrough]
        public static string ToHexString(byte[] Array)
        {
            StringBuilder result = new StringBuilder();

            foreach (var item in Array)
            {
                // Each byte becomes two uppercase digits, for example 0xAB gives "AB", which is
                // lowered below to match the case of ToHexString(Guid).
                result.Append(item.ToString("X2"));
            }

            return result.ToString().ToLower();
        }
    }
}
