/*
 * Declares one operation that maps a path string to a DirectoryInfo.
 */
using System.IO;

namespace De.Lantavo.Client.Common.Controllers
{
    public interface ILantavoCheckOrCreateDirectory
    {
        DirectoryInfo CheckOrCreateDirectory(string path);
    }
}
