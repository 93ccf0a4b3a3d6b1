using System;
using System.Collections.Generic;
using System.Linq;
using GALMEZA.CommonModels.Interfaces;

namespace GALMEZA.CommonModels.Extensions
{
    public static class NameDataExtensions
    {
        /// <summary>
        /// Makes the name of <paramref name="newItem"/> unique among <paramref name="items"/> by appending "_N" on a clash.
        /// </summary>
        public static void SetValidName<T>(this IEnumerable<T> items, T newItem) where T : INameData
        {
            ArgumentNullException.ThrowIfNull(newItem);
            var taken = new HashSet<string>(items.Where(i => !ReferenceEquals(i, newItem)).Select(i => i.Name).Where(n => n != null),
                StringComparer.OrdinalIgnoreCase);
            var baseName = newItem.Name;
            for (var n = 1; taken.Contains(newItem.Name); n++)
            {
                newItem.Name = $"{baseName}_{n}";
            }
        }

        /// <summary>
        /// Returns the item named <paramref name="name"/>, or the default when there is none.
        /// </summary>
        public static T GetElement<T>(this IEnumerable<T> items, string name) where T : INameData
        {
            return items.FirstOrDefault(i => string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
