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
    /// Auto-mapping from the main window's 자동매핑 button, with the stand-ins of cmd.exe, reg.exe,
    /// Device_Search.exe, shutdown.exe and the display driver.
    /// </summary>
    public class AutoMapTests
    {
        private const string Done = "모든설정이 완료되었습니다.\n시스템을 재부팅합니다.";

        public AutoMapTests()
        {
            Reset();
            Seed(Registry.LocalMachine, Seats + "multiseatctx", "startstations", "0");
        }

        /// <summary>
        /// Terminal n on its own hub n, as Windows lists them under Enum.
        /// </summary>
        private static void Terminal(int n, string hubClass = "USB")
        {
            string hub = @"USB\VID_0424&PID_2517\7&2A6B1F" + n.ToString("D2") + "&0&1";
            Seed(Registry.LocalMachine, Devices + hub, "DeviceDesc", "Generic USB Hub", "Class", hubClass, "Driver", @"{36FC9E60-C465-11CF-8056-444553540000}\" + (n + 4).ToString("D4"));
            Seed(Registry.LocalMachine, Devices + @"USB\VID_3080&PID_2002\STATION" + n.ToString("D2"), "FriendlyName", "Cloud STATION " + n, "LocationInformation", "Hub_#" + (n + 2).ToString("D4"), "Parent", hub);
        }

        private static object Slot(string videoKey, string name)
        {
            return Read(Registry.LocalMachine, videoKey, name);
        }

        /// <summary>
        /// Eleven terminals, so that slot 0010 is written too.
        /// </summary>
        [Fact]
        public void MappingGivesEachTerminalASeat()
        {
            for (int n = 1; n <= 11; n++)
                Terminal(n);
            WithMainForm(async main =>
            {
                Click(main, "자동매핑");
                Form mapping = await OpenForm("AutoMapInfo");
                Click(mapping, "매핑하기");
                await Answer("Yes");
                Label title = Find<Label>(mapping, "LBL_AUTOMAP_TITLE");
                await Until(() => title.Text == Done ? title : null, 90);
            });

            string videoId = (string)Read(Registry.LocalMachine, Devices + @"SWD\OsBase\DirectDisplayDevice_Instance\Device Parameters", "VideoID");
            string video = @"SYSTEM\CurrentControlSet\Control\Video\" + videoId + @"\0000";
            int[] slots = Enumerable.Range(0, 16).Select(i => (int)Slot(video, i.ToString("D4") + "_mtxk_terminal")).ToArray();
            Assert.Equal(Enumerable.Range(1, 11).Concat(Enumerable.Repeat(-1, 5)), slots);
            Assert.Equal(new object[] { 0, 1, 1, 1 }, new[] { Slot(video, "00000100_mtxk_source"), Slot(video, "00000101_mtxk_source"), Slot(video, "0000_mtxk_flags"), Slot(video, "0001_mtxk_flags") });
            string hubDrivers = @"SYSTEM\CurrentControlSet\Control\Class\{36FC9E60-C465-11CF-8056-444553540000}\";
            Assert.Equal(2, Read(Registry.LocalMachine, hubDrivers + "0005", "mtxk_nodebits"));
            Assert.Equal(4, Read(Registry.LocalMachine, hubDrivers + "0006", "mtxk_nodebits"));
            Assert.Equal("7&2A6B1F02&0&1", Read(Registry.LocalMachine, Seats + "02", "MotherHub"));
            Assert.Equal("Hub_#0004", Read(Registry.LocalMachine, Seats + "02", "ComPorHub"));
            Assert.Equal(4095, Read(Registry.LocalMachine, Seats + "multiseatctx", "startstations"));
            Assert.Equal(Enumerable.Range(901, 11).Select(n => n.ToString()), Enumerable.Range(1, 11).Select(i => Read(Registry.LocalMachine, Seats + i.ToString("D2"), "DefaultUserName")));
            Assert.Equal(-1, Read(Registry.LocalMachine, @"SOFTWARE\IBIK\MultiSeat", "ForceAutoLogon"));
            Assert.Equal(0, Read(Registry.LocalMachine, @"SYSTEM\CurrentControlSet\Services\MUTESV_SERVICE\link\volatile", "svcAutoStarted"));
        }

        [Theory]
        [InlineData(0, "USB", null, "장치 검색 오류")]
        [InlineData(1, "USB", "No", null)]
        [InlineData(1, "Display", "Yes", "장치 인식 오류")]
        public void MappingStopsBeforeChangingAnything(int terminals, string hubClass, string answer, string error)
        {
            if (terminals == 1)
                Terminal(1, hubClass);
            WithMainForm(async main =>
            {
                Click(main, "자동매핑");
                Form mapping = await OpenForm("AutoMapInfo");
                Click(mapping, "매핑하기");
                if (answer != null)
                    Assert.Equal("확인", await Answer(answer));
                if (error != null)
                    Assert.Equal(error, await Answer("OK"));
                await Until(() => IsOpen("AutoMapInfo") ? null : "closed");
            });

            Assert.Null(Registry.LocalMachine.OpenSubKey(Seats + "01"));
            Assert.Null(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\OSBASE"));
            Assert.Equal("0", Read(Registry.LocalMachine, Seats + "multiseatctx", "startstations"));
        }
    }
}
