/*
 * Tests FtpService against the real FTP server of FtpServerFixture, which all tests in the class
 * share. Each test has its own local temporary folder, deleted by Dispose, while the server root
 * is shared. For that reason each test works under its own remote paths. The tests cover uploads
 * with and without progress reports, the deleteSourceFile option, cancellation, error types,
 * recursive listing and icon download.
 */
using FluentFTP;
using FluentFTP.Exceptions;
using ZentaVel.Core.Services;

namespace ZentaVel.Core.Tests;

public class FtpServiceTests : IClassFixture<FtpServerFixture>, IDisposable
{
    private readonly FtpServerFixture _server;
    private readonly string _local = Directory.CreateTempSubdirectory("zv-local").FullName;

    public FtpServiceTests(FtpServerFixture server) => _server = server;

    public void Dispose() => Directory.Delete(_local, true);

    /// <summary>
    /// Opens a service on the fixture's port as the fixture's user. A different password lets a
    /// test provoke an authentication failure.
    /// </summary>
    private FtpService Connect(bool deleteSourceFile = false, string pass = FtpServerFixture.Pass) =>
        new("127.0.0.1", FtpServerFixture.User, pass, _server.Port, deleteSourceFile, 5000, 5000);

    private string LocalFile(string name, int size)
    {
        var path = Path.Combine(_local, name);
        // Byte i holds i*7 truncated to a byte, for example i=37 gives 259, stored as 3. A shifted
        // or truncated transfer would then fail the byte comparison.
        File.WriteAllBytes(path, Enumerable.Range(0, size).Select(i => (byte)(i * 7)).ToArray());
        return path;
    }

    /// <summary>
    /// Reports are stored at once on the calling thread. Progress&lt;T&gt; would post them through
    /// a synchronization context, and they could arrive after the assertions.
    /// </summary>
    private sealed class Recorder : IProgress<FtpProgress>
    {
        public List<FtpProgress> Reports { get; } = new();
        public void Report(FtpProgress value) => Reports.Add(value);
    }

    [Fact]
    public async Task UploadWithProgressThenDownloadGivesBackTheSameBytes()
    {
        var source = LocalFile("archiwum.zip", 300_000);
        var progress = new Recorder();
        using var ftp = Connect();

        // Neither /archiwa/2026 on the server nor the local "pobrane" folder exists beforehand, so
        // upload and download must create them.
        Assert.True(await ftp.UploadFileWithProgressAsync(source, "/archiwa/2026/archiwum.zip", progress));
        var target = Path.Combine(_local, "pobrane", "kopia.zip");
        await ftp.DownloadFileAsync("/archiwa/2026/archiwum.zip", target);

        Assert.NotEmpty(progress.Reports);
        // deleteSourceFile is off here, so the source must survive the upload.
        Assert.True(File.Exists(source));
        Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(target));
    }

    [Fact]
    public async Task DeleteSourceFileRemovesTheLocalFileAfterSuccessOnly()
    {
        // A file named "zajete" blocks the remote folder of the same name, so the following upload
        // fails. It returns false instead of throwing, and the source stays despite
        // deleteSourceFile.
        File.WriteAllText(Path.Combine(_server.Root, "zajete"), "a file, not a folder");
        var refused = LocalFile("odrzucony.zip", 1000);
        var sent = LocalFile("wyslany.zip", 1000);
        using var ftp = Connect(deleteSourceFile: true);

        Assert.False(await ftp.UploadFileWithProgressAsync(refused, "/zajete/odrzucony.zip"));
        Assert.True(File.Exists(refused));

        // UploadFileAsync also honours deleteSourceFile: the local copy goes only after the server
        // has the file.
        Assert.True(await ftp.UploadFileAsync(sent, "/mirorex/wyslany.zip"));
        Assert.False(File.Exists(sent));
        Assert.True(File.Exists(Path.Combine(_server.Root, "mirorex", "wyslany.zip")));
    }

    [Fact]
    public async Task UploadWithCwdPutsTheFileIntoTheWorkingDirectory()
    {
        var source = LocalFile("baza.bak", 500);
        using var ftp = Connect();

        // Arguments are the remote working directory and the file name inside it.
        Assert.True(await ftp.UploadFileWithCwdAsync(source, "/cwd/kopie", "baza_2026.bak"));

        Assert.True(await ftp.FileExistsAsync("/cwd/kopie/baza_2026.bak"));
    }

    [Fact]
    public async Task CancelledUploadThrowsAndKeepsTheSource()
    {
        var source = LocalFile("anulowany.zip", 1000);
        using var ftp = Connect(deleteSourceFile: true);

        // The token is cancelled before the call. ThrowsAnyAsync also accepts subclasses such as
        // TaskCanceledException, and the source stays even though deleteSourceFile is on.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(
            () => ftp.UploadFileWithProgressAsync(source, "/anulowany.zip", null, new CancellationToken(true)));
        Assert.True(File.Exists(source));
    }

    [Fact]
    public async Task WrongPasswordAndMissingRemoteFileThrow()
    {
        using (var wrong = Connect(pass: "zle-haslo"))
        {
            // A bad password surfaces as FluentFTP's FtpAuthenticationException from ConnectAsync.
            await Assert.ThrowsAsync<FtpAuthenticationException>(() => wrong.ConnectAsync());
        }

        using var ftp = Connect();
        await ftp.ConnectAsync();
        var target = Path.Combine(_local, "brak.exe");
        // A missing remote file throws FileNotFoundException, and no partial local file may be
        // left behind.
        await Assert.ThrowsAsync<FileNotFoundException>(() => ftp.DownloadFileAsync("/download/brak.exe", target));
        Assert.False(File.Exists(target));
    }

    [Fact]
    public async Task ListFilesReachesSubfolders()
    {
        Directory.CreateDirectory(Path.Combine(_server.Root, "lista", "narzedzia", "sql"));
        File.WriteAllText(Path.Combine(_server.Root, "lista", "a.exe"), "a");
        File.WriteAllText(Path.Combine(_server.Root, "lista", "narzedzia", "sql", "b.msi"), "b");
        using var ftp = Connect();

        var files = await ftp.ListFilesAsync("/lista");

        // Full remote paths come back from every depth. They are sorted because the listing order
        // is not part of what is checked.
        Assert.Equal(new[] { "/lista/a.exe", "/lista/narzedzia/sql/b.msi" }, files.OrderBy(f => f));
    }

    [Fact]
    public async Task DownloadIconFetchesThePngOrReturnsNull()
    {
        Directory.CreateDirectory(Path.Combine(_server.Root, "ikony"));
        File.WriteAllText(Path.Combine(_server.Root, "ikony", "Firefox.png"), "png");
        File.WriteAllText(Path.Combine(_server.Root, "Chrome.png"), "png2");
        var icons = Path.Combine(_local, "ikony");
        using var ftp = Connect();

        // The icon name gets ".png" appended, and the file lands in the given local folder under
        // that name.
        var path = await ftp.DownloadIconAsync("Firefox", icons, "/ikony/");
        Assert.Equal(Path.Combine(icons, "Firefox.png"), path);
        Assert.Equal("png", File.ReadAllText(path!));
        // Without the remote folder argument, the icon is found at the server root.
        Assert.Equal("png2", File.ReadAllText((await ftp.DownloadIconAsync("Chrome", icons))!));
        // A missing icon gives null rather than an exception, here with the remote folder written
        // without a trailing slash.
        Assert.Null(await ftp.DownloadIconAsync("Brak", icons, "/ikony"));
    }
}
