using System.ComponentModel.DataAnnotations;

namespace ZentaVel.Core.DTOs
{
    /// <summary>
    /// Data Transfer Object for creating or updating a branch location
    /// </summary>
    public class CreateBranchLocationDto
    {
        /// <summary>Name of the branch (required)</summary>
        [Required(ErrorMessage = "Nazwa oddziału jest wymagana")]
        [MaxLength(100)]
        public string Name { get; set; } = string.Empty;

        /// <summary>Client ID this branch belongs to</summary>
        [Required]
        public int ClientId { get; set; }

        /// <summary>City where the branch is located</summary>
        [MaxLength(100)]
        public string? City { get; set; }

        /// <summary>Full address of the branch</summary>
        [MaxLength(200)]
        public string? Address { get; set; }

        /// <summary>Branch code/identifier</summary>
        [MaxLength(50)]
        public string? BranchCode { get; set; }
    }

    /// <summary>
    /// Data Transfer Object for updating a branch location
    /// </summary>
    public class UpdateBranchLocationDto : CreateBranchLocationDto
    {
        /// <summary>Whether the branch is active</summary>
        public bool IsActive { get; set; }
    }
}
