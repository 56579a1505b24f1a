/*
 * Writes scripts into a temporary directory and checks Script through its events, recording
 * output, Susp and stop in order while Execute runs. The tests cover starting at a #label, jumps
 * between files by relative path, saving a lib and loading it again, and mistakes reported with
 * file and line when the Script is built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MiscData;
using StmParser;
using Xunit;

public class ScriptTests
{
    static string Dir(params string[] files)
    {
        var dir=Path.Combine(Path.GetTempPath(),Guid.NewGuid().ToString());
        Directory.CreateDirectory(Path.Combine(dir,"sub"));
        // Arguments come in pairs, a relative path followed by its text; the sub folder is made
        // first so that paths under sub can be written.
        for (int i=0;i<files.Length;i+=2)
            File.WriteAllText(Path.Combine(dir,files[i]),files[i+1]);
        return dir;
    }

    static List<string> Run(Script s)
    {
        var events=new List<string>();
        s.otp+=a => events.Add(a);
        s.susp_called+=() => events.Add("susp");
        s.stoped+=() => events.Add("stoped");
        s.Execute();
        return events;
    }

    [Fact]
    public void RunsFromLabelAcrossFilesAndFromSavedLib()
    {
        // Going by the expected events, text before #begin is skipped, OUTPUT in capitals and
        // indented is still run, the blank line is ignored, and Susp adds an event without ending
        // the run.
        var dir=Dir("main.sac","Output skipped\n#begin\n  OUTPUT a\n\nJump sub/b.sac\n#back\nSusp\nOutput c",
            "sub/b.sac","Output b\nsleep 1\nJump ../main.sac#back");
        var expected=new[] { "a","b","susp","c","stoped" };
        var script=new Script(Path.Combine(dir,"main.sac#begin"),new ExecParams());
        Assert.Equal(expected,Run(script));
        script.SaveLib(Path.Combine(dir,"saved"+Script.LibExt));
        Assert.Equal(expected,Run(new Script(Path.Combine(dir,"saved"+Script.LibExt),new ExecParams())));
    }

    [Fact]
    public void StopsAtTheEndOfTheFileItJumpedTo()
    {
        var dir=Dir("main.sac","Jump sub/b.sac\nOutput never","sub/b.sac","Output b");
        Assert.Equal(new[] { "b","stoped" },Run(new Script(Path.Combine(dir,"main.sac"),new ExecParams())));
    }

    [Theory]
    [InlineData("Output a\nPrint b","main.sac:2")]
    [InlineData("Sleep 1.5","main.sac:1")]
    [InlineData("Output a\nJump sub/none.sac","main.sac:2")]
    [InlineData("Jump sub/b.sac#none","main.sac:1")]
    public void ThrowsMistakesWithFileAndLine(string main, string where)
    {
        var dir=Dir("main.sac",main,"sub/b.sac","Output b");
        var e=Assert.ThrowsAny<Exception>(() => new Script(Path.Combine(dir,"main.sac"),new ExecParams()));
        Assert.Contains(where,e.Message);
    }
}
