using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace ServTermInstall
{
    /// <summary>
    /// Slideshow of the downloaded pictures during the install. LoopThePix runs on its own thread
    /// until the thread is aborted.
    /// </summary>
    public class PixLoop
    {
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private const int showMsecs = 5000;     // time each picture is shown
        private PictureBox pictureBox;

        public PixLoop(PictureBox pictureBox)
        {
            this.pictureBox = pictureBox;
        }

        public void LoopThePix()
        {
            try
            {
                ServerSetup serverSetup = ServerSetup.getInstance();
                for (int i = 0; ; i = (i + 1) % serverSetup.picCnt)
                {
                    string fname = Path.Combine(Form1.imageDestDir, serverSetup.PicNames[i]);
                    if (File.Exists(fname))
                    {
                        Image img = Image.FromFile(fname);
                        // the picture box belongs to the UI thread
                        pictureBox.BeginInvoke(new MethodInvoker(delegate { ShowPic(img); }));
                    }
                    Thread.Sleep(showMsecs);
                }
            }
            catch (ThreadAbortException)
            {
                // the install is done
            }
            catch (Exception ex)
            {
                logger.Error("LoopThePix:" + ex.Message, ex);
            }
        }

        private void ShowPic(Image img)
        {
            Image old = pictureBox.Image;
            pictureBox.Image = img;
            if (old != null) old.Dispose();
        }
    }
}
