/*
 * Starts external programs and waits on them, and polls the process list for windows by title.
 * RunCmd is the worker behind its two short overloads: it starts the program, optionally captures
 * its output, waits up to a timeout, kills and retries on a hang, and leaves the exit code and
 * error text in static fields. The static noRedirect and useShell flags act as one-shot options: a
 * caller sets them before RunCmd, and RunCmd resets both when it returns.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using System.Diagnostics;

namespace TalroLor {
    public static class MyProcesses {
        /// <summary>
        /// RunCmdError and RunCmdExitCode describe only the most recent RunCmd; they are reset at
        /// its start.
        /// </summary>
        public static string RunCmdError = null;
        public static int  RunCmdExitCode = -1;
        public static bool noRedirect = false;
        public static bool useShell = false;

        /// <summary>
        /// Keeps the UI responsive while waiting by pumping messages every 100 ms; e.g. a delay of
        /// 250 runs three passes, about 300 ms, and a delay of 0 or less returns at once.
        /// </summary>
        public static void WaitLoop (int delay) {
            int i = 0, s = 100;
            for (i = 0; i < delay; i += s) {
                Application.DoEvents();
                Thread.Sleep(s);
            }
        }
        /// <summary>
        /// Reports true only for a 64-bit process on Windows major version 6 or later where the
        /// "Program Files (x86)" folder exists.
        /// </summary>
        public static bool Is64Bit() {
            //Checks if we're in a 64 bit environment
            bool Is64Bit=false;

            if (IntPtr.Size == 8 && Environment.OSVersion.Version.Major >= 6)
            {
                string oldInstall32="c:/Program Files (x86)";
                if (Directory.Exists(oldInstall32))
                    Is64Bit=true;
            }
            return Is64Bit;
        }
        public static string RunCmd ( string cmdLine, string cmdParms, bool hide, int timeOutMSec) {
            return RunCmd(cmdLine, cmdParms,  hide,  timeOutMSec, false, false, 0);
        }
        public static string RunCmd ( string cmdLine, string cmdParms, bool hide, int timeOutMSec, bool noMsgOnTimeout) {
            return RunCmd(cmdLine, cmdParms, hide, timeOutMSec, noMsgOnTimeout, false,0);
        }
        public static string RunCmd (string cmdLine, string cmdParms, bool hide, int timeOutMSec,
            bool noMsgOnTimeout, bool nologparm, int maxRetries) {
            string ret = "";
            Process process = null;
            try {
                string tfn = cmdLine;
                string parms = cmdParms;
                RunCmdError = "";
                RunCmdExitCode = -1;
                // Turns the retry count into an attempt count: 0 gives one run, 2 gives three.
                maxRetries++;

                for (int tries = 0; tries < maxRetries; tries++) {
                    if (process != null) process.Dispose();
                    process = new Process();
                    process.StartInfo.FileName = tfn;
                    process.StartInfo.Arguments = parms;
                    // nologparm keeps the arguments out of the log.
                    if (!nologparm) MyMessages.LogMsg("RUN:" + cmdLine + ":" + cmdParms);
                    else MyMessages.LogMsg("RUN:" + cmdLine + ":...???...");
                    if (hide) {
                        if (useShell) process.StartInfo.UseShellExecute = true;
                        else process.StartInfo.UseShellExecute = false;
                        process.StartInfo.CreateNoWindow = true;
                        if (!noRedirect) {
                            process.StartInfo.RedirectStandardOutput = true;
                            process.StartInfo.RedirectStandardError = true;
                        }
                    } else {
                        if (useShell) process.StartInfo.UseShellExecute = true;
                        else process.StartInfo.UseShellExecute = false;
                        process.StartInfo.CreateNoWindow = false;
                        process.StartInfo.RedirectStandardOutput = false;
                        process.StartInfo.RedirectStandardError = false;
                    }
                    // A wait cursor is shown only for unbounded (negative) or
                    // longer-than-five-second timeouts.
                    if (timeOutMSec < 0 || timeOutMSec > 5000) Cursor.Current = Cursors.WaitCursor;
                    process.Start();
                    // Both pipes are drained while the program runs, so one that writes more than a
                    // pipe holds is not blocked until the timeout.
                    Task<string> outText = null, errText = null;
                    if (hide && !noRedirect) {
                        outText = process.StandardOutput.ReadToEndAsync();
                        errText = process.StandardError.ReadToEndAsync();
                    }
                    if (timeOutMSec < 0 || timeOutMSec > 5000) Cursor.Current = Cursors.Default;
                    // A negative timeout waits until the program ends.
                    if (timeOutMSec < 0) process.WaitForExit();
                    else process.WaitForExit(timeOutMSec);

                    if (hide) {
                        if (process.HasExited) {
                            // With noRedirect set no reader was started, so the result stays null
                            // and RunCmdError keeps its empty value.
                            ret = null;
                            if (!noRedirect) ret = outText.Result;
                            if(!noRedirect) RunCmdError = errText.Result;
                            RunCmdExitCode = process.ExitCode;
                            break;
                        } else {
                            // Takes the program name after the last backslash or slash for the
                            // message, e.g. "C:/tools/x.exe" gives "x.exe".
                            int z1 = cmdLine.LastIndexOf('\\');
                            int z2 = cmdLine.LastIndexOf('/');
                            if (z1 < z2) z1 = z2;
                            string prog;
                            if (z1 > 0) prog = cmdLine.Substring(z1+1);
                            else prog = cmdLine;
                            process.Kill();
                            ret = "";
                            // Between attempts it waits ten seconds; on the last attempt the error
                            // box appears only from the third attempt on (tries above 1), while a
                            // first or second final attempt is just logged, followed by a
                            // ten-second wait and an exit from the loop.
                            if (!noMsgOnTimeout) {
                                string errMsg = "Process (" + prog + ") is not responding";
                                if (tries+1 < maxRetries) {
                                    errMsg += "\nRetrying...";
                                    Cursor.Current = Cursors.WaitCursor;
                                    WaitLoop(10000);
                                    Cursor.Current = Cursors.Default;
                                } else {
                                    if (tries > 1) {
                                        MyMessages.ErrMsg(errMsg);
                                    }
                                    else {
                                        MyMessages.LogMsg (errMsg + "No retries, sleeping and returning");
                                        WaitLoop (10000);
                                        break;
                                    }
                                }
                            }
                            // Reached after every timeout except the early break above; with
                            // noMsgOnTimeout the next attempt starts without a pause.
                            MyMessages.LogMsg("  :" + timeOutMSec.ToString() + ":" + cmdLine);
                            if (!nologparm) MyMessages.LogMsg("  " + cmdParms);
                            if(tries+1 < maxRetries) MyMessages.LogMsg("Retrying...");
                        }
                    } else {
                        // A visible program is not captured or checked: after the wait the call
                        // returns an empty string with exit code -99, and no retry is made.
                        ret = "";
                        WaitLoop(500);
                        RunCmdExitCode = -99;
                        break;
                    }
                }
            } catch (Exception ex) {
                    MyMessages.ErrMsg("RunCmd:Crashed:" + ex.Message);
                    MyMessages.LogMsg("Crashed:" + cmdLine);
            } finally {
                if (process != null) process.Dispose();
                // The one-shot options are cleared on every return, including after an exception.
                noRedirect = false;
                useShell = false;
            }
            return ret;
        }
        /// <summary>
        /// Waits two seconds, then polls every half second until no process has a main window title
        /// equal to windowTitle, ignoring case; errors end the wait and are only logged.
        /// </summary>
        public static void WaitForProcessEnd (string windowTitle) {
            try {
                string pn = windowTitle.ToUpper();
                WaitLoop(2000);
                Application.DoEvents();
                while (true) {  //wait for process to end
                    Process[] runningProcesses = Process.GetProcesses();
                    int i;
                    int tl = runningProcesses.GetLength(0);
                    for (i = 0; i < tl; i++) {
                        Process process = runningProcesses[i];
                        string wt = process.MainWindowTitle.ToUpper();
                        if (pn == wt) {
                            break;
                        }
                    }
                    // Reaching the end of the list without a break means no match remains.
                    if (i >= tl) break;
                    WaitLoop(500);
                }
            } catch (Exception ex) {
                MyMessages.LogMsg("Crashed in WaitForProcessEnd:" + ex.Message);
            }
        }
        /// <summary>
        /// Matches the whole main window title case-insensitively; a failure while reading
        /// processes returns false.
        /// </summary>
        public static bool IsProcessRunning (string windowTitle) {
            bool running = false;
            try {
                string pn = windowTitle.ToUpper();
                Process[] runningProcesses = Process.GetProcesses();
                int i;
                int tl = runningProcesses.GetLength(0);
                for (i = 0; i < tl; i++) {
                    Process process = runningProcesses[i];
                    string wt = process.MainWindowTitle.ToUpper();
                    if (pn == wt) {
                        running = true;
                        break;
                    }
                }
            } catch (Exception ex) {
                MyMessages.LogMsg("Crashed in IsProcessRunning:" + ex.Message);
            }
            return running;
        }
        /// <summary>
        /// Returns process names only, in the order the system lists them, with duplicates for
        /// multiple instances.
        /// </summary>
        public static string [] GetProcesses() {
            Process[] runningProcesses = Process.GetProcesses();
            int i;
            int tl = runningProcesses.GetLength(0);
            string [] ih = new string[tl];
            for (i = 0; i < tl; i++) {
                Process process = runningProcesses[i];
                ih[i] = process.ProcessName;
            }
            return ih;
        }
    }
}
