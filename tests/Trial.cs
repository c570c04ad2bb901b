using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ABPMDataConverter.Tests
{
    /// <summary>
    /// A trial installation beside the test executable, where the program looks for it: C:\DaldeTix
    /// with settings, data folders and stand-in MySQL packages, products registered through the
    /// cmd.exe stand-in's msiexec, and the data manager's schema in MariaDB.
    /// </summary>
    internal static class Trial
    {
        internal static readonly string BasePath = Path.Combine(Utility.GetStartUpPath(), ConvCommon.BasePath);
        internal static readonly string SettingPath = Path.Combine(BasePath, ConvCommon.SettingFileName);
        internal static readonly string DataFilePath = Path.Combine(BasePath, "Data", "sub", "m1.dat");

        private static readonly string UninstallPath = Path.Combine(Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH") ?? "/etc/mono/registry", "LocalMachine/software/microsoft/windows/currentversion/uninstall");

        /// <summary>
        /// A new installation with the given products registered, as name and version pairs, and
        /// the rows (1, 'Alice') and (2, 'Bob').
        /// </summary>
        internal static void Reset(params string[] products)
        {
            Utility.SetCurrentDir(Utility.GetStartUpPath());
            if (Directory.Exists(UninstallPath))
            {
                foreach (string key in Directory.GetDirectories(UninstallPath))
                {
                    Directory.Delete(key, true);
                }
            }
            if (Directory.Exists(BasePath))
            {
                Directory.Delete(BasePath, true);
            }
            foreach (string dir in new[] { "Data/sub", "AndLog", "Db", "log", "Setup" })
            {
                Directory.CreateDirectory(Path.Combine(BasePath, dir));
            }
            File.WriteAllText(DataFilePath, "measurement 1");
            File.WriteAllText(Path.Combine(BasePath, "AndLog", "a.log"), "and");
            File.WriteAllText(Path.Combine(BasePath, "Db", "d.txt"), "db");
            File.WriteAllText(Path.Combine(BasePath, "log", "l.txt"), "log");
            WriteSettings("<add key=\"Language\" value=\"en\" /><add key=\"Port\" value=\"COM1\" />");
            WritePackage("mysql-5.6.51-winx64.msi", "MySQL Server 5.6", "5.6.51");
            WritePackage("mysql-5.7.40-winx64.msi", "MySQL Server 5.7", "5.7.40");
            WritePackage("mysql-8.0.31-winx64.msi", "MySQL Server 8.0", "8.0.31");
            for (int i = 0; i < products.Length; i += 2)
            {
                Register(products[i], products[i + 1]);
            }
            Sql("DROP DATABASE IF EXISTS abpm; CREATE DATABASE abpm; CREATE TABLE abpm.patient (id INT PRIMARY KEY, name VARCHAR(50)); INSERT INTO abpm.patient VALUES (1, 'Alice'), (2, 'Bob')");
            File.Delete(LogPath());
        }

        internal static void WriteSettings(string adds)
        {
            File.WriteAllText(SettingPath, "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><appSettings>" + adds + "</appSettings></configuration>");
        }

        internal static void Register(string name, string version)
        {
            string package = WritePackage(name + ".msi", name, version);
            Utility.RunCmd("/c msiexec /i \"" + package + "\" /qn");
        }

        /// <summary>
        /// Deletes the uninstall keys of every product with this name.
        /// </summary>
        internal static void Unregister(string name)
        {
            foreach (string key in Directory.GetDirectories(UninstallPath))
            {
                if (File.ReadAllText(Path.Combine(key, "values.xml")).Contains(">" + name + "<"))
                {
                    Directory.Delete(key, true);
                }
            }
        }

        private static string WritePackage(string fileName, string name, string version)
        {
            string package = Path.Combine(BasePath, "Setup", fileName);
            File.WriteAllText(package, name + "\n" + version + "\n");
            return package;
        }

        /// <summary>
        /// Runs SQL with MariaDB's client as root and returns its output without column names.
        /// </summary>
        internal static string Sql(string sql)
        {
            ProcessStartInfo info = new ProcessStartInfo("mysql", "-u root -N -e \"" + sql + "\"");
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new Exception("mysql failed: " + sql);
                }
                return output.Trim().Replace("\t", " ").Replace("\n", ", ");
            }
        }

        internal static string LogPath()
        {
            return Path.Combine(Utility.GetStartUpPath(), "log_" + DateTime.Now.ToString("yyyyMMdd") + ".log");
        }

        internal static string Log()
        {
            return File.Exists(LogPath()) ? File.ReadAllText(LogPath()) : "";
        }

        internal static Dictionary<string, string> ReadSettings(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                return XDocument.Load(stream).Descendants("add").ToDictionary(add => (string)add.Attribute("key"), add => (string)add.Attribute("value"));
            }
        }

        /// <summary>
        /// Opens the main window, clicks one of its buttons as a user does, answers the dialogs
        /// that follow (OK always, beside the answers given) and closes the window.
        /// </summary>
        internal static DialogAnswerer Click(string buttonText, string filePath, params string[] answers)
        {
            DialogAnswerer answerer = new DialogAnswerer(filePath, answers.Concat(new[] { "OK" }).ToArray());
            using (FormMain form = new FormMain())
            {
                form.Show();
                foreach (Control control in form.Controls)
                {
                    if (control.Text == buttonText)
                    {
                        ((Button)control).PerformClick();
                    }
                }
                form.Close();
            }
            answerer.Dispose();
            return answerer;
        }
    }

    /// <summary>
    /// While it lives, answers the top modal dialog: a file dialog gets FilePath typed in,
    /// then the first button whose text is one of the answers is clicked. The labels of answered
    /// dialogs are kept.
    /// </summary>
    internal sealed class DialogAnswerer : IDisposable
    {
        private readonly Timer m_timer = new Timer();
        private readonly string m_filePath;
        private readonly string[] m_answers;

        internal List<string> Labels { get; } = new List<string>();

        internal DialogAnswerer(string filePath, string[] answers)
        {
            m_filePath = filePath;
            m_answers = answers;
            m_timer.Interval = 100;
            m_timer.Tick += (sender, e) => Answer();
            m_timer.Start();
        }

        private void Answer()
        {
            // The latest dialog is on top, so it is answered first.
            foreach (Form form in Application.OpenForms.Cast<Form>().Reverse().ToList())
            {
                if (!form.Modal)
                {
                    continue;
                }
                Button answer = null;
                foreach (Control control in form.Controls)
                {
                    ComboBox comboBox = control as ComboBox;
                    if (comboBox != null && comboBox.DropDownStyle == ComboBoxStyle.DropDown)
                    {
                        comboBox.Text = m_filePath;
                    }
                    if (control is Label)
                    {
                        Labels.Add(control.Text);
                    }
                    if (control is Button && Array.IndexOf(m_answers, control.Text) >= 0 && answer == null)
                    {
                        answer = (Button)control;
                    }
                }
                if (answer != null)
                {
                    // Clicked after this tick returns: the click may open another dialog, and the
                    // timer does not tick again until the tick handler is done.
                    form.BeginInvoke(new Action(answer.PerformClick));
                    return;
                }
            }
        }

        public void Dispose()
        {
            m_timer.Dispose();
        }
    }
}
