/*
 * Packaging contract. In PackageBuilder, CreatePackage already deletes its own temporary folder,
 * so CleanupTempDirectory is a separate call for whatever directory path the caller supplies.
 */
using System.Collections.Generic;

namespace ZentaVel.Core.Interfaces
{
    public interface IPackageBuilder
    {
        /// <summary>
        /// Creates a ZIP package with selected files
        /// </summary>
        /// <param name="sourceFiles">List of source file paths</param>
        /// <param name="outputZipPath">Output ZIP file path</param>
        /// <returns>Path to the created ZIP file</returns>
        string CreatePackage(List<string> sourceFiles, string outputZipPath);

        /// <summary>
        /// Removes temporary directory after package creation
        /// </summary>
        void CleanupTempDirectory(string tempDirectory);
    }
}
