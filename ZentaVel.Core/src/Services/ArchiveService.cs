/*
 * Finds the database archives in the local folder Paths.ArchivesDirectory and its subfolders,
 * newest first. When nothing can be listed, the text starts with "Nie znaleziono" or "Błąd", the
 * prefixes by which SendArchiveView tells a status line from a file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZentaVel.Core.Interfaces;
using ZentaVel.Core.Models;

namespace ZentaVel.Core.Services
{
    public class ArchiveService : IArchiveService
    {
        private readonly AppConfig _config;

        public ArchiveService(AppConfig config)
        {
            _config = config;
        }

        public (List<string> Files, string SizeInfo) ListFilesInArchives()
        {
            var folder = _config.Paths?.ArchivesDirectory;
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                return (new List<string>(), $"Nie znaleziono folderu archiwów: {folder}");
            }

            try
            {
                var files = new DirectoryInfo(folder)
                    .EnumerateFiles("*", SearchOption.AllDirectories)
                    .OrderByDescending(f => f.LastWriteTimeUtc)
                    .ToList();
                if (files.Count == 0)
                {
                    return (new List<string>(), $"Nie znaleziono plików w folderze {folder}.");
                }

                var totalMegabytes = files.Sum(f => f.Length) / 1024.0 / 1024.0;
                return (files.Select(f => f.FullName).ToList(), $"Znaleziono plików: {files.Count}, łącznie {totalMegabytes:0.0} MB");
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                return (new List<string>(), $"Błąd odczytu folderu archiwów: {ex.Message}");
            }
        }
    }
}
