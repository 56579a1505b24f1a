/*
 * Builds a temporary library with one script and drives Lib.AskUser through console input,
 * checking that it moves by name, by number and back.
 */
using System;
using System.IO;
using SAC;
using Xunit;

public class LibTests
{
    [Fact]
    public void BrowsesByNameNumberAndBack()
    {
        var dir=Path.Combine(Path.GetTempPath(),Guid.NewGuid().ToString(),"lib");
        Directory.CreateDirectory(Path.Combine(dir,"demo","hello"));
        File.WriteAllText(Path.Combine(dir,"demo","hello","main.sac"),"Output hi");
        var output=new StringWriter();
        Console.SetOut(output);
        // Lines are read in order: DEMO opens demo, 5 is rejected and asked again, 0 picks hello,
        // and -1 goes back to the root.
        Console.SetIn(new StringReader("DEMO\n5\n0\n-1\n"));
        var root=new Lib(dir,null);
        var demo=(Lib)root.AskUser();
        Assert.Equal("demo",demo.name);
        var script=(ScriptFile)demo.AskUser();
        Assert.Equal("hello",script.name);
        Assert.Contains("There is no entry 5."+Environment.NewLine+"Number or name: ",output.ToString());
        Assert.Same(root,demo.AskUser());
    }
}
