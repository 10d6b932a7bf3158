using System;
using System.Drawing;
using System.Windows.Forms;

namespace Dotnetrix_Samples
{
    /// <summary>
    /// Event data for SelectedTabPageChangeEventHandler (general.cs). Nothing raises it yet, so it
    /// carries no data.
    /// </summary>
    public class TabPageChangeEventArgs : EventArgs
    {
    }

    /// <summary>
    /// The installer's tab control: a plain TabControl with two helpers that Form1 calls.
    /// </summary>
    public class TabControlEx : TabControl
    {
        public TabControlEx()
        {
        }

        /// <summary>
        /// Paints the background of every page in the given colour (red, green, blue 0-255).
        /// Form1 calls it right after InitializeComponent, when all pages have been added.
        /// </summary>
        public void SetColors(int red, int green, int blue)
        {
            Color color = Color.FromArgb(red, green, blue);
            foreach (TabPage page in TabPages)
            {
                page.UseVisualStyleBackColor = false;
                page.BackColor = color;
            }
        }

        /// <summary>
        /// Grows or shrinks the tab headers by the given number of pixels, e.g. (0, -4) makes them
        /// 4 pixels lower. The result never goes below 0 wide or 1 high.
        /// </summary>
        public void SetTabSizeOffsets(int widthOffset, int heightOffset)
        {
            Size current = ItemSize;
            if (current.Height <= 0)
            {
                // Nothing measured yet: start from the height the text needs.
                current = new Size(current.Width, Font.Height + 5);
            }
            ItemSize = new Size(Math.Max(0, current.Width + widthOffset),
                                Math.Max(1, current.Height + heightOffset));
        }
    }
}
