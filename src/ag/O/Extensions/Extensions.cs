using System.Collections.Generic;

namespace ag.O.Extensions {
  /// <summary>
  /// Optimized's helpers called as extension methods.
  /// </summary>
  internal static class OptimizedExtensions {
    internal static bool ListAny<T>(this List<T> list) {
      return Optimized.ListAny(list);
    }
  }

}
