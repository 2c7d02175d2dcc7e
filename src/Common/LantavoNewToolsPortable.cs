namespace De.Lantavo.Common {
    using System;
    using System.ComponentModel;
    using System.Globalization;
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
            var value = obj == null ? default(TProp) : member.Compile()(obj);
            return string.Format(CultureInfo.InvariantCulture, "{0}={1}", GetMemberName(member), value);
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

        private static string GetMemberName(Expression body)
        {
            if (body is UnaryExpression unary)
            {
                body = unary.Operand;
            }

            if (body is MemberExpression memberExpression)
            {
                return memberExpression.Member.Name;
            }

            if (body is MethodCallExpression methodCall)
            {
                return methodCall.Method.Name;
            }

            throw new ArgumentException(ExceptionFormat("The expression '{0}' names no member.", body));
        }

        #endregion // Methods
    }
}
