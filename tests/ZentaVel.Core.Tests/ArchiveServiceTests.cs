/*
 * Tests ArchiveService.ListFilesInArchives against real temporary folders, each built for one test
 * and deleted afterwards. The method returns a file list and a text line, and the tests check
 * both: the order and size summary for a filled folder, and a status line for a missing or empty
 * one.
 */
using ZentaVel.Core.Models;
using ZentaVel.Core.Services;

namespace ZentaVel.Core.Tests;

public class ArchiveServiceTests
{
    // The prefixes by which SendArchiveView tells a status line from a file.
    private static readonly string[] StatusPrefixes = { "Szukam", "Nie znaleziono", "Błąd" };

    /// <summary>
    /// Sets only ArchivesDirectory on the config, so the service sees nothing but the folder under
    /// test.
    /// </summary>
    private static ArchiveService For(string folder) => new(new AppConfig { Paths = new PathsOptions { ArchivesDirectory = folder } });

    [Fact]
    public void ListsFilesOfTheFolderAndSubfoldersNewestFirstWithTheirSize()
    {
        var root = Directory.CreateTempSubdirectory("zv-arch").FullName;
        try
        {
            var old = Path.Combine(root, "stare.zip");
            // The newer file sits in the subfolder "2026", so the expected list also shows that
            // subfolders are searched.
            var newest = Path.Combine(Directory.CreateDirectory(Path.Combine(root, "2026")).FullName, "nowe.zip");
            File.WriteAllBytes(old, new byte[1024 * 1024]);
            File.WriteAllBytes(newest, new byte[512 * 1024]);
            // Fixed write times give the order: 2026-12-01 is newer than 2025-01-01, so the
            // subfolder file must come first.
            File.SetLastWriteTimeUtc(old, new DateTime(2025, 1, 1));
            File.SetLastWriteTimeUtc(newest, new DateTime(2026, 12, 1));

            var (files, sizeInfo) = For(root).ListFilesInArchives();

            Assert.Equal(new[] { newest, old }, files);
            // 1024 KB plus 512 KB is 1,572,864 bytes, which is 1.5 MB. The interpolation formats
            // it with the current culture, so the expected text matches whichever decimal
            // separator the machine uses.
            Assert.Equal($"Znaleziono plików: 2, łącznie {1.5:0.0} MB", sizeInfo);
        }
        finally
        {
            Directory.Delete(root, true);
        }
    }

    [Fact]
    public void MissingOrEmptyFolderGivesNoFilesAndAStatusLine()
    {
        var empty = Directory.CreateTempSubdirectory("zv-arch-empty").FullName;
        try
        {
            // The first path, "brak", is never created, so the service sees one missing folder and
            // one empty folder.
            foreach (var folder in new[] { Path.Combine(empty, "brak"), empty })
            {
                var (files, message) = For(folder).ListFilesInArchives();
                Assert.Empty(files);
                Assert.Contains(StatusPrefixes, prefix => message.StartsWith(prefix));
            }
        }
        finally
        {
            // A non-recursive delete is enough here, because neither loop pass writes anything
            // into the folder.
            Directory.Delete(empty);
        }
    }
}
