using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ServTermInstall
{
    /// <summary>
    /// Dialog to pick one of the store locations of the account.
    /// </summary>
    public class SelectLocation : Form
    {
        private ListBox lbLocations = new ListBox();

        public SelectLocation()
        {
            Text = "Select Location";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(300, 215);

            lbLocations.SetBounds(10, 10, 280, 160);
            Button btnOk = new Button();
            btnOk.Text = "OK";
            btnOk.DialogResult = DialogResult.OK;
            btnOk.SetBounds(130, 182, 75, 23);
            Button btnCancel = new Button();
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.SetBounds(215, 182, 75, 23);

            Controls.AddRange(new Control[] { lbLocations, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        // the list keeps the order, so a selection is an index into locations
        public void SetLocations(IList<Altadll.LocId> locations)
        {
            foreach (Altadll.LocId li in locations)
                lbLocations.Items.Add(li.name);
        }

        // -1 when cancelled or nothing chosen
        public int GetSelection()
        {
            return DialogResult == DialogResult.OK ? lbLocations.SelectedIndex : -1;
        }
    }
}
