namespace De.Lantavo.Common {
    using System.ServiceModel;

    public partial interface ILantavoServiceCallback
    {
        /// <summary>
        /// Tells the client that data of the given kind changed at the server.
        /// </summary>
        /// <param name="changes">The kind of data that changed.</param>
        [OperationContract]
        void OnServiceChanges(LantavoChanges changes);
    }
}
