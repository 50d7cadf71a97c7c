/*
 * Contract for reading archive contents: one call returns every contained file name together with
 * size information as text.
 */
using System.Collections.Generic;

namespace ZentaVel.Core.Interfaces
{
    public interface IArchiveService
    {
        /// <summary>
        /// Lists all files contained within the archives.
        /// </summary>
        /// <returns>Tuple containing the list of file names and the size information.</returns>
        (List<string> Files, string SizeInfo) ListFilesInArchives();
    }
}
