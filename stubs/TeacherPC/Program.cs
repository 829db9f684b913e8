// Stand-in for a teacher's PC: it sends the classroom broadcast
// "<header>@<password>@<room>@<teacher address>" to 127.0.0.1 on IXLARIA's broadcast port
// (ClientMainForm.BroadcastPort) every two seconds, until it is stopped.
using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace TeacherPC
{
    static class Program
    {
        private const int BroadcastPort = 9990;

        static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("Usage: TeacherPC <header> <password, or \"\"> <room, or N학년M반> <teacher address>");
                return 1;
            }
            byte[] message = Encoding.UTF8.GetBytes(string.Join("@", args));
            using (var udp = new UdpClient())
            {
                while (true)
                {
                    udp.Send(message, message.Length, "127.0.0.1", BroadcastPort);
                    Thread.Sleep(2000);
                }
            }
        }
    }
}
