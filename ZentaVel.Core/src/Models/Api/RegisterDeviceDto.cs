/*
 * Narrower registration payload with the same class name as the one in ZentaVel.Core.DTOs. It
 * lacks the location description, metadata and the active and approval flags.
 */
namespace ZentaVel.Core.Models.Api
{
    public class RegisterDeviceDto
    {
        public string HardwareHash { get; set; } = string.Empty;
        public int ClientId { get; set; }
        public int DeviceTypeId { get; set; }
        public int? BranchLocationId { get; set; }
        public int? StationNumber { get; set; }
        public string ComputerName { get; set; } = string.Empty;
        public string? IpAddress { get; set; }
        public string? AppVersion { get; set; }
    }
}
