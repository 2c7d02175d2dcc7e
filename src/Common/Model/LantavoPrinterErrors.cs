namespace De.Lantavo.Common.Model {
    using System;

    /// <summary>
    /// The errors a printer reports; several can be set at once.
    /// </summary>
    [Flags]
    public enum LantavoPrinterErrors
    {
        /// <summary>No error.</summary>
        None = 0,

        /// <summary>Finishing device finishing error.</summary>
        FinishingDeviceFinishingError = 1 << 0,

        /// <summary>Finishing device communication error.</summary>
        FinishingDeviceCommunicationError = 1 << 1,

        /// <summary>Finishing device tray empty.</summary>
        FinishingDeviceTrayEmpty = 1 << 2,

        /// <summary>Finishing device tray full.</summary>
        FinishingDeviceTrayFull = 1 << 3,

        /// <summary>Finishing device tray half full.</summary>
        FinishingDeviceTrayHalfFull = 1 << 4,

        /// <summary>Margin error.</summary>
        MarginError = 1 << 5,

        /// <summary>Integrated finishing error.</summary>
        IntegratedFinishingError = 1 << 6,

        /// <summary>Out of paper in all trays.</summary>
        OutOfPaperInAllTrays = 1 << 7,

        /// <summary>Print unit error.</summary>
        PrintUnitError = 1 << 8,

        /// <summary>Marking or fuser error.</summary>
        MarkingOrFuserError = 1 << 9,

        /// <summary>Pre feed manual.</summary>
        PreFeedManual = 1 << 10,

        /// <summary>Post feed but door wasnt open.</summary>
        PostFeedButDoorWasntOpen = 1 << 11,

        /// <summary>Out of paper.</summary>
        OutOfPaper = 1 << 12,

        /// <summary>Group flag: the stacker or finisher output has a fault, detailed by the finishing device errors.</summary>
        FinishingDeviceOutputNotCorrectlyConnected = 1 << 13
    }
}
