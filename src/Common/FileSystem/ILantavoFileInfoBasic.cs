namespace De.Lantavo.Common.FileSystem {

    /// <summary>
    /// The basic information about a file.
    /// </summary>
    public interface ILantavoFileInfoBasic
    {
    }
}
