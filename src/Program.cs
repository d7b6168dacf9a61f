/*
 * Sets up and runs the WinForms application on an STA thread. Main forces the invariant culture,
 * hooks both UI-thread and unhandled exceptions to an error message box, and initializes the theme
 * before any control is created. It then calls NLAtualizaChamada.Conferir, which launches
 * nl-atualiza.exe without waiting for it, and finally enters the message loop with MainForm.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using SensiSync.UI;

namespace SensiSync
{
    internal static class NLAtualizaChamada
    {
        /// <summary>
        /// Does nothing unless both nl-atualiza.exe and nl-versao.txt exist in the folder, which
        /// defaults to the app's base directory. Any exception is swallowed, so startup continues
        /// either way.
        /// </summary>
        public static void Conferir(bool forcar = false, string pasta = null)
        {
            try
            {
                if (pasta == null) pasta = AppDomain.CurrentDomain.BaseDirectory;
                string upd = System.IO.Path.Combine(pasta, "nl-atualiza.exe");
                if (!System.IO.File.Exists(upd))
                    return;
                string baseDir = System.IO.Path.Combine(pasta, "nl-versao.txt");
                if (!System.IO.File.Exists(baseDir))
                    return;
                // Passes this process's id, plus --forcar when requested; for pid 4120 and forcar
                // false the arguments are "--pid 4120".
                System.Diagnostics.ProcessStartInfo si = new System.Diagnostics.ProcessStartInfo(upd, "--pid " + System.Diagnostics.Process.GetCurrentProcess().Id + (forcar ? " --forcar" : ""));
                si.UseShellExecute = false;
                si.CreateNoWindow = true;
                si.WorkingDirectory = pasta;
                // Dispose frees only the local Process handle; the started process is not awaited
                // and keeps running.
                System.Diagnostics.Process.Start(si).Dispose();
            }
            catch (Exception) { }
        }
    }

    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            // Numbers must format with a dot everywhere,
            // regardless of the machine's regional settings.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.ThreadException += (s, e) => ShowCrash(e.Exception);
            // ExceptionObject may not be an Exception, so the cast can yield null and the message
            // then shows only its heading.
            AppDomain.CurrentDomain.UnhandledException += (s, e) => ShowCrash(e.ExceptionObject as Exception);
            // Runs before any control is built, because control constructors read Theme colours
            // and scaling.
            Theme.Init();
            NLAtualizaChamada.Conferir(false, null);
            Application.Run(new MainForm());
        }

        private static void ShowCrash(Exception e)
        {
            MessageBox.Show("Ocorreu um erro inesperado:\n\n" + e, "SensiSync", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
