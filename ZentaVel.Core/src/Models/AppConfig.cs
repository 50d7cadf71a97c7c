/*
 * Option classes that mirror the application's configuration sections, one property per section.
 * The null! initialisers only silence nullable warnings: a section missing from the configuration
 * leaves its property null, and reading through it then throws NullReferenceException.
 */
using System.Collections.Generic;

namespace ZentaVel.Core.Models
{
    public class AppConfig
    {
        public PathsOptions Paths { get; set; } = null!;
        public FtpOptions Ftp { get; set; } = null!;
        public MirorexOptions Mirorex { get; set; } = null!;
        public ServicesOptions Services { get; set; } = null!;
        public LimitsOptions Limits { get; set; } = null!;
        public AuthOptions Auth { get; set; } = null!;
        public ApiOptions Api { get; set; } = null!;
        public TeamViewerOptions TeamViewer { get; set; } = null!;
        public List<SoftwareItem> ExternalSoftware { get; set; } = null!;
        public UpdateConfig Updates { get; set; } = null!;
    }

    public class PathsOptions
    {
        public string OutputDirectory { get; set; } = null!;
        public string LocalIconsPath { get; set; } = null!;
        /// <summary>Local folder of the database archives that "Wyślij archiwum" sends.</summary>
        public string ArchivesDirectory { get; set; } = null!;
    }

    public class FtpOptions
    {
        public string Host { get; set; } = null!;
        public string User { get; set; } = null!;
        public string Pass { get; set; } = null!;
        public int Port { get; set; }
        /// <summary>Milliseconds.</summary>
        public int ConnectTimeout { get; set; }
        /// <summary>Milliseconds.</summary>
        public int ReadTimeout { get; set; }
        public string ArchivesPath { get; set; } = null!;
        public int UploadTimeoutMinutes { get; set; }
        /// <summary>Remote folder of the installers offered by "Przygotuj instalację", one subfolder per category.</summary>
        public string SoftwarePath { get; set; } = null!;
    }

    public class MirorexOptions
    {
        public string Host { get; set; } = null!;
        public string User { get; set; } = null!;
        public string Pass { get; set; } = null!;
        public int Port { get; set; }
        public string MirorexArchivePath { get; set; } = null!;
        public string BasePath { get; set; } = null!;
    }

    /// <summary>
    /// The ESET account that EsetService signs in with.
    /// </summary>
    public class AuthOptions
    {
        public string User { get; set; } = null!;
        public string Pass { get; set; } = null!;
        public string TokenUrl { get; set; } = null!;
        public string InstallersUrl { get; set; } = null!;
    }

    public class UpdateConfig
    {
        public string UpdateUrl { get; set; } = null!;
        public string AccessToken { get; set; } = null!;
    }

    public class TeamViewerOptions
    {
        public string ConfigId { get; set; } = null!;
        public string AssignmentId { get; set; } = null!;
        public string FtpPath { get; set; } = null!;
    }

    public class ServicesOptions
    {
        public string CompanyUrl { get; set; } = null!;
    }

    public class LimitsOptions
    {
        /// <summary>
        /// An int with no initialiser, so it is 0 when the setting is absent; the unit is not
        /// stated here.
        /// </summary>
        public int IconReadTimeout { get; set; }
    }

    public class ApiOptions
    {
        public string BaseUrl { get; set; } = null!;
        public string ApiKey { get; set; } = null!;
    }
}
