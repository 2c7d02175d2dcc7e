namespace De.Lantavo.Common {
    using System.ServiceModel;

    /// <summary>
    /// The callback contract through which the server calls the client. Its operations are declared by
    /// area in the partial files ILantavoServiceCallback.*.cs beside this one.
    /// </summary>
    [ServiceContract]
    public partial interface ILantavoServiceCallback
    {
    }
}
