using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Net.Sockets;
using System.Collections.Generic;
using IXLARIA;
using System.IO;

namespace User
{
    public partial class BroadCastReceive : Form
    {
        /// <summary>
        /// Static, so it is shared by every instance. It is set true before closing on a connect in
        /// mode "1" or on the close button, and set false when mode "1" closes the form because no
        /// room is listed.
        /// </summary>
        public static bool closeys = false;
        private string MBOXCAPTION = "클라우드스쿨플랫폼";
        /// <summary>
        /// Static, and each parse overwrites it with the password of the message just read, so
        /// after a pass it holds the last message's password, not the selected room's. List items
        /// keep their own copy in Name.
        /// </summary>
        public static string TXT_PW = "";
        /// <summary>
        /// Read from the registry once in Load. "1" picks the mode with end-request filtering and
        /// the shared flags; anything else, including a missing value that Convert.ToString turns
        /// into "", picks the plain mode.
        /// </summary>
        string clfsType = "";
        public BroadCastReceive()
        {
            InitializeComponent();
        }
        async void BroadCastReceive_Load(object sender, EventArgs e)
        {
            // CreateSubKey opens the key or creates it if absent, so a missing key does not make
            // the read fail.
            RegistryKey regkey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\clfplatform");
            clfsType = Convert.ToString(regkey.GetValue("clfsType"));
            regkey.Close();
            LV_BD.View = View.Details;
            // Exactly one column is added; ResizeColumns later needs at least one column to exist.
            ColumnHeader ch = new ColumnHeader();
            ch.Text = "교실 정보";
            ch.TextAlign = HorizontalAlignment.Center;
            ch.Width = 130;
            LV_BD.Columns.Add(ch);
            this.Text = MBOXCAPTION + " - 관리자 아이피 확인정보";
            LV_BD.Items.Clear();
            // Any exception ends the whole pass silently, so later messages are not listed either.
            // For example, a message with fewer than three '@' makes IndexOf return -1, and
            // Substring(0, -1) then throws.
            try
            {
                if (clfsType == "1")
                {
                    foreach (Tuple<string, DateTime> message in ClientMainForm.receivedMessages)
                    {
                        // Worked example: "A@pw@3학년2반@H" gives messageString "pw@3학년2반@H", TXT_PW
                        // "pw", messageString2 "3학년2반@H", prefix1 "3학년2반" and remoteIP1 "H".
                        // Anything after the third '@' stays part of the address.
                        string messageString = message.Item1.Substring(message.Item1.IndexOf('@') + 1);
                        TXT_PW = messageString.Substring(0, messageString.IndexOf('@'));
                        string messageString2 = messageString.Substring(messageString.IndexOf('@') + 1);

                        string remoteIP1 = messageString2.Substring(messageString2.IndexOf('@') + 1);
                        string prefix1 = messageString2.Substring(0, messageString2.IndexOf('@'));

                        string code1 = "";

                        // This is the text after the first '/' of the label. With no '/', IndexOf
                        // gives -1 and the whole label is kept.
                        try { code1 = prefix1.Substring(prefix1.IndexOf('/') + 1); } catch (Exception ex) { }
                        
                        // Labels containing "학년" are only compared with this client's own class;
                        // they are never added to the list.
                        if (prefix1.IndexOf("학년", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            // Lines at indexes 2 and 3 give grade and class, so "3" and "2" build
                            // "3학년2반". A file with fewer than four lines throws here and ends the
                            // pass through the outer catch.
                            string[] lines1 = TGU.ReadFile(TGU.AppDir("serveraddr.bin")).Split('\n');
                            string classyear = lines1[2].Trim();
                            string classclass = lines1[3].Trim();
                            string classname = classyear + "학년" + classclass + "반";

                            // On a match the sender's address replaces the first line of
                            // serveraddr.bin, and CLASSIMSINAME is cleared instead of set to a
                            // room label.
                            if (prefix1 == classname)
                            {
                                string openFilede = Application.StartupPath + @"\serveraddr.bin";
                                string[] allLinesde = File.ReadAllLines(openFilede);

                                // An empty file is written back empty, because the address is only
                                // stored when a first line exists.
                                if (allLinesde.Length != 0)
                                {
                                    allLinesde[0] = remoteIP1;
                                    CmdLogin.CLASSIMSINAME = "";
                                }
                                ClientMainForm.CHECKTM = DateTime.Now.Ticks;
                                File.WriteAllLines(openFilede, allLinesde);
                                ClientMainForm.openfrmys = false;
                                closeys = true;
                                Close();
                            }
                        }
                        else
                        {
                            ListViewItem listItem = new ListViewItem(prefix1);
                            listItem.Tag = remoteIP1;
                            listItem.Name = TXT_PW;

                            try
                            {
                                // Labels whose text after '/' is "종료요청" are left out of the list.
                                if (code1 != "종료요청")
                                {
                                    LV_BD.Items.Add(listItem);
                                }
                            }
                            catch { LV_BD.Items.Add(listItem); }
                        }
                    }
                    // With nothing listed, because every message was matched, filtered or absent,
                    // mode "1" closes the form with closeys false.
                    if(LV_BD.Items.Count == 0)
                    {
                        closeys = false;
                        Close();
                    }
                }
                else
                {
                    // Plain mode parses the same way but has no end-request filter, does not touch
                    // CHECKTM or the shared flags, and does not close on an empty list.
                    foreach (Tuple<string, DateTime> message in ClientMainForm.receivedMessages)
                    {
                        string messageString = message.Item1.Substring(message.Item1.IndexOf('@') + 1);
                        TXT_PW = messageString.Substring(0, messageString.IndexOf('@'));
                        string messageString2 = messageString.Substring(messageString.IndexOf('@') + 1);

                        string remoteIP1 = messageString2.Substring(messageString2.IndexOf('@') + 1);
                        string prefix1 = messageString2.Substring(0, messageString2.IndexOf('@'));
                        if (prefix1.IndexOf("학년", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            string[] lines1 = TGU.ReadFile(TGU.AppDir("serveraddr.bin")).Split('\n');
                            string classyear = lines1[2].Trim();
                            string classclass = lines1[3].Trim();
                            string classname = classyear + "학년" + classclass + "반";

                            if (prefix1 == classname)
                            {

                                string openFilede = Application.StartupPath + @"\serveraddr.bin";
                                string[] allLinesde = File.ReadAllLines(openFilede);

                                if (allLinesde.Length != 0)
                                {
                                    allLinesde[0] = remoteIP1;
                                    CmdLogin.CLASSIMSINAME = "";
                                }
                                File.WriteAllLines(openFilede, allLinesde);
                                Close();
                            }
                        }
                        else
                        {
                            ListViewItem listItem = new ListViewItem(prefix1);
                            listItem.Tag = remoteIP1;
                            listItem.Name = TXT_PW;
                            LV_BD.Items.Add(listItem);
                        }
                    }
                }
            }
            catch { }
            // Every 5000 ms Timer1_Tick rebuilds the list from receivedMessages, so rooms appear
            // and disappear while the form is open.
            timer1.Interval = 5000;
            timer1.Start();
            // StartPosition is already Manual in the designer, so the bounds set there are kept
            // when the form is shown.
            CallFormOnRightBottom();
            ResizeColumns();
        }

        /// <summary>
        /// Anchors the form to the bottom-right corner of the primary screen's working area, which
        /// excludes the taskbar. The 253x275 size repeats the designer's ClientSize, and the
        /// borderless style makes client size equal window size. Example: a 1920x1040 working area
        /// gives X = 1667 and Y = 765.
        /// </summary>
        private async void CallFormOnRightBottom()
        {
            int FormWidth = 253; // 새로운 이동 Form의 가로 크기
            int FormHeight = 275; // 새로운 이동 Form의 세로 크기
            int ScreenWidth = Screen.PrimaryScreen.WorkingArea.Width; // 화면의 가로 크기
            int ScreenHeight = Screen.PrimaryScreen.WorkingArea.Height; // 화면의 세로 크기
            int locationX = ScreenWidth - FormWidth; // 이동 Form의 X축 시작점
            int locationY = ScreenHeight - FormHeight; // 이동 Form의 Y축 시작점

            this.SetBounds(locationX, locationY, FormWidth, FormHeight);
            this.StartPosition = FormStartPosition.Manual;
            this.Show();
        }

        private void Button2_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Closes the form found in Application.OpenForms under the name "broadCastReceive",
        /// reading clfsType from the registry itself rather than from the field. Mode "1" checks
        /// that the form exists and clears the shared flags first. The other mode calls Close
        /// directly, and the catch absorbs the NullReferenceException when no such form is open.
        /// </summary>
        private void Formopen_close()
        {
            RegistryKey regkey = Registry.CurrentUser.CreateSubKey("SOFTWARE").CreateSubKey("clfplatform");
            string clfsType = Convert.ToString(regkey.GetValue("clfsType"));

            if (clfsType == "1")
            {
                try
                {
                    if (Application.OpenForms["broadCastReceive"] != null)
                    {
                        ClientMainForm.openfrmys = false;
                        closeys = true;
                        Application.OpenForms["broadCastReceive"].Close();

                    }
                }
                catch { }
            }
            else
            {
                try
                {
                    Application.OpenForms["broadCastReceive"].Close();
                }
                catch { }
            }
        }

        private async void Timer1_Tick(object sender, EventArgs e)
        {
            // The list is cleared and refilled from scratch on every tick, so any selection the
            // user made is lost every 5 seconds. Parsing, matching and filtering repeat Load step
            // for step.
            LV_BD.Items.Clear();
            if (clfsType == "1")
            {
                try
                {
                    foreach (Tuple<string, DateTime> message in ClientMainForm.receivedMessages)
                    {
                        string messageString = message.Item1.Substring(message.Item1.IndexOf('@') + 1);
                        TXT_PW = messageString.Substring(0, messageString.IndexOf('@'));
                        string messageString2 = messageString.Substring(messageString.IndexOf('@') + 1);

                        string remoteIP = messageString2.Substring(messageString2.IndexOf('@') + 1);
                        string prefix = messageString2.Substring(0, messageString2.IndexOf('@'));

                        string code = "";

                        try { code = prefix.Substring(prefix.IndexOf('/') +1); } catch (Exception ex) { }

                        // An own-class label that arrives after the form opened still connects and
                        // closes the form automatically from here.
                        if (prefix.IndexOf("학년", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            string[] lines = TGU.ReadFile(TGU.AppDir("serveraddr.bin")).Split('\n');
                            string classyear = lines[2].Trim();
                            string classclass = lines[3].Trim();
                            string classname = classyear + "학년" + classclass + "반";

                            if (prefix == classname)
                            {

                                string openFilede = Application.StartupPath + @"\serveraddr.bin";
                                string[] allLinesde = File.ReadAllLines(openFilede);

                                if (allLinesde.Length != 0)
                                {
                                    allLinesde[0] = remoteIP;
                                    CmdLogin.CLASSIMSINAME = "";
                                }
                                ClientMainForm.CHECKTM = DateTime.Now.Ticks;
                                File.WriteAllLines(openFilede, allLinesde);
                                ClientMainForm.openfrmys = false;
                                closeys = true;
                                Close();
                            }
                        }
                        else
                        {
                            ListViewItem listItem = new ListViewItem(prefix);
                            listItem.Tag = remoteIP;
                            listItem.Name = TXT_PW;

                            try
                            {
                                if (code != "종료요청")
                                {
                                    LV_BD.Items.Add(listItem);
                                }
                            }
                            catch { LV_BD.Items.Add(listItem); }                            
                        }
                    }
                    // In mode "1" the form closes as soon as a tick finds nothing to list, for
                    // example once every remaining label ends in "/종료요청".
                    if (LV_BD.Items.Count == 0)
                    {
                        closeys = false;
                        Close();
                    }
                }
                catch { }
            }
            else
            {
                try
                {
                    // Plain mode has no filter and never closes on an empty list.
                    foreach (Tuple<string, DateTime> message in ClientMainForm.receivedMessages)
                    {
                        string messageString = message.Item1.Substring(message.Item1.IndexOf('@') + 1);
                        TXT_PW = messageString.Substring(0, messageString.IndexOf('@'));
                        string messageString2 = messageString.Substring(messageString.IndexOf('@') + 1);

                        string remoteIP = messageString2.Substring(messageString2.IndexOf('@') + 1);
                        string prefix = messageString2.Substring(0, messageString2.IndexOf('@'));
                        if (prefix.IndexOf("학년", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            string[] lines = TGU.ReadFile(TGU.AppDir("serveraddr.bin")).Split('\n');
                            string classyear = lines[2].Trim();
                            string classclass = lines[3].Trim();
                            string classname = classyear + "학년" + classclass + "반";
                            
                            if (prefix == classname)
                            {
                                string openFilede = Application.StartupPath + @"\serveraddr.bin";
                                string[] allLinesde = File.ReadAllLines(openFilede);

                                if (allLinesde.Length != 0)
                                {
                                    allLinesde[0] = remoteIP;
                                    CmdLogin.CLASSIMSINAME = "";
                                }
                                File.WriteAllLines(openFilede, allLinesde);
                                Close();
                            }
                        }
                        else
                        {
                            ListViewItem listItem = new ListViewItem(prefix);
                            listItem.Tag = remoteIP;
                            listItem.Name = TXT_PW;
                            LV_BD.Items.Add(listItem);
                        }
                    }
                }
                catch { }
            }
        }
        /// <summary>
        /// Sizes every column except the last to its header text and gives the last column the
        /// remaining width minus 25 pixels. With the single column added in Load, the loop does not
        /// run and the column becomes 199 - 0 - 25 = 174 pixels wide. With no columns, Columns[-1]
        /// would throw.
        /// </summary>
        private async void ResizeColumns()
        {
            int totalWidth = 0;
            int lastWidth = 0;

            int columnCount = LV_BD.Columns.Count;

            for (int i = 0; i < columnCount - 1; i++)
            {
                LV_BD.Columns[i].AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);

                totalWidth += LV_BD.Columns[i].Width;
            }

            lastWidth = LV_BD.Width - totalWidth - 25;
            LV_BD.Columns[columnCount - 1].Width = lastWidth;
        }

        private async void LV_BD_DoubleClick(object sender, EventArgs e)
        {
            // Without a selection a message is shown and nothing changes.
            if (LV_BD.SelectedItems.Count < 1)
            {
                MBox("연결할 사용자를 선택하십시오 !");
                return;
            }
            // Tag holds the address and Text holds the room label, as set when the item was
            // listed.
            string serverIP = (string)LV_BD.SelectedItems[0].Tag;
            string roomName = LV_BD.SelectedItems[0].Text;
            // The listing sets TXT_PW to each room's password in turn, also while the password box
            // is open; each item keeps its own, and the chosen room's is kept here.
            TXT_PW = LV_BD.SelectedItems[0].Name;
            string roomPassword = TXT_PW;
            if (clfsType == "1")
            {
                // An empty password connects at once. Otherwise the prompt must end with OK and
                // text equal to the room's password; Cancel leaves everything unchanged.
                if (TXT_PW != "")
                {
                    // The prompt sentence is the box's initial content, so the user has to replace
                    // it with the password.
                    string value = "비밀번호를 입력해주세요.";
                    if (InputBox("클라우드스쿨플랫폼", "비밀번호 입력", ref value) == DialogResult.OK)
                    {
                        // On success the address goes to the first line and CLASSIMSINAME gets the
                        // room label. In this mode CHECKTM, openfrmys and closeys are also set
                        // before closing.
                        if (value == roomPassword)
                        {
                            string openFilede = Application.StartupPath + @"\serveraddr.bin";
                            string[] allLinesde = File.ReadAllLines(openFilede);

                            if (allLinesde.Length != 0)
                            {
                                allLinesde[0] = serverIP;
                                CmdLogin.CLASSIMSINAME = roomName;
                            }
                            ClientMainForm.CHECKTM = DateTime.Now.Ticks;
                            File.WriteAllLines(openFilede, allLinesde);
                            ClientMainForm.openfrmys = false;
                            closeys = true;
                            Close();
                        }
                        else
                        {
                            // A wrong password keeps the form open for another try.
                            MessageBox.Show("비밀번호가 틀립니다.", "클라우드스쿨플랫폼");
                        }
                    }
                }
                else
                {
                    string openFilede = Application.StartupPath + @"\serveraddr.bin";
                    string[] allLinesde = File.ReadAllLines(openFilede);

                    if (allLinesde.Length != 0)
                    {
                        allLinesde[0] = serverIP;
                        CmdLogin.CLASSIMSINAME = roomName;
                    }
                    ClientMainForm.CHECKTM = DateTime.Now.Ticks;
                    File.WriteAllLines(openFilede, allLinesde);
                    ClientMainForm.openfrmys = false;
                    closeys = true;
                    Close();
                }
            }
            else
            {
                // Plain mode uses the same password check but updates only the file and
                // CLASSIMSINAME before closing.
                if (TXT_PW != "")
                {
                    string value = "비밀번호를 입력해주세요.";
                    if (InputBox("클라우드스쿨플랫폼", "비밀번호 입력", ref value) == DialogResult.OK)
                    {
                        if (value == roomPassword)
                        {
                            string openFilede = Application.StartupPath + @"\serveraddr.bin";
                            string[] allLinesde = File.ReadAllLines(openFilede);

                            if (allLinesde.Length != 0)
                            {
                                allLinesde[0] = serverIP;
                                CmdLogin.CLASSIMSINAME = roomName;
                            }
                            File.WriteAllLines(openFilede, allLinesde);
                            Close();
                        }
                        else
                        {
                            MessageBox.Show("비밀번호가 틀립니다.", "클라우드스쿨플랫폼");
                        }
                    }
                }
                else
                {
                    string openFilede = Application.StartupPath + @"\serveraddr.bin";
                    string[] allLinesde = File.ReadAllLines(openFilede);

                    if (allLinesde.Length != 0)
                    {
                        allLinesde[0] = serverIP;
                        CmdLogin.CLASSIMSINAME = roomName;
                    }
                    File.WriteAllLines(openFilede, allLinesde);
                    Close();
                }
            }
        }

        /// <summary>
        /// Builds a fixed modal dialog with a label, a text box and OK/Cancel buttons. AcceptButton
        /// and CancelButton map Enter and Esc to them, and each button's DialogResult closes the
        /// dialog. The text box content is copied back into value whichever button ended it, so
        /// callers check the returned result first.
        /// </summary>
        public static DialogResult InputBox(string title, string content, ref string value)
        {
            Form form = new Form();

            PictureBox myPictureBox = new PictureBox();
            Label label = new Label();
            TextBox textBox = new TextBox();
            Button buttonOk = new Button();
            Button buttonCancel = new Button();

            form.ClientSize = new Size(300, 100);
            form.Controls.AddRange(new Control[] { label, myPictureBox, textBox, buttonOk, buttonCancel });
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.MaximizeBox = false;
            form.MinimizeBox = false;
            form.AcceptButton = buttonOk;
            form.CancelButton = buttonCancel;

            form.Text = title;
            myPictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
            label.Text = content;
            textBox.Text = value;
            buttonOk.Text = "확인";
            buttonCancel.Text = "취소";

            buttonOk.DialogResult = DialogResult.OK;
            buttonCancel.DialogResult = DialogResult.Cancel;

            // The coordinates fit the 300x100 client area: the text box spans x 65 to 285 and the
            // two buttons sit side by side on the bottom row.
            myPictureBox.SetBounds(10, 10, 50, 50);
            label.SetBounds(65, 17, 100, 20);
            textBox.SetBounds(65, 40, 220, 20);
            buttonOk.SetBounds(135, 70, 70, 20);
            buttonCancel.SetBounds(215, 70, 70, 20);

            DialogResult dialogResult = form.ShowDialog();
            value = textBox.Text;
            return dialogResult;
        }
        public async void MBox(string text)
        {
            MessageBox.Show(this, text, MBOXCAPTION);
        }
        /// <summary>
        /// Returns true only when Yes is chosen; closing the box any other way gives false.
        /// </summary>
        public bool MBoxYN(string text)
        {
            return MessageBox.Show(this, text, MBOXCAPTION, MessageBoxButtons.YesNo) == DialogResult.Yes;
        }

        private void Button1_Click(object sender, EventArgs e)
        {
            // ClientMainForm.conWhile is cleared first, even when no room is selected and the
            // handler returns early.
            ClientMainForm.conWhile = false;
            string serverIP = "";
            if (LV_BD.SelectedItems.Count < 1)
            {
                MBox("연결할 사용자를 선택하십시오 !");
                return;
            }
            // Only Tag and Text of the selected item are read; its Name is not used here.
            serverIP = (string)LV_BD.SelectedItems[0].Tag;
            string roomName = LV_BD.SelectedItems[0].Text;
            string openFilede = Application.StartupPath + @"\serveraddr.bin";
            string[] allLinesde = File.ReadAllLines(openFilede);

            // The label is stored under the registry value classname_boardform_click only when the
            // file has a first line to update.
            if (allLinesde.Length != 0)
            {
                allLinesde[0] = serverIP;
                CmdLogin.CLASSIMSINAME = roomName;
                RegistryKey regkeyClient = Registry.CurrentUser.CreateSubKey("Software\\clfplatform");
                regkeyClient.SetValue("classname_boardform_click", CmdLogin.CLASSIMSINAME);
                regkeyClient.Close();
            }
            // Both modes write the file; only mode "1" also clears openfrmys and sets closeys
            // before closing.
            if (clfsType == "1")
            {
                File.WriteAllLines(openFilede, allLinesde);
                ClientMainForm.openfrmys = false;
                closeys = true;
                Close();
            }
            else
            {
                File.WriteAllLines(openFilede, allLinesde);
                Close();
            }
        }

        /// <summary>
        /// Closing by button clears openfrmys and sets closeys in both modes, the same flags a
        /// connect sets in mode "1".
        /// </summary>
        private void BTN_CLOSE_Click(object sender, EventArgs e)
        {
            ClientMainForm.openfrmys = false;
            closeys = true;
            Close();
        }
    }
}
