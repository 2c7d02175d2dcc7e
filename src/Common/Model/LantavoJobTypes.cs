namespace De.Lantavo.Common.Model {
    using System;

    /// <summary>
    /// The types of a job; a job can be of several types at once.
    /// </summary>
    [Flags]
    public enum LantavoJobTypes
    {
        /// <summary>No type.</summary>
        None = 0,

        /// <summary>A job sent to a printer.</summary>
        SendJob = 1,

        /// <summary>A job of one part, as single-file templates are made for.</summary>
        TemplateOfSingleJobPartBase = 2,

        /// <summary>A fast copy job; it keeps the authentication after submission.</summary>
        FastCopyJob = 4
    }
}
