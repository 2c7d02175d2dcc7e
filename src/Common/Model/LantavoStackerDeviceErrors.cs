namespace De.Lantavo.Common.Model {

    /// <summary>
    /// The stacker's own wording of finishing device errors; used for texts only.
    /// </summary>
    public enum LantavoStackerDeviceErrors
    {
        /// <summary>Stacker sensing error.</summary>
        StackerSensingError,

        /// <summary>Stacker full.</summary>
        StackerFullWarning,

        /// <summary>Stacker escape error.</summary>
        StackerEscapeError,

        /// <summary>Stacker is not connected.</summary>
        StackerIsNotConnected,

        /// <summary>Documents remain in the stacker.</summary>
        RemainingDocumentsInStacker
    }
}
