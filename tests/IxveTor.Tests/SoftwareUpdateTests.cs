using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using IxveTor.Update;
using Xunit;

namespace IxveTor.Tests
{
    /// <summary>
    /// The update server is Debian's pyftpdlib on 127.0.0.1, serving a folder with the version
    /// file and the installer, with the user and password the program logs in with.
    /// </summary>
    public class SoftwareUpdateTests
    {
        [Fact]
        public void NewVersionIsFoundAndItsInstallerDownloaded()
        {
            string served = Directory.CreateDirectory(Path.Combine(TempAppData.Folder, "ftp")).FullName;
            File.WriteAllText(Path.Combine(served, "version"), "2.1.0.0\n");
            byte[] installer = { 0xD0, 0xCF, 0x11, 0xE0, 1, 2, 3 };
            File.WriteAllBytes(Path.Combine(served, "SetupWizard.msi"), installer);

            // Binding to port 0 lets the system pick a free port. The listener is stopped at once
            // so the server can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            using (Process server = Process.Start("/usr/bin/python3", $"-m pyftpdlib -i 127.0.0.1 -p {port} -d \"{served}\" -u \"<FTP_USER>\" -P \"<FTP_PASSWORD>\""))
            {
                try
                {
                    WaitForPort(port);
                    Software.folderURL = $"ftp://127.0.0.1:{port}/";

                    Assert.True(Software.UpdateAvailable("2.0.0.0"));
                    Assert.False(Software.UpdateAvailable("2.1.0.0"));
                    Assert.True(Software.DownloadCurrentVersion());
                    // The download lands under ApplicationData, which TempAppData's
                    // XDG_CONFIG_HOME places inside the temporary folder on Linux.
                    string downloaded = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Sample Hobby CarSystem", "Update", "SetupWizard.msi");
                    Assert.Equal(installer, File.ReadAllBytes(downloaded));
                }
                finally
                {
                    server.Kill();
                    server.WaitForExit();
                }
            }

            // With the server gone, UpdateAvailable returns false even for an older version.
            Assert.False(Software.UpdateAvailable("2.0.0.0"));
        }

        private static void WaitForPort(int port)
        {
            // It makes at most 100 tries 50 ms apart, about five seconds. If the port never opens,
            // the loop simply ends, and the first Software call fails instead.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (TcpClient client = new TcpClient("127.0.0.1", port)) return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(50);
                }
            }
        }
    }
}
