// Stand-in for the Ozeki host framework that the program starts through (not the project's own
// code, not served by any registry): plain settings, feature switches, and a boot loader that makes
// a hidden start form, reports the start and runs the message loop until it is stopped.
using System;
using System.Windows.Forms;

namespace Ozeki
{
	public class OzFeature
	{
		public string LogSource;
	}

	public static class OzFeatureWebserver
	{
		public static bool Disabled;
		public static readonly OzFeature Instance = new OzFeature { LogSource = "Webserver" };
	}

	public static class OzFeatureDesktop { public static bool Disabled; }
	public static class OzFeatureEncryption { public static bool Disabled; }
	public static class OzFeatureMyComputer { public static bool Disabled; }

	public static class OzProgramInitializer_Windows
	{
		public static bool TakenOver;
		public static void TakeOver() { TakenOver = true; }
	}

	public class OzAppProfile { }
	public class OzAppProfile10 : OzAppProfile { }

	public enum OzCacheSpace { MEMORY, DISK }

	public static class OzEmbeddedResourceManager
	{
		public static OzCacheSpace CacheSpace;
	}

	public static class ProgramSettings
	{
		public static int DebugPortHTTPS;
		public static int DebugPortHTTP;
		public static int ReleasePortHTTPS;
		public static int ReleasePortHTTP;
		public static bool Protection;
		public static string Obfuscator;
	}

	public static class Labeling
	{
		public static string ServiceName = "";
		public static string ProductName = "";
		public static string ProductDomain = "";
		public static string ProductEmail = "";
		public static string ProductWebsite = "";
		public static string ProductLogo = "";
		public static string OzekiLogo = "";
		public static string CompanyName = "";
	}

	public enum OzRunMode { RunFROMCODE, RunAsService }

	public class ProgramInit
	{
		public static readonly ProgramInit Instance = new ProgramInit();
		public OzRunMode Mode;
	}

	public enum LogLevel { DEBUG, INFO, WARNING, ERROR }

	public static class OzLogger
	{
		public static void Log(string source, LogLevel level, string text)
		{
			Console.Error.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + level + " [" + source + "] " + text);
		}
	}

	/// <summary>
	/// The hidden form on the UI thread that the program posts its start work to.
	/// </summary>
	public class StartApplication : Form
	{
		public static StartApplication Instance;

		public StartApplication()
		{
			ShowInTaskbar = false;
			Opacity = 0;
		}
	}

	public static class BootLoader
	{
		public static string LogSource = "BootLoader";
		public static event EventHandler OnStartCompleted;
		static bool running;

		internal static void Run()
		{
			StartApplication.Instance = new StartApplication();
			IntPtr handle = StartApplication.Instance.Handle;
			running = true;
			OzLogger.Log(LogSource, LogLevel.INFO, "Started");
			if (OnStartCompleted != null)
				OnStartCompleted(null, EventArgs.Empty);
			Application.Run();
		}

		public static void Stop(string reason)
		{
			if (!running)
				return;
			running = false;
			OzLogger.Log(LogSource, LogLevel.INFO, "Stopping " + reason);
			Application.ExitThread();
		}
	}

	public static class OzProgram
	{
		public static OzAppProfile ApplicationProfile;

		/// <summary>
		/// With /run it boots and returns only when BootLoader.Stop has ended the message loop.
		/// </summary>
		public static void Start(string[] args)
		{
			if (Array.IndexOf(args, "/run") >= 0)
				BootLoader.Run();
		}
	}
}
