namespace De.Lantavo.Client.Common {
    using System;
    using System.Reflection;

    /// <summary>
    /// The version of the running client program.
    /// </summary>
    public class LantavoProgramVersion
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LantavoProgramVersion"/> class from the entry assembly, or this
        /// library when there is none.
        /// </summary>
        public LantavoProgramVersion()
        {
            this.Version = (Assembly.GetEntryAssembly() ?? typeof(LantavoProgramVersion).Assembly).GetName().Version;
        }

        /// <summary>
        /// Gets the version.
        /// </summary>
        public Version Version { get; }

        /// <inheritdoc />
        public override string ToString()
        {
            return this.Version.ToString();
        }
    }
}
