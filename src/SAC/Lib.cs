/*
 * Builds a tree of library folders from disk and lets the user walk it in a console menu. The Lib
 * constructor recurses through subfolders: a folder holding main.sac becomes a ScriptFile, and any
 * other folder becomes a child Lib linked back through root. AskUser prints one level and reads an
 * answer by name or number. It returns the chosen child Lib, ScriptFile or parent. LibNameMatcher
 * does the name comparisons, and ConsoleCursor erases the rows under the menu before an error
 * message is printed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PABCSystem;
using StmParser;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using System.IO;

namespace SAC
{
    public class ConsoleCursor
    {
        /// <summary>
        /// Zero-based console row of the first line after the printed menu; AskUser sets it by
        /// counting the lines it writes.
        /// </summary>
        public int LineIndex;
        public void InitializeCursor()
        { }

        /// <summary>
        /// Moves to column 0 of LineIndex and overwrites from there with aup(' ',
        /// (WH-LineIndex)*WW-1). It then puts the cursor back on the same spot, so the next message
        /// reuses the cleared rows.
        /// </summary>
        public void ClearLine()
        {
            Console.SetCursorPosition(0,LineIndex);
            PABCSystem.PABCSystem.Write(PABCSystem.PABCSystem.aup(' ',(Program.WH-LineIndex) * Program.WW-1));
            Console.SetCursorPosition(0,LineIndex);
        }

        public ConsoleCursor()
        {
            InitializeCursor();
        }

        static ConsoleCursor()
        {
        }
    }

    public class LibNameMatcher
    {
        /// <summary>
        /// Must already be lower case: the Matches methods lower only the candidate's name, so an
        /// upper-case letter here never matches.
        /// </summary>
        public string SearchName;
        public void InitializeSearch()
        {
            // A null search text becomes an empty string, so the comparisons below never see null.
            if (string.IsNullOrEmpty(SearchName))
                SearchName="";
        }

        public bool MatchesScript(ScriptFile a)
        {
            return a.name.ToLower()==SearchName;
        }

        public bool MatchesLib(Lib a)
        {
            return a.name.ToLower()==SearchName;
        }
        public LibNameMatcher()
        {
            InitializeSearch();
        }

        static LibNameMatcher()
        {
        }
    }

    public class Lib
    {
        internal string path;
        internal string name;
        /// <summary>
        /// Parent library, or null at the top level; null hides the back entry and makes AskUser
        /// reject -1.
        /// </summary>
        internal Lib root;
        internal List<Lib> SubLibs;
        internal List<ScriptFile> Scripts;


        public void InitializeLists()
        {
            if (String.IsNullOrEmpty(path))
                path="";

            if (String.IsNullOrEmpty(name))
                name="";

            // Fresh lists are made here, so a Lib has non-null lists even when its folder has no
            // subfolders.
            SubLibs=new List<Lib>();
            Scripts=new List<ScriptFile>();
        }

        /// <summary>
        /// Спрашивает у пользователя что выбрать
        /// </summary>
        /// <returns>Выбор пользователя</returns>
        internal object AskUser()
        {
            // Ends as a Lib (a child or the parent) or a ScriptFile; the input loop only exits
            // once it is non-null.
            object choice=null;

            var up=new ConsoleCursor();
            Console.Clear();
            PABCSystem.PABCSystem.WritelnFormat(LocaleData.LocaleData.Translate("LibView|CurrLib"),name);
            if (root!=null)
                PABCSystem.PABCSystem.WritelnFormat(LocaleData.LocaleData.Translate("LibView|RootLib"),root.name);
            PABCSystem.PABCSystem.Write(PABCSystem.PABCSystem.aup('=',Program.WW));

            // Rows used so far: the current-library line and the '=' rule, plus the root line when
            // there is a parent.
            up.LineIndex=root!=null ? 3 : 2;

            bool menu_empty=true;

            if (SubLibs.Count>0)
            {
                PABCSystem.PABCSystem.Writeln(LocaleData.LocaleData.Translate("LibView|SubLibs"));
                // Child libraries take numbers 0 to SubLibs.Count-1 and scripts continue after
                // them, so with 2 sub-libraries the first script is number 2.
                for (int i=0;i<=SubLibs.Count-1;i++)
                    PABCSystem.PABCSystem.WritelnFormat(LocaleData.LocaleData.Translate("LibView|LibElement"),i,SubLibs[i].name);
                up.LineIndex+=1+SubLibs.Count;
                menu_empty=false;
            }

            if (Scripts.Count>0)
            {
                if (!menu_empty)
                    PABCSystem.PABCSystem.Write(PABCSystem.PABCSystem.aup('-',Program.WW));
                PABCSystem.PABCSystem.Writeln(LocaleData.LocaleData.Translate("LibView|Scripts"));
                for (int i=0;i<=Scripts.Count-1;i++)
                    PABCSystem.PABCSystem.WritelnFormat(LocaleData.LocaleData.Translate("LibView|LibElement"),i+SubLibs.Count,Scripts[i].name);
                // Adds the script lines and the heading, plus a '-' rule only when something was
                // printed above. Example with a parent, 2 sub-libraries and 1 script: 3, then 6,
                // then 9, then 11 after the back entry, then 12 after the closing rule. Errors
                // therefore go on row 12.
                up.LineIndex+=Scripts.Count+(!menu_empty ? 2 : 1);
                menu_empty=false;
            }

            if (root!=null)
            {
                if (!menu_empty)
                    PABCSystem.PABCSystem.Write(PABCSystem.PABCSystem.aup('-',Program.WW));
                PABCSystem.PABCSystem.Writeln(LocaleData.LocaleData.Translate("LibView|LibBack"));
                up.LineIndex+=(!menu_empty ? 2 : 1);
                menu_empty=false;
            }

            if (!menu_empty)
            {
                PABCSystem.PABCSystem.Write(PABCSystem.PABCSystem.aup('=',Program.WW));
                up.LineIndex+=1;
            }

            while (true)
            {
                var f=new LibNameMatcher();
                // Lower-casing here lets names and the word back match regardless of case.
                f.SearchName=PABCSystem.PABCSystem.ReadlnString(LocaleData.LocaleData.Translate("LibView|Read")).ToLower();
                // The word back selects the parent. At the top level root is null, so the text
                // falls through to the name searches and then to the number check.
                if (f.SearchName=="back")
                    choice=root;
                // Names are tried against sub-libraries first, then scripts, so a script sharing a
                // sub-library's name cannot be picked by name.
                if (choice==null)
                    choice=SubLibs.Where(f.MatchesLib).FirstOrDefault();
                if (choice==null)
                    choice=Scripts.Where(f.MatchesScript).FirstOrDefault();
                if (choice!=null)
                    break;
                int a=0;
                // Text that matches no name is read as a number; -1 means the parent and is
                // accepted only when one exists.
                if (PABCSystem.PABCSystem.TryStrToInt(f.SearchName,ref a))
                {
                    if ((a<(root!=null ? -1 : 0)) || (a>=SubLibs.Count+Scripts.Count))
                    {
                        // Erases the previous error below the menu so messages do not pile up.
                        up.ClearLine();
                        PABCSystem.PABCSystem.WritelnFormat(LocaleData.LocaleData.Translate("LibView|InvalidId"),a);
                    }
                    else
                    {
                        if (a==-1)
                            choice=root;
                        else if (a>=SubLibs.Count)
                            choice=Scripts[a-SubLibs.Count];
                        else
                            choice=SubLibs[a];
                        break;
                    }
                }
                else
                {
                    up.ClearLine();
                    PABCSystem.PABCSystem.WritelnFormat(LocaleData.LocaleData.Translate("LibView|AnsNotDef"),f.SearchName);
                }
            }

            return choice;
        }
        /// <summary>
        /// Получает библиотеку из указанной папки
        /// </summary>
        /// <param name="dir">Полное имя папки</param>
        /// <param name="root">Корневая библиотека (либо null)</param>
        internal Lib([Optional, DefaultParameterValue("lib")] string dir, Lib root)
        {
            InitializeLists();
            path = dir;
            name = Path.GetFileName(dir);
            this.root = root;
            // Each subfolder is classified once: main.sac inside makes it a script, otherwise it
            // is loaded recursively as a child library, so the whole tree is read up front.
            foreach (string s in Directory.EnumerateDirectories(dir))
                if (File.Exists(Path.Combine(s,"main.sac")))
                    Scripts.Add(new ScriptFile(s));
                else
                    SubLibs.Add(new Lib(s, this));
            // Trims unused list capacity down to the counts just loaded.
            SubLibs.Capacity = SubLibs.Count;
            Scripts.Capacity = Scripts.Count;
        }

        internal string Name { get => this.name; set => this.name = value; }

        internal Lib Parent { get => this.root; set => this.root = value; }

        internal List<Lib> SubLibItems { get => this.SubLibs; set => this.SubLibs = value; }

        internal List<ScriptFile> ScriptItems { get => this.Scripts; set => this.Scripts = value; }
    }
}
