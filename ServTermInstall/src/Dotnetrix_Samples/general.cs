using System;
using System.Windows.Forms;
using System.Net.Sockets;
using TalroLor;
using log4net;

namespace Dotnetrix_Samples
{
    // Delegate declaration
    public delegate void SelectedTabPageChangeEventHandler(object sender, TabPageChangeEventArgs e);
}
