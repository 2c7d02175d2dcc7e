namespace De.Lantavo.Common.FileSystem {
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Browses the storage of a local mailbox on this machine.
    /// </summary>
    public interface ILantavoMailboxModule
    {
        /// <summary>
        /// Gets the mailbox info of the module.
        /// </summary>
        LantavoMailboxInfo MailboxInfo { get; }

        /// <summary>
        /// Gets the root object of the storage.
        /// </summary>
        /// <returns>The root.</returns>
        LantavoMailboxObject GetRoot();

        /// <summary>
        /// Gets the parent of a mailbox object.
        /// </summary>
        /// <param name="mailboxObject">The mailbox object.</param>
        /// <returns>The parent; null when it can't be found.</returns>
        LantavoMailboxObject GetParent(LantavoMailboxObject mailboxObject);

        /// <summary>
        /// Gets the folders and files in a folder.
        /// </summary>
        /// <param name="mailboxObject">The folder.</param>
        /// <returns>The children, folders first.</returns>
        IEnumerable<LantavoMailboxObject> GetChildren(LantavoMailboxObject mailboxObject);

        /// <summary>
        /// Tests whether a file name is taken and suggests a free one by the naming schema.
        /// </summary>
        /// <param name="testPathObject">What to test.</param>
        /// <returns>Whether the name is taken, the suggested path, the taken path, the naming schema and the counter.</returns>
        Tuple<bool, string, string, string, int> TestPath(LantavoMailboxTestPathObject testPathObject);
    }
}
