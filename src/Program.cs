/*
 * Silently uninstalls one Windows Installer product by starting msiexec.exe from the given system
 * directory with that product's code, and shows a message box if the executable is missing or
 * cannot be started. Main passes Environment.SystemDirectory to doLaunchPJPatchUninstall, which
 * builds the arguments and path, checks that the file exists, then starts the process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;


namespace RemovePJCorrLogExchangeAddin
{
    public class Program
    {
        /// <summary>
        /// Product code handed to msiexec after /x to identify the installed product.
        /// </summary>
        public static readonly string PJ_CORR_LOG_EXCHANGE_ADDIN_GUID = "{85D3766A-C0A0-4B3C-9A6B-31364D1C11DB}";

        public static readonly string MSG_MISSING_MSIEXEC_TITLE = "Required File Missing";
        public static readonly string MSG_MISSING_MSIEXEC = "File not found :\n{0}";

        public static readonly string MSG_PROBLEM_MSIEXEC_TITLE = "Error";
        public static readonly string MSG_PROBLEM_MSIEXEC = "Error launching: msiexec.exe\nError code: {0}";


        private static void Main(string[] args)
        {
            Program p = new Program();

            p.doLaunchPJPatchUninstall( System.Environment.SystemDirectory );
        }

        public void doLaunchPJPatchUninstall(string pSystemDirectory)
        {
            // The /x switch uninstalls and /qn suppresses all installer UI.
            string lCmdLine = " /x " + PJ_CORR_LOG_EXCHANGE_ADDIN_GUID + " /qn";
            Trace.WriteLine(string.Format("doLaunchPJPatchUninstall->CmdLine: {0}", lCmdLine));

            String lMsiExecFullPath = pSystemDirectory + "\\msiexec.exe";
            Trace.WriteLine(string.Format("doLaunchPJPatchUninstall->msiexec.exe Path: {0}", lMsiExecFullPath));

            // Alert if exe does not exist
            if (false == File.Exists(lMsiExecFullPath))
            {
                MessageBox.Show(string.Format( MSG_MISSING_MSIEXEC, lMsiExecFullPath), MSG_MISSING_MSIEXEC_TITLE);
                return;
            }

            // Launch it
            Process lRunPJPatchUninstaller = new Process();
            try
            {
                lRunPJPatchUninstaller.StartInfo.FileName = lMsiExecFullPath;
                lRunPJPatchUninstaller.StartInfo.Arguments = lCmdLine;

                // ErrorDialog only takes effect with shell execute, letting Windows show its own
                // dialog when the start fails.
                lRunPJPatchUninstaller.StartInfo.UseShellExecute = true;
                lRunPJPatchUninstaller.StartInfo.ErrorDialog = true;
                // Start returns without waiting, so msiexec's outcome and exit code are never seen
                // here.
                lRunPJPatchUninstaller.Start();
            }
            catch (Win32Exception ex)
            {
                MessageBox.Show(string.Format( MSG_PROBLEM_MSIEXEC, ex.NativeErrorCode ), MSG_PROBLEM_MSIEXEC_TITLE );
                return;
            }
        }
    }
}
