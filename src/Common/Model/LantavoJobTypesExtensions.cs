namespace De.Lantavo.Common.Model {
    /// <summary>
    /// Helpers for <see cref="LantavoJobTypes"/>.
    /// </summary>
    public static class LantavoJobTypesExtensions
    {
        #region Methods

        /// <summary>
        /// Gets whether any of the given types is set in a value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="flags">The types looked for.</param>
        /// <returns>true if the value and the flags share a type.</returns>
        public static bool HasAny(this LantavoJobTypes value, LantavoJobTypes flags)
        {
            return (value & flags) != LantavoJobTypes.None;
        }

        #endregion // Methods
    }
}
