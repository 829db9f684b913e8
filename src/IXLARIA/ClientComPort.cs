/*
 * Links COM ports to the seats stored under HKLM\SOFTWARE\IBIK\MultiSeat. It does this by
 * comparing the tail of each port's USB LocationInformation with each seat's ComPorHub and
 * MotherHubPort values. SComPort walks every COM device reported by WMI and writes the matching
 * port name into the STComport value of each matching seat. CComPort later reads STComport back
 * for the seat whose DefaultUserName is the current Windows user, and copies it into that user's
 * HKCU settings. ComPort skips STComport: it finds the user's seat first, then scans the devices
 * live and writes the first matching port to HKCU Software\CloudSchool Port and to the static
 * comport field. All three also set the Explorer value that shows seconds in the taskbar clock.
 */
using System;
using System.Linq;
using System.Management;
using System.Security.Cryptography;
using System.ServiceProcess;
using Microsoft.Win32;
using System.Windows;
using MessageBox = System.Windows.Forms.MessageBox;
using Clipboard = System.Windows.Forms.Clipboard;

namespace IXLARIA
{
    public class ClientComPort
    {
        /// <summary>
        /// Only ComPort sets this field. It holds the text between the last parentheses of the
        /// matched device name, such as "COM7" from "USB Serial Device (COM7)". After a device that
        /// did not match or failed to parse, it holds an empty string. The value persists between
        /// calls, and nothing here resets it before a scan.
        /// </summary>
        public static string comport = "";
        /// <summary>
        /// For every COM device, writes the device's port name into STComport of each seat whose
        /// ComPorHub or MotherHubPort equals the device's location suffix. Several seats can
        /// receive the same port. A seat matched by several devices keeps the one enumerated last.
        /// Seats that match no device keep whatever STComport they already had.
        /// </summary>
        public static void SComPort()
        {
            // Both strings are reassigned for each seat before they are compared, so no value
            // carries over from one seat to the next.
            string strHub = "";
            string strFirst = "";
            RegistryKey rk;

            // CreateSubKey opens the key if it exists and creates it otherwise, so this write does
            // not need Explorer\Advanced to be present. A ShowSecondsInSystemClock of 1 makes the
            // taskbar clock show seconds.
            rk = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer").CreateSubKey("Advanced");
            rk.SetValue("ShowSecondsInSystemClock", 1, RegistryValueKind.DWord);
            rk.Close();

            // The query keeps only devices whose Name contains "(COM" and leaves out those ending
            // in "(COM1)". Nothing in SComPort catches exceptions. One USB device whose ID or
            // registry keys do not fit the parsing below ends the whole pass, and later devices go
            // unrecorded.
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * From Win32_PnPEntity WHERE NOT name LIKE '%(COM1)' AND name LIKE '%(COM%'");

            if (searcher != null)
            {
                foreach (ManagementObject item in searcher.Get())
                {
                    object name = item.GetPropertyValue("Name");
                    // The port name is the text between the last "(" and the last ")" of the
                    // device name, so "USB Serial Device (COM7)" gives "COM7". The query
                    // guarantees a "(", but a name with no ")" makes the next Substring get a
                    // negative length and throw.
                    string strPort = name.ToString().Substring(name.ToString().LastIndexOf('(') + 1);
                    strPort = strPort.Substring(0, strPort.LastIndexOf(')'));

                    object deviceid = item.GetPropertyValue("DeviceID");

                    // The branches are tested in this order, and only the first whose test passes
                    // runs. Any ID that fits none of them goes to the last branch.
                    if (Left(deviceid.ToString(), 3) == "FTD")
                    {
                        string deviceid2 = deviceid.ToString().Replace("+", "&");
                        // After "+" becomes "&" and the enumerator prefix is dropped, str2SN is
                        // everything before the last "&" and names the key under Enum\USB. The
                        // subkey name is the last 8 characters up to and including the last
                        // capital "I", except for VID_0403&PID_6001, whose serial need not end in
                        // "I": as in ComPort, it is the 8 characters after the last "+". An ID
                        // with no "&" after the prefix makes Substring throw.
                        deviceid2 = deviceid2.Substring(deviceid2.IndexOf('\\') + 1);
                        string str2SN = deviceid2.Substring(0, deviceid2.LastIndexOf('&'));
                        deviceid2 = deviceid2.Substring(0, deviceid2.LastIndexOf('I') + 1);
                        string str2 = Right(deviceid2, 8);
                        if (str2SN == "VID_0403&PID_6001")
                        {
                            str2 = Left(deviceid.ToString().Substring(deviceid.ToString().LastIndexOf('+') + 1), 8);
                        }
                        // OpenSubKey returns null for a missing key, and the chained call or
                        // GetValue then throws. This branch has no null check.
                        rk = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\USB\" + str2SN).OpenSubKey(str2);
                        string location = Convert.ToString(rk.GetValue("LocationInformation"));
                        // Only the part after the last "." of LocationInformation is compared with
                        // the seat values. "Port_#0002.Hub_#0005" gives "Hub_#0005". A value with
                        // no "." is used whole, because LastIndexOf returns -1 and the start
                        // becomes 0.
                        string strnum = location.Substring(location.LastIndexOf('.') + 1);
                        rk.Close();

                        using (RegistryKey localMachine64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                        {
                            // Seat names come from the 64-bit view of HKLM. Each seat's values are
                            // read through Registry.LocalMachine, whose view follows the bitness
                            // of the process; the two views agree only in a 64-bit process.
                            foreach (string seat in localMachine64.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat", false).GetSubKeyNames())
                            {
                                rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat").OpenSubKey(seat);
                                // Convert.ToString turns a missing value into "". A seat without
                                // ComPorHub or MotherHubPort therefore compares as empty, and it
                                // matches any device whose location suffix comes out empty.
                                strFirst = Convert.ToString(rk.GetValue("ComPorHub"));
                                rk.Close();
                                rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat").OpenSubKey(seat);
                                strHub = Convert.ToString(rk.GetValue("MotherHubPort"));
                                rk.Close();

                                // String == is ordinal and case-sensitive, so a stored value must
                                // equal the location suffix exactly. Either of the two values is
                                // enough for a match.
                                if (strFirst == strnum || strHub == strnum)
                                {
                                    // Opening the seat writable under HKLM needs rights to write
                                    // there. If access is refused, the call throws.
                                    rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat", true).OpenSubKey(seat, true);
                                    // CComPort later copies this STComport value, for example
                                    // "COM7", into the settings of the user assigned to the seat.
                                    rk.SetValue("STComport", strPort);
                                    rk.Close();
                                }

                            }
                        }
                    }
                    else if (Left(deviceid.ToString(), 12) == "USB\\VID_2A03" && deviceid.ToString().Contains("&MI_"))
                    {
                        string resArduinoId = "";
                        // Example: the ID "USB\VID_2A03&PID_0043&MI_00\6&1a2b&0&0000" gives
                        // parentIdPrefix = "6&1a2b&0" and hardwareId = "USB\VID_2A03&PID_0043". The
                        // instance subkeys of that key are scanned for a ParentidPrefix equal to
                        // parentIdPrefix. A board with no interface part,
                        // "USB\VID_2A03&PID_0043\<serial>", holds its own location and takes the last
                        // branch.
                        string hardwareId = deviceid.ToString().Substring(0, deviceid.ToString().LastIndexOf('&'));
                        string parentIdPrefix = hardwareId.Substring(hardwareId.LastIndexOf('\\') + 1);
                        hardwareId = hardwareId.Substring(0, hardwareId.LastIndexOf('\\'));
                        hardwareId = hardwareId.Substring(0, hardwareId.LastIndexOf('&'));

                        using (RegistryKey localMachine64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                        {
                            // The hardware key must exist, or GetSubKeyNames is called on null and
                            // throws. Every instance under it is read until one has a
                            // ParentidPrefix equal to parentIdPrefix.
                            foreach (string instance in localMachine64.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\" + hardwareId, false).GetSubKeyNames())
                            {
                                rk = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\" + hardwareId).OpenSubKey(instance);
                                string resReg = Convert.ToString(rk.GetValue("ParentidPrefix"));
                                rk.Close();

                                // Only the left side is lowered. A ParentidPrefix stored with
                                // capital letters therefore never matches.
                                if (parentIdPrefix.ToLower() == resReg)
                                {
                                    rk = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\" + hardwareId).OpenSubKey(instance);
                                    string locationInfo = Convert.ToString(rk.GetValue("LocationInformation"));
                                    resArduinoId = locationInfo.Substring(locationInfo.LastIndexOf('.') + 1);
                                    rk.Close();
                                    // The first matching instance decides the location, and any
                                    // later instances are not read.
                                    break;
                                }
                            }
                        }

                        using (RegistryKey localMachine64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                        {
                            foreach (string seat in localMachine64.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat", false).GetSubKeyNames())
                            {
                                rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat").OpenSubKey(seat);
                                strFirst = Convert.ToString(rk.GetValue("ComPorHub"));
                                rk.Close();

                                rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat").OpenSubKey(seat);
                                strHub = Convert.ToString(rk.GetValue("MotherHubPort"));
                                rk.Close();

                                // If no instance matched, resArduinoId is still "". In that case
                                // any seat whose ComPorHub or MotherHubPort is missing or empty
                                // matches and receives this port.
                                if (strFirst == resArduinoId || strHub == resArduinoId)
                                {
                                    rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat", true).OpenSubKey(seat, true);
                                    rk.SetValue("STComport", strPort);
                                    rk.Close();
                                }
                            }
                        }
                    }
                    else if (Left(deviceid.ToString(), 12) == "USB\\VID_2341" && deviceid.ToString().Contains("&MI_"))
                    {
                        // This stays "" when no instance matches, with the same effect on seats
                        // with empty values as in the VID_2A03 branch.
                        string resArduinoId = "";
                        string hardwareId = deviceid.ToString().Substring(0, deviceid.ToString().LastIndexOf('&'));
                        string parentIdPrefix = hardwareId.Substring(hardwareId.LastIndexOf('\\') + 1);
                        // Unlike the VID_2A03 branch, the key is cut from the full device ID
                        // rather than from the text before its last "&". For
                        // "USB\VID_2341&PID_0043&MI_00\6&1a2b&0&0000", both ways give
                        // "USB\VID_2341&PID_0043" and parentIdPrefix "6&1a2b&0".
                        hardwareId = deviceid.ToString().Substring(0, deviceid.ToString().LastIndexOf('\\'));
                        hardwareId = hardwareId.Substring(0, hardwareId.LastIndexOf('&'));

                        using (RegistryKey localMachine64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                        {
                            foreach (string instance in localMachine64.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\" + hardwareId, false).GetSubKeyNames())
                            {
                                rk = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\" + hardwareId).OpenSubKey(instance);
                                string resReg = Convert.ToString(rk.GetValue("ParentidPrefix"));
                                rk.Close();

                                // As in the VID_2A03 branch, only parentIdPrefix is lowered before
                                // the comparison.
                                if (parentIdPrefix.ToLower() == resReg)
                                {
                                    rk = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\" + hardwareId).OpenSubKey(instance);
                                    string locationInfo = Convert.ToString(rk.GetValue("LocationInformation"));
                                    resArduinoId = locationInfo.Substring(locationInfo.LastIndexOf('.') + 1);
                                    rk.Close();
                                    break;
                                }
                            }
                        }

                        using (RegistryKey localMachine64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                        {
                            foreach (string seat in localMachine64.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat", false).GetSubKeyNames())
                            {
                                rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat").OpenSubKey(seat);
                                strFirst = Convert.ToString(rk.GetValue("ComPorHub"));
                                rk.Close();

                                rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat").OpenSubKey(seat);
                                strHub = Convert.ToString(rk.GetValue("MotherHubPort"));
                                rk.Close();

                                // The same seat scan and write as in the other branches, with the
                                // instance's location suffix as the key.
                                if (strFirst == resArduinoId || strHub == resArduinoId)
                                {
                                    rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat", true).OpenSubKey(seat, true);
                                    rk.SetValue("STComport", strPort);
                                    rk.Close();
                                }
                            }
                        }
                    }
                    else if (Left(deviceid.ToString(), 12) == "USB\\VID_0D28")
                    {
                        string resArduinoId = "";
                        // For "USB\VID_0D28&PID_0204&MI_01\7&2b3c&0&0001", hardwareId becomes
                        // "VID_0D28&PID_0204" and instanceId becomes "7&2b3c&0&0001". No
                        // ParentidPrefix scan is done. There is no &MI_ test, so any VID_0D28 port
                        // comes here. The ID "USB\VID_0D28&PID_0204\ABC123" gives hardwareId
                        // "VID_0D28" and instanceId "ABC123".
                        string hardwareId = deviceid.ToString().Substring(deviceid.ToString().IndexOf('\\') + 1);
                        hardwareId = hardwareId.Substring(0, hardwareId.LastIndexOf('\\'));
                        hardwareId = hardwareId.Substring(0, hardwareId.LastIndexOf('&'));

                        string instanceId = deviceid.ToString().Substring(deviceid.ToString().IndexOf('\\') + 1);
                        instanceId = instanceId.Substring(instanceId.IndexOf('\\') + 1);

                        // This reads Enum\USB\<hardwareId>\<instanceId> directly. A missing key
                        // makes the chained OpenSubKey or GetValue throw.
                        rk = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\USB\" + hardwareId).OpenSubKey(instanceId);
                        string locationInfo = Convert.ToString(rk.GetValue("LocationInformation"));
                        resArduinoId = locationInfo.Substring(locationInfo.LastIndexOf('.') + 1);
                        rk.Close();

                        using (RegistryKey localMachine64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                        {
                            foreach (string seat in localMachine64.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat", false).GetSubKeyNames())
                            {
                                rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat").OpenSubKey(seat);
                                strFirst = Convert.ToString(rk.GetValue("ComPorHub"));
                                rk.Close();

                                rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat").OpenSubKey(seat);
                                strHub = Convert.ToString(rk.GetValue("MotherHubPort"));
                                rk.Close();


                                // The location suffix is matched against each seat just as in the
                                // other branches.
                                if (strFirst == resArduinoId || strHub == resArduinoId)
                                {
                                    rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat", true).OpenSubKey(seat, true);
                                    rk.SetValue("STComport", strPort);
                                    rk.Close();
                                }

                            }
                        }
                    }
                    else
                    {
                        // For "USB\P&Q\S" the key is Enum\USB\P&Q and the subkey is S. Unlike the
                        // VID_0D28 branch, nothing is cut from the hardware part. A port that is no
                        // USB device, such as an onboard or Bluetooth one, has no such key and is
                        // skipped.
                        string usb = deviceid.ToString().Substring(deviceid.ToString().IndexOf('\\') + 1);
                        usb = usb.Substring(0, usb.LastIndexOf('\\'));
                        string usb2 = deviceid.ToString().Substring(deviceid.ToString().LastIndexOf('\\') + 1);

                        rk = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\USB\" + usb)?.OpenSubKey(usb2);
                        if (rk == null)
                        {
                            continue;
                        }
                        // A key that exists but has no LocationInformation yields "". That suffix
                        // then matches any seat whose ComPorHub or MotherHubPort is empty.
                        string device_num = Convert.ToString(rk.GetValue("LocationInformation"));
                        string device_num2 = device_num.Substring(device_num.LastIndexOf('.') + 1);
                        rk.Close();

                        using (RegistryKey localMachine64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                        {
                            foreach (string seat in localMachine64.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat", false).GetSubKeyNames())
                            {
                                rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat").OpenSubKey(seat);
                                strFirst = Convert.ToString(rk.GetValue("ComPorHub"));
                                rk.Close();

                                rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat").OpenSubKey(seat);
                                strHub = Convert.ToString(rk.GetValue("MotherHubPort"));
                                rk.Close();

                                if (strFirst == device_num2 || strHub == device_num2)
                                {
                                    rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat", true).OpenSubKey(seat, true);
                                    rk.SetValue("STComport", strPort);
                                    rk.Close();
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Copies STComport of every seat whose DefaultUserName equals the lowered current user
        /// name into that user's HKCU settings. It reads only what was last stored in STComport and
        /// scans no devices. All ten seat keys must exist: a missing one makes OpenSubKey return
        /// null, and the next call throws out of the method.
        /// </summary>
        public static void CComPort()
        {
            // Index 0 is never used. Indexes 1 to 10 hold the values of seats 1 to 10.
            string[] sArr = new string[11];
            string[] cArr = new string[11];
            // Only this side is lowered. Because == is ordinal, a DefaultUserName stored with
            // capital letters never matches.
            string usn = Environment.UserName.ToLower();
            RegistryKey rk;

            // Unlike SComPort, this uses OpenSubKey, so Explorer and Advanced must already exist.
            // If either is missing, the chained call throws.
            rk = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer", true).OpenSubKey(@"Advanced", true);
            rk.SetValue("ShowSecondsInSystemClock", 1, RegistryValueKind.DWord);
            rk.Close();

            for (int i = 1; i <= 10; i++)
            {
                // Seat 10's key is named "10". Seats 1 to 9 use zero-padded names, "01" to "09".
                if (i == 10)
                {
                    rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\IBIK\\MultiSeat").OpenSubKey(i.ToString());
                    sArr[i] = Convert.ToString(rk.GetValue("DefaultUserName"));
                    rk.Close();

                    rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\IBIK\\MultiSeat").OpenSubKey(i.ToString());
                    cArr[i] = Convert.ToString(rk.GetValue("STComport"));
                    rk.Close();
                }
                else
                {
                    rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\IBIK\\MultiSeat").OpenSubKey("0" + i.ToString());
                    sArr[i] = Convert.ToString(rk.GetValue("DefaultUserName"));
                    rk.Close();

                    rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\IBIK\\MultiSeat").OpenSubKey("0" + i.ToString());
                    cArr[i] = Convert.ToString(rk.GetValue("STComport"));
                    rk.Close();
                }
                // A CmdLogin is constructed with 1 on every one of the ten passes, before the user
                // test. The object is not kept.
                new CmdLogin(1);

                // Every matching seat writes, so if the user matches several seats the last one
                // checked wins. When no seat matches, nothing under HKCU changes.
                if (sArr[i] == usn)
                {
                    rk = Registry.CurrentUser.OpenSubKey(@"Control Panel", true).OpenSubKey(@"International", true);
                    // s1159 and s2359 are the user's AM and PM designators. Times shown in a
                    // 12-hour format therefore carry the port text, such as "COM7", in their
                    // place. An empty STComport makes both designators empty.
                    rk.SetValue("s1159", cArr[i]);
                    rk.SetValue("s2359", cArr[i]);
                    rk.Close();

                    // Software\CloudSchool must already exist under HKCU. Otherwise OpenSubKey
                    // returns null and SetValue throws.
                    rk = Registry.CurrentUser.OpenSubKey(@"Software", true).OpenSubKey(@"CloudSchool", true);
                    rk.SetValue("Port", cArr[i]);
                    rk.Close();
                }
            }
        }
        /// <summary>
        /// Finds the seat assigned to the current user, then scans the COM devices live. The first
        /// port whose location suffix equals that seat's ComPorHub or MotherHubPort is written to
        /// HKCU Software\CloudSchool Port and to comport. Unlike SComPort, each device lookup is
        /// wrapped in try/catch, so a failing device only writes "" and the scan goes on. If no
        /// seat matches or no COM device is found, Port keeps its old value.
        /// </summary>
        public static void ComPort()
        {
            string[] sArr = new string[11];
            string strHub = "";
            string strFirst = "";
            string usn = Environment.UserName.ToLower();
            RegistryKey rk;

            // Here the clock setting is best effort, and any failure is swallowed.
            try
            {
                rk = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer").CreateSubKey("Advanced");
                rk.SetValue("ShowSecondsInSystemClock", 1, RegistryValueKind.DWord);
                rk.Close();
            }
            catch
            {
            }

            // The device scan runs once for every seat whose DefaultUserName matches the user. A
            // later matching seat therefore overwrites the Port written for an earlier one.
            for (int i = 1; i <= 10; i++)
            {
                if ((i == 10) || (i == 11))
                {
                    try
                    {
                        // A missing MultiSeat key or seat key is skipped and leaves sArr[i] null.
                        // A null entry never equals usn.
                        RegistryKey multiSeatKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\IBIK\\MultiSeat");
                        if (multiSeatKey != null)
                        {
                            rk = multiSeatKey.OpenSubKey(i.ToString());
                            if (rk != null)
                            {
                                sArr[i] = Convert.ToString(rk.GetValue("DefaultUserName"));
                                rk.Close();
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                else
                {
                    try
                    {
                        RegistryKey multiSeatKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\IBIK\\MultiSeat");
                        if (multiSeatKey != null)
                        {
                            rk = multiSeatKey.OpenSubKey("0" + i.ToString());
                            if (rk != null)
                            {
                                sArr[i] = Convert.ToString(rk.GetValue("DefaultUserName"));
                                rk.Close();
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                // As in CComPort, a CmdLogin is constructed with 1 on every pass, whether or not
                // the seat matches.
                new CmdLogin(1);

                if (sArr[i] == usn)
                {
                    if (i == 10)
                    {
                        try
                        {
                            // strFirst and strHub are declared outside the loop. If a read here
                            // fails, the value from an earlier matched seat stays in use.
                            rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\IBIK\\MultiSeat").OpenSubKey(i.ToString());
                            // Only seat 10 supplies a fixed text when ComPorHub is missing. The
                            // other seats get "" from Convert.ToString, which can match an empty
                            // location suffix.
                            strFirst = rk.GetValue("ComPorHub", "값이 없습니다").ToString();
                            rk.Close();
                        }
                        catch
                        {
                        }

                        try
                        {
                            rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\IBIK\\MultiSeat").OpenSubKey(i.ToString());
                            strHub = Convert.ToString(rk.GetValue("MotherHubPort"));
                            rk.Close();
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        try
                        {
                            rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\IBIK\\MultiSeat").OpenSubKey("0" + i.ToString());
                            strFirst = Convert.ToString(rk.GetValue("ComPorHub"));
                            rk.Close();
                        }
                        catch
                        {
                        }

                        try
                        {
                            rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\IBIK\\MultiSeat").OpenSubKey("0" + i.ToString());
                            strHub = Convert.ToString(rk.GetValue("MotherHubPort"));
                            rk.Close();
                        }
                        catch
                        {
                        }
                    }

                    // This is the same query as in SComPort, and it runs again for each matching
                    // seat.
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * From Win32_PnPEntity WHERE NOT name LIKE '%(COM1)' AND name LIKE '%(COM%'");

                    if (searcher != null)
                    {
                        // A match breaks out of this loop, so later devices cannot clear the port.
                        // A non-match or failure writes "" at once, yet a later device can still
                        // set the port. If none matched, Port ends as "".
                        foreach (ManagementObject item in searcher.Get().Cast<ManagementObject>())
                        {
                            object name = item.GetPropertyValue("Name");
                            object deviceid = item.GetPropertyValue("DeviceID");

                            if (Left(deviceid.ToString(), 3) == "FTD")
                            {
                                string deviceid2 = deviceid.ToString().Replace("+", "&");
                                deviceid2 = deviceid2.Substring(deviceid2.IndexOf('\\') + 1);
                                string str2SN = deviceid2.Substring(0, deviceid2.LastIndexOf('&'));

                                // For this ID, the serial is cut directly from the device ID
                                // rather than found with the last-"I" rule.
                                // "FTDIBUS\VID_0403+PID_6001+A1B2C3D4A\0000" becomes
                                // "VID_0403&PID_6001&A1B2C3D4A\0000". That gives num
                                // "VID_0403&PID_6001&A1B2C3D4A" and str2 "A1B2C3D4", read under
                                // Enum\USB\VID_0403&PID_6001.
                                if (str2SN == "VID_0403&PID_6001")
                                {
                                    string num = deviceid2.Substring(0, deviceid2.LastIndexOf('\\'));
                                    string str2 = num.Substring(num.LastIndexOf('&') + 1);
                                    str2 = Left(str2, 8);

                                    try
                                    {
                                        rk = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\USB\" + str2SN).OpenSubKey(str2, false);
                                        string location = Convert.ToString(rk.GetValue("LocationInformation"));
                                        string strnum = location.Substring(location.LastIndexOf('.') + 1);
                                        rk.Close();

                                        if (strFirst == strnum || strHub == strnum)
                                        {
                                            string strPort = name.ToString().Substring(name.ToString().LastIndexOf('(') + 1);
                                            comport = strPort.Substring(0, strPort.LastIndexOf(')'));
                                            rk = Registry.CurrentUser.OpenSubKey(@"Software", true).OpenSubKey(@"CloudSchool", true);
                                            rk.SetValue("Port", comport);
                                            rk.Close();
                                            // This breaks only the device loop. The seat loop goes
                                            // on, and another seat matching the same user would
                                            // scan again.
                                            break;
                                        }
                                        else
                                        {
                                            comport = "";
                                            rk = Registry.CurrentUser.OpenSubKey(@"Software", true).OpenSubKey(@"CloudSchool", true);
                                            rk.SetValue("Port", comport);
                                            rk.Close();
                                        }
                                    }
                                    catch
                                    {
                                        // Any failure in the lookup, such as a missing key, also
                                        // writes "". The HKCU write inside this catch is not
                                        // guarded, so a missing CloudSchool key throws out of
                                        // ComPort.
                                        comport = "";
                                        rk = Registry.CurrentUser.OpenSubKey(@"Software", true).OpenSubKey(@"CloudSchool", true);
                                        rk.SetValue("Port", comport);
                                        rk.Close();
                                    }
                                }
                                else
                                {
                                    try
                                    {

                                        // deviceid2 is rebuilt from the raw ID, then SComPort's
                                        // last-"I" rule picks the eight-character serial subkey.
                                        deviceid2 = deviceid.ToString().Replace("+", "&");
                                        deviceid2 = deviceid2.Substring(deviceid2.IndexOf('\\') + 1);
                                        str2SN = deviceid2.Substring(0, deviceid2.LastIndexOf('&'));
                                        deviceid2 = deviceid2.Substring(0, deviceid2.LastIndexOf('I') + 1);
                                        string str2 = Right(deviceid2, 8);

                                        rk = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\USB\" + str2SN).OpenSubKey(str2, false);
                                        string location = Convert.ToString(rk.GetValue("LocationInformation"));
                                        string strnum = location.Substring(location.LastIndexOf('.') + 1);
                                        rk.Close();

                                        if (strFirst == strnum || strHub == strnum)
                                        {
                                            string strPort = name.ToString().Substring(name.ToString().LastIndexOf('(') + 1);
                                            comport = strPort.Substring(0, strPort.LastIndexOf(')'));
                                            rk = Registry.CurrentUser.OpenSubKey(@"Software", true).OpenSubKey(@"CloudSchool", true);
                                            rk.SetValue("Port", comport);
                                            rk.Close();
                                            break;
                                        }
                                        else
                                        {
                                            comport = "";
                                            rk = Registry.CurrentUser.OpenSubKey(@"Software", true).OpenSubKey(@"CloudSchool", true);
                                            rk.SetValue("Port", comport);
                                            rk.Close();
                                        }
                                    }
                                    catch
                                    {
                                        comport = "";
                                        rk = Registry.CurrentUser.OpenSubKey(@"Software", true).OpenSubKey(@"CloudSchool", true);
                                        rk.SetValue("Port", comport);
                                        rk.Close();
                                    }
                                }
                            }
                            else if (Left(deviceid.ToString(), 12) == "USB\\VID_2A03" && deviceid.ToString().Contains("&MI_"))
                            {
                                try
                                {
                                    string resArduinoId = "";
                                    // This is the same ParentidPrefix lookup as SComPort's
                                    // VID_2A03 branch. ComPort has no VID_2341 branch, so those
                                    // ports fall through to the last branch here.
                                    string hardwareId = deviceid.ToString().Substring(0, deviceid.ToString().LastIndexOf('&'));
                                    string parentIdPrefix = hardwareId.Substring(hardwareId.LastIndexOf('\\') + 1);
                                    hardwareId = hardwareId.Substring(0, hardwareId.LastIndexOf('\\'));
                                    hardwareId = hardwareId.Substring(0, hardwareId.LastIndexOf('&'));

                                    using (RegistryKey localMachine64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                                    {
                                        foreach (string instance in localMachine64.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\" + hardwareId, false).GetSubKeyNames())
                                        {
                                            rk = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\" + hardwareId).OpenSubKey(instance);
                                            string resReg = Convert.ToString(rk.GetValue("ParentidPrefix"));
                                            rk.Close();

                                            if (parentIdPrefix.ToLower() == resReg)
                                            {
                                                rk = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\" + hardwareId).OpenSubKey(instance);
                                                string locationInfo = Convert.ToString(rk.GetValue("LocationInformation"));
                                                resArduinoId = locationInfo.Substring(locationInfo.LastIndexOf('.') + 1);
                                                rk.Close();
                                                break;
                                            }
                                        }
                                    }
                                    // If no instance matched, resArduinoId is "". That matches
                                    // when strFirst or strHub is empty.
                                    if (strFirst == resArduinoId || strHub == resArduinoId)
                                    {
                                        string strPort = name.ToString().Substring(name.ToString().LastIndexOf('(') + 1);
                                        comport = strPort.Substring(0, strPort.LastIndexOf(')'));
                                        rk = Registry.CurrentUser.OpenSubKey(@"Software", true).OpenSubKey(@"CloudSchool", true);
                                        rk.SetValue("Port", comport);
                                        rk.Close();
                                        break;
                                    }
                                    else
                                    {
                                        comport = "";
                                        rk = Registry.CurrentUser.OpenSubKey(@"Software", true).OpenSubKey(@"CloudSchool", true);
                                        rk.SetValue("Port", comport);
                                        rk.Close();
                                    }
                                }
                                catch
                                {
                                    comport = "";
                                    rk = Registry.CurrentUser.OpenSubKey(@"Software", true).OpenSubKey(@"CloudSchool", true);
                                    rk.SetValue("Port", comport);
                                    rk.Close();
                                }
                            }
                            else if (Left(deviceid.ToString(), 12) == "USB\\VID_0D28")
                            {
                                try
                                {
                                    string resArduinoId = "";
                                    // This is the same direct key lookup as SComPort's VID_0D28
                                    // branch, including the hardwareId trimming.
                                    string hardwareId = deviceid.ToString().Substring(deviceid.ToString().IndexOf('\\') + 1);
                                    hardwareId = hardwareId.Substring(0, hardwareId.LastIndexOf('\\'));
                                    hardwareId = hardwareId.Substring(0, hardwareId.LastIndexOf('&'));

                                    string instanceId = deviceid.ToString().Substring(deviceid.ToString().IndexOf('\\') + 1);
                                    instanceId = instanceId.Substring(instanceId.IndexOf('\\') + 1);

                                    rk = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\USB\" + hardwareId).OpenSubKey(instanceId);
                                    string locationInfo = Convert.ToString(rk.GetValue("LocationInformation"));
                                    resArduinoId = locationInfo.Substring(locationInfo.LastIndexOf('.') + 1);
                                    rk.Close();

                                    if (strFirst == resArduinoId || strHub == resArduinoId)
                                    {
                                        string strPort = name.ToString().Substring(name.ToString().LastIndexOf('(') + 1);
                                        comport = strPort.Substring(0, strPort.LastIndexOf(')'));
                                        rk = Registry.CurrentUser.OpenSubKey(@"Software", true).OpenSubKey(@"CloudSchool", true);
                                        rk.SetValue("Port", comport);
                                        rk.Close();
                                        break;
                                    }
                                    else
                                    {
                                        comport = "";
                                        rk = Registry.CurrentUser.OpenSubKey(@"Software", true).OpenSubKey(@"CloudSchool", true);
                                        rk.SetValue("Port", comport);
                                        rk.Close();
                                    }
                                }
                                catch
                                {
                                    comport = "";
                                    rk = Registry.CurrentUser.OpenSubKey(@"Software", true).OpenSubKey(@"CloudSchool", true);
                                    rk.SetValue("Port", comport);
                                    rk.Close();
                                }
                            }
                            else
                            {
                                try
                                {
                                    // There is no ?. here, unlike SComPort's last branch. A port
                                    // with no key under Enum\USB throws, lands in the catch and
                                    // writes "". "USB\VID_2341&PID_0043&MI_00\6&1a2b&0&0000" is
                                    // read from Enum\USB\VID_2341&PID_0043&MI_00\6&1a2b&0&0000.
                                    string usb = deviceid.ToString().Substring(deviceid.ToString().IndexOf('\\') + 1);
                                    usb = usb.Substring(0, usb.LastIndexOf('\\'));
                                    string usb2 = deviceid.ToString().Substring(deviceid.ToString().LastIndexOf('\\') + 1);

                                    rk = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\USB\" + usb).OpenSubKey(usb2);
                                    string device_num = Convert.ToString(rk.GetValue("LocationInformation"));
                                    string device_num2 = device_num.Substring(device_num.LastIndexOf('.') + 1);
                                    rk.Close();

                                    if (strFirst == device_num2 || strHub == device_num2)
                                    {
                                        string strPort = name.ToString().Substring(name.ToString().LastIndexOf('(') + 1);
                                        comport = strPort.Substring(0, strPort.LastIndexOf(')'));
                                        rk = Registry.CurrentUser.OpenSubKey(@"Software", true).OpenSubKey(@"CloudSchool", true);
                                        rk.SetValue("Port", comport);
                                        rk.Close();
                                        break;
                                    }
                                    else
                                    {
                                        comport = "";
                                        rk = Registry.CurrentUser.OpenSubKey(@"Software", true).OpenSubKey(@"CloudSchool", true);
                                        rk.SetValue("Port", comport);
                                        rk.Close();
                                    }
                                }
                                catch
                                {
                                    comport = "";
                                    rk = Registry.CurrentUser.OpenSubKey(@"Software", true).OpenSubKey(@"CloudSchool", true);
                                    rk.SetValue("Port", comport);
                                    rk.Close();
                                }
                            }
                        }
                    }
                    else
                    {
                        comport = "없음";
                        rk = Registry.CurrentUser.OpenSubKey(@"Software", true).OpenSubKey(@"CloudSchool", true);
                        rk.SetValue("Port", comport);
                        rk.Close();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the last Length characters, or the whole string when it is shorter.
        /// Right("AB12CDEI", 8) is the whole text, and Right("XYZ", 8) is "XYZ". A null str throws
        /// at .Length, and a negative Length makes Substring throw.
        /// </summary>
        public static string Right(string str, int Length)
        {
            if (str.Length < Length)
            {
                Length = str.Length;
            }

            return str.Substring(str.Length - Length, Length);
        }

        /// <summary>
        /// Returns the first Length characters, clamped in the same way.
        /// Left("USB\VID_2A03&amp;PID_0043", 12) is "USB\VID_2A03", and Left("ACPI", 12) is "ACPI",
        /// so the prefix tests never throw on short IDs.
        /// </summary>
        public static string Left(string str, int Length)
        {
            if (str.Length < Length)
            {
                Length = str.Length;
            }

            return str.Substring(0, Length);
        }
    }
}
