namespace De.Lantavo.Common {

    /// <summary>
    /// The power state of the printer. The default <see cref="None"/> means unknown, or no request pending.
    /// </summary>
    public enum LantavoPrinterPowerState
    {
        /// <summary>Unknown, or no request.</summary>
        None = 0,

        /// <summary>The printer saves power.</summary>
        PowerSave,

        /// <summary>The printer is ready to print.</summary>
        Ready
    }
}
