// Stand-in for the Ozeki host framework (not the project's own code, not served by any
// registry): files, strings, the registry's proxy setting and images, each doing the real work.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Microsoft.Win32;

namespace Ozeki
{
	public static class OzFileManager
	{
		public static string DataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "WebofficeNet");

		public static void CreateDirIfNe(string dir)
		{
			if (!Directory.Exists(dir))
				Directory.CreateDirectory(dir);
		}

		public static string ReadFile(string path, Encoding encoding)
		{
			return File.ReadAllText(path, encoding ?? Encoding.UTF8);
		}

		public static void WriteFile(string path, string text)
		{
			File.WriteAllText(path, text, Encoding.UTF8);
		}
	}

	public static class OzCommonStrings
	{
		public static string sha512(string text)
		{
			using (SHA512 sha = SHA512.Create()) {
				StringBuilder sb = new StringBuilder();
				foreach (byte b in sha.ComputeHash(Encoding.UTF8.GetBytes(text)))
					sb.Append(b.ToString("x2"));
				return sb.ToString();
			}
		}

		/// <summary>
		/// Makes a text (a URL) into a safe file name: every sign that is not a letter, digit, '.'
		/// or '-' becomes '_'.
		/// </summary>
		public static string ToFileName(string text)
		{
			StringBuilder sb = new StringBuilder();
			foreach (char c in text)
				sb.Append(char.IsLetterOrDigit(c) || c == '.' || c == '-' ? c : '_');
			return sb.ToString();
		}

		public static void GetHostPort(string hostPort, out string host, out int port)
		{
			int colon = hostPort.LastIndexOf(':');
			host = colon < 0 ? hostPort : hostPort.Substring(0, colon);
			if (colon < 0 || !int.TryParse(hostPort.Substring(colon + 1), out port))
				port = 80;
		}

		public static string UrlEncode(string text, Encoding encoding)
		{
			return HttpUtility.UrlEncode(text, encoding);
		}
	}

	public static class OzRegistryKnown
	{
		/// <summary>
		/// The user's proxy from the registry (Internet Settings); none set means disabled. False
		/// only where the read fails.
		/// </summary>
		public static bool ProxyEnabled(out string proxy, out bool enabled, out string error)
		{
			proxy = "";
			enabled = false;
			error = null;
			try {
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings")) {
					if (key == null)
						return true;
					enabled = Convert.ToInt32(key.GetValue("ProxyEnable", 0)) != 0;
					proxy = (string)key.GetValue("ProxyServer", "");
				}
				return true;
			} catch (Exception e) {
				error = e.Message;
				return false;
			}
		}
	}

	public class OzImageWrapper_SysDrawing
	{
		public readonly Image Image;

		OzImageWrapper_SysDrawing(Image image)
		{
			Image = image;
		}

		public static bool TakenOver;

		public static void TakeOver()
		{
			TakenOver = true;
		}

		public static OzImageWrapper_SysDrawing CreateFromDotNetObj(Image image)
		{
			return new OzImageWrapper_SysDrawing(image);
		}
	}

	/// <summary>
	/// An image file; setting Image writes it (as PNG) to Path, creating its folder.
	/// </summary>
	public class OzImg
	{
		public readonly string Path;
		OzImageWrapper_SysDrawing image;

		public OzImg(string path)
		{
			Path = path;
		}

		public string FileName
		{
			get { return System.IO.Path.GetFileName(Path); }
		}

		public OzImageWrapper_SysDrawing Image
		{
			get { return image; }
			set {
				image = value;
				OzFileManager.CreateDirIfNe(System.IO.Path.GetDirectoryName(Path));
				value.Image.Save(Path, ImageFormat.Png);
			}
		}
	}
}
