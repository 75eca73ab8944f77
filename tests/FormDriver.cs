using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using RMP_8;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RMP_8.Tests
{
    /// <summary>
    /// Form1 as Program creates it, shown so that its buttons click, with its private members
    /// reached by name. Discovery is pointed at the stand-in unit's address.
    /// </summary>
    public sealed class FormDriver : IDisposable
    {
        public readonly Form1 Form;

        public FormDriver()
        {
            Environment.SetEnvironmentVariable("RMP8_DISCOVERY_ADDRESS", "127.0.0.2");
            Form = new Form1();
            Form.Show();
            Application.DoEvents();
        }

        public T Get<T>(string name)
        {
            return (T)typeof(Form1).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Static).GetValue(Form);
        }

        public object Call(string method, params object[] args)
        {
            return typeof(Form1).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static, null, args.Select(a => a.GetType()).ToArray(), null).Invoke(Form, args);
        }

        public string[] Log
        {
            get { return Get<ListBox>("lstSendFetch").Items.Cast<object>().Select(o => o.ToString()).ToArray(); }
        }

        /// <summary>Runs the message loop until the condition holds or the time is up.</summary>
        public bool Pump(Func<bool> until, int milliseconds = 5000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!until() && watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return until();
        }

        public bool Logged(string text, int milliseconds = 5000)
        {
            return Pump(() => Log.Any(l => l.Contains(text)), milliseconds);
        }

        public void Click(string button)
        {
            Get<Button>(button).PerformClick();
            Application.DoEvents();
        }

        public void Click(string buttons, int index)
        {
            Get<Button[]>(buttons)[index].PerformClick();
            Application.DoEvents();
        }

        /// <summary>Raises a control's event as the user's action would, by its On method.</summary>
        public void Raise(Control control, string onEvent, EventArgs e)
        {
            typeof(Control).GetMethod(onEvent, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
            Application.DoEvents();
        }

        /// <summary>Clicks a control that has no PerformClick, such as a channel name.</summary>
        public void Click(Control control)
        {
            Raise(control, "OnClick", EventArgs.Empty);
        }

        /// <summary>
        /// Clicks with the Ctrl key held, pressed on this X display by xdotool.
        /// </summary>
        public void CtrlClick(Control control)
        {
            Process.Start("xdotool", "windowfocus --sync " + Form.Handle.ToInt64()).WaitForExit();
            Process.Start("xdotool", "keydown ctrl").WaitForExit();
            try
            {
                Assert.True(Pump(() => Control.ModifierKeys == Keys.Control));
                Click(control);
            }
            finally
            {
                Process.Start("xdotool", "keyup ctrl").WaitForExit();
                Pump(() => Control.ModifierKeys == Keys.None);
            }
        }

        /// <summary>
        /// True once the unit has answered the line, which the program sent exactly once.
        /// </summary>
        public bool Answered(string line)
        {
            return Logged("Processing : OK " + line) && Log.Count(l => l.StartsWith("Sending") && l.Contains(line + "\n")) == 1;
        }

        /// <summary>Types text into a box and presses Enter.</summary>
        public void Type(TextBox box, string text)
        {
            box.Text = text;
            Raise(box, "OnKeyDown", new KeyEventArgs(Keys.Enter));
        }

        /// <summary>Discover, then Connect the first unit found.</summary>
        public void DiscoverAndConnect()
        {
            Click("btnDiscover");
            Click("btnConnect");
            Assert.True(Logged("Connect successful"), string.Join(" / ", Log));
        }

        /// <summary>
        /// Sends one line to a unit as a second controller would and returns its answer.
        /// </summary>
        public static string Ask(string address, string line)
        {
            using (TcpClient client = new TcpClient(address, 49280))
            {
                StreamWriter writer = new StreamWriter(client.GetStream()) { NewLine = "\n", AutoFlush = true };
                writer.WriteLine(line);
                client.ReceiveTimeout = 3000;
                return new StreamReader(client.GetStream()).ReadLine();
            }
        }

        public void Dispose()
        {
            Call("CloseAllTCPConnections");
            Pump(() => false, 200);
            Form.Close();
            Form.Dispose();
        }
    }
}
