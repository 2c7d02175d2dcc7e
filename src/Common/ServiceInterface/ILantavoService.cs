namespace De.Lantavo.ServiceInterface {
    using System.ServiceModel;
    using De.Lantavo.Common;

    /// <summary>
    /// The service contract of the print-management server. Its operations are declared by area in the
    /// partial files ILantavoService.*.cs beside this one.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(ILantavoServiceCallback))]
    public partial interface ILantavoService
    {
    }
}
