namespace De.Lantavo.Common.Model {
    using System;

    /// <summary>
    /// The errors of a finishing device (stacker or folder); several can be set at once.
    /// </summary>
    [Flags]
    public enum LantavoFinishingDeviceErrors
    {
        /// <summary>No error.</summary>
        None = 0,

        /// <summary>Stacker sensing error.</summary>
        StackerSensingError = 1 << 0,

        /// <summary>Stacker full.</summary>
        StackerFull = 1 << 1,

        /// <summary>Stacker escape error.</summary>
        StackerEscapeError = 1 << 2,

        /// <summary>Stacker is not connected.</summary>
        StackerIsNotConnected = 1 << 3,

        /// <summary>Document remaining.</summary>
        DocumentRemaining = 1 << 4,

        /// <summary>Stacker is closed.</summary>
        StackerIsClosed = 1 << 5,

        /// <summary>Stacker connect error.</summary>
        StackerConnectError = 1 << 6,

        /// <summary>Folder is open.</summary>
        FolderIsOpen = 1 << 7,

        /// <summary>Folder is full.</summary>
        FolderIsFull = 1 << 8,

        /// <summary>Remaining documents in folder.</summary>
        RemainingDocumentsInFolder = 1 << 9,

        /// <summary>Folder fringe sensing error.</summary>
        FolderFringeSensingError = 1 << 10,

        /// <summary>Folder side staple unfixed error.</summary>
        FolderSideStapleUnfixedError = 1 << 11,

        /// <summary>Folder edge staple unfixed error.</summary>
        FolderEdgeStapleUnfixedError = 1 << 12
    }
}
