using System;
using Jalsafen.Client.Deployment.Client;

namespace Jalsafen.Client.Setup
{
    /// <summary>
    /// JalsaFen setup.exe: starts the deployment application.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            SetupApplication.Main(args);
        }
    }
}
