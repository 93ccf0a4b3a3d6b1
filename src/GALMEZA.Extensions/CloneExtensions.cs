using System;
using System.Collections.Generic;
using System.Linq;

namespace GALMEZA.Extensions
{
    public static class CloneExtensions
    {
        /// <summary>
        /// Returns a list of clones of the items; an empty list for null.
        /// </summary>
        public static List<T> GetCopy<T>(this IEnumerable<T> items) where T : ICloneable
        {
            return items?.Select(i => (T)i?.Clone()).ToList() ?? new List<T>();
        }

        /// <summary>
        /// Returns a clone of the item, or the default for null.
        /// </summary>
        public static T GetCopyOrDefault<T>(this T item) where T : class, ICloneable
        {
            return (T)item?.Clone();
        }
    }
}
