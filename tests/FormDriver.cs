using System;
using System.Reflection;
using System.Windows.Forms;
using RMP_8;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RMP_8.Tests
{
    /// <summary>
    /// Form1 as Program creates it, shown so that its buttons click, with its private controls
    /// reached by name.
    /// </summary>
    public sealed class FormDriver : IDisposable
    {
        public readonly Form1 Form = new Form1();

        public FormDriver()
        {
            Form.Show();
            Application.DoEvents();
        }

        public T Get<T>(string name)
        {
            return (T)typeof(Form1).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Static).GetValue(Form);
        }

        public void Dispose()
        {
            Form.Close();
            Form.Dispose();
        }
    }
}
