using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// WinForms under Mono: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PribeTix.Tests
{
    static class Ui
    {
        public static string Root
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                // Moves up one folder per pass: "/repo/tests/bin/" is trimmed to
                // "/repo/tests/bin", giving "/repo/tests", then "/repo". Without TrimEnd, the
                // first step would only strip the trailing slash.
                while (!Directory.Exists(Path.Combine(dir, "stubs")))
                    dir = Path.GetDirectoryName(dir.TrimEnd('/'));
                return dir;
            }
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            // Searches all nested controls; [0] throws when nothing matches, so a wrong name fails
            // the test at once.
            return (T)parent.Controls.Find(name, true)[0];
        }

        public static object Call(object target, string method, params object[] args)
        {
            // Only non-public instance methods are found; the result comes back boxed, and
            // exceptions from the method arrive wrapped in TargetInvocationException.
            return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }

        /// <summary>Text of a MessageBox, or the form's own text for other dialogs.</summary>
        public static string Text(Form dialog)
        {
            FieldInfo field = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return field != null ? (string)field.GetValue(dialog) : dialog.Text;
        }

        /// <summary>Runs action and closes each modal dialog it opens with what answer returns.</summary>
        public static List<string> Dialogs(Func<Form, DialogResult> answer, Action action)
        {
            var seen = new List<string>();
            var handled = new HashSet<Form>();
            // A WinForms Timer ticks on the UI thread, so it keeps firing inside the nested
            // message loop a modal dialog runs while action is blocked in ShowDialog.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // handled.Add is false for forms already answered, so each dialog is recorded and
                // answered once. ToList takes a snapshot because closing a form changes OpenForms.
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && handled.Add(f)).ToList())
                {
                    seen.Add(Text(f));
                    // Setting DialogResult on a modal form closes it, and ShowDialog returns that
                    // value.
                    f.DialogResult = answer(f);
                }
            };
            timer.Start();
            try { action(); }
            finally { timer.Dispose(); }
            // Texts are in the order the dialogs were first seen.
            return seen;
        }
    }

    /// <summary>The router stand-in, fresh for each test, answering M-SEARCH on 127.0.0.1.</summary>
    public class Router : IDisposable
    {
        public const string ExternalIP = "203.0.113.7";
        private Process m_Process;

        public Router()
        {
            // Set in the constructor only, so a later Start call keeps the same address.
            Environment.SetEnvironmentVariable("UPNP_SSDP_ADDRESS", "127.0.0.1");
            Start();
        }

        public void Start()
        {
            var info = new ProcessStartInfo("python3", Path.Combine(Ui.Root, "stubs", "upnp_router.py") + " " + ExternalIP)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            m_Process = Process.Start(info);
            // ReadLine waits for the script's first output line, and any line other than "ready"
            // fails the test here.
            Assert.Equal("ready", m_Process.StandardOutput.ReadLine());
        }

        public void Stop()
        {
            // Returns early when the script has already exited, so calling Stop a second time is
            // harmless.
            if (m_Process.HasExited)
                return;
            m_Process.Kill();
            // Waits until the process is gone before a restart or the next test's Router.
            m_Process.WaitForExit();
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
