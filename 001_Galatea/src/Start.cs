/*
 * Runs a new Program's Main on a single-threaded apartment thread.
 */
using System;

namespace Galatea
{
    static class Start
    {
        [STAThread]
        static void Main()
        {
            new Program().Main();
        }
    }
}
