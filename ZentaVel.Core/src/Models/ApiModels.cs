/*
 * Database entities for clients, their branch locations and per-branch licences, described with
 * table, key, foreign-key and length annotations. The file also holds the JSON shapes of ESET
 * authentication and installer responses. Every navigation property pointing back to a client, a
 * branch or its devices is marked JsonIgnore, so serialising these objects sends only the
 * foreign-key ids and never loops from client to branch and back. CreatedAt and IsActive get their
 * values when an object is constructed, so deserialising JSON that omits them yields the current
 * local time and true rather than a stored value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Text.Json.Serialization;

namespace ZentaVel.Core.Models
{
    /// <summary>
    /// Represents a single branch license provisioned for a client
    /// </summary>
    [Table("BranchLicenses")]
    public class BranchLicense
    {
        /// <summary>
        /// Id is 0 on a new object until a key is assigned. ClientId and BranchLocationId are plain
        /// ints, so an unset one is 0, which [Required] does not reject because a value type always
        /// has a value.
        /// </summary>
        [Key]
        public int Id { get; set; }

        /// <summary>Foreign key to Client who owns this license</summary>
        [Required]
        public int ClientId { get; set; }

        /// <summary>Navigation property to Client</summary>
        [ForeignKey("ClientId")]
        [JsonIgnore]
        public virtual Client? Client { get; set; }

        /// <summary>Foreign key to BranchLocation this license is for</summary>
        [Required]
        public int BranchLocationId { get; set; }

        /// <summary>Navigation property to BranchLocation</summary>
        [ForeignKey("BranchLocationId")]
        [JsonIgnore]
        public virtual BranchLocation? BranchLocation { get; set; }

        /// <summary>Mirorex license number for this branch</summary>
        [MaxLength(100)]
        public string? MirorexLic { get; set; }

        /// <summary>ESET license key for this branch</summary>
        [MaxLength(100)]
        public string? EsetLic { get; set; }

        /// <summary>When this license was created</summary>
        public DateTime CreatedAt { get; set; } = DateTime.Now;
    }

    /// <summary>
    /// Represents a branch location/office for a client
    /// </summary>
    [Table("BranchLocations")]
    public class BranchLocation
    {
        /// <summary>
        /// Only Name and ClientId are required; City, Address and BranchCode may be null, and
        /// RegisteredDevices starts as an empty list rather than null.
        /// </summary>
        [Key]
        public int Id { get; set; }

        /// <summary>Foreign key to Client who owns this branch</summary>
        [Required]
        public int ClientId { get; set; }

        /// <summary>Navigation property to Client</summary>
        [ForeignKey("ClientId")]
        [JsonIgnore]
        public virtual Client? Client { get; set; }

        /// <summary>City where the branch is located</summary>
        [MaxLength(100)]
        public string? City { get; set; }

        /// <summary>Full address of the branch</summary>
        [MaxLength(200)]
        public string? Address { get; set; }

        /// <summary>Branch code/identifier</summary>
        [MaxLength(50)]
        public string? BranchCode { get; set; }

        /// <summary>Branch name (e.g., "Oddział Warszawa", "Serwis Kraków")</summary>
        [Required(ErrorMessage = "Nazwa jest wymagana")]
        [MaxLength(100)]
        public string Name { get; set; } = string.Empty;

        /// <summary>Indicates if the branch is currently active</summary>
        public bool IsActive { get; set; } = true;

        /// <summary>Date and time when the branch was created</summary>
        public DateTime CreatedAt { get; set; } = DateTime.Now;

        /// <summary>Navigation property to devices registered for this branch</summary>
        [JsonIgnore]
        public virtual ICollection<RegisteredDevice> RegisteredDevices { get; set; } = new List<RegisteredDevice>();
    }

    /// <summary>
    /// Represents a client/company in the management system
    /// </summary>
    public class Client
    {
        /// <summary>
        /// ShortCode is optional and may be null. Both collections start empty, and because they
        /// are JsonIgnore'd, a client read from JSON always has empty collections.
        /// </summary>
        [Key]
        public int Id { get; set; }

        /// <summary>Client company name</summary>
        [Required]
        [MaxLength(200)]
        public string Name { get; set; } = string.Empty;

        /// <summary>Short code of the client</summary>
        [MaxLength(50)]
        public string? ShortCode { get; set; }

        /// <summary>Indicates if the client is currently active</summary>
        public bool IsActive { get; set; } = true;

        /// <summary>Date and time when the client was created</summary>
        public DateTime CreatedAt { get; set; } = DateTime.Now;

        /// <summary>Navigation property to devices registered under this client</summary>
        [JsonIgnore]
        public virtual ICollection<RegisteredDevice> RegisteredDevices { get; set; } = new List<RegisteredDevice>();

        /// <summary>Navigation property to branch locations for this client</summary>
        [JsonIgnore]
        public virtual ICollection<BranchLocation> BranchLocations { get; set; } = new List<BranchLocation>();
    }

    /// <summary>
    /// Represents a device type (e.g. PC, laptop, server)
    /// </summary>
    [Table("DeviceTypes")]
    public class DeviceType
    {
        [Key]
        public int Id { get; set; }

        /// <summary>Short code used in generated host names (e.g. "PC", "SRV")</summary>
        [Required]
        [MaxLength(20)]
        public string Code { get; set; } = string.Empty;

        /// <summary>Name shown to the user</summary>
        [MaxLength(100)]
        public string? Description { get; set; }
    }

    /// <summary>
    /// Represents an ESET authentication response
    /// </summary>
    public class EsetAuthResponse
    {
        /// <summary>
        /// This property has no initialiser and is not nullable, so it is null when the response
        /// lacks access_token; check it before use.
        /// </summary>
        [JsonPropertyName("access_token")]
        public string AccessToken { get; set; }
    }

    /// <summary>
    /// Represents an ESET installer response
    /// </summary>
    public class EsetInstallerResponse
    {
        /// <summary>
        /// Null when the response has no installers key, not an empty list.
        /// </summary>
        [JsonPropertyName("installers")]
        public List<EsetInstaller> Installers { get; set; }
    }

    /// <summary>
    /// Represents an ESET installer 
    /// </summary>
    public class EsetInstaller
    {
        [JsonPropertyName("uuid")]
        public string Id { get; set; }

        [JsonPropertyName("downloadUrl")]
        public string DownloadUrl { get; set; }

        [JsonPropertyName("activatedProducts")]
        public List<EsetActivatedProduct> ActivatedProducts { get; set; }

        /// <summary>
        /// The JSON displayName key fills InstallerName. The DisplayName property below is ignored
        /// by the serializer, so it is only computed and is never read from or written to JSON.
        /// </summary>
        [JsonPropertyName("displayName")]
        public string InstallerName { get; set; }

        [JsonIgnore]
        public string DisplayName
        {
            // Uses only the first activated product. With no products it returns InstallerName, or
            // the fixed text when that is null. Otherwise InstallerName "Office" with code "AB12"
            // gives "Office (Licencja: AB12)". A null InstallerName with a product gives "
            // (Licencja: AB12)", because interpolation prints null as empty.
            get
            {
                var firstProduct = ActivatedProducts?.FirstOrDefault();
                if (firstProduct == null)
                    return InstallerName ?? "Nieznany instalator";
                
                return $"{InstallerName} (Licencja: {firstProduct.SubscriptionSupportCode})";
            }
        }
    }

    /// <summary>
    /// Represents an ESET activated product details
    /// </summary>
    public class EsetActivatedProduct
    {
        [JsonPropertyName("productDisplayName")]
        public string ProductDisplayName { get; set; }

        /// <summary>
        /// This is the value DisplayName shows after the installer name.
        /// </summary>
        [JsonPropertyName("subscriptionSupportCode")]
        public string SubscriptionSupportCode { get; set; }

        [JsonPropertyName("poolDisplayName")]
        public string PoolDisplayName { get; set; }
    }
}
