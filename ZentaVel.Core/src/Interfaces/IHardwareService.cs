/*
 * Reads this machine's identity: a hardware identifier, its host name and an IP address, all as
 * strings.
 */
namespace ZentaVel.Core.Interfaces
{
    public interface IHardwareService
    {
        /// <summary>
        /// Gets a unique identifier for the current device hardware.
        /// </summary>
        string GetHardwareId();
        
        string GetHostname();
        string GetIpAddress();
    }
}
