/*
 * Runs the server installation from a button click. It blocks re-entry and shows tab 8, then
 * checks the repository URI, downloads images and may prepare a picture thread before running the
 * install. Afterwards it stops that thread if it was started, restores the earlier tab and exits
 * if asked to. Helpers log messages, adding a failure marker once setup has failed, and let the
 * user add a store location.
 */
using System;
using System.Windows.Forms;
using System.Threading;

using GalsaLix;
using Dotnetrix_Samples;

namespace ServTermInstall
{

    public partial class Form1 : Form
    {

        private void button1_Click(object sender, System.EventArgs e)
        {
            // Ignore the click while a download is running or another setup is in progress;
            // inSetup is cleared again on every later return path so the button works next time.
            if (DownLoading() || inSetup == true)
                 return;
            inSetup = true;
            int orig = tabControl1.SelectedIndex;

            SelectTabPage(8);
            lbStatusMsg.Text = "";
            lbProgressBar.Text = "";
            lbFinalMessage.Text = "";

            string repo = ServerSetup.getInstance().RepoUri;
            if (!CheckURL(repo))
            {
                inSetup = false;
                MessageBox.Show("The URI is invalid:" + repo);
                return;
            }

            if (DownloadImages() && !bExited)
            {
                if (ServerSetup.getInstance().picCnt > 0 && ServerSetup.getInstance().showPix == true && !String.IsNullOrEmpty(imageDestDir))
                {
                    pixLooper = new PixLoop(pictureBox1);
                    // The thread is only created here, not started, so the check below acts only
                    // if something else started it.
                    this.pixThread = new Thread(new ThreadStart(this.pixLooper.LoopThePix));
                }
                DoServerInstall();
                if (pixThread != null)
                {
                    // Join throws on an Unstarted thread, so only a started thread is aborted and
                    // joined before TopMost is cleared.
                    if (pixThread.ThreadState != System.Threading.ThreadState.Unstarted)
                    {
                        pixThread.Abort();
                        pixThread.Join();
                        this.TopMost = false;
                    }
                }
 
            }

            inSetup = false;
            // Unless the install ended on tab 7, go back to the tab shown before the click; tab 3
            // maps to tab 0 instead.
            if (tabControl1.SelectedIndex != 7)
            {
                if (orig == 3)
                    orig = 0;
                SelectTabPage(orig);
            }
            if (mustQuit == true)
                Application.Exit();
        }

        private void ListLogMsg(string str)
        {
            if (setupFailed)
                str = "*SETUP FAILED*" + str;
            logger.Debug(str);
        }

        private bool DoEnterNewLocation(out string locnId)
        {
            bool retval = false;
            locnId = "";
            try
            {
                EnterLocation showDialogue = new EnterLocation();
                showDialogue.ShowDialog();

                // Cancel or an empty location both count as failure and log the message below.
                if (showDialogue.DialogResult == DialogResult.OK && EnterLocation.location.Length > 0)
                {
                    Altadll aDll = new Altadll();
                    aDll.ReadRegData();
                    string nextId = aDll.AddLocation(EnterLocation.location, mAltaId, mAltaKey);
                    logger.Debug("Adding location " + EnterLocation.location);
                    // An empty id from AddLocation leaves retval false and locnId empty.
                    if (nextId.Length > 0)
                    {
                        retval = true;
                        locnId = nextId;
                    }
                }
                else
                {
                    ListLogMsg("Must define store locations first.");
                }
                showDialogue.Dispose();
            }
            catch (Exception e)
            {
                // Any exception is logged and the method returns false; the dialog is not disposed
                // on this path.
                logger.Error("Crash DoEnterNewLocation:" + e.Message, e);
            }
            return retval;
        }

        public void LogXstep(string str, int step)
        {
            // For example, "Copy" with step 3 logs "Copy:3".
            ListLogMsg(str + ":" + step);
        }

    }
}
