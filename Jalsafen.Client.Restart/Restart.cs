/*
 * Hands control to "JalsaFen setup.exe" after an update. It waits for a given process to exit,
 * killing it if it lingers, and deletes leftover ".rename" copies of a fixed file list next to
 * this executable. It then starts the setup program from the same directory, passing the remaining
 * arguments re-quoted and run through StringCipher.Encrypt. Any failure is traced, shown in a
 * message box and ends the process with exit code -1; success ends with 0.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using Jalsafen.Client.Deployment.Helper;

namespace Jalsafen.Client.Restart
{
    class Restart
    {
        /// <summary>
        /// Expects the process id as args[0], followed by any arguments to forward to setup. With
        /// no arguments, or a non-numeric id, args[0] or int.Parse throws, which lands in the catch
        /// below.
        /// </summary>
        static void Main(string[] args)
        {
            //args : app pid

            foreach (var item in args)
            {
                Trace.WriteLine(item);
            }
            try
            {
                var pid = args[0];
                if (IsProcessAlive(pid))
                {
                    // Looked up without throwing, since the old instance may end after the check.
                    Process process = Process.GetProcesses().FirstOrDefault(x => x.Id == int.Parse(pid));
                    // The old process gets up to five seconds to exit on its own before it is
                    // killed.
                    if (process != null && !process.WaitForExit(5000))
                        process.Kill();
                }

                // This is logged whether the process was waited for, killed or never found.
                Trace.WriteLine("Killed autoupdate");

                //post-execution activities here
                var assemblyPath = Assembly.GetExecutingAssembly().Location;
                Trace.WriteLine("assembly path : " + assemblyPath);

                // This directory is used both to find the ".rename" files and as the value
                // forwarded after "-DP".
                var dirName = Path.GetDirectoryName(assemblyPath);
                Trace.WriteLine("dest: dirName : " + dirName);

                List<string> files = new List<string>();
                files.Add("Jalsafen.Client.Deployment.dll");
                files.Add("JalsaFen setup.exe");
                files.Add("JalsaFen setup.exe.config");
                files.Add("Jalsafen.Client.Restart.exe");
                files.Add("Jalsafen.Client.Restart.exe.config");
                files.Add("Jalsafen.Client.AutoUpdate.exe");
                files.Add("Jalsafen.Client.AutoUpdate.exe.config");
                files.Add("Renci.SshNet.dll");
                files.Add("Jalsafen.ServerProxyLight.dll");

                // Only "<name>.rename" files are deleted, looked up in dirName, whatever the
                // current working directory is.
                DeleteFiles(".rename", files.Select(f => Path.Combine(dirName, f)).ToList(), 50);

                Trace.WriteLine("DirectoryCopy");

                // Drops the process id; args.Length is at least 1 here because args[0] was already
                // read.
                String[] setupArgs = new string[args.Length - 1];
                Array.Copy(args, 1, setupArgs, 0, args.Length - 1);

                // Shifts the forwarded arguments right by two so "-DP" and the directory come
                // first.
                string[] prefixedArgs = new string[setupArgs.Length + 2];
                setupArgs.CopyTo(prefixedArgs, 2);
                prefixedArgs[0] = "-DP";
                prefixedArgs[1] = dirName;
                setupArgs = prefixedArgs;
                int j = 0;
                foreach (var item in setupArgs)
                {
                    // Escapes embedded quotes so each element stays intact once wrapped in quotes
                    // below; for example, b"c becomes b\"c.
                    if (item.Contains("\""))
                    {
                        setupArgs[j] = item.Replace("\"", "\\\"");
                    }
                    j++;
                }
                // For setupArgs ["-DP", "C:\app", "x"], joining and wrapping gives "-DP" "C:\app"
                // "x".
                string commandLine = string.Join("\" \"", setupArgs);
                commandLine = "\"" + commandLine + "\"";

                var encargs = StringCipher.Encrypt(commandLine);
                // The setup program receives exactly two quoted arguments: "True" and the
                // encrypted command line.
                commandLine = "\"" + true.ToString() + "\" \"" + encargs + "\"";

                // dirName now holds the full path of the setup executable, not the directory.
                dirName = Path.Combine(dirName, "JalsaFen setup.exe");
                Trace.WriteLine("starting auto");
                // Starts setup without waiting for it, and this process then exits with code 0.
                Process.Start(dirName, commandLine);
                Trace.WriteLine("started auto");
            }
            catch (Exception e)
            {
                Trace.WriteLine("\n\n" + e.ToString() + "\n\n");
                MessageBox.Show("Error occured while restarting the application. Please try again later\n", "Restart Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                // MessageBox.Show is modal, so the exit happens only after the user dismisses the
                // error.
                Environment.Exit(-1); // exit with error                
            }

            Environment.Exit(0); // exit with pass
        }

        private static void RemoveRenameExt(string renameExt, List<string> files)
        {
            foreach (string f in files)
            {
                var rp = f + renameExt;
                if (File.Exists(rp))
                {
                    File.Move(rp, f);
                }
            }
        }

        /// <summary>
        /// Deletes the file named by each path plus renameExt, if it exists. Every pass checks all
        /// paths again, and files already deleted are skipped by File.Exists. If any delete hit an
        /// IOException, it waits 100 ms and recurses with retryCount one lower. With 50 this means
        /// up to 51 passes and about 5 seconds of sleeping. If files stay locked after that, it
        /// returns silently.
        /// </summary>
        private static void DeleteFiles(string renameExt, List<string> files, int retryCount)
        {
            bool retry = false;

            foreach (string f in files)
            {
                var rp = f + renameExt;
                if (File.Exists(rp))
                {
                    try
                    {
                        File.Delete(rp);
                    }
                    catch (IOException)
                    {
                        // Only IOException, such as a file still in use, triggers another pass.
                        retry = true;
                    }
                    catch (Exception)
                    {
                    }

                }
            }

            if (retry)
            {
                if (retryCount > 0)
                {
                    retryCount--;
                    Thread.Sleep(100);
                    DeleteFiles(renameExt, files, retryCount);
                }
            }
        }

        private static bool IsProcessAlive(int id)
        {
            return Process.GetProcesses().Any(x => x.Id == id);
        }

        /// <summary>
        /// The id is parsed inside the lambda, so a non-numeric id throws FormatException once
        /// there is any process to compare against.
        /// </summary>
        private static bool IsProcessAlive(string id)
        {
            return Process.GetProcesses().Any(x => x.Id == int.Parse(id));
        }

        private static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            // Get the subdirectories for the specified directory.
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);
            DirectoryInfo[] dirs = dir.GetDirectories();

            if (!dir.Exists)
            {
                Trace.WriteLine("dir doen not exist");
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: "
                    + sourceDirName);
            }

            // If the destination directory doesn't exist, create it. 
            if (!Directory.Exists(destDirName))
            {
                Trace.WriteLine("CreateDirectory");
                Directory.CreateDirectory(destDirName);
            }

            // Get the files in the directory and copy them to the new location.
            foreach (var file in dir.GetFiles())
            {

                string temppath = System.IO.Path.Combine(destDirName, file.Name);

                Trace.WriteLine("\n\ntemppath: " + temppath);

                file.CopyTo(temppath, true);
            }

            // If copying subdirectories, copy them and their contents to new location.
            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    string temppath = System.IO.Path.Combine(destDirName, subdir.Name);

                    Trace.WriteLine("\n\ntemppath in sub dir: " + temppath);
                    DirectoryCopy(subdir.FullName, temppath, copySubDirs);
                }
            }
        }
    }
}
