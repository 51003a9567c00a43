/*
 * Starts the touch settings program with a new Form1 as its main window.
 */
using System.Windows.Forms;

namespace TouchSetting
{
    static class Program
    {
        static void Main()
        {
            Application.Run(new Form1());
        }
    }
}
