namespace De.Lantavo.Common.Model {
    /// <summary>
    /// Whether a job waits for its owner at the printer.
    /// </summary>
    public enum LantavoSecurePrintingMode
    {
        /// <summary>Not specified.</summary>
        NotSpecified,

        /// <summary>Printed without waiting for the owner.</summary>
        NormalPrint
    }
}
