using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using IXLARIA;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IXLARIA.Tests
{
    /// <summary>
    /// The registry the tests seed and read, and the program's windows in a message loop.
    /// </summary>
    static class Machine
    {
        public const string Devices = @"SYSTEM\CurrentControlSet\Enum\";
        public const string Seats = @"SOFTWARE\IBIK\MultiSeat\";

        /// <summary>
        /// Removes what the jobs and earlier tests wrote, and the program's static state.
        /// </summary>
        public static void Reset()
        {
            foreach (string key in new[] { @"SOFTWARE\IBIK", @"SOFTWARE\OSBASE", @"SYSTEM\CurrentControlSet" })
                Registry.LocalMachine.DeleteSubKeyTree(key, false);
            foreach (string key in new[] { @"Software\CloudSchool", @"Software\CloudHub", @"Software\clfplatform", @"Control Panel\International", @"Software\Microsoft\Windows\CurrentVersion\Explorer" })
                Registry.CurrentUser.DeleteSubKeyTree(key, false);
            Seed(Registry.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced");
            Seed(Registry.CurrentUser, @"Control Panel\International", "s1159", "AM", "s2359", "PM");
            ClientMainForm.receivedMessages.Clear();
            ClientMainForm.openfrmys = false;
            CmdLogin.CLASSIMSINAME = "";
        }

        public static void Seed(RegistryKey root, string path, params string[] namesAndValues)
        {
            using (RegistryKey key = root.CreateSubKey(path))
                for (int i = 0; i < namesAndValues.Length; i += 2)
                    key.SetValue(namesAndValues[i], namesAndValues[i + 1]);
        }

        public static object Read(RegistryKey root, string path, string name)
        {
            using (RegistryKey key = root.OpenSubKey(path))
                return key?.GetValue(name);
        }

        /// <summary>
        /// Mono's WindowsFormsSynchronizationContext posts to the thread that first made a
        /// control, so every window of every test runs in this one thread's message loop.
        /// </summary>
        private static readonly Control UiThread = StartUiThread();

        private static Control StartUiThread()
        {
            var started = new TaskCompletionSource<Control>();
            var thread = new Thread(() =>
            {
                var control = new Control();
                control.CreateControl();
                started.SetResult(control);
                Application.Run();
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return started.Task.Result;
        }

        /// <summary>
        /// Shows ClientMainForm, runs the test in the message loop once the window shows, then
        /// closes every window.
        /// </summary>
        public static void WithMainForm(Func<ClientMainForm, Task> test)
        {
            var result = new TaskCompletionSource<Exception>();
            UiThread.BeginInvoke((Action)(() =>
            {
                var form = new ClientMainForm();
                Exception failure = null;
                form.Shown += async (sender, e) =>
                {
                    try
                    {
                        await test(form);
                    }
                    catch (Exception ex)
                    {
                        failure = ex;
                    }
                    foreach (Form open in OpenForms().Where(f => f != form).Reverse())
                        open.Close();
                    form.BeginInvoke((Action)form.Close);
                };
                form.FormClosed += (sender, e) => result.SetResult(failure);
                form.Show();
            }));
            Assert.True(result.Task.Wait(TimeSpan.FromMinutes(2)), "the windows did not close");
            if (result.Task.Result != null)
                ExceptionDispatchInfo.Capture(result.Task.Result).Throw();
        }

        /// <summary>
        /// Waits in the message loop until find gives something.
        /// </summary>
        public static async Task<T> Until<T>(Func<T> find, int seconds = 10) where T : class
        {
            for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; await Task.Delay(100))
            {
                T found = find();
                if (found != null)
                    return found;
            }
            throw new TimeoutException("waited " + seconds + " s in vain");
        }

        public static Task<Form> OpenForm(string typeName, int seconds = 10)
        {
            return Until(() => OpenForms().FirstOrDefault(f => f.GetType().Name == typeName), seconds);
        }

        public static bool IsOpen(string typeName)
        {
            return OpenForms().Any(f => f.GetType().Name == typeName);
        }

        /// <summary>
        /// Mono leaves a form that closes while it loads in Application.OpenForms, disposed.
        /// </summary>
        public static Form[] OpenForms()
        {
            return Application.OpenForms.Cast<Form>().Where(f => !f.IsDisposed).ToArray();
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Clicks the button with that text as a user does: from the message loop, so that a
        /// dialog it opens doesn't hold up the test.
        /// </summary>
        public static void Click(Control parent, string text)
        {
            parent.BeginInvoke((Action)Button(parent, text).PerformClick);
        }

        public static Button Button(Control parent, string text)
        {
            return Buttons(parent).Single(b => b.Text == text);
        }

        private static Button[] Buttons(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => c is Button b ? new[] { b } : Buttons(c)).ToArray();
        }

        /// <summary>
        /// Mono's MessageBox is a Form: waits for it, gives its caption and clicks the button.
        /// </summary>
        public static async Task<string> Answer(string button)
        {
            Form box = await OpenForm("MessageBoxForm");
            string caption = box.Text;
            Click(box, button);
            await Until(() => OpenForms().Contains(box) ? null : "answered");
            return caption;
        }
    }
}
