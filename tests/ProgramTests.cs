/*
 * Runs the built program under mono as its own process in a fresh temporary directory and feeds it
 * stdin. Each test then checks something a user would see: a window title found by xdotool, an
 * exit after a pressed key, or a mistake printed on stdout. Start and Sac build the processes, and
 * XDoTool repeats a call until it succeeds or time runs out.
 */
using System;
using System.Diagnostics;
using System.IO;
using SAC;
using Xunit;

/// <summary>
/// SAC.exe run as its users run it, under the display of DISPLAY, with keys pressed by xdotool.
/// </summary>
public class ProgramTests
{
    static Process Start(string file, string args, string dir)
    {
        return Process.Start(new ProcessStartInfo(file,args)
        {
            WorkingDirectory=dir,
            UseShellExecute=false,
            RedirectStandardInput=true,
            RedirectStandardOutput=true,
        });
    }

    static Process Sac(string dir, string args)
    {
        // The assembly path is quoted so that a path with spaces stays one argument to mono.
        return Start("mono","\""+typeof(Program).Assembly.Location+"\" "+args,dir);
    }

    static void XDoTool(string args)
    {
        var sw=Stopwatch.StartNew();
        Process p;
        // A search fails (BadWindow) when a window closes while it is read, so a failed call is
        // made again.
        do
        {
            p=Start("xdotool",args,".");
            Assert.True(p.WaitForExit(20000));
        }
        while (p.ExitCode!=0 && sw.ElapsedMilliseconds<20000);
        Assert.Equal(0,p.ExitCode);
    }

    static string Dir(string file, string text)
    {
        var dir=Path.Combine(Path.GetTempPath(),Guid.NewGuid().ToString());
        // Creates the subfolders named in the relative path, such as lib/demo/hello, before the
        // file is written.
        Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dir,file)));
        File.WriteAllText(Path.Combine(dir,file),text);
        return dir;
    }

    [Fact]
    public void BrowserOpensTheChosenScriptsWindow()
    {
        var p=Sac(Dir("lib/demo/hello/main.sac","Output hi"),"");
        p.StandardInput.Write("demo\nhello\n");
        p.StandardInput.Flush();
        XDoTool("search --sync --name \"^SAC: lib/demo/hello/main.sac$\"");
        p.Kill();
    }

    [Fact]
    public void StartsAtTheLabelAndEndsWithTheScript()
    {
        var p=Sac(Dir("s.sac","Susp\n#end\nOutput x"),"s.sac#end");
        XDoTool("search --sync --name \"^SAC: s.sac$\"");
        XDoTool("keydown grave sleep 0.2 keyup grave");
        Assert.True(p.WaitForExit(10000));
    }

    [Fact]
    public void PrintsAMistakeAndEndsOnEnter()
    {
        var p=Sac(Dir("bad.sac","Output a\nPrint b"),"bad.sac");
        Assert.Contains("bad.sac:2",p.StandardOutput.ReadLine());
        p.StandardInput.WriteLine();
        Assert.True(p.WaitForExit(10000));
    }
}
