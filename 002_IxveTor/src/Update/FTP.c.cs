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

				FtpWebResponse response = (FtpWebResponse)request.GetResponse();
				Stream responseStream   = response.GetResponseStream();
				StreamReader reader     = new StreamReader(responseStream);
				string version          = reader.ReadToEnd();
				reader.Close();
				response.Close();
				return version;
			}
			catch
			{
				return "";
			}
		}

	}
}
