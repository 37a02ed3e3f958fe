/*
 * Tests how Program.doLaunchPJPatchUninstall behaves when given a fresh temporary directory as the
 * msiexec location, in three cases: msiexec is missing, a stub msiexec logs its arguments, or
 * msiexec cannot start. Message-box cases capture the open box's title and text through
 * ReadMessageBox. The launch case polls for the stub's log file.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace RemovePJCorrLogExchangeAddin.Tests
{
    public class ProgramTests
    {
        // Runs pAction, which shows one message box; returns the box's title and text, read and
        // closed from inside its modal loop (Mono keeps the text in the form's field msgbox_text).
        private static string[] ReadMessageBox(Action pAction)
        {
            string[] lBox = null;
            System.Windows.Forms.Timer lTimer = new System.Windows.Forms.Timer();
            // A WinForms timer ticks only while a message loop runs, so this fires inside the
            // message box's modal loop. It stops before closing the form, so it handles exactly
            // one box.
            lTimer.Tick += (pSender, pArgs) =>
            {
                if (Application.OpenForms.Count > 0)
                {
                    lTimer.Stop();
                    Form lForm = Application.OpenForms[0];
                    FieldInfo lText = lForm.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    lBox = new string[] { lForm.Text, (string)lText.GetValue(lForm) };
                    lForm.Close();
                }
            };
            lTimer.Start();
            pAction();
            lTimer.Dispose();
            // Fails the test if pAction returned without ever showing a form.
            Assert.NotNull(lBox);
            return lBox;
        }

        private static string NewDirectory()
        {
            // A random name under the temp path gives each test its own empty directory.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        }

        [Fact]
        public void MissingMsiExecShowsFileNotFound()
        {
            string lDir = NewDirectory();
            string[] lBox = ReadMessageBox(() => new Program().doLaunchPJPatchUninstall(lDir));
            // The expected path joins the directory and file name with a backslash.
            Assert.Equal(new string[] { Program.MSG_MISSING_MSIEXEC_TITLE, string.Format(Program.MSG_MISSING_MSIEXEC, lDir + "\\msiexec.exe") }, lBox);
        }

        [Fact]
        public void UninstallStartsMsiExecWithProductCode()
        {
            string lDir = NewDirectory();
            // Copies the stub from the stubs directory, four levels above the test output
            // directory.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/msiexec.exe"), lDir + "/msiexec.exe");
            string lLog = lDir + "/msiexec.log";
            new Program().doLaunchPJPatchUninstall(lDir);
            // The launch returns without waiting for the process, so this polls up to 100 times at
            // 100 ms each, about 10 seconds, for the stub's log.
            for (int lWait = 0; lWait < 100 && false == File.Exists(lLog); lWait++)
            {
                Thread.Sleep(100);
            }
            Assert.Equal("/x " + Program.PJ_CORR_LOG_EXCHANGE_ADDIN_GUID + " /qn\n", File.ReadAllText(lLog));
        }

        [Fact]
        public void MsiExecThatCannotStartShowsNativeErrorCode()
        {
            string lDir = NewDirectory();
            // The file is written as plain text and is not marked executable, so starting it
            // fails. The box is expected to show the native error code.
            File.WriteAllText(lDir + "/msiexec.exe", "#!/bin/sh\n");
            string[] lBox = ReadMessageBox(() => new Program().doLaunchPJPatchUninstall(lDir));
            Assert.Equal(new string[] { Program.MSG_PROBLEM_MSIEXEC_TITLE, string.Format(Program.MSG_PROBLEM_MSIEXEC, 5) }, lBox);
        }
    }
}
