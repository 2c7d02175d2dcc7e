namespace De.Lantavo.Common.Model {
    using System;

    /// <summary>
    /// The activities a printer reports; several can be set at once.
    /// </summary>
    [Flags]
    public enum LantavoPrinterActivities
    {
        /// <summary>Sync.</summary>
        Sync = 1 << 0,

        /// <summary>Warming up.</summary>
        WarmingUp = 1 << 1,

        /// <summary>Long wait.</summary>
        LongWait = 1 << 2,

        /// <summary>Online starting.</summary>
        OnlineStarting = 1 << 3,

        /// <summary>Offline starting.</summary>
        OfflineStarting = 1 << 4,

        /// <summary>Sleeping after 20 minutes.</summary>
        Sleep20Min = 1 << 5,

        /// <summary>Sleeping after 90 minutes.</summary>
        Sleep90Min = 1 << 6,

        /// <summary>Uploading sechp string.</summary>
        UploadingSechpString = 1 << 7,

        /// <summary>Job.</summary>
        Job = 1 << 8,

        /// <summary>Batch.</summary>
        Batch = 1 << 9,

        /// <summary>Test.</summary>
        Test = 1 << 10,

        /// <summary>Service.</summary>
        Service = 1 << 11,

        /// <summary>User operation.</summary>
        UserOperation = 1 << 12,

        /// <summary>Reset.</summary>
        Reset = 1 << 13,

        /// <summary>Busy.</summary>
        Busy = 1 << 14,

        /// <summary>Off.</summary>
        Off = 1 << 15,

        /// <summary>Job pause.</summary>
        JobPause = 1 << 16,

        /// <summary>Cold.</summary>
        Cold = 1 << 17,

        /// <summary>Ready, the controller PC is busy.</summary>
        ReadyPcBusy = 1 << 18,

        /// <summary>Processing.</summary>
        Processing = 1 << 19,

        /// <summary>Printing.</summary>
        Printing = 1 << 20,

        /// <summary>Finishing.</summary>
        Finishing = 1 << 21,

        /// <summary>Finishing, the controller PC is busy.</summary>
        FinishingPcBusy = 1 << 22,

        /// <summary>Finishing processing.</summary>
        FinishingProcessing = 1 << 23,

        /// <summary>Uploading job.</summary>
        UploadingJob = 1 << 24,

        /// <summary>Staple.</summary>
        Staple = 1 << 25,

        /// <summary>Punch.</summary>
        Punch = 1 << 26,

        /// <summary>Fold.</summary>
        Fold = 1 << 27,

        /// <summary>Color balance.</summary>
        ColorBalance = 1 << 28,

        /// <summary>Line color display.</summary>
        LineColorDisplay = 1 << 29,

        /// <summary>Delivering, the controller PC is busy.</summary>
        DeliveryPcBusy = 1 << 30
    }
}
