/*
 * Downloads a text file from an FTP URL with fixed credentials and returns its content; any
 * failure returns an empty string, which callers cannot tell apart from an empty file.
 */
using System.Net;
using System.IO;
using System.Net.NetworkInformation;
using System.Windows;

namespace IxveTor.Update
{
	public static class FTP
	{
		public static string GetTextFile(string url)
		{
			try
			{
				FtpWebRequest request = (FtpWebRequest)WebRequest.Create(url);
				request.Method        = WebRequestMethods.Ftp.DownloadFile;

				request.Credentials = new NetworkCredential("<FTP_USER>", "<FTP_PASSWORD>");

				using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
				using (StreamReader reader = new StreamReader(response.GetResponseStream()))
				{
					return reader.ReadToEnd();
				}
			}
			catch
			{
				return "";
			}
		}

	}
}
