using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiscData;

namespace StmParser
{
    /// <summary>
    /// One statement: its keyword in lower case and the rest of the line; a Jump holds the index of
    /// its target once resolved.
    /// </summary>
    public class Statement
    {
        public string Kind;
        public string Arg;
    }

    /// <summary>
    /// A script: the entry file and every file its jumps reach, read into one list of statements in
    /// which each file's statements end with an "end" statement.
    /// </summary>
    public class Script
    {
        /// <summary>
        /// Extension of a precompiled script, as PreCompFileFilter names it.
        /// </summary>
        public const string LibExt=".sacl";

        internal List<Statement> Stms=new List<Statement>();
        internal int start;
        // Full file name to the index of its first statement, and "file#label" to the label's index.
        Dictionary<string,int> files=new Dictionary<string,int>();
        Dictionary<string,int> labels=new Dictionary<string,int>();

        /// <summary>
        /// One line of output.
        /// </summary>
        public event Action<string> otp;
        /// <summary>
        /// The script asks to be paused.
        /// </summary>
        public event Action susp_called;
        /// <summary>
        /// The script ran past the last statement of its file.
        /// </summary>
        public event Action stoped;

        /// <summary>
        /// Reads the script, so that every mistake is thrown here with its file and line.
        /// </summary>
        /// <param name="entry_point">File, optionally followed by #label</param>
        public Script(string entry_point, ExecParams ep)
        {
            if (Path.GetExtension(entry_point.Split('#')[0]).ToLower()!=LibExt)
            {
                start=Find(Environment.CurrentDirectory,entry_point,null,entry_point);
                return;
            }
            var lines=File.ReadAllLines(entry_point);
            start=int.Parse(lines[0]);
            Stms=lines.Skip(1).Select(l => new Statement() { Kind=l.Split(' ')[0], Arg=l.Substring(l.IndexOf(' ')+1) }).ToList();
        }

        /// <summary>
        /// Index of a Jump's target: "#label" in file from, "other.sac" or "other.sac#label" beside
        /// it; where tells the file and line that named it.
        /// </summary>
        int Find(string dir, string target, string from, string where)
        {
            var parts=target.Split(new[] { '#' },2);
            var file=parts[0]=="" ? from : Path.GetFullPath(Path.Combine(dir,parts[0]));
            if (!File.Exists(file))
                throw new FileNotFoundException(where+": file not found: "+parts[0]);
            int first=Load(file);
            if (parts.Length==1)
                return first;
            if (!labels.ContainsKey(file+"#"+parts[1]))
                throw new ArgumentException(where+": label not found: "+target);
            return labels[file+"#"+parts[1]];
        }

        /// <summary>
        /// Reads a file once, then the files its jumps reach.
        /// </summary>
        /// <returns>Index of the file's first statement</returns>
        int Load(string file)
        {
            if (files.ContainsKey(file))
                return files[file];
            int first=Stms.Count;
            files[file]=first;
            var lines=File.ReadAllLines(file);
            var jumps=new List<Tuple<Statement,string>>();
            for (int i=0;i<lines.Length;i++)
            {
                var line=lines[i].Trim();
                if (line=="")
                    continue;
                if (line.StartsWith("#"))
                {
                    labels[file+line]=Stms.Count;
                    continue;
                }
                var where=file+":"+(i+1);
                int sp=line.IndexOf(' ');
                var s=new Statement() { Kind=(sp<0 ? line : line.Substring(0,sp)).ToLower(), Arg=sp<0 ? "" : line.Substring(sp+1).Trim() };
                int ms;
                if (s.Kind=="jump")
                    jumps.Add(Tuple.Create(s,where));
                else if (s.Kind=="sleep" && !int.TryParse(s.Arg,out ms))
                    throw new FormatException(where+": Sleep needs a whole number of milliseconds: "+line);
                else if (s.Kind!="output" && s.Kind!="sleep" && s.Kind!="susp")
                    throw new FormatException(where+": unknown statement: "+line);
                Stms.Add(s);
            }
            Stms.Add(new Statement() { Kind="end", Arg="" });
            foreach (var j in jumps)
                j.Item1.Arg=Find(Path.GetDirectoryName(file),j.Item1.Arg,file,j.Item2).ToString();
            return first;
        }

        /// <summary>
        /// Runs from the entry point to the end of the file it is then in, then raises stoped.
        /// </summary>
        public void Execute()
        {
            for (int i=start;Stms[i].Kind!="end";i++)
            {
                var s=Stms[i];
                if (s.Kind=="output")
                    otp?.Invoke(s.Arg);
                else if (s.Kind=="sleep")
                    PABCSystem.PABCSystem.Sleep(int.Parse(s.Arg));
                else if (s.Kind=="susp")
                    susp_called?.Invoke();
                else if (s.Kind=="jump")
                    i=int.Parse(s.Arg)-1;
            }
            stoped?.Invoke();
        }

        /// <summary>
        /// Writes the statements read, jumps resolved, to one precompiled file: the entry index,
        /// then a statement a line.
        /// </summary>
        public void SaveLib(string fname)
        {
            File.WriteAllLines(fname,new[] { start.ToString() }.Concat(Stms.Select(s => s.Kind+" "+s.Arg)));
        }
    }
}
