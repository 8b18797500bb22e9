/*
 * Contract for saving a memory stream under a filename, reporting the resulting path through the
 * ref argument.
 */
using System.IO;

namespace TALBEZO
{
    public interface ISave
    {
        void Save(string filename, string contentType, MemoryStream stream, ref string path);

        void View(string filename);
    }
}
