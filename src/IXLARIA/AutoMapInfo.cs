/*
 * Configures a multi-seat cloud terminal server in one pass, driven from a borderless dialog whose
 * mapping button calls Auto_set. Auto_set checks by WMI that terminals and a known USB hub are
 * present, then reinstalls the display driver through cmd.exe, rewrites the per-display clone
 * values, maps each detected station to a seat and a driver node, writes fixed multi-seat settings
 * through reg.exe, and restarts the machine. The steps must run in this order, because each stage
 * reads registry values that the one before it created. Status text in LBL_AUTOMAP_TITLE is the
 * only progress shown; progressBar1 is never updated here.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Diagnostics;
using System.ServiceProcess;

using System.IO;
using System.Management;

namespace IXLARIA
{
    public partial class AutoMapInfo : Form
    {
        /// <summary>
        /// Set to true only in Button1_Click, just before the mapping run starts.
        /// </summary>
        public bool autosetupys = false;
        public AutoMapInfo()
        {
            InitializeComponent();
            
        }


        /// <summary>
        /// Runs cmd.exe with the given text as its whole argument line; callers pass "/c ..." so
        /// cmd exits once the command ends.
        /// </summary>
        private async Task RunCommandAsync(string command)
        {
            // 명령어 실행
            Process process = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = "cmd.exe",
                    Arguments = command,
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                }
            };
            // WaitForExit runs on a pool thread, so the form keeps painting while the command
            // runs. The output is read and dropped, else a command that prints more than the pipe
            // holds would block and never exit.
            process.Start();
            process.BeginOutputReadLine();

             //명령어가 완료될 때까지 비동기적으로 기다림
             await Task.Run(() => process.WaitForExit());
            // Released only after the process has exited, so the exit wait above has finished with
            // it.
            process.Dispose();
        }

        /// <summary>
        /// Runs the command through reg.exe without cmd: for "/c reg add X /v Y" the "/c " is
        /// removed, the rest split at the first space, and parts[1] ("add X /v Y") becomes
        /// reg.exe's arguments.
        /// </summary>
        private async Task RunRegCommandAsync(string command)
        {
            string baseCommand = command.Replace("/c ", "");
            string[] parts = baseCommand.Split(new char[] { ' ' }, 2); // 가장 처음 나오는 공백으로 분할

            // 명령어 실행
            Process process = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = "reg.exe",
                    Arguments = parts[1],
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                }
            };
            process.Start();
            // 명령어가 완료될 때까지 비동기적으로 기다림
            await Task.Run(() => process.WaitForExit());
        }

        /// <summary>
        /// Used between status texts so each message stays on the label for the given time without
        /// freezing the form.
        /// </summary>
        private async Task Delay(int milliseconds)
        {
            await Task.Delay(milliseconds);
        }

        /// <summary>
        /// Runs the whole setup on the UI thread, handing control back at each await; the early
        /// exits close the form before any change is made, and a completed run ends in a forced
        /// restart.
        /// </summary>
        public async void Auto_set()
        {
            //USB 장치 개수 확인
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * From Win32_PnPEntity WHERE Name LIKE '%STATION%'");
            // The WMI LIKE pattern matches any plug-and-play entity whose name contains STATION,
            // so the count is the number of connected terminals.
            var searchres = searcher.Get();
            int deviceCount = searchres.Count;
            if (deviceCount == 0)
            {
                // No terminal found: the form closes before any setting is touched.
                MessageBox.Show("클라우드 단말기를 찾을 수 없습니다.\n단말기 연결상태 확인 후 다시 시도해 주세요.", "장치 검색 오류");
                Close();
                return;
            }
            // Anything but Yes closes the form with nothing changed.
            if (MessageBox.Show($"서버에 {deviceCount}개의 단말기가 연결돼 있습니다. 맵핑을 계속 진행하시겠습니까?", "확인", MessageBoxButtons.YesNo) != DialogResult.Yes)
            {
                Close();
                return;
            }

            string getVid;
            string getPid;

            // The two hub VID/PID pairs are tried in this order and the first one found wins; the
            // chosen pair is needed later to locate each station bridge key under Enum\USB.
            if (FindUSBDevice("0424", "2517"))
            {
                getVid = "0424";
                getPid = "2517";
            }
            else if (FindUSBDevice("1A40", "0201"))
            {
                getVid = "1A40";
                getPid = "0201";
            }
            else
            {
                MessageBox.Show("클라우드 단말기를 찾을 수 없습니다.\n단말기 연결상태 확인 후 다시 시도해 주세요.", "장치 인식 오류");
                Close();
                return;
            }

            RegistryKey reg;
            //
            // 1 
            string[] files = System.IO.Directory.GetFiles(Application.StartupPath + "\\temp", "*.txt");
            // Every .txt file in the temp folder under the startup path is deleted before setup
            // starts.
            foreach (string file in files)
            {
                // 파일 무조건 지움
                File.Delete(file);
            }

            // Both buttons stay disabled for the rest of the run; nothing in this class turns them
            // back on.
            BTN_CANCEL.Enabled = false;
            button1.Enabled = false;
            LBL_AUTOMAP_TITLE.Text = "1단계 설정중입니다";
            // cmd's for /f feeds each line printed by the recursive query into reg add, which sets
            // IdleInWorkingState to DWORD 0 with /f so no prompt stops it.
            await RunCommandAsync("/c for /f \"delims=\" %A in ('reg query HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Enum /s /v IdleInWorkingState') do reg add \"%A\" /v IdleInWorkingState /t REG_DWORD /d 0 /f");

            // 기존 설치된 OSB 앱 삭제
            await RunCommandAsync("/c wmic product where name=\"OSBASE iDisplay for Windows 10\" call uninstall");
            // Passing false means no exception if the key is already gone; the call runs on a pool
            // thread so the form stays responsive.
            await Task.Run(() => Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\OSBASE", false));
            await Task.Run(() => Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\OSBASE", false));

            // The install runs only after the uninstall above has been awaited, so the old copy is
            // gone first. cmd hands a package to its association and returns at once; start /wait
            // waits for the install.
            string filePath = @"C:\Program Files (x86)\cloud_school_student\Drivers\V3\iDisplaySetupX64.msi";
            //클라우드 드라이버 설치 
            await RunCommandAsync("/c start \"\" /wait \"" + filePath + "\" /q");
            LBL_AUTOMAP_TITLE.Text = "1단계가 완료되었습니다";
            await Delay(1000);
            LBL_AUTOMAP_TITLE.Text = "2단계 설정중입니다.";
            await Delay(1000);

            //1. 단말기 디스플레이 개수 레지스트리에서 확인
            //단말기 디스플레이 가져옴
            reg = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Enum\SWD\OsBase\DirectDisplayDevice_Instance\Device Parameters");
            // VideoID names the adapter key under Control\Video that every clone and source value
            // below is written to.
            string videoId = Convert.ToString(reg.GetValue("VideoID"));
            reg.Close();
            int nDisplay = 0;
            // The 64-bit view is opened explicitly so a 32-bit process still reads the 64-bit
            // DeviceMap; each subkey counts as one display, and a missing key leaves nDisplay at
            // 0.
            using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                reg = key.OpenSubKey(@"SOFTWARE\OSBASE\iDisplay\DeviceMap", false);
                if (reg != null)
                {
                    foreach (var value in reg.GetSubKeyNames())
                    {
                        nDisplay++;
                    }
                    reg.Close();
                }
            }
            //2. 전체 모니터 클론 값 초기화
            for (int i = 0; i <= 10; i++)
            {
                //클론스크린 기본 초기화작업
                reg = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Control\Video\" + videoId + @"\0000");
                // The value is read with the default "off", so it is deleted only when it exists;
                // this clears indices 0000 through 0010.
                string tp = reg.GetValue(i.ToString("D4") + "_mtxk_terminal", "off").ToString();
                reg.Close();
                if (tp != "off")
                {
                    reg = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Control\Video\" + videoId + @"\0000");
                    reg.DeleteValue(i.ToString("D4") + "_mtxk_terminal");
                    reg.Close();
                }
            }

            LBL_AUTOMAP_TITLE.Text = "2단계 설정을 마무리 중입니다.";
            await Delay(1000);

            //3. 인식 디스플레이만큼 전체 한줄값 설정
            int j = 1;
            for (int i = 0; i < nDisplay; i++)
            {
                /*
                 * 단말 디스플레이 값 레지스트리 입력
                 * 전체 모니터 클론 값 설정
                 * 나머지 클론 값 : 비활성(-1)
                 */
                reg = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Control\Video\" + videoId + @"\0000");
                // Display i gets clone value i+1, so with 3 displays 0000, 0001 and 0002 hold 1, 2
                // and 3.
                reg.SetValue(i.ToString("D4") + "_mtxk_terminal", j, RegistryValueKind.DWord);
                reg.Close();
                j++;
            }
            // Fills the indices above the displays with -1 from 0015 downward; with nDisplay 3, i
            // runs 1..13 and minusValue 15..3, so 0003 through 0015 are disabled.
            for (int i = 1; i <= 16 - nDisplay; i++)
            {
                int minusValue = 16 - i;
                // Both branches build a four-digit index: 12 gives "00"+"12" = "0012", 7 gives
                // "000"+"7" = "0007".
                if (minusValue > 9)
                {
                    reg = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Control\Video\" + videoId + @"\0000");
                    reg.SetValue("00" + minusValue.ToString() + "_mtxk_terminal", -1, RegistryValueKind.DWord);
                }
                else
                {
                    reg = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Control\Video\" + videoId + @"\0000");
                    reg.SetValue("000" + minusValue.ToString() + "_mtxk_terminal", -1, RegistryValueKind.DWord);
                }
                reg.Close();
            }
            LBL_AUTOMAP_TITLE.Text = "2단계 설정을 마쳤습니다.";
            await Delay(1000);
            LBL_AUTOMAP_TITLE.Text = "3단계 설정중입니다.";
            await Delay(1000);

            //4. 단말기 디스플레이 값 레지스트리 읽어옴
            RegistryKey reg1 = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\SWD\OsBase\DirectDisplayDevice_Instance\Device Parameters");
            //단말기 디스플레이 가져옴
            videoId = Convert.ToString(reg1.GetValue("VideoID"));
            reg1.Close();

            // Restarted at 0 so it now serves as the running station index in the mapping loop.
            nDisplay = 0;

            using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                using (RegistryKey registryKey = key.OpenSubKey(@"SOFTWARE\IBIK\MultiSeat\multiseatctx", true))
                {
                    // Written through the 64-bit view before the stations are mapped.
                    registryKey.SetValue("startstations", 4095, RegistryValueKind.DWord);
                }
            }
            // 현재 시스템에 연결된 USB 장치 목록 가져오기
            ManagementObjectSearcher searcher1 = new ManagementObjectSearcher("Select * From Win32_PnPEntity WHERE name LIKE '%STATION%'");
            if (searcher1 != null)
            {
                /*
                 * 맵핑 프로세스 &단말기 VID PID 값 가져옴
                 */
                foreach (ManagementObject obj in searcher1.Get().Cast<ManagementObject>())
                {
                    // DeviceID is a backslash path; the instance id is its last segment, e.g.
                    // "USB\X\ABC" gives "ABC".
                    object devicePath = obj.GetPropertyValue("DeviceID");
                    string instanceId = devicePath.ToString().Substring(devicePath.ToString().LastIndexOf('\\') + 1);

                    // Reads the dongle's LocationInformation under the fixed 3080:2002 key; this
                    // port string is stored later as ComPorHub for the seat.
                    RegistryKey usbDongle = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Enum\USB\VID_3080&PID_2002").CreateSubKey(instanceId);
                    string usbPort = Convert.ToString(usbDongle.GetValue("LocationInformation"));
                    usbDongle.Close();

                    RegistryKey adapter = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\OSBASE\iDisplay").CreateSubKey("DeviceMap");
                    Convert.ToString(adapter.GetValue("USBVID_3080PID_2002" + instanceId));
                    adapter.Close();
                    /*
                     * USB Hub Search 맵핑 프로세스 실행 -> 실행 파일 내 USB 파라미터는 "" 항목으로 묶어 입력해야 함
                     */
                    string args = "\"USB\\VID_3080&PID_2002\\" + instanceId + "\"  \".*" + getPid + ".*\"";
                    // The helper receives the quoted dongle device path and a ".*pid.*" pattern
                    // built from the hub PID chosen above.
                    Process USBHubProcess = new Process
                    {
                        StartInfo =
                    {
                        FileName = Path.Combine(Application.StartupPath, "Device_Search.exe"),
                        /* 프로세스 실행 파일 실행 시 전달할 파라미터
                         * VID_3080&PID_2002   = 연결된 단말기 중 무조건 3080:2002 관리자 동글 선택
                         */
                        Arguments = args,
                        UseShellExecute = false
                    }
                    };

                    // This wait is synchronous, so the loop does not go on until the helper has
                    // written its result.
                    USBHubProcess.Start();
                    USBHubProcess.WaitForExit();

                    // The helper's result is read back from HKCU CloudHub\Hub_Number; only its
                    // last path segment is kept as the station bridge instance id.
                    reg = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\CloudHub");
                    string stationBridge = Convert.ToString(reg.GetValue("Hub_Number"));
                    reg.Close();
                    stationBridge = stationBridge.Substring(stationBridge.LastIndexOf('\\') + 1);

                    RegistryKey stationBridgeReg = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\USB\VID_" + getVid + "&PID_" + getPid + "\\" + stationBridge);
                    // Driver holds a class key and an instance folder, e.g. "K\0003" gives
                    // driverPath "K" and driverPathFolder "0003", which are rejoined under
                    // Control\Class below.
                    string driverCode = Convert.ToString(stationBridgeReg.GetValue("Driver"));
                    string driverPath = driverCode.Substring(0, driverCode.LastIndexOf('\\'));
                    string driverPathFolder = driverCode.Substring(driverCode.LastIndexOf('\\') + 1);
                    stationBridgeReg.Close();
                    // 5. 맵핑 프로세스 이용하여 USB 포트 값 확인 및 값 설정
                    int display = nDisplay + 1;
                    // For station index 0 the names are "00000100_mtxk_source" and
                    // "0000_mtxk_flags"; the source value is the index itself and flags is 1.
                    string strKeyName1 = string.Format("000001{0:D2}_mtxk_source", nDisplay);
                    string strKeyName2 = string.Format("{0:D4}_mtxk_flags", nDisplay);
                    // One bit per station, shifted by one: index 0 gives 2, index 1 gives 4, index
                    // 2 gives 8.
                    int nodebit = (int)Math.Pow(2, nDisplay + 1);
                    // Seat keys are one-based and two digits: index 0 maps to seat "01".
                    string seat = display.ToString("D2");

                    /*4. 전체 모니터 Clone 설정*/
                    RegistryKey reg3 = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Control\Video\"
                                + videoId + @"\0000");
                    reg3.SetValue(strKeyName1, nDisplay, RegistryValueKind.DWord);
                    reg3.SetValue(strKeyName2, 1, RegistryValueKind.DWord);

                    //5. 단말기에 해당하는 NODE BIT 추가
                    reg3.Close();
                    RegistryKey reg4 = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Control\Class\"
                                + driverPath + @"\" + driverPathFolder);
                    // The node bit is written on the driver instance of the station bridge found
                    // for this station.
                    reg4.SetValue("mtxk_nodebits", nodebit, RegistryValueKind.DWord);
                    reg4.Close();

                    // 6. 단말기 맵핑 정보 적용 USB PORT / DRIVER PORT
                    RegistryKey reg5 = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\IBIK\MultiSeat\" + seat);
                    // Links the seat to its station bridge instance and to the dongle port read
                    // above.
                    reg5.SetValue("MotherHub", stationBridge);
                    reg5.SetValue("ComPorHub", usbPort);
                    reg5.Close();
                    // Advancing here gives the next station the next source index, node bit and
                    // seat.
                    nDisplay++;
                }

                //사용자 이름 입력
                for (int i = 1; i <= 11; i++)
                {
                    // Seats 01 through 11 get DefaultUserName "901" through "911"; /reg:64 forces
                    // reg.exe to write the 64-bit view.
                    string seat = i.ToString("D2");
                    string pcId = "9" + seat;
                    string commandtg = "/c reg add \"HKEY_LOCAL_MACHINE\\SOFTWARE\\IBIK\\MultiSeat\\" + seat + "\" /v DefaultUserName /t REG_SZ /d " + pcId + " /f /reg:64";
                    await RunCommandAsync(commandtg);
                }

                string[] commandsList = {
                    "/c reg add \"HKEY_LOCAL_MACHINE\\SOFTWARE\\IBIK\\MultiSeat\\volatile\" /v audProgress /t REG_DWORD /d 32768 /f /reg:64",
                    "/c reg add \"HKEY_LOCAL_MACHINE\\SOFTWARE\\IBIK\\MultiSeat\\volatile\" /v canRunBits /t REG_DWORD /d 268304414 /f /reg:64",
                    "/c reg add \"HKEY_LOCAL_MACHINE\\SOFTWARE\\IBIK\\MultiSeat\\volatile\" /v guiAutoProgress /t REG_DWORD /d 268369923 /f /reg:64",
                    "/c reg add \"HKEY_LOCAL_MACHINE\\SOFTWARE\\IBIK\\MultiSeat\\volatile\" /v svcAutoSession /t REG_DWORD /d 1 /f /reg:64",
                    "/c reg add \"HKEY_LOCAL_MACHINE\\SOFTWARE\\IBIK\\MultiSeat\\volatile\" /v svcAutoStarted /t REG_DWORD /d 2 /f /reg:64",

                    "/c reg add \"HKEY_LOCAL_MACHINE\\SOFTWARE\\IBIK\\MultiSeat\" /v AutoStartMode /t REG_DWORD /d 1 /f /reg:64",
                    "/c reg add \"HKEY_LOCAL_MACHINE\\SOFTWARE\\IBIK\\MultiSeat\" /v ForceAutoLogon /t REG_DWORD /d 4294967295 /f /reg:64",

                    "/c reg add \"HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\MUTENX_SERVICE\" /v conMonNtfy /t REG_DWORD /d 2 /f /reg:64",
                    "/c reg add \"HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\MUTENX_SERVICE\" /v chkLevel /t REG_DWORD /d 100 /f /reg:64",

                    "/c reg add \"HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\MUTESV_SERVICE\" /v ignoreLastShutdown /t REG_DWORD /d 1 /f /reg:64",
                    "/c reg add \"HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\MUTESV_SERVICE\" /v TransitionDueTime /t REG_DWORD /d 0 /f /reg:64",

                    // usb kill setting
                    "/c reg add \"HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\USB\" /v DisableSelectiveSuspend /t REG_DWORD /d 1 /f /reg:64",

                    // star recovery fix
                     "/c reg add \"HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\MUTENX_SERVICE\" /v propFilters /t REG_DWORD /d 1 /f /reg:64",
                     "/c reg add \"HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\MUTENX_SERVICE\" /v Start /t REG_DWORD /d 1 /f /reg:64",
                     "/c reg add \"HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\MUTESV_SERVICE\" /v Start /t REG_DWORD /d 2 /f /reg:64",
                     "/c reg add \"HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Enum\\ROOT\\MUTENX_DEVICE\\0000\" /v ConfigFlags /t REG_DWORD /d 0 /f /reg:64",
                     "/c reg add \"HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Enum\\ROOT\\MUTENX_DEVICE\\0000\" /v Service /t REG_SZ /d MUTENX_SERVICE /f /reg:64",
                     "/c reg add \"HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\MUTESV_SERVICE\\link\" /v AutoStartMode /t REG_DWORD /d 0 /f /reg:64",
                     "/c reg add \"HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\MUTESV_SERVICE\\link\\volatile\" /v svcAutoStarted /t REG_DWORD /d 0 /f /reg:64"
                };

                // Each command runs in list order and is awaited before the next one starts.
                foreach (string command in commandsList)
                {
                    await RunRegCommandAsync(command);
                }
            }

            // Shown just before the restart starts; there is no way to cancel from this form.
            LBL_AUTOMAP_TITLE.Text = "모든설정이 완료되었습니다.\n시스템을 재부팅합니다.";

            // Restarts the machine after 3 seconds and, with -f, closes running applications
            // without asking.
            Process.Start(new ProcessStartInfo
            {
                FileName = "shutdown.exe",
                Arguments = "-r -f -t 3",
                CreateNoWindow = true,
                UseShellExecute = false
            });
        }

        private void AutoMapInfo_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Auto_set is not awaited; it returns at its first await and the rest of the run continues
        /// on the UI thread.
        /// </summary>
        private void Button1_Click(object sender, EventArgs e)
        {
            autosetupys = true;
            Auto_set();
        }

        private void BTN_CANCEL_Click(object sender, EventArgs e)
        {
            // Available only before a run starts, since the run disables this button.
            Close();
        }

        /// <summary>
        /// Checks WMI's USB hub list; returns true at the first hub whose DeviceID contains
        /// "VID_vid&amp;PID_pid" with the case given, false if none does.
        /// </summary>
        public static bool FindUSBDevice(string vid, string pid)
        {
            // Get a list of all USB hubs
            var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_USBHub");
            var usbDevices = searcher.Get().Cast<ManagementObject>();
            foreach (var usbDevice in usbDevices)
            {
                // Check if the device ID contains the desired VID and PID
                if (((string)usbDevice["DeviceID"]).Contains("VID_" + vid + "&PID_" + pid))
                    return true;
            }
            return false;
        }
    }
}
