namespace De.Lantavo.Client.Common {
    using System;
    using De.Lantavo.Common;

    /// <summary>
    /// The answers of a download acceptor for a download it does not handle.
    /// </summary>
    public static class LantavoDownloadAcceptorExtensions
    {
        /// <summary>
        /// Answers <see cref="ILantavoDownloadAcceptor.GetDownloadPath"/> for an unhandled download: no path, so nothing is downloaded.
        /// </summary>
        /// <param name="acceptor">The acceptor.</param>
        /// <param name="interactionCategory">The interaction category of the download.</param>
        /// <param name="reason">Why it is not handled, for tracing.</param>
        /// <returns>Null.</returns>
        public static Tuple<string, bool> GetDownloadPathUnhandled(this ILantavoDownloadAcceptor acceptor, LantavoInteractionCategory interactionCategory, string reason = null)
        {
            LantavoTracer.TraceWarning("{0} does not handle the download of category {1}. {2}", acceptor?.GetType().Name, interactionCategory, reason);
            return null;
        }

        /// <summary>
        /// Answers <see cref="ILantavoDownloadAcceptor.InformDownloadFinished"/> for an unhandled download: not handled.
        /// </summary>
        /// <param name="acceptor">The acceptor.</param>
        /// <param name="interactionCategory">The interaction category of the download.</param>
        /// <param name="reason">Why it is not handled, for tracing.</param>
        /// <returns>False.</returns>
        public static bool InformDownloadFinishedUnhandled(this ILantavoDownloadAcceptor acceptor, LantavoInteractionCategory interactionCategory, string reason = null)
        {
            LantavoTracer.TraceWarning("{0} does not handle the finished download of category {1}. {2}", acceptor?.GetType().Name, interactionCategory, reason);
            return false;
        }
    }
}
