/*
 * Keeps a value's top 8 bits and clears the low 24.
 */
using System;

namespace Ae.Remoting {
  internal static class BitMasks {
    public static Int32 TopByte(Int32 value) {
      return value & unchecked((Int32)0xFF000000);
    }
  }
}
