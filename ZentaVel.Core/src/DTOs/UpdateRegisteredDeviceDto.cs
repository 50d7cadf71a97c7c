/*
 * Update payload for an existing device. It has no HardwareHash or SecretToken, so those cannot be
 * changed through it, and its length limits match the entity's.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ZentaVel.Core.DTOs
{
    /// <summary>
    /// Data Transfer Object for updating an existing registered device
    /// </summary>
    public class UpdateRegisteredDeviceDto
    {
         [Required]
        [MaxLength(100)]
        public string ComputerName { get; set; } = string.Empty;

        [Required]
        public int ClientId { get; set; }

        [Required]
        public int DeviceTypeId { get; set; }

        public int? BranchLocationId { get; set; }

        public int? StationNumber { get; set; }

        [MaxLength(200)]
        public string? LocationDescription { get; set; }

        [MaxLength(45)]
        public string? IpAddress { get; set; }

        [MaxLength(20)]
        public string? AppVersion { get; set; }

        public string? Metadata { get; set; }

        public DateTime? LastSeenAt { get; set; }

        /// <summary>
        /// IsActive and IsApproved are plain bools, so an update built without setting them carries
        /// false; a null LastSeenAt means no time is sent.
        /// </summary>
        public bool IsActive { get; set; }

        public bool IsApproved { get; set; }
    }
}
