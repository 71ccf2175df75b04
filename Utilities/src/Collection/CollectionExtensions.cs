using System.Linq;

namespace Utilities.Collection
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// True when value equals one of values, e.g. a state that is one of several states.
        /// </summary>
        public static bool In<T>(this T value, params T[] values)
        {
            return values.Contains(value);
        }
    }
}
