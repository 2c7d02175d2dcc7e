namespace De.Lantavo.ServerStub {
    using System;

    /// <summary>
    /// Marks a method of <see cref="LantavoServerStubService"/> as a command of standard input. The method takes the
    /// command's arguments (string[]) and returns the text to print.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class LantavoServerStubCommandAttribute : Attribute
    {
        public LantavoServerStubCommandAttribute(string name, string usage)
        {
            this.Name = name;
            this.Usage = usage;
        }

        /// <summary>Gets the command's name, the first word of the line.</summary>
        public string Name { get; }

        /// <summary>Gets the arguments and what the command does, for help.</summary>
        public string Usage { get; }
    }
}
