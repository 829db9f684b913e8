using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using static IXLARIA.Tests.Machine;

namespace IXLARIA.Tests
{
    /// <summary>
    /// Receiving the teachers' broadcasts and choosing a classroom from them.
    /// </summary>
    public class ClassroomTests
    {
        private const string Science = "CLASS@@과학실@127.0.0.2";
        private const string Computers = "CLASS@1234@컴퓨터실@127.0.0.3";
        private static readonly string ServerAddr = TGU.AppDir("serveraddr.bin");

        public ClassroomTests()
        {
            Reset();
            File.WriteAllText(ServerAddr, "127.0.0.1\n\n3\n2\n");
        }

        private static void SetClfsType(string clfsType)
        {
            if (clfsType != null)
                Seed(Registry.CurrentUser, @"Software\clfplatform", "clfsType", clfsType);
        }

        private static string Line0()
        {
            return File.ReadAllLines(ServerAddr)[0];
        }

        /// <summary>
        /// Opens the classroom list from the main window's 교실 정보 button with these broadcasts
        /// received.
        /// </summary>
        private static void ShowClassrooms(ClientMainForm main, params string[] broadcasts)
        {
            ClientMainForm.receivedMessages.AddRange(broadcasts.Select(b => Tuple.Create(b, DateTime.Now)));
            Click(main, "교실 정보");
        }

        private static Task<Form> OpenClassrooms(ClientMainForm main, params string[] broadcasts)
        {
            ShowClassrooms(main, broadcasts);
            return OpenForm("BroadCastReceive");
        }

        private static string[] Rooms(Form classrooms)
        {
            return Find<ListView>(classrooms, "LV_BD").Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
        }

        [Fact]
        public void BroadcastIsKeptOnceAndOpensTheClassroomList()
        {
            WithMainForm(async main =>
            {
                using (var teacher = new UdpClient())
                {
                    byte[] datagram = Encoding.UTF8.GetBytes(Science);
                    for (int i = 0; i < 3; i++)
                        teacher.Send(datagram, datagram.Length, "127.0.0.1", ClientMainForm.BroadcastPort);
                }
                Form classrooms = await OpenForm("BroadCastReceive");
                Assert.Equal(new[] { "과학실" }, Rooms(classrooms));
                await Task.Delay(500);
                Assert.Equal(Science, ClientMainForm.receivedMessages.Single().Item1);
            });
        }

        [Fact]
        public void BroadcastNotHeardAgainIsDropped()
        {
            WithMainForm(async main =>
            {
                ClientMainForm.receivedMessages.Add(Tuple.Create(Computers, DateTime.Now.AddMinutes(-1)));
                ClientMainForm.receivedMessages.Add(Tuple.Create(Science, DateTime.Now));
                await Until(() => ClientMainForm.receivedMessages.Count == 1 ? "dropped" : null);
                Assert.Equal(Science, ClientMainForm.receivedMessages.Single().Item1);
            });
        }

        [Theory]
        [InlineData(null, new[] { "과학실", "컴퓨터실/종료요청" })]
        [InlineData("1", new[] { "과학실" })]
        public void OtherRoomsAreListed(string clfsType, string[] rooms)
        {
            SetClfsType(clfsType);
            WithMainForm(async main =>
            {
                Form classrooms = await OpenClassrooms(main, Science, "CLASS@@1학년1반@127.0.0.5", "CLASS@@컴퓨터실/종료요청@127.0.0.3");
                Assert.Equal(rooms, Rooms(classrooms));
                Assert.Equal("127.0.0.1", Line0());
            });
        }

        [Theory]
        [InlineData(null, true)]
        [InlineData("1", false)]
        public void OwnClassIsChosenAtOnce(string clfsType, bool stillOpen)
        {
            SetClfsType(clfsType);
            WithMainForm(async main =>
            {
                ShowClassrooms(main, Science, "CLASS@@3학년2반@127.0.0.4");
                await Until(() => Line0() == "127.0.0.4" ? "written" : null);
                Assert.False(IsOpen("BroadCastReceive"));
                Assert.Equal(stillOpen, ClientMainForm.openfrmys);
            });
        }

        /// <summary>
        /// The protected room is listed before the open one, and the list refreshes while the
        /// password box is open.
        /// </summary>
        [Theory]
        [InlineData(null, "과학실", null, "127.0.0.2")]
        [InlineData(null, "컴퓨터실", "1234", "127.0.0.3")]
        [InlineData("1", "컴퓨터실", "1234", "127.0.0.3")]
        [InlineData(null, "컴퓨터실", "4321", "127.0.0.1")]
        public void DoubleClickAsksTheRoomsOwnPassword(string clfsType, string room, string password, string line0)
        {
            SetClfsType(clfsType);
            WithMainForm(async main =>
            {
                Form classrooms = await OpenClassrooms(main, Computers, Science);
                ListView list = Find<ListView>(classrooms, "LV_BD");
                list.Items.Cast<ListViewItem>().Single(i => i.Text == room).Selected = true;
                MethodInfo onDoubleClick = typeof(Control).GetMethod("OnDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic);
                list.BeginInvoke((Action)(() => onDoubleClick.Invoke(list, new object[] { EventArgs.Empty })));
                if (password != null)
                {
                    Form input = await Until(() => OpenForms().FirstOrDefault(f => f.Text == "클라우드스쿨플랫폼" && f.Controls.OfType<TextBox>().Any()));
                    ListViewItem listed = list.Items[0];
                    await Until(() => list.Items.Contains(listed) ? null : "refreshed");
                    input.Controls.OfType<TextBox>().Single().Text = password;
                    Click(input, "확인");
                }
                if (line0 == "127.0.0.1")
                {
                    Assert.Equal("클라우드스쿨플랫폼", await Answer("OK"));
                    Assert.True(IsOpen("BroadCastReceive"));
                }
                else
                {
                    await Until(() => IsOpen("BroadCastReceive") ? null : "closed");
                }
                Assert.Equal(line0, Line0());
                Assert.Equal(line0 == "127.0.0.1" ? "" : room, CmdLogin.CLASSIMSINAME);
            });
        }

        [Fact]
        public void ConnectWithNothingSelectedSaysSo()
        {
            WithMainForm(async main =>
            {
                Form classrooms = await OpenClassrooms(main, Science);
                Click(classrooms, "연결");
                Assert.Equal("클라우드스쿨플랫폼", await Answer("OK"));
                Assert.Equal("127.0.0.1", Line0());
                Assert.Null(Read(Registry.CurrentUser, @"Software\clfplatform", "classname_boardform_click"));
            });
        }

        [Fact]
        public void ConnectWritesTheChosenRoom()
        {
            SetClfsType("1");
            WithMainForm(async main =>
            {
                Form classrooms = await OpenClassrooms(main, Science, Computers);
                Find<ListView>(classrooms, "LV_BD").Items[1].Selected = true;
                Click(classrooms, "연결");
                await Until(() => IsOpen("BroadCastReceive") ? null : "closed");
                Assert.Equal("127.0.0.3", Line0());
                Assert.Equal("컴퓨터실", Read(Registry.CurrentUser, @"Software\clfplatform", "classname_boardform_click"));
                Assert.False(ClientMainForm.openfrmys);
            });
        }
    }
}
