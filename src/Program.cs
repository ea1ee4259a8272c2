/*
 * Uninstalls an application from the folder holding this executable. When install.log is present,
 * its first line names the software and each later line is a path, with macros expanded, of a file
 * to delete. When it is absent, the user may instead wipe the whole folder. Either confirmed path
 * ends in selfDestruct, which has a separate cmd process delete the executable after this one
 * exits.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;

namespace Uninstall
{
    class Program
    {
        /// <summary>
        /// No arguments are read; every decision comes from install.log and the user's answers.
        /// </summary>
        static void Main(string[] args)
        {
            if (!File.Exists(Application.StartupPath + @"\install.log"))
            {
                DialogResult result = MessageBox.Show("install.log missing. Do you wish to delete all files in \"" + Application.StartupPath + "\"?", "Error", MessageBoxButtons.YesNo, MessageBoxIcon.Hand);
                if (result == DialogResult.Yes)
                {
                    ProcessStartInfo Info = new ProcessStartInfo();
                    // del /s removes files but leaves folders, so the loop below deletes the
                    // subdirectories once the cmd process has exited.
                    Info.Arguments = "/c del /q /s \"" + Application.StartupPath + "\"";
                    Info.WindowStyle = ProcessWindowStyle.Hidden;
                    Info.CreateNoWindow = true;
                    Info.FileName = "cmd.exe";
                    Process.Start(Info).WaitForExit();

                    string[] dirs = Directory.GetDirectories(Application.StartupPath);
                    foreach (string dir in dirs)
                    {
                        Directory.Delete(dir, true);
                    }

                    selfDestruct();
                }
                else
                {
                    MessageBox.Show("Uninstall cancelled");
                }
            }
            else
            {
                // FileShare.Delete lets install.log itself be deleted by a listed path while this
                // reader still holds it open.
                StreamReader streamReader = new StreamReader(new FileStream(Application.StartupPath + @"\install.log", FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete));
                string Name = streamReader.ReadLine(); // The software's name.

                DialogResult result = MessageBox.Show("Are you sure you want to remove " + Name + " and related files?", "Uninstall", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {
                    string temp;

                    // Read all the following lines starting from line 2.
                    while ((temp = streamReader.ReadLine()) != null)
                    {
                        // Replace the macros with their correct paths.
                        temp = temp.Replace("$APP$", Application.StartupPath);
                        // For example, "$APP$\app.dll" becomes the startup folder followed by
                        // \app.dll; $USER$ already ends in a backslash, so lines should follow it
                        // directly with a file name.
                        temp = temp.Replace("$USER$", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Example Software Group\");

                        // Delete the file at the path given.
                        if (File.Exists(temp))
                            File.Delete(temp);
                    }

                    selfDestruct();
                }
            }
        }

        static void selfDestruct()
        {
            ProcessStartInfo Info = new ProcessStartInfo();
            // The ping waits about a second so this process can exit and release its executable
            // before del runs; the process is started without waiting for it.
            Info.Arguments = "/C ping 1.1.1.1 -n 1 -w 1000 > Nul & del /q \"" + Application.ExecutablePath + "\"";
            Info.WindowStyle = ProcessWindowStyle.Hidden;
            Info.CreateNoWindow = true;
            Info.FileName = "cmd.exe";
            Process.Start(Info);
            Application.Exit();
        }
    }
}
