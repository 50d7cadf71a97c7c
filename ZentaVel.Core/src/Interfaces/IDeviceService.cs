/*
 * Device and reference-data contract: fetch a device by hardware id, register or update one, list
 * clients and device types, list the branches of a single client, and read a branch's Mirorex
 * licence.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ZentaVel.Core.Models;
using ZentaVel.Core.DTOs;

namespace ZentaVel.Core.Interfaces
{
    public interface IDeviceService
    {
        Task<RegisteredDevice?> GetDeviceStatusAsync(string hardwareId);
        /// <summary>
        /// Registration reports a success flag with a message rather than the device.
        /// </summary>
        Task<(bool success, string message)> RegisterDeviceAsync(RegisterDeviceDto dto);
        Task<List<Client>?> GetClientsAsync();
        Task<List<DeviceType>?> GetDeviceTypesAsync();
        Task<List<BranchLocation>?> GetBranchLocationsAsync(int clientId);

        /// <summary>
        /// Update a registered device
        /// </summary>
        Task<bool> UpdateDeviceAsync(int deviceId, UpdateRegisteredDeviceDto dto);

        /// <summary>
        /// Get Mirorex license number for a specific branch
        /// </summary>
        Task<string?> GetMirorexLicenseAsync(int branchLocationId);
    }
}
