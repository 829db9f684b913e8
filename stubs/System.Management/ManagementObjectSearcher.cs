// Stand-in for WMI (System.Management): Mono's throws NotImplementedException. It answers the
// queries IXLARIA makes from the devices that Windows keeps in the registry, the instance keys
// HKLM\SYSTEM\CurrentControlSet\Enum\<enumerator>\<device>\<instance>.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private const string EnumKey = @"SYSTEM\CurrentControlSet\Enum";
        private readonly string query;

        public ManagementObjectSearcher(string query)
        {
            this.query = query;
        }

        /// <summary>
        /// Win32_PnPEntity is every device instance, Win32_USBHub those whose Class is USB. The
        /// WHERE clause holds conditions joined by AND, each "[NOT] property LIKE 'pattern'".
        /// </summary>
        public ManagementObjectCollection Get()
        {
            Match select = Regex.Match(query, @"^\s*SELECT\s+\*\s+FROM\s+(\w+)(?:\s+WHERE\s+(.+))?$", RegexOptions.IgnoreCase);
            if (!select.Success)
                throw new ArgumentException("Invalid query: " + query);
            bool hubsOnly = select.Groups[1].Value.Equals("Win32_USBHub", StringComparison.OrdinalIgnoreCase);
            if (!hubsOnly && !select.Groups[1].Value.Equals("Win32_PnPEntity", StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Invalid class: " + select.Groups[1].Value);
            var conditions = new List<Func<ManagementObject, bool>>();
            if (select.Groups[2].Success)
            {
                foreach (string condition in Regex.Split(select.Groups[2].Value, @"\s+AND\s+", RegexOptions.IgnoreCase))
                    conditions.Add(Like(condition));
            }

            var devices = new List<ManagementObject>();
            using (RegistryKey enumKey = Registry.LocalMachine.OpenSubKey(EnumKey))
            {
                foreach (string path in InstancePaths(enumKey))
                {
                    using (RegistryKey instance = enumKey.OpenSubKey(path))
                    {
                        if (hubsOnly && !"USB".Equals(Convert.ToString(instance.GetValue("Class")), StringComparison.OrdinalIgnoreCase))
                            continue;
                        string name = Convert.ToString(instance.GetValue("FriendlyName") ?? instance.GetValue("DeviceDesc"));
                        var device = new ManagementObject(path.ToUpperInvariant(), name);
                        if (conditions.All(test => test(device)))
                            devices.Add(device);
                    }
                }
            }
            return new ManagementObjectCollection(devices);
        }

        private static IEnumerable<string> InstancePaths(RegistryKey enumKey)
        {
            if (enumKey == null)
                yield break;
            foreach (string enumerator in Sorted(enumKey))
                using (RegistryKey enumeratorKey = enumKey.OpenSubKey(enumerator))
                    foreach (string device in Sorted(enumeratorKey))
                        using (RegistryKey deviceKey = enumeratorKey.OpenSubKey(device))
                            foreach (string instance in Sorted(deviceKey))
                                yield return enumerator + "\\" + device + "\\" + instance;
        }

        private static string[] Sorted(RegistryKey key)
        {
            string[] names = key.GetSubKeyNames();
            Array.Sort(names, StringComparer.OrdinalIgnoreCase);
            return names;
        }

        /// <summary>
        /// "[NOT] property LIKE 'pattern'", where % stands for any run of characters and _ for one;
        /// like WQL it ignores case.
        /// </summary>
        private static Func<ManagementObject, bool> Like(string condition)
        {
            Match like = Regex.Match(condition.Trim(), @"^(NOT\s+)?(\w+)\s+LIKE\s+'(.*)'$", RegexOptions.IgnoreCase);
            if (!like.Success)
                throw new ArgumentException("Invalid query condition: " + condition);
            bool negated = like.Groups[1].Success;
            string property = like.Groups[2].Value;
            string pattern = "^" + Regex.Escape(like.Groups[3].Value).Replace("%", ".*").Replace("_", ".") + "$";
            var regex = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            return device => regex.IsMatch(Convert.ToString(device.GetPropertyValue(property))) != negated;
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public int Count => objects.Count;

        public IEnumerator GetEnumerator() => objects.GetEnumerator();
    }

    public class ManagementObject
    {
        private readonly string deviceId;
        private readonly string name;

        internal ManagementObject(string deviceId, string name)
        {
            this.deviceId = deviceId;
            this.name = name;
        }

        public object this[string propertyName] => GetPropertyValue(propertyName);

        public object GetPropertyValue(string propertyName)
        {
            if (propertyName.Equals("DeviceID", StringComparison.OrdinalIgnoreCase))
                return deviceId;
            if (propertyName.Equals("Name", StringComparison.OrdinalIgnoreCase))
                return name;
            throw new ArgumentException("Not found: " + propertyName);
        }
    }
}
