namespace De.Lantavo.Common.Model {
    using System;

    /// <summary>
    /// The warnings a printer reports; several can be set at once.
    /// </summary>
    [Flags]
    public enum LantavoPrinterWarnings
    {
        /// <summary>Original feeder documents not correctly loaded.</summary>
        OriginalFeederDocumentsNotCorrectlyLoaded = 1 << 0,

        /// <summary>Multi-purpose tray is open.</summary>
        MPTrayIsOpen = 1 << 1,

        /// <summary>Paper jam in duplex.</summary>
        PaperJamInDuplex = 1 << 2,

        /// <summary>Tray open.</summary>
        TrayOpen = 1 << 3,

        /// <summary>Fuser unit is close.</summary>
        FuserUnitIsClose = 1 << 4,

        /// <summary>Inner tray is open.</summary>
        InnerTrayIsOpen = 1 << 5,

        /// <summary>Cover open.</summary>
        CoverOpen = 1 << 6,

        /// <summary>Paper jam in route.</summary>
        PaperJamInRoute = 1 << 7,

        /// <summary>Paper jam in input.</summary>
        PaperJamInInput = 1 << 8,

        /// <summary>Print completion warning.</summary>
        PrintCompletionWarning = 1 << 9,

        /// <summary>Integrated finisher tray is close.</summary>
        IntegratedFinisherTrayIsClose = 1 << 10,

        /// <summary>Limited function of searchable pdf.</summary>
        LimitedFunctionOfSearchablePdf = 1 << 11,

        /// <summary>Output tray full.</summary>
        OutputTrayFull = 1 << 12,

        /// <summary>Finishing device tray middle full.</summary>
        FinishingDeviceTrayMiddleFull = 1 << 13,

        /// <summary>Finishing device tray middle full2.</summary>
        FinishingDeviceTrayMiddleFull2 = 1 << 14
    }
}
