/*
 * Builds a ZIP by copying the chosen files flat into a fresh temporary folder and zipping that
 * folder to the output path. The folder is deleted in a finally block, so it is removed whether
 * zipping succeeds or throws. CleanupTempDirectory stands on its own and is not called by
 * CreatePackage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using ZentaVel.Core.Interfaces;

namespace ZentaVel.Core.Services
{
    public class PackageBuilder : IPackageBuilder
    {
        public string CreatePackage(List<string> sourceFiles, string outputZipPath)
        {
            string tempDir = Path.Combine(Path.GetTempPath(), $"ZentaVel_{Guid.NewGuid()}");
            Directory.CreateDirectory(tempDir);

            try
            {
                foreach (var file in sourceFiles)
                {
                    // Paths that do not exist are skipped silently.
                    if (File.Exists(file))
                    {
                        var fileName = Path.GetFileName(file);
                        var destPath = Path.Combine(tempDir, fileName);
                        // Only the file name is kept, so two sources with the same name collide
                        // and the later one wins: C:\a\setup.exe followed by D:\b\setup.exe leaves
                        // only the D copy.
                        File.Copy(file, destPath, true);
                    }
                }

                // ZipFile.CreateFromDirectory throws if the target file already exists, so an old
                // package is deleted first.
                if (File.Exists(outputZipPath))
                {
                    File.Delete(outputZipPath);
                }

                var directory = Path.GetDirectoryName(outputZipPath);
                if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                ZipFile.CreateFromDirectory(tempDir, outputZipPath);

                return outputZipPath;
            }
            finally
            {
                // Cleanup temp directory
                if (Directory.Exists(tempDir))
                {
                    Directory.Delete(tempDir, true);
                }
            }
        }

        public void CleanupTempDirectory(string tempDirectory)
        {
            if (Directory.Exists(tempDirectory))
            {
                Directory.Delete(tempDirectory, true);
            }
        }
    }
}
