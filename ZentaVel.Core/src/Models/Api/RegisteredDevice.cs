/*
 * Plain device shape for API responses, without validation attributes, secret token, metadata or
 * timestamps. Because this namespace sits inside ZentaVel.Core.Models, the names Client and
 * BranchLocation resolve to the entity types there, whose device collections are JsonIgnore'd.
 */
namespace ZentaVel.Core.Models.Api
{
    /// <summary>
    /// Represents a registered device in the API response
    /// </summary>
    public class RegisteredDevice
    {
        public int Id { get; set; }
        public string HardwareHash { get; set; } = string.Empty;
        public int ClientId { get; set; }
        public Client? Client { get; set; }

        public int DeviceTypeId { get; set; }
        public DeviceType? DeviceType { get; set; }

        public int? BranchLocationId { get; set; }
        public BranchLocation? BranchLocation { get; set; }

        public int? StationNumber { get; set; }
        public string? LocationDescription { get; set; }
        public string ComputerName { get; set; } = string.Empty;
        public bool IsActive { get; set; }
        public bool IsApproved { get; set; }
    }
}
