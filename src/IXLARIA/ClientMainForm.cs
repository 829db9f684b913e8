using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using User;

namespace IXLARIA
{
    /// <summary>
    /// The client's main window. It receives the teachers' classroom broadcasts, opens the
    /// classroom list when one arrives, and starts the mapping and serial port jobs.
    /// </summary>
    public partial class ClientMainForm : Form
    {
        /// <summary>
        /// The UDP port the teachers' PCs send their broadcasts to.
        /// </summary>
        public const int BroadcastPort = 9990;
        /// <summary>
        /// A broadcast not heard again for this long is dropped from receivedMessages.
        /// </summary>
        private static readonly TimeSpan MessageLifetime = TimeSpan.FromSeconds(15);

        /// <summary>
        /// Each distinct broadcast text, "header@password@room@teacher address", with the time it
        /// was last received.
        /// </summary>
        public static List<Tuple<string, DateTime>> receivedMessages = new List<Tuple<string, DateTime>>();
        /// <summary>
        /// True while the classroom list is open.
        /// </summary>
        public static bool openfrmys = false;
        public static long CHECKTM = 0;
        public static bool conWhile = true;

        private UdpClient udpClient;

        public ClientMainForm()
        {
            InitializeComponent();
        }

        private void ClientMainForm_Load(object sender, EventArgs e)
        {
            // CComPort and ComPort open this key for writing and fail when it is missing.
            Registry.CurrentUser.CreateSubKey(@"Software\CloudSchool").Close();
            udpClient = new UdpClient(BroadcastPort);
            ReceiveBroadcasts();
        }

        /// <summary>
        /// Every await resumes on the UI thread, so receivedMessages never changes while
        /// BroadCastReceive walks it.
        /// </summary>
        private async void ReceiveBroadcasts()
        {
            while (true)
            {
                UdpReceiveResult received;
                try
                {
                    received = await udpClient.ReceiveAsync();
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                string message = Encoding.UTF8.GetString(received.Buffer);
                int index = receivedMessages.FindIndex(m => m.Item1 == message);
                if (index >= 0)
                {
                    receivedMessages[index] = Tuple.Create(message, DateTime.Now);
                }
                else
                {
                    receivedMessages.Add(Tuple.Create(message, DateTime.Now));
                }
                if (!openfrmys)
                {
                    ShowClassrooms();
                }
            }
        }

        private void ShowClassrooms()
        {
            openfrmys = true;
            new BroadCastReceive().Show();
        }

        private void Timer1_Tick(object sender, EventArgs e)
        {
            receivedMessages.RemoveAll(m => DateTime.Now - m.Item2 > MessageLifetime);
        }

        private void ClientMainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            udpClient.Close();
        }

        /// <summary>
        /// Shows the Port value that the port jobs leave for the current user.
        /// </summary>
        private void ShowPort()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\CloudSchool"))
            {
                LBL_PORT.Text = "포트: " + Convert.ToString(key.GetValue("Port"));
            }
        }

        private void BTN_AUTOMAP_Click(object sender, EventArgs e)
        {
            new AutoMapInfo().ShowDialog();
        }

        private void BTN_SCOMPORT_Click(object sender, EventArgs e)
        {
            ClientComPort.SComPort();
            ShowPort();
        }

        private void BTN_CCOMPORT_Click(object sender, EventArgs e)
        {
            ClientComPort.CComPort();
            ShowPort();
        }

        private void BTN_COMPORT_Click(object sender, EventArgs e)
        {
            ClientComPort.ComPort();
            ShowPort();
        }

        private void BTN_CLASSROOMS_Click(object sender, EventArgs e)
        {
            ShowClassrooms();
        }
    }
}
