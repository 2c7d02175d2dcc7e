namespace De.Lantavo.Common {
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Extensions for sequences.
    /// </summary>
    public static class LantavoEnumerableExtensions
    {
        #region Methods

        /// <summary>
        /// Gets the single element that matches a predicate, or the default when none matches. When more than one
        /// matches, the second match is handed to <paramref name="onMultiple"/> and the first match is returned.
        /// </summary>
        /// <typeparam name="T">The element type.</typeparam>
        /// <param name="source">The sequence.</param>
        /// <param name="predicate">The condition.</param>
        /// <param name="onMultiple">Called with the second match, if there is one.</param>
        /// <returns>The first match, or the default.</returns>
        public static T SingleOrFirstOrDefault<T>(this IEnumerable<T> source, Func<T, bool> predicate, Action<T> onMultiple)
        {
            if (source == null)
            {
                throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => source));
            }

            var found = false;
            var result = default(T);
            foreach (var item in source)
            {
                if (!predicate(item))
                {
                    continue;
                }

                if (found)
                {
                    onMultiple?.Invoke(item);
                    break;
                }

                found = true;
                result = item;
            }

            return result;
        }

        #endregion // Methods
    }
}
