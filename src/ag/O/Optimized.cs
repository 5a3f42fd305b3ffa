/*
 * Checks emptiness and reads the first element of arrays and lists without LINQ; every method
 * throws ArgumentNullException on null input.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ag.O {
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  internal static class Optimized {
    internal static Boolean ArrayAny<T>(T[] array) {
      if (array == null) {
        throw new ArgumentNullException();
      }

      return array.Length != 0;
    }

    internal static T ArrayFirstOrDefault<T>(T[] array) {
      if (array == null) {
        throw new ArgumentNullException();
      }

      // An empty array gives default(T), null for references and 0 for numbers, so the result
      // can't tell an empty array from a stored default.
      return (array.Length == 0 ? default(T) : array[0]);
    }

    internal static T ListFirstOrDefault<T>(List<T> list) {
      if (list == null) {
        throw new ArgumentNullException();
      }

      return (list.Count <= 0 ? default(T) : list[0]);
    }

    internal static Boolean ListAny<T>(List<T> list) {
      if (list == null) {
        throw new ArgumentNullException();
      }

      return list.Count != 0;
    }
  }

}
