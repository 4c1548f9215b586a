using System;
using System.Windows.Forms;

namespace BasicRichPresenceApp
{
    static class Program
    {
        /// <summary>
        /// The first command-line argument is the Discord application ID, which the client needs
        /// to connect.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Form1 form = new Form1();
            if (args.Length > 0)
            {
                form.mainLine = args[0];
            }
            Application.Run(form);
        }
    }
}
