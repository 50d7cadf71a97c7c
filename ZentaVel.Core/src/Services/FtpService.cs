/*
 * FTP client on FluentFTP. Every call connects first when the client is not connected yet, so
 * callers may skip ConnectAsync. With deleteSourceFile set, the local file is deleted after a
 * successful upload only. Timeouts are milliseconds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FluentFTP;
using FluentFTP.Exceptions;
using ZentaVel.Core.Interfaces;

namespace ZentaVel.Core.Services
{
    /// <summary>
    /// Wraps one AsyncFtpClient per instance; its connection and working directory are shared by
    /// all the calls made on that instance.
    /// </summary>
    public class FtpService : IFtpService
    {
        private readonly AsyncFtpClient _client;
        private readonly bool _deleteSourceFile;

        public FtpService(string host, string user, string pass, int port, bool deleteSourceFile, int connectTimeout, int readTimeout)
        {
            _deleteSourceFile = deleteSourceFile;
            // The same timeouts apply to the control connection and to the data connections used
            // for transfers.
            var config = new FtpConfig
            {
                ConnectTimeout = connectTimeout,
                ReadTimeout = readTimeout,
                DataConnectionConnectTimeout = connectTimeout,
                DataConnectionReadTimeout = readTimeout
            };
            // Creating the client does not connect; the first connection is opened by
            // ConnectAsync.
            _client = new AsyncFtpClient(host, user, pass, port, config);
        }

        public async Task ConnectAsync()
        {
            // The IsConnected check makes repeated calls harmless, which is what lets each method
            // begin with ConnectAsync.
            if (!_client.IsConnected)
            {
                await _client.Connect();
            }
        }

        public async Task DisconnectAsync()
        {
            if (_client.IsConnected)
            {
                await _client.Disconnect();
            }
        }

        public Task<bool> UploadFileAsync(string localPath, string remotePath)
        {
            // No progress reporting or cancellation, but the same result and the same
            // delete-on-success rule.
            return UploadFileWithProgressAsync(localPath, remotePath);
        }

        public async Task<bool> UploadFileWithProgressAsync(string localPath, string remotePath, IProgress<FtpProgress>? progress = null, CancellationToken cancellationToken = default)
        {
            await ConnectAsync();
            FtpStatus status;
            // Once the token is cancelled, an FtpException is not turned into false but
            // propagates, as does any exception of another type.
            try
            {
                // createRemoteDir: true creates the missing remote folders.
                status = await _client.UploadFile(localPath, remotePath, FtpRemoteExists.Overwrite, true, FtpVerify.None, progress, cancellationToken);
            }
            catch (FtpException) when (!cancellationToken.IsCancellationRequested)
            {
                // The server refused the file (no permission, bad path).
                return false;
            }

            // Any status other than Success, such as Skipped, gives false and keeps the local
            // file.
            if (status != FtpStatus.Success)
            {
                return false;
            }

            if (_deleteSourceFile)
            {
                // Deleting only after Success means a failed or refused upload never removes the
                // local file.
                File.Delete(localPath);
            }
            return true;
        }

        public async Task<bool> UploadFileWithCwdAsync(string localPath, string workingDirectory, string fileName)
        {
            await ConnectAsync();
            if (!await _client.DirectoryExists(workingDirectory))
            {
                await _client.CreateDirectory(workingDirectory);
            }
            // Changing the working directory alters the shared client state: fileName resolves
            // against it, and so do later relative paths used on this instance.
            await _client.SetWorkingDirectory(workingDirectory);
            return await UploadFileAsync(localPath, fileName);
        }

        public async Task<List<string>> ListFilesAsync(string remotePath)
        {
            await ConnectAsync();
            // The recursive listing includes files in subfolders; folders and links are dropped,
            // and FullName gives each file's server path.
            var listing = await _client.GetListing(remotePath, FtpListOption.Recursive);
            return listing
                .Where(item => item.Type == FtpObjectType.File)
                .Select(item => item.FullName)
                .ToList();
        }

        public async Task DownloadFileAsync(string remotePath, string localPath, IProgress<FtpProgress>? progress = null, CancellationToken cancellationToken = default)
        {
            await ConnectAsync();
            // A missing remote file becomes FileNotFoundException before any local folder or file
            // is created; DownloadIconAsync relies on that exception type.
            if (!await _client.FileExists(remotePath, cancellationToken))
            {
                throw new FileNotFoundException($"Plik nie istnieje na serwerze FTP: {remotePath}", remotePath);
            }

            // GetFullPath resolves a relative localPath against the current directory so that its
            // folder can be created; CreateDirectory does nothing when the folder already exists.
            var directory = Path.GetDirectoryName(Path.GetFullPath(localPath));
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }

            var status = await _client.DownloadFile(localPath, remotePath, FtpLocalExists.Overwrite, FtpVerify.None, progress, cancellationToken);
            // Only Failed throws; Success and Skipped return normally.
            if (status == FtpStatus.Failed)
            {
                throw new IOException($"Nie udało się pobrać pliku: {remotePath}");
            }
        }

        public async Task<bool> FileExistsAsync(string remotePath)
        {
            await ConnectAsync();
            return await _client.FileExists(remotePath);
        }

        public async Task<string?> DownloadIconAsync(string appName, string localIconsPath, string remoteIconsBase = "")
        {
            var iconName = $"{appName}.png";
            // For appName "app1" and base "ikony/" the remote path is "ikony/app1.png"; with no
            // base it is "app1.png", relative to the current working directory.
            var remotePath = string.IsNullOrEmpty(remoteIconsBase) ? iconName : $"{remoteIconsBase.TrimEnd('/')}/{iconName}";
            var localPath = Path.Combine(localIconsPath, iconName);
            try
            {
                // Other failures, such as a dropped connection or an IOException, still reach the
                // caller.
                await DownloadFileAsync(remotePath, localPath);
                return localPath;
            }
            catch (FileNotFoundException)
            {
                // DownloadFileAsync already checks that the icon exists on the server.
                return null;
            }
        }

        public void Dispose()
        {
            // Dispose closes the connection and frees the client's sockets.
            _client.Dispose();
        }
    }
}
