/*
 * Identity of this machine. The hardware id is a SHA-256 of characteristics that .NET reads on both
 * Windows and Linux (the MAC addresses of the wired and wireless adapters, the processor count and
 * architecture); the computer name is not part of it, so a rename keeps the id.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using ZentaVel.Core.Interfaces;

namespace ZentaVel.Core.Services
{
    public class HardwareService : IHardwareService
    {
        public string GetHardwareId()
        {
            var macs = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType is NetworkInterfaceType.Ethernet or NetworkInterfaceType.Wireless80211)
                .Select(n => n.GetPhysicalAddress().ToString())
                .Where(mac => mac.Length > 0)
                .OrderBy(mac => mac, StringComparer.Ordinal);

            var characteristics = $"{string.Join(",", macs)}|{Environment.ProcessorCount}|{RuntimeInformation.ProcessArchitecture}|{RuntimeInformation.OSArchitecture}";
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(characteristics)));
        }

        public string GetHostname()
        {
            return Environment.MachineName;
        }

        /// <summary>
        /// The first IPv4 address of an adapter that is up and not the loopback; empty when there is none.
        /// </summary>
        public string GetIpAddress()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Select(a => a.Address)
                .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork)?.ToString() ?? string.Empty;
        }
    }
}
