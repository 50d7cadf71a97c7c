/*
 * Entity for one registered computer. It is identified by its HardwareHash, owned by a client,
 * typed by a device type, and optionally placed in a branch with a station number and location
 * text. A new instance starts unapproved and active, with RegisteredAt and LastSeenAt set to the
 * local time of construction and a random SecretToken. Because those values come from
 * initialisers, deserialising JSON that omits them produces a fresh token and the current time
 * instead of stored ones. ClientId and DeviceTypeId are non-nullable ints, so they are 0 until
 * set, while a null BranchLocationId means no branch.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace ZentaVel.Core.Models
{
    /// <summary>
    /// Represents a registered device (computer) in the system
    /// </summary>
    [Table("RegisteredDevices")]
    public class RegisteredDevice
    {
        /// <summary>
        /// Unlike BranchLicense and BranchLocation, the navigation properties here are not
        /// JsonIgnore'd, so serialising a device includes its client, device type and branch.
        /// Client and BranchLocation ignore their own device collections, which stops the
        /// serializer from cycling back to the device.
        /// </summary>
        [Key]
        public int Id { get; set; }

        /// <summary>Hash of hardware characteristics</summary>
        [Required]
        [MaxLength(256)]
        public string HardwareHash { get; set; } = string.Empty;

        /// <summary>Foreign key to Client who owns this computer</summary>
        public int ClientId { get; set; }

        /// <summary>Navigation property to Client</summary>
        [ForeignKey("ClientId")]
        public virtual Client? Client { get; set; }

        /// <summary>Foreign key to DeviceType</summary>
        public int DeviceTypeId { get; set; }

        /// <summary>Navigation property to DeviceType</summary>
        [ForeignKey("DeviceTypeId")]
        public virtual DeviceType? DeviceType { get; set; }

        /// <summary>Foreign key to BranchLocation (optional)</summary>
        public int? BranchLocationId { get; set; }

        /// <summary>Navigation property to BranchLocation</summary>
        [ForeignKey("BranchLocationId")]
        public virtual BranchLocation? BranchLocation { get; set; }

        /// <summary>Station number within branch</summary>
        public int? StationNumber { get; set; }

        /// <summary>Friendly description of device location (e.g., "Biuro 101", "Magazyn")</summary>
        [MaxLength(200)]
        public string? LocationDescription { get; set; }

        /// <summary>Secret token for secure submissions</summary>
        public Guid SecretToken { get; set; } = Guid.NewGuid();


        /// <summary>Computer name (may change over time)</summary>
        [Required]
        [MaxLength(100)]
        public string ComputerName { get; set; } = string.Empty;

        /// <summary>Last detected IP address</summary>
        [MaxLength(45)]
        public string? IpAddress { get; set; }

        /// <summary>Application version when last seen</summary>
        [MaxLength(20)]
        public string? AppVersion { get; set; }

        /// <summary>JSON field for additional security metadata</summary>
        public string? Metadata { get; set; }

        /// <summary>Indicates if the device is approved to access the system</summary>
        public bool IsApproved { get; set; } = false;

        /// <summary>Indicates if the device is currently active</summary>
        public bool IsActive { get; set; } = true;

        /// <summary>Date and time when the device was first registered</summary>
        public DateTime RegisteredAt { get; set; } = DateTime.Now;

        /// <summary>Date and time when the device was last seen</summary>
        public DateTime LastSeenAt { get; set; } = DateTime.Now;
    }
}
