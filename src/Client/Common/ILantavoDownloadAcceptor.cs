namespace De.Lantavo.Client.Common {
    using System;
    using De.Lantavo.Common;
    using De.Lantavo.Common.FileSystem;

    /// <summary>
    /// Accepts the files that the server sends to the client.
    /// </summary>
    public interface ILantavoDownloadAcceptor
    {
        /// <summary>
        /// Requests a save path for the file from the client.
        /// </summary>
        /// <returns>The download path (Item1), if the client wants the file downloaded; null otherwise.</returns>
        Tuple<string, bool> GetDownloadPath(Guid interactionId, Guid? customId, LantavoInteractionCategory interactionCategory, ILantavoFileInfoBasic fileInfoBasic);

        /// <summary>
        /// Informs the client that the file is downloaded.
        /// </summary>
        /// <returns>True, if the notification is handled by the client; false if an information query is needed.</returns>
        bool InformDownloadFinished(Guid interactionId, Guid? customId, LantavoInteractionCategory interactionCategory, bool canceled, string finalFilePath);
    }
}
