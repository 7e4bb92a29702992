/*
 * Starts a desktop app on the Ozeki 10 platform. Main installs global exception handlers, disables
 * unused platform features, opens the log file, sets labeling and ports, and then starts the
 * platform with a run argument. When the boot loader reports completion, the main form is created
 * and shown through BeginInvoke. MainFormStop and the ApplicationExit event both stop the boot
 * loader. The static ceo object holds shared state, such as the transport that
 * OzTransportVersionHunter reuses.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using Ozeki;

namespace WebofficeNet
{
    static class Program
    {
        public static string LogPath;
        public static OzFormMain MainForm;
        /// <summary>
        /// Created once when the type loads and shared by all callers.
        /// OzTransportVersionHunter.VersionFinder sets its Transport on first use.
        /// </summary>
        public static ozCEO ceo = new ozCEO();
        public delegate void InvokeDelegate();
        /// <summary>
        ///  The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Runs first because Application.SetUnhandledExceptionMode throws once a window
            // exists, and so that errors during the setup below reach the handlers.
            setupExceptionHandlers();  // global method for error handle defined later in this file
            
            //disable the features that are not used
            OzFeatureWebserver.Disabled = true;
            OzFeatureDesktop.Disabled = true;
            OzFeatureEncryption.Disabled = true;
            OzFeatureMyComputer.Disabled = true;

            try
            {
                // Failures inside setupDirs are caught and logged there, so startup continues even
                // when the log directory cannot be created.
                setupDirs(); //creates the log directory and opens the log file

                Logger.LogInformation(1, "Starting Ozeki 10");
                StartOzeki10();

                Logger.LogInformation(1, "Setting up environment");
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
            }
            catch (Exception e)
            {
                Logger.LogWarning(1014, e.Message + " _stacktrace:" + e.StackTrace);
            }

            // Reached whether the try block finishes or fails. Its errors are logged as warnings
            // rather than rethrown, and the log is closed before Main returns.
            Logger.Close();
        }


        /// <summary>
        /// Setup Exception Handlers
        /// </summary>
        private static void setupExceptionHandlers()
        {
            Application.ApplicationExit += new EventHandler(Application_ApplicationExit);
            Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
            // CatchException routes exceptions on Windows Forms UI threads to
            // Application_ThreadException instead of ending the process. Exceptions on other
            // threads still go to the AppDomain handler.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
        }

        private static void setupDirs()
        {
            try
            {
                // Fixed absolute path. Its folder, taken with GetDirectoryName, goes to
                // OzFileManager.CreateDirIfNe before the log is opened.
                LogPath = @"C:\Program Files\Ozeki\Weboffice\Data\Logs\Webcom.txt";
                string logdir = System.IO.Path.GetDirectoryName(LogPath);
                OzFileManager.CreateDirIfNe(logdir);
                Logger.Open(LogPath);
            }
            catch (Exception e)
            {
                Logger.LogAlert(1009, e.Message);
            }

        }

        /// <summary>
        /// Init Ozeki10 - this will start the Ozeki 10 environment
        /// </summary>
        public static void StartOzeki10()
        {
            ProgramSettingsWeboffice.Init();
            Logger.LogInformation(2, "Startup / applying platform settings");
            OzProgramInitializer_Windows.TakeOver();
            OzImageWrapper_SysDrawing.TakeOver();


            Logger.LogInformation(2, "Startup / creating application profile");
            OzProgram.ApplicationProfile = new OzAppProfile10();


            ProgramSettings.DebugPortHTTPS = 9877;
            ProgramSettings.DebugPortHTTP = 9875;
            ProgramSettings.ReleasePortHTTPS = 9899;
            ProgramSettings.ReleasePortHTTP = 9897;
            OzEmbeddedResourceManager.CacheSpace = OzCacheSpace.DISK;

            // Subscribed before OzProgram.Start, so the completion event is not missed if it is
            // raised during the Start call.
            BootLoader.OnStartCompleted += BootLoader_OnStartCompleted;
            Logger.LogInformation(2, "Startup / starting with run parameter");
            OzProgram.Start(new string[] { "/run" });

        }

        private static void BootLoader_OnStartCompleted(object sender, EventArgs e)
        {
            Logger.LogInformation(2, "Startup / starting completed");
            // BeginInvoke queues form creation onto the thread that owns StartApplication.Instance
            // and returns at once, rather than building UI on the thread raising the event.
            StartApplication.Instance.BeginInvoke((InvokeDelegate)delegate ()
            {
                Logger.LogInformation(3, "Creating main form");
                MainForm = new OzFormMain();
                Logger.LogInformation(3, "Displaying main form");
                MainForm.Show();
            });
        }

        public static void MainFormStop()
        {
            BootLoader.Stop("");
        }

        

        /// <summary>
        /// Handle the UI exceptions by logging them and showing a dialog box.
        /// </summary>
        private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            Logger.LogAlert(int.MaxValue, "ThreadException " + e.Exception?.ToString());
            ExceptionHandling(e.Exception);
        }


        private static void Application_ApplicationExit(object sender, EventArgs e)
        {
            BootLoader.Stop("");
        }

        /// <summary>
        /// Handle the exceptions from threads other than the UI thread
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Logger.LogAlert(int.MaxValue, "UnhandledException " + e.ExceptionObject?.ToString());

            // ExceptionObject is typed as object. Values that are not an Exception only get a
            // generic message box and an alert.
            if (e.ExceptionObject is Exception)
                ExceptionHandling(e.ExceptionObject as Exception);
            else
            {
                MessageBox.Show("Unknown unhandledException " + e?.ToString());
                Logger.LogAlert(int.MaxValue, "Unknown unhandledException " + e?.ToString());
            }
        }

        /// <summary>
        /// Shows the message and stack trace, then only the first inner exception's message; deeper
        /// inner exceptions are not shown. A null argument shows nothing.
        /// </summary>
        static void ExceptionHandling(Exception exception)
        {
            if (exception != null)
            {
                MessageBox.Show(exception.Message + exception.StackTrace);
                if (exception.InnerException != null)
                    MessageBox.Show(exception.InnerException.Message);
            }
        }
    }

}
