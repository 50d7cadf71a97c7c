/*
 * Renames the computer by running PowerShell's Rename-Computer elevated in a hidden window and
 * waiting for it to finish. It returns true only for exit code 0, and any exception, including a
 * declined elevation prompt, yields false.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using ZentaVel.Core.Interfaces;

namespace ZentaVel.Core.Services
{
    public class SystemService : ISystemService
    {
        public bool ChangeComputerName(string newName)
        {
            try
            {
                // Using PowerShell to rename the computer
                var escapedName = Regex.Replace(newName ?? string.Empty, "['\u2018\u2019\u201A\u201B]", "$0$0");
                // Quotes in the name are doubled so the name stays inside the single-quoted
                // literal, so O'Neil becomes 'O''Neil'. The script is passed as Base64 of UTF-16LE
                // text, which is the form -EncodedCommand expects.
                var script = $"Rename-Computer -NewName '{escapedName}' -Force";
                var processInfo = new ProcessStartInfo
                {
                    FileName = "powershell.exe",
                    Arguments = $"-EncodedCommand {Convert.ToBase64String(Encoding.Unicode.GetBytes(script))}",
                    Verb = "runas",
                    UseShellExecute = true,
                    WindowStyle = ProcessWindowStyle.Hidden
                };

                var process = Process.Start(processInfo);
                process?.WaitForExit();

                return process?.ExitCode == 0;
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // User cancelled UAC prompt
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
