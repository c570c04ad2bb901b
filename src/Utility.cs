/*
 * Small helpers shared by the program: the working folder and start-up path, message boxes titled
 * with the product name, a recursive folder copy, and a blocking cmd.exe runner that reports
 * success by exit code.
 */
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace ABPMDataConverter
{
    internal static class Utility
    {
        internal static void SetCurrentDir(string path)
        {
            Directory.SetCurrentDirectory(path);
        }

        internal static string GetStartUpPath()
        {
            return Application.StartupPath;
        }

        internal static void Show(string message)
        {
            MessageBox.Show(message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        internal static void Error(string message)
        {
            MessageBox.Show(message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        internal static bool Ask(string message)
        {
            // Only Yes counts as true.
            return MessageBox.Show(message, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        /// <summary>
        /// Copies a folder tree, creating the destination and overwriting files already there.
        /// </summary>
        internal static void CopyDir(string srcDir, string dstDir)
        {
            Directory.CreateDirectory(dstDir);
            // Files of each level are copied before its subfolders are recursed into; for example,
            // Data/sub/m1.dat lands in dstDir/Data/sub after dstDir/Data has been created.
            foreach (string file in Directory.GetFiles(srcDir))
            {
                File.Copy(file, Path.Combine(dstDir, Path.GetFileName(file)), true);
            }
            foreach (string dir in Directory.GetDirectories(srcDir))
            {
                CopyDir(dir, Path.Combine(dstDir, Path.GetFileName(dir)));
            }
        }

        /// <summary>
        /// Runs cmd.exe with the given arguments (e.g. "/c ...") without a window and waits for it.
        /// True when it exits with 0.
        /// </summary>
        internal static bool RunCmd(string args)
        {
            ProcessStartInfo info = new ProcessStartInfo("cmd.exe", args);
            // Shell execution must be off for CreateNoWindow to take effect.
            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            using (Process process = Process.Start(info))
            {
                // The caller's thread waits here, so a long command blocks a UI thread it runs on.
                process.WaitForExit();
                return process.ExitCode == 0;
            }
        }
    }
}
