/*
 * Routes error text to the log, a message box or the console according to the ErrMsgOutType bit
 * flags, and offers a yes/no dialog and plain debug logging.
 */
using log4net;
using System;
using System.Reflection;
using System.Windows.Forms;

namespace TalroLor {
    public static class MyMessages {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public const int EM_CONSOLE = 1;
        public const int EM_MSG_BOX = 2;
        public const int EM_LOG = 4;

        /// <summary>
        /// Bit set of EM_ values; the default logs and shows a message box.
        /// </summary>
        public static int  ErrMsgOutType = EM_MSG_BOX | EM_LOG;

        public static void ErrMsg(string msg) {
            if ((ErrMsgOutType & EM_LOG) > 0) {
                logger.Debug(msg);
            }
            // A message box takes precedence, so the console is used only when EM_MSG_BOX is
            // clear, and then it blocks until a key is pressed.
            if ((ErrMsgOutType & EM_MSG_BOX) > 0) {
                MessageBox.Show(msg);
            } else if ((ErrMsgOutType & EM_CONSOLE) > 0) {
                Console.WriteLine(msg);
                Console.ReadKey();
            }
        }
        public static void Waiting() {
            if ((ErrMsgOutType & EM_CONSOLE) > 0) {
                Console.Write("Type a key...");
                Console.ReadKey();
                Console.WriteLine();
            }
        }
        public static bool GetYesNoPrompt(string msg,string hdr) {
            bool ret = false;
            var res = MessageBox.Show(msg,hdr,MessageBoxButtons.YesNo);
            if (res == DialogResult.Yes) ret = true;
            return ret;
        }
        public static bool GetYesNoPrompt(string msg) {
            return GetYesNoPrompt(msg,"");
        }
        /// <summary>
        /// Logs at debug level whatever ErrMsgOutType holds.
        /// </summary>
        public static void LogMsg (string msg) {
            logger.Debug(msg);
        }
    }
}
