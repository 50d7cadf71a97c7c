using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace ZentaVel.Core.Tests;

/// <summary>
/// A real FTP server for the tests: Debian's pyftpdlib on a free loopback port, with a temporary
/// folder as its root and one user with write access. Stopped and removed after the tests.
/// </summary>
public sealed class FtpServerFixture : IDisposable
{
    public const string User = "technik";
    public const string Pass = "tajne-haslo";
    public string Root { get; } = Directory.CreateTempSubdirectory("zv-ftp").FullName;
    public int Port { get; }
    private readonly Process _server;

    public FtpServerFixture()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        _server = Process.Start(new ProcessStartInfo("/usr/bin/python3",
            $"-m pyftpdlib -i 127.0.0.1 -p {Port} -d {Root} -u {User} -P {Pass} -w")
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true
        })!;
        _server.OutputDataReceived += (_, _) => { };
        _server.ErrorDataReceived += (_, _) => { };
        _server.BeginOutputReadLine();
        _server.BeginErrorReadLine();

        for (var attempt = 0; ; attempt++)
        {
            try
            {
                using var probe = new TcpClient();
                probe.Connect(IPAddress.Loopback, Port);
                return;
            }
            catch (SocketException) when (attempt < 100 && !_server.HasExited)
            {
                Thread.Sleep(100);
            }
        }
    }

    public void Dispose()
    {
        _server.Kill();
        _server.WaitForExit();
        Directory.Delete(Root, true);
    }
}
