/*
 * Shows a small fixed-size dialog with a text box and OK and Cancel buttons, and copies the
 * trimmed text into the static location on every change.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ServTermInstall
{
    /// <summary>
    /// Dialog to type the name of a new store location; the name is left in location.
    /// </summary>
    public class EnterLocation : Form
    {
        public static string location = "";
        private TextBox tbLocation = new TextBox();

        public EnterLocation()
        {
            // location is static, so it is reset here to keep an earlier dialog's text from
            // carrying over.
            location = "";
            Text = "New Location";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(300, 95);

            Label lbLocation = new Label();
            lbLocation.Text = "Store location name:";
            lbLocation.SetBounds(10, 10, 280, 20);
            tbLocation.SetBounds(10, 32, 280, 20);
            tbLocation.TextChanged += delegate { location = tbLocation.Text.Trim(); };
            Button btnOk = new Button();
            btnOk.Text = "OK";
            btnOk.DialogResult = DialogResult.OK;
            btnOk.SetBounds(130, 62, 75, 23);
            Button btnCancel = new Button();
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.SetBounds(215, 62, 75, 23);

            Controls.AddRange(new Control[] { lbLocation, tbLocation, btnOk, btnCancel });
            // Cancel does not clear location, so callers check the DialogResult. Enter and Escape
            // trigger OK and Cancel.
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }
    }
}
