/*
 * System-level actions; in SystemService, every failure while renaming, including exceptions,
 * comes back as false.
 */
namespace ZentaVel.Core.Interfaces
{
    public interface ISystemService
    {
        /// <summary>
        /// Changes the computer name. Requires administrator privileges.
        /// </summary>
        /// <param name="newName">New computer name</param>
        /// <returns>True if successful, false otherwise</returns>
        bool ChangeComputerName(string newName);
    }
}
