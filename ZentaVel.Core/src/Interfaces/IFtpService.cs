/*
 * Disposable FTP client contract with explicit connect and disconnect, plain, progress-reporting
 * and working-directory uploads, listing, existence checks, downloads and icon fetching.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using FluentFTP;

namespace ZentaVel.Core.Interfaces
{
    public interface IFtpService : IDisposable
    {
        Task ConnectAsync();
        Task DisconnectAsync();
        Task<bool> UploadFileAsync(string localPath, string remotePath);
        /// <summary>
        /// Progress and cancellation are optional, and progress values are FluentFTP's FtpProgress.
        /// </summary>
        Task<bool> UploadFileWithProgressAsync(string localPath, string remotePath, IProgress<FtpProgress>? progress = null, CancellationToken cancellationToken = default);
        Task<bool> UploadFileWithCwdAsync(string localPath, string workingDirectory, string fileName);
        Task<List<string>> ListFilesAsync(string remotePath);
        Task DownloadFileAsync(string remotePath, string localPath, IProgress<FtpProgress>? progress = null, CancellationToken cancellationToken = default);
        Task<bool> FileExistsAsync(string remotePath);
        /// <summary>
        /// The result may be null, and remoteIconsBase defaults to empty.
        /// </summary>
        Task<string?> DownloadIconAsync(string appName, string localIconsPath, string remoteIconsBase = "");
    }
}
