/*
 * One installable program of the software list, read from the FTP software folder or from the
 * ExternalSoftware settings.
 */
namespace ZentaVel.Core.Models
{
    public class SoftwareItem
    {
        public string Name { get; set; } = string.Empty;
        /// <summary>Raw category name (the folder under the software folder), shown through CategoryHeaderItem.</summary>
        public string Category { get; set; } = string.Empty;
        public SoftwareSourceType SourceType { get; set; }
        /// <summary>Path on the COMA FTP server, for SourceType Ftp.</summary>
        public string? RemotePath { get; set; }
        /// <summary>Download address, for SourceType HttpDirect.</summary>
        public string? Url { get; set; }
        public bool IsSelected { get; set; }
        public string Status { get; set; } = string.Empty;
    }
}
