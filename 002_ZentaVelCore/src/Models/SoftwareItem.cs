/*
 * One installable program of the software list, read from the FTP software folder or from the
 * ExternalSoftware settings.
 */
namespace ZentaVel.Core.Models
{
    public class SoftwareItem
    {
        public bool IsSelected { get; set; }
        public string Status { get; set; } = string.Empty;
    }
}
