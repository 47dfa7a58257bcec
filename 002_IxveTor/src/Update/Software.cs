/*
 * Checks an FTP folder for a newer installer and runs it. UpdateAvailable compares the version
 * string on the server with the running one, DownloadCurrentVersion saves the installer under the
 * user's application data folder, and StartUpdate launches that file and ends this process, so it
 * belongs after a successful download.
 */
using System;
using System.Net;
using System.IO;
using System.Net.NetworkInformation;
using System.Windows;
using System.Diagnostics;

namespace IxveTor.Update
{
	public class Software
	{
		/// <summary>
		/// Expression-bodied, so both URLs follow any later change to folderURL.
		/// </summary>
		private static string			fileURL							=> folderURL + "SetupWizard.msi";
		public static string			folderURL { get; set; }		= @"ftp://downloads.example/software/current/";
		private static string			versionURL						=> folderURL + "version";
		private static readonly string	DownloadFolderPath				= Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar + "Sample Hobby CarSystem" + Path.DirectorySeparatorChar + "Update";
		private static readonly string	DownloadFilePath				= DownloadFolderPath + Path.DirectorySeparatorChar + "SetupWizard.msi";

		public static bool UpdateAvailable(string versionID)
		{
			string currentVersion;
			try
			{
				FtpWebRequest request = (FtpWebRequest)WebRequest.Create(Software.versionURL);
				request.Method = WebRequestMethods.Ftp.DownloadFile;

				request.Credentials = new NetworkCredential("<FTP_USER>", "<FTP_PASSWORD>");

				using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
				using (StreamReader reader = new StreamReader(response.GetResponseStream()))
				{
					currentVersion = reader.ReadToEnd().Trim();
				}
			}
			catch (Exception)
			{
				// On any download failure the server version is taken as equal, so the method
				// reports no update; any difference, not only a higher number, counts as an
				// update.
				currentVersion = versionID;
			}
			return versionID != currentVersion;
		}

		public static bool DownloadCurrentVersion()
		{
			if (!Directory.Exists(DownloadFolderPath))
			{
				Directory.CreateDirectory(DownloadFolderPath);
			}

			// Folder and file setup runs outside the try, so an IO exception here propagates
			// instead of returning false.
			if (File.Exists(DownloadFilePath))
			{
				File.Delete(DownloadFilePath);
			}

			FtpWebRequest request = (FtpWebRequest)WebRequest.Create(fileURL);
			request.Credentials   = new NetworkCredential("<FTP_USER>", "<FTP_PASSWORD>");
			request.Method        = WebRequestMethods.Ftp.DownloadFile;

			
			try
			{
				using (Stream responseStream = request.GetResponse().GetResponseStream())
				using (Stream fileStream = File.Create(DownloadFilePath))
				{
					byte[] buffer = new byte[10240];
					int read;
					while ((read = responseStream.Read(buffer, 0, buffer.Length)) > 0)
					{
						fileStream.Write(buffer, 0, read);
					}

				}
			}
			catch
			{
				return false;
			}
			return true;
		}

		public static void StartUpdate()
		{
			// UseShellExecute opens the .msi through its file association, since it is not an
			// executable; Environment.Exit(0) then ends this process at once.
			Process.Start(new ProcessStartInfo(DownloadFilePath) { UseShellExecute = true });
			Environment.Exit(0);
		}

	}
}
