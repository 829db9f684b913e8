// Stand-in for the Windows programs that IXLARIA runs: cmd.exe, reg.exe, shutdown.exe,
// Device_Search.exe and msiexec.exe with the display driver's package. One program under the five
// names; the name it was started under says which one it is. It works on Mono's registry.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Win32;

namespace WindowsCommands
{
    static class Program
    {
        private const string EnumKey = @"SYSTEM\CurrentControlSet\Enum\";

        static int Main(string[] args)
        {
            switch (Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName).ToLowerInvariant())
            {
                case "cmd":
                    return Cmd(args);
                case "reg":
                    return Reg(args);
                case "shutdown":
                    Console.WriteLine("shutdown: a restart was asked for: " + string.Join(" ", args));
                    return 0;
                case "device_search":
                    return DeviceSearch(args[0], args[1]);
                case "msiexec":
                    // An install takes a while.
                    Thread.Sleep(3000);
                    return InstallDisplayDriver();
                default:
                    Console.Error.WriteLine("Start this program as cmd.exe, reg.exe, shutdown.exe, Device_Search.exe or msiexec.exe.");
                    return 1;
            }
        }

        /// <summary>
        /// cmd.exe /c line: a reg line goes to the reg stand-in; "file.msi" /q, or start "" /wait
        /// "file.msi" /q, hands the package to msiexec, and only start /wait waits for it. Any
        /// other line is not run.
        /// </summary>
        private static int Cmd(string[] args)
        {
            if (args.Length > 1 && args[0].Equals("/c", StringComparison.OrdinalIgnoreCase))
            {
                if (args[1].Equals("reg", StringComparison.OrdinalIgnoreCase))
                    return Reg(args.Skip(2).ToArray());
                bool start = args[1].Equals("start", StringComparison.OrdinalIgnoreCase);
                string package = args.Skip(start ? 2 : 1).FirstOrDefault(a => a != "" && !a.Equals("/wait", StringComparison.OrdinalIgnoreCase));
                if (package != null && package.EndsWith(".msi", StringComparison.OrdinalIgnoreCase) && args.Contains("/q"))
                {
                    // msiexec doesn't get cmd's output to write to, so nothing waits on it but /wait.
                    Process install = Process.Start(new ProcessStartInfo("msiexec.exe", "/i \"" + package + "\" /q") { UseShellExecute = false, RedirectStandardOutput = true });
                    if (start && args.Contains("/wait", StringComparer.OrdinalIgnoreCase))
                        install.WaitForExit();
                    return 0;
                }
            }
            Console.WriteLine("cmd: not run: " + string.Join(" ", args));
            return 0;
        }

        /// <summary>
        /// reg add key [/v name /t REG_SZ|REG_DWORD /d data] /f [/reg:64]
        /// </summary>
        private static int Reg(string[] args)
        {
            if (args.Length < 2 || !args[0].Equals("add", StringComparison.OrdinalIgnoreCase))
            {
                Console.Error.WriteLine("ERROR: Invalid syntax. Only reg add is here.");
                return 1;
            }
            string path = args[1];
            string hive = path.Split('\\')[0].ToUpperInvariant();
            RegistryKey root = hive == "HKEY_LOCAL_MACHINE" || hive == "HKLM" ? Registry.LocalMachine
                : hive == "HKEY_CURRENT_USER" || hive == "HKCU" ? Registry.CurrentUser : null;
            if (root == null)
            {
                Console.Error.WriteLine("ERROR: Invalid key name.");
                return 1;
            }
            string name = Option(args, "/v");
            string type = Option(args, "/t") ?? "REG_SZ";
            string data = Option(args, "/d") ?? "";
            using (RegistryKey key = root.CreateSubKey(path.Substring(path.IndexOf('\\') + 1)))
            {
                if (name != null && type.Equals("REG_DWORD", StringComparison.OrdinalIgnoreCase))
                    key.SetValue(name, unchecked((int)uint.Parse(data)), RegistryValueKind.DWord);
                else if (name != null)
                    key.SetValue(name, data, RegistryValueKind.String);
            }
            Console.WriteLine("The operation completed successfully.");
            return 0;
        }

        private static string Option(string[] args, string option)
        {
            int index = Array.FindIndex(args, a => a.Equals(option, StringComparison.OrdinalIgnoreCase));
            return index >= 0 && index + 1 < args.Length ? args[index + 1] : null;
        }

        /// <summary>
        /// What the display driver leaves once installed: a DeviceMap entry for each terminal
        /// (VID_3080&amp;PID_2002) and the VideoID of its virtual display.
        /// </summary>
        private static int InstallDisplayDriver()
        {
            using (RegistryKey terminals = Registry.LocalMachine.OpenSubKey(EnumKey + @"USB\VID_3080&PID_2002"))
            using (RegistryKey deviceMap = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\OSBASE\iDisplay\DeviceMap"))
            {
                foreach (string instance in terminals?.GetSubKeyNames() ?? new string[0])
                    deviceMap.CreateSubKey("USBVID_3080PID_2002" + instance.ToUpperInvariant()).Close();
            }
            using (RegistryKey display = Registry.LocalMachine.CreateSubKey(EnumKey + @"SWD\OsBase\DirectDisplayDevice_Instance\Device Parameters"))
            {
                if (display.GetValue("VideoID") == null)
                    display.SetValue("VideoID", Guid.NewGuid().ToString("B").ToUpperInvariant());
            }
            return 0;
        }

        /// <summary>
        /// Follows the Parent values up from the device to the first device whose ID matches the
        /// pattern, and writes that ID to HKCU\SOFTWARE\CloudHub\Hub_Number.
        /// </summary>
        private static int DeviceSearch(string deviceId, string pattern)
        {
            string id = deviceId;
            do
            {
                using (RegistryKey device = Registry.LocalMachine.OpenSubKey(EnumKey + id))
                    id = device?.GetValue("Parent") as string;
                if (id == null)
                {
                    Console.Error.WriteLine("Device_Search: no device above " + deviceId + " matches " + pattern);
                    return 1;
                }
            } while (!Regex.IsMatch(id, pattern, RegexOptions.IgnoreCase));
            using (RegistryKey hub = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\CloudHub"))
                hub.SetValue("Hub_Number", id);
            return 0;
        }
    }
}
