using System;
using MiscData;
using ScriptExecutor;

namespace SAC
{
    public static class Program
    {
        /// <summary>
        /// Console width in characters.
        /// </summary>
        public static int WW => Console.WindowWidth;

        /// <summary>
        /// Console height in rows.
        /// </summary>
        public static int WH => Console.WindowHeight;

        /// <summary>
        /// With no argument browses the library in "lib" until a script is chosen and starts it;
        /// "FILE[#label]" runs FILE in the script window, "FILE -lib" saves it precompiled.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length>0)
            {
                new ScriptExecutionForm(args[0],new ExecParams() { lib_mode=args.Length>1 && args[1]=="-lib" });
                return;
            }
            object choice=new Lib("lib",null);
            while (choice is Lib)
                choice=((Lib)choice).AskUser();
            ((ScriptFile)choice).Start();
        }
    }
}
