/*
 * Checks the main window's serial port jobs and the mapping's hub search against a seeded
 * registry. Each test starts from Reset, writes device keys under the Enum path and seat keys
 * under the MultiSeat path, then clicks a main window button or calls the search directly. It then
 * checks the label text, the registry values the job wrote or the static port field.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using static IXLARIA.Tests.Machine;

namespace IXLARIA.Tests
{
    /// <summary>
    /// The serial port jobs of the main window, on devices the WMI stand-in finds in the
    /// registry, and the hub search of the mapping.
    /// </summary>
    public class ComPortTests
    {
        /// <summary>
        /// Lowercased so that the seat which SeatsWithUserAt marks as the user's holds exactly this
        /// name.
        /// </summary>
        private static readonly string User = Environment.UserName.ToLower();

        public ComPortTests()
        {
            // xUnit builds a new instance for each test, so this clears registry keys and static
            // state that an earlier test left behind.
            Reset();
        }

        private static void Device(string deviceId, string name, string location = null)
        {
            Seed(Registry.LocalMachine, Devices + deviceId, "FriendlyName", name);
            // With no location, the device key gets no LocationInformation value, so the hub has
            // to come from a related USB key, as in the first test.
            if (location != null)
                Seed(Registry.LocalMachine, Devices + deviceId, "LocationInformation", location);
        }

        /// <summary>
        /// Seats 01 to 10, as the mapping leaves them, with the user at the given seat.
        /// </summary>
        private static void SeatsWithUserAt(string userSeat)
        {
            // Seat names are two digits; every other seat gets "9" plus its number (seat 04 gets
            // "904"), so only one seat holds the user's name.
            for (int i = 1; i <= 10; i++)
                Seed(Registry.LocalMachine, Seats + i.ToString("D2"), "DefaultUserName", i.ToString("D2") == userSeat ? User : "9" + i.ToString("D2"));
        }

        /// <summary>
        /// Clicks the main window's button and gives what its label then shows.
        /// </summary>
        private static string RunFromMainForm(string button)
        {
            string shown = null;
            WithMainForm(main =>
            {
                // PerformClick is called directly rather than through Click, so the job runs
                // inside the test callback before the label is read.
                Button(main, button).PerformClick();
                shown = Find<Label>(main, "LBL_PORT").Text;
                return Task.CompletedTask;
            });
            // WithMainForm returns only after the windows close, so shown has been set by this
            // point.
            return shown;
        }

        [Fact]
        public void RecordPortsMatchesEachDeviceKindToItsSeat()
        {
            // Mono's registry keeps value names case-sensitive: these are spelled as the code reads them.
            Device(@"FTDIBUS\VID_0403+PID_6015+A9J3K1QIA\0000", "USB Serial Port (COM3)");
            // The location sits on the USB key whose serial is the FTDIBUS serial minus its last
            // character, A9J3K1QIA becoming A9J3K1QI.
            Seed(Registry.LocalMachine, Devices + @"USB\VID_0403&PID_6015\A9J3K1QI", "LocationInformation", "Port_#0001.Hub_#0011");
            Device(@"USB\VID_2A03&PID_0043&MI_00\6&1A2B&0&0000", "Arduino Uno (COM4)");
            // The parent is tied to the interface only through ParentidPrefix, which is lowercase
            // while the interface id is uppercase.
            Seed(Registry.LocalMachine, Devices + @"USB\VID_2A03&PID_0043\7543", "ParentidPrefix", "6&1a2b&0", "LocationInformation", "Port_#0002.Hub_#0012");
            Device(@"USB\VID_2341&PID_0043&MI_00\6&3C4D&0&0000", "Arduino Mega (COM5)");
            Seed(Registry.LocalMachine, Devices + @"USB\VID_2341&PID_0043\8521", "ParentidPrefix", "6&3c4d&0", "LocationInformation", "Port_#0003.Hub_#0013");
            Device(@"USB\VID_0D28&PID_0204&MI_01\8&1F2E&0&0001", "mbed Serial Port (COM6)");
            // The parent key uses the interface's own instance id.
            Seed(Registry.LocalMachine, Devices + @"USB\VID_0D28&PID_0204\8&1F2E&0&0001", "LocationInformation", "Port_#0004.Hub_#0014");
            // This device carries its location on its own key.
            Device(@"USB\VID_1A86&PID_7523\5&2B1E3A2&0&4", "USB-SERIAL CH340 (COM7)", "Port_#0005.Hub_#0015");
            // An FTDI serial without "I", and a board with no interface part.
            Device(@"FTDIBUS\VID_0403+PID_6001+AH01JZ5XA\0000", "USB Serial Port (COM8)");
            Seed(Registry.LocalMachine, Devices + @"USB\VID_0403&PID_6001\AH01JZ5X", "LocationInformation", "Port_#0001.Hub_#0016");
            Device(@"USB\VID_2341&PID_0001\75830333238351806212", "Arduino Uno (COM9)", "Port_#0002.Hub_#0017");
            // COM1 is left out by the query; COM2 is no USB device and sits on no seat's hub.
            Device(@"ACPI\PNP0501\0", "Communications Port (COM1)");
            Device(@"ACPI\PNP0501\1", "Communications Port (COM2)");
            Seed(Registry.LocalMachine, Seats + "01", "ComPorHub", "Hub_#0011");
            Seed(Registry.LocalMachine, Seats + "02", "ComPorHub", "Hub_#0012");
            // Seat 03 names its hub under MotherHubPort instead of ComPorHub, yet it still expects
            // COM5.
            Seed(Registry.LocalMachine, Seats + "03", "MotherHubPort", "Hub_#0013");
            Seed(Registry.LocalMachine, Seats + "04", "ComPorHub", "Hub_#0014");
            Seed(Registry.LocalMachine, Seats + "05", "ComPorHub", "Hub_#0015");
            // No device sits on hub 0099, so seat 06 is expected to stay null.
            Seed(Registry.LocalMachine, Seats + "06", "ComPorHub", "Hub_#0099");
            Seed(Registry.LocalMachine, Seats + "07", "ComPorHub", "Hub_#0016");
            Seed(Registry.LocalMachine, Seats + "08", "ComPorHub", "Hub_#0017");

            RunFromMainForm("포트 기록");

            string[] recorded = Enumerable.Range(1, 8).Select(i => (string)Read(Registry.LocalMachine, Seats + i.ToString("D2"), "STComport")).ToArray();
            // Seat n expects the port whose hub matches: seat 07 on hub 0016 gives COM8, and seat
            // 08 on hub 0017 gives COM9.
            Assert.Equal(new[] { "COM3", "COM4", "COM5", "COM6", "COM7", null, "COM8", "COM9" }, recorded);
        }

        [Fact]
        public void ApplyPortGivesTheUserTheSeatsRecordedPort()
        {
            SeatsWithUserAt("03");
            // Seat 02 also holds a port, so the result shows that only the user's seat 03 is used.
            Seed(Registry.LocalMachine, Seats + "02", "STComport", "COM4");
            Seed(Registry.LocalMachine, Seats + "03", "STComport", "COM9");

            Assert.Equal("포트: COM9", RunFromMainForm("포트 적용"));
            Assert.Equal("COM9", Read(Registry.CurrentUser, @"Software\CloudSchool", "Port"));
            // Reset sets these values to AM and PM, so COM9 here shows the job overwrote them.
            Assert.Equal("COM9", Read(Registry.CurrentUser, @"Control Panel\International", "s1159"));
            Assert.Equal("COM9", Read(Registry.CurrentUser, @"Control Panel\International", "s2359"));
        }

        [Theory]
        [InlineData("Hub_#0015", "COM7")]
        [InlineData("Hub_#0016", "")]
        public void FindPortLooksOnlyAtTheUsersSeat(string userSeatHub, string port)
        {
            Device(@"USB\VID_1A86&PID_7523\5&2B1E3A2&0&4", "USB-SERIAL CH340 (COM7)", "Port_#0005.Hub_#0015");
            SeatsWithUserAt("02");
            // Seat 01 sits on the device's hub but is not the user's seat; with hub 0016 at seat
            // 02 the result is empty.
            Seed(Registry.LocalMachine, Seats + "01", "ComPorHub", "Hub_#0015");
            Seed(Registry.LocalMachine, Seats + "02", "ComPorHub", userSeatHub);

            Assert.Equal("포트: " + port, RunFromMainForm("포트 찾기"));
            Assert.Equal(port, ClientComPort.comport);
        }

        [Fact]
        public void HubIsFoundByItsIdAmongUsbHubsOnly()
        {
            Seed(Registry.LocalMachine, Devices + @"USB\VID_0424&PID_2517\7&2A6B1F01&0&1", "DeviceDesc", "Generic USB Hub", "Class", "USB");
            // This one is described as a hub but its Class is HIDClass, so it is expected not to
            // be found.
            Seed(Registry.LocalMachine, Devices + @"USB\VID_1A40&PID_0201\5&1&0&3", "DeviceDesc", "USB 2.0 Hub", "Class", "HIDClass");

            Assert.True(AutoMapInfo.FindUSBDevice("0424", "2517"));
            Assert.False(AutoMapInfo.FindUSBDevice("1A40", "0201"));
        }
    }
}
