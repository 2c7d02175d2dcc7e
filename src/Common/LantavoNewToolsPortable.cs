namespace De.Lantavo.Common {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Linq.Expressions;

    /// <summary>
    /// Platform-neutral helpers: member names from expressions, event raising and message formatting.
    /// </summary>
    public static class LantavoNewToolsPortable
    {
        #region Methods

        /// <summary>
        /// Gets the name of the member or captured variable that an expression such as <c>() => value</c> names.
        /// </summary>
        /// <typeparam name="T">The type of the member.</typeparam>
        /// <param name="expression">The expression.</param>
        /// <returns>The member name.</returns>
        public static string GetMemberName<T>(Expression<Func<T>> expression)
        {
            return GetMemberName(expression.Body);
        }

        /// <summary>
        /// Gets the name of the member that an expression such as <c>x => x.Property</c> names.
        /// </summary>
        /// <typeparam name="TObj">The type that holds the member.</typeparam>
        /// <typeparam name="TProp">The type of the member.</typeparam>
        /// <param name="expression">The expression.</param>
        /// <returns>The member name.</returns>
        public static string GetMemberName<TObj, TProp>(Expression<Func<TObj, TProp>> expression)
        {
            return GetMemberName(expression.Body);
        }

        /// <summary>
        /// Gets "name=value" for a member of an object, for trace messages.
        /// </summary>
        /// <typeparam name="TObj">The type that holds the member.</typeparam>
        /// <typeparam name="TProp">The type of the member.</typeparam>
        /// <param name="obj">The object.</param>
        /// <param name="member">The member expression.</param>
        /// <returns>The member name and its value.</returns>
        public static string GetMemberNameAndValue<TObj, TProp>(TObj obj, Expression<Func<TObj, TProp>> member)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}={1}", GetMemberName(member), member.Compile()(obj));
        }

        /// <summary>
        /// Formats an exception message with the invariant culture.
        /// </summary>
        /// <param name="format">The composite format string.</param>
        /// <param name="args">The format arguments.</param>
        /// <returns>The message.</returns>
        public static string ExceptionFormat(string format, params object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }

        /// <summary>
        /// Raises an event; does nothing when it has no subscribers.
        /// </summary>
        /// <typeparam name="TEventArgs">The event argument type.</typeparam>
        /// <param name="handler">The event's handler.</param>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        public static void Raise<TEventArgs>(this EventHandler<TEventArgs> handler, object sender, TEventArgs e)
        {
            handler?.Invoke(sender, e);
        }

        /// <summary>
        /// Raises a property change; does nothing when it has no subscribers.
        /// </summary>
        /// <param name="handler">The event's handler.</param>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        public static void Raise(this PropertyChangedEventHandler handler, object sender, PropertyChangedEventArgs e)
        {
            handler?.Invoke(sender, e);
        }

        /// <summary>
        /// Formats bytes as hexadecimal digits, two per byte, without a prefix.
        /// </summary>
        /// <param name="bytes">The bytes.</param>
        /// <returns>The digits, e.g. "0AFF".</returns>
        public static string ByteArrayToHexString(this byte[] bytes)
        {
            return BitConverter.ToString(bytes).Replace("-", string.Empty);
        }

        /// <summary>
        /// Gets the single element that matches, or default when none does; with several matches
        /// <paramref name="onMultiple"/> is called with the second one and the first is returned.
        /// </summary>
        /// <typeparam name="T">The element type.</typeparam>
        /// <param name="source">The elements.</param>
        /// <param name="predicate">The condition.</param>
        /// <param name="onMultiple">Called when more than one element matches.</param>
        /// <returns>The first match, or default.</returns>
        public static T SingleOrFirstOrDefault<T>(this IEnumerable<T> source, Func<T, bool> predicate, Action<T> onMultiple)
        {
            var matches = source.Where(predicate).Take(2).ToList();
            if (matches.Count > 1)
            {
                onMultiple(matches[1]);
            }

            return matches.Count > 0 ? matches[0] : default(T);
        }

        private static string GetMemberName(Expression body)
        {
            if (body is MemberExpression memberExpression)
            {
                return memberExpression.Member.Name;
            }

            throw new ArgumentException(ExceptionFormat("The expression '{0}' names no member.", body));
        }

        #endregion // Methods
    }
}
