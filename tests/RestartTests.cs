/*
 * Tests private static methods of a Restart type, reached by reflection from a separately loaded
 * assembly. They cover removal of leftover renamed files and a process-liveness check. CallRestart
 * picks the overload by exact parameter types and unwraps invocation errors, so the tests can
 * assert on the real exception type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Xunit;

namespace Jalsafen.Client.Tests
{
    public class RestartTests
    {
        private static object CallRestart(string name, Type[] parameterTypes, params object[] args)
        {
            Type restart = Assembly.Load("Jalsafen.Client.Restart").GetType("Jalsafen.Client.Restart.Restart");
            MethodInfo method = restart.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static, null, parameterTypes, null);
            try
            {
                return method.Invoke(null, args);
            }
            catch (TargetInvocationException e)
            {
                // Reflection wraps thrown exceptions in TargetInvocationException; rethrowing the
                // inner one lets Assert.Throws match FormatException.
                throw e.InnerException;
            }
        }

        [Fact]
        public void DeleteFilesRemovesOnlyRenamedListedFiles()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            string previous = Environment.CurrentDirectory;
            try
            {
                // Files are created by relative name, so the current directory is pointed at a
                // fresh temp folder and restored before that folder is deleted.
                Environment.CurrentDirectory = folder;
                File.WriteAllText("Jalsafen.Client.Deployment.dll.rename", "old");
                File.WriteAllText("Jalsafen.Client.Deployment.dll", "new");
                File.WriteAllText("Other.dll.rename", "other");

                // The second listed name has no file on disk, so a missing entry must not cause a
                // failure.
                CallRestart("DeleteFiles", new[] { typeof(string), typeof(List<string>), typeof(int) },
                    ".rename", new List<string> { "Jalsafen.Client.Deployment.dll", "JalsaFen setup.exe" }, 50);

                Assert.False(File.Exists("Jalsafen.Client.Deployment.dll.rename"));
                Assert.True(File.Exists("Jalsafen.Client.Deployment.dll"));
                // A file with the suffix whose base name is not listed must survive.
                Assert.True(File.Exists("Other.dll.rename"));
            }
            finally
            {
                Environment.CurrentDirectory = previous;
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void IsProcessAliveFindsThisProcessAndRejectsNonNumericId()
        {
            Type[] byString = { typeof(string) };
            Assert.True((bool)CallRestart("IsProcessAlive", byString, Process.GetCurrentProcess().Id.ToString()));
            // A non-numeric id throws instead of returning false.
            Assert.Throws<FormatException>(() => CallRestart("IsProcessAlive", byString, "abc"));
        }
    }
}
