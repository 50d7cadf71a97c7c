/*
 * Registration payload that mirrors the device entity without its id, secret token or timestamps.
 * A new one defaults to active and unapproved, and BranchLocationId, StationNumber and
 * LocationDescription may be left null.
 */
namespace ZentaVel.Core.DTOs
{
    /// <summary>
    /// Data Transfer Object for registering a device
    /// </summary>
    public class RegisterDeviceDto
    {
        public string HardwareHash { get; set; } = string.Empty;

        public int ClientId { get; set; }

        public int DeviceTypeId { get; set; }
        
        public int? BranchLocationId { get; set; }
        
        public int? StationNumber { get; set; }
        
        public string? LocationDescription { get; set; }

        public string ComputerName { get; set; } = string.Empty;

        public string? IpAddress { get; set; }

        public string? AppVersion { get; set; }

        public bool IsActive { get; set; } = true;

        public bool IsApproved { get; set; } = false;

        public string? Metadata { get; set; }
    }
}
