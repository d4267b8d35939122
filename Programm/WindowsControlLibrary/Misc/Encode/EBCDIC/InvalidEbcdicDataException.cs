/*
 * Internal exception whose message gives the reason the EBCDIC data was rejected.
 */
using System;

namespace WindowsControlLibrary.Misc.Encode.EBCDIC;

internal class InvalidEbcdicDataException : Exception
  {
    internal InvalidEbcdicDataException(string reason)
      : base(reason)
    {
    }
  }
