/*
 * Entry point forwarding command-line arguments unchanged to UarmCore.Main.
 */
using System;

namespace uarm
{
    public class uarmMain
    {
        /// <summary>
        /// Main thread runs in a single-threaded COM apartment.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            UarmCore.Main(args);
        }
    }
}
