namespace De.Lantavo.Common {
    using System;
    using System.Diagnostics;
    using System.Globalization;

    /// <summary>
    /// Writes the library's trace output through <see cref="Trace"/>.
    /// </summary>
    public static class LantavoTracer
    {
        #region Methods

        /// <summary>
        /// Traces a debug message.
        /// </summary>
        /// <param name="format">The composite format string.</param>
        /// <param name="args">The format arguments.</param>
        public static void TraceDebug(string format, params object[] args)
        {
            Write("Debug", format, args);
        }

        /// <summary>
        /// Traces an informational message.
        /// </summary>
        /// <param name="format">The composite format string.</param>
        /// <param name="args">The format arguments.</param>
        public static void TraceInfo(string format, params object[] args)
        {
            Write("Info", format, args);
        }

        /// <summary>
        /// Traces a warning.
        /// </summary>
        /// <param name="format">The composite format string.</param>
        /// <param name="args">The format arguments.</param>
        public static void TraceWarning(string format, params object[] args)
        {
            Write("Warning", format, args);
        }

        /// <summary>
        /// Traces an error.
        /// </summary>
        /// <param name="format">The composite format string.</param>
        /// <param name="args">The format arguments.</param>
        public static void TraceError(string format, params object[] args)
        {
            Write("Error", format, args);
        }

        /// <summary>
        /// Traces a state that the code rules out.
        /// </summary>
        /// <param name="format">The composite format string.</param>
        /// <param name="args">The format arguments.</param>
        public static void TraceThisCannotHappen(string format, params object[] args)
        {
            Write("CannotHappen", format, args);
        }

        /// <summary>
        /// Traces an exception with its stack trace and an optional message.
        /// </summary>
        /// <param name="ex">The exception.</param>
        /// <param name="format">The optional composite format string.</param>
        /// <param name="args">The format arguments.</param>
        public static void TraceException(Exception ex, string format = null, params object[] args)
        {
            Write("Exception", "{0}{1}", format == null ? string.Empty : Format(format, args) + " ", ex);
        }

        /// <summary>
        /// Traces the message and the type of an exception, with an optional message.
        /// </summary>
        /// <param name="ex">The exception.</param>
        /// <param name="format">The optional composite format string.</param>
        /// <param name="args">The format arguments.</param>
        public static void TraceExceptionMessageAndType(Exception ex, string format = null, params object[] args)
        {
            Write("Exception", "{0}{1}: {2}", format == null ? string.Empty : Format(format, args) + " ",
                ex == null ? "null" : ex.GetType().FullName, ex == null ? string.Empty : ex.Message);
        }

        private static void Write(string category, string format, params object[] args)
        {
            Trace.WriteLine(Format(format, args), category);
        }

        private static string Format(string format, object[] args)
        {
            if (format == null)
            {
                return string.Empty;
            }

            if (args == null || args.Length == 0)
            {
                return format;
            }

            try
            {
                return string.Format(CultureInfo.InvariantCulture, format, args);
            }
            catch (FormatException)
            {
                return format + " [" + string.Join(", ", args) + "]";
            }
        }

        #endregion // Methods
    }
}
