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
    }

    public class PathsOptions
    {
        public string OutputDirectory { get; set; } = null!;
        public string LocalIconsPath { get; set; } = null!;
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
