/*
 * Asynchronous save contract that takes a filename, content type and stream but returns no path.
 */
using System.IO;
using System.Threading.Tasks;

namespace TALBEZO
{
    public interface ISaveWindowsPhone
    {
        Task Save(string filename, string contentType, MemoryStream stream);
    }
}
