/*
 * Drives PauseKeyController on a real form running on its own UI thread, with GetKeyState reading
 * the held array in place of the keyboard. Open wires it up and waits until the script thread has
 * suspended itself. Press, Tick and Paused then act on it from the test thread, and Until polls
 * for up to ten seconds.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using MiscData;
using ScriptExecutor;
using StmParser;
using Xunit;

/// <summary>
/// The script window's controller, wired as ScriptExecutionForm wires it, with keys read from the
/// table held instead of the display.
/// </summary>
public class WindowTests : IDisposable
{
    /// <summary>
    /// A script that never ends and keeps writing x, so running shows as growing output and pausing
    /// as frozen output.
    /// </summary>
    const string Loop="#l\nOutput x\nSleep 10\nJump #l";
    /// <summary>
    /// Indexed by key code; short.MinValue has the high bit set, which GetKeyState's convention
    /// reads as a key held down.
    /// </summary>
    short[] held=new short[256];
    PauseKeyController c;

    // One window at a time: the next test's window gets the display to itself.
    public void Dispose()
    {
        // Close runs on the form's own thread, which ends Application.Run there.
        c.Form.Invoke(new Action(c.Form.Close));
    }

    void Open(string script)
    {
        var file=Path.Combine(Path.GetTempPath(),Guid.NewGuid()+".sac");
        File.WriteAllText(file,script);
        c=new PauseKeyController();
        // As under a debugger on Windows: a control changed off its own thread throws.
        Control.CheckForIllegalCrossThreadCalls=true;
        var shown=new ManualResetEvent(false);
        // The form and controls are created on this thread, which then runs the message loop;
        // shown is set only after both worker threads have started.
        var ui=new Thread(() =>
        {
            var f=new ScriptExecutionForm();
            c.Form=f;
            c.Output=new RichTextBox() { Height=400 };
            c.Running=new CheckBox();
            c.SetKey=new Button();
            c.KeyList=new RichTextBox();
            f.Controls.AddRange(new Control[] { c.Output,c.Running,c.SetKey,c.KeyList });
            c.Running.Click+=c.RunningClick;
            c.SetKey.Click+=c.SetKeyClick;
            c.GetKeyState=k => held[k];
            c.pause_keys=f.pause_keys;
            c.UpdateKeyList=c.RefreshKeyList;
            f.ScriptInstance=new Script(file,new ExecParams());
            f.ScriptInstance.otp+=c.AppendOutput;
            f.ScriptInstance.susp_called+=c.SuspendOnRequest;
            f.ScriptThread=new Thread(c.RunScript) { IsBackground=true };
            f.pause_thr=new Thread(c.RunPauseWatcher) { IsBackground=true };
            f.Shown+=(s,e) => { f.ScriptThread.Start(); f.pause_thr.Start(); shown.Set(); };
            Application.Run(f);
        }) { IsBackground=true };
        ui.Start();
        shown.WaitOne();
        // The script thread first suspends itself; until then nothing may resume it.
        Until(() => c.Form.ScriptThread.ThreadState.HasFlag(System.Threading.ThreadState.Suspended));
    }

    static void Until(Func<bool> done)
    {
        var sw=Stopwatch.StartNew();
        while (!done() && sw.ElapsedMilliseconds<10000)
            Thread.Sleep(10);
        Assert.True(done());
    }

    /// <summary>
    /// Holds the given keys together for 100 ms, then releases them and waits 100 ms more, so that
    /// both the press and the release can be seen.
    /// </summary>
    void Press(params byte[] keys)
    {
        foreach (var k in keys)
            held[k]=short.MinValue;
        Thread.Sleep(100);
        foreach (var k in keys)
            held[k]=0;
        Thread.Sleep(100);
    }

    void Tick(bool on)
    {
        // The handler is called by hand on the box's thread, because setting Checked in code does
        // not raise Click.
        c.Running.Invoke(new Action(() => { c.Running.Checked=on; c.RunningClick(null,null); }));
    }

    /// <summary>
    /// True when the script adds no output for a while, after a line it may have been writing.
    /// </summary>
    bool Paused()
    {
        Thread.Sleep(100);
        var before=c.Output.Text;
        Thread.Sleep(300);
        return c.Output.Text==before;
    }

    [Fact]
    public void OutputLinesAppearInOrder()
    {
        Open("Output one\nOutput two");
        Tick(true);
        Until(() => c.Output.Text=="one\ntwo\n");
    }

    [Fact]
    public void KeyCombinationResumesAndPauses()
    {
        Open(Loop);
        Assert.True(Paused());
        // With no keys set, key 192 toggles the script: one press resumes it and the next pauses
        // it.
        Press(192);
        Until(() => c.Running.Checked && c.Output.Text.Length>10);
        Press(192);
        Until(() => !c.Running.Checked);
        Assert.True(Paused());
    }

    [Fact]
    public void RunningBoxResumesAndPauses()
    {
        Open(Loop);
        Tick(true);
        Until(() => c.Output.Text.Length>10);
        Tick(false);
        Assert.True(Paused());
    }

    [Fact]
    public void SetKeyRecordsTheKeysHeldTogether()
    {
        Open("Output x");
        c.SetKeyClick(null,null);
        Until(() => !c.SetKey.Enabled);
        Thread.Sleep(200);
        held[17]=held[81]=short.MinValue;
        Until(() => c.pause_keys.Count==2);
        held[17]=held[81]=0;
        Until(() => c.SetKey.Enabled);
        Assert.Equal(new byte[] { 17,81 },c.pause_keys);
        Assert.Equal(new[] { "17 : ControlKey","81 : Q","" },c.KeyList.Text.Split('\n'));
        // Three lines at 13 each plus 5, where the third line is the empty one after the last
        // newline.
        Assert.Equal(3*13+5,c.KeyList.Height);
        Press(192);
        // Once keys are set, 192 alone no longer resumes; only the recorded pair does.
        Assert.False(c.Running.Checked);
        Press(17,81);
        Until(() => c.Output.Text=="x\n");
    }

    [Fact]
    public void SuspPausesUntilResumed()
    {
        Open("Output a\nSusp\nOutput b");
        Tick(true);
        Until(() => c.Output.Text=="a\n" && !c.Running.Checked);
        Assert.True(Paused());
        Press(192);
        Until(() => c.Output.Text=="a\nb\n");
    }
}
