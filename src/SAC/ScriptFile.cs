/*
 * Represents one script folder; Start detaches from the console, opens the executor window on the
 * folder's main.sac and ends the program afterwards.
 */
using System;
using PABCSystem;
using System.IO;
using StmParser;
using System.Runtime.InteropServices;
using ScriptExecutor;
namespace SAC
{
    public class ScriptFile
    {
       internal string path;
        internal string name;
        /// <summary>
        /// Win32 call that detaches the process from its console before the window takes over.
        /// </summary>
        [DllImport("Kernel32.dll")]
public static extern void FreeConsole();

        public void InitializeNames()
        {
            if (String.IsNullOrEmpty(path))
                path="";
            if (String.IsNullOrEmpty(name))
                name="";
        }
        /// <summary>
        /// Запускает скриптм
        /// </summary>
        internal void Start()
        {
            FreeConsole();
            // The form's constructor runs its own message loop, so this call returns only after
            // the window is done; Halt then ends the process.
            new ScriptExecutionForm(Path.Combine(path,"main.sac"),new MiscData.ExecParams());
            PABCSystem.PABCSystem.Halt();
        }
        /// <summary>
        /// Создаёт новый скрипт
        /// </summary>
        /// <param name="fname">Полное имя исходного файла</param>
        internal ScriptFile(string fname)
        {
            InitializeNames();
            var fi=new FileInfo(fname);
            // In Lib's loader fname is a folder, so path is its full path and name its last
            // segment, which AskUser matches against.
            path = fi.FullName;
            name = fi.Name;
        }

        protected internal ScriptFile()
        {
            InitializeNames();
        }
    }
}
