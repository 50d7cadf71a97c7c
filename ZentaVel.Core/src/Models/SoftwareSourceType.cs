/*
 * Chooses how a software item is fetched; Ftp, being 0, is the default.
 */
namespace ZentaVel.Core.Models
{
    public enum SoftwareSourceType
    {
        Ftp,        // Standard FTP / Remote Path
        HttpDirect  // Direct download from URL (e.g. GitHub Releases)
    }
}
