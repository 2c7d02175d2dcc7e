namespace De.Lantavo.Common {
    using System;

    /// <summary>
    /// Marks a method or constructor whose entry and exit are of interest to tracing.
    /// Nothing weaves it: it documents the traced members.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor, Inherited = false, AllowMultiple = false)]
    public sealed class LantavoTraceEntryExitAttribute : Attribute
    {
    }
}
