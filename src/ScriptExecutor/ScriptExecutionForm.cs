/*
 * Opens the executor window for one script and drives it. The constructor builds the Script from
 * the entry point. In lib mode it saves the script and exits. Otherwise it lays out the output
 * box, Running check box, SetKey button and key list. It wires the Script's output, suspend and
 * stop events to a PauseKeyController, starts the script and pause-watcher threads and runs the
 * message loop itself, so construction blocks until the program ends. An exception during this is
 * printed to the console and the program halts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using KCDData;
using StmParser;
using PABCSystem;
using MiscData;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using System.Drawing;
using System.Threading;
using Timer = System.Timers.Timer;

namespace ScriptExecutor
{
    
public class ScriptExecutionForm : Form
{
    internal Script ScriptInstance;
    internal Thread ScriptThread;
    internal Thread pause_thr;
    internal static byte[] DefaultPauseKeys;
    internal List<byte> pause_keys;
    internal Thread form_thr;
    
/// <summary>
/// Resets the shared default to the single Oemtilde key and builds this form's pause_keys from it.
/// </summary>
public void InitializePauseKeys()
{
    Array.Resize(ref DefaultPauseKeys,1);
    DefaultPauseKeys[0] = (byte)Keys.Oemtilde;
    pause_keys=PABCSystem.PABCSystem.Lst<byte>(DefaultPauseKeys);
}    
    
 /// <summary>
 /// Win32 key state query, handed to the controller through KeyStateGetter for keyboard polling.
 /// </summary>
 [DllImport("User32.dll")]
public static extern short GetKeyState(byte nVirtKey);
    internal ScriptExecutionForm(string entry_point, ExecParams ep)
    {
        InitializePauseKeys(); 
        try
        {
            
var controller = new PauseKeyController();
controller.Form=this;    
            ScriptInstance = new Script(entry_point,ep);
            // The thread is created now but started only after the window and the event handlers
            // are set up.
            ScriptThread = new Thread(controller.RunScript);
            // In lib mode no window is opened: the script is saved when the dialog is confirmed,
            // and the program halts either way.
            if (ep.lib_mode)
            {
                var sfd=new SaveFileDialog();
                sfd.Filter=LocaleData.LocaleData.Translate("PreCompFileFilter");
                if (sfd.ShowDialog()==DialogResult.OK)
                   ScriptInstance.SaveLib(sfd.FileName);
                PABCSystem.PABCSystem.Halt(); 
            }
            
            form_thr = Thread.CurrentThread;
            controller.Output=new RichTextBox();
            Controls.Add(controller.Output);
            controller.Output.ReadOnly=true;
            controller.Output.WordWrap=false;
            controller.Output.Font=new Font("Courier New",8);
            controller.Output.Multiline=true;
            // Sizes the box to 80 by 30 character cells of the monospaced font, using the measured
            // size of a space, rounded up.
            using (var g=CreateGraphics())
                controller.Output.Bounds=new Rectangle(10,10,PABCSystem.PABCSystem.Ceil(g.MeasureString(" ",controller.Output.Font).Width*80),PABCSystem.PABCSystem.Ceil(g.MeasureString(" ",controller.Output.Font).Height*30));
            controller.Running=new CheckBox(); 
            Controls.Add(controller.Running);
            controller.Running.AutoSize=true;
            controller.Running.Text=LocaleData.LocaleData.Translate("Running");
            controller.Running.Checked=false;
            controller.Running.Top=10;
            controller.Running.Left=controller.Output.Right+10;
            controller.SetKey=new Button();
            Controls.Add(controller.SetKey);
               
            controller.SetKey.AutoSize=true;
            controller.SetKey.Text=LocaleData.LocaleData.Translate("SetKey");
            controller.SetKey.Top=10;
            controller.SetKey.Left=controller.Running.Right+10;
            // Centres the check box vertically against the button by moving it down half the
            // height difference.
            controller.Running.Top+=(controller.SetKey.Height-controller.Running.Height)/2;
            controller.KeyList=new RichTextBox();
            Controls.Add(controller.KeyList);
            controller.KeyList.Top=controller.SetKey.Bottom+10;
            controller.KeyList.Left=controller.Running.Left;
            // The key list spans from the check box's left edge to the button's right edge.
            controller.KeyList.Width=controller.SetKey.Right-controller.KeyList.Left;
            controller.KeyList.ReadOnly=true;
            controller.KeyList.WordWrap=false;
            controller.KeyList.Multiline=true;
            controller.Running.Click+=controller.RunningClick;
            controller.GetKeyState = new KeyStateGetter(GetKeyState);
            // The controller gets the same list object, so keys it records are the keys the
            // watcher checks through Form.pause_keys.
            controller.pause_keys = pause_keys;
            controller.UpdateKeyList = new KeyListRefresher(controller.RefreshKeyList);
            // Filled once here on the form thread, before the message loop, so the default key
            // shows at start.
            controller.UpdateKeyList.Invoke();
            controller.SetKey.Click+=controller.SetKeyClick;
            Icon=new Icon(PABCSystem.PABCSystem.GetResourceStream("Icon.ico"));
            
            FormBorderStyle = FormBorderStyle.Fixed3D;
            // Closing the window halts the program, ending the script and watcher threads with it.
            Closing+=(s,e)=>PABCSystem.PABCSystem.Halt();
            Width=controller.SetKey.Right+25;
            Height=controller.Output.Bottom+48;
            // Only the part before the first '#' is taken as the file path.
            Text=Path.GetFullPath(entry_point.Split('#')[0]);
            // Paths under a lib folder are shown from "lib" onward, for example
            // C:\x\lib\a\main.sac becomes "SAC: lib\a\main.sac" (with the platform's separator);
            // other paths show only the file name.
            if (Text.ToLower().Contains(Path.DirectorySeparatorChar+"lib"+Path.DirectorySeparatorChar))
                Text="SAC: "+string.Join(Path.DirectorySeparatorChar.ToString(),Text.Split(Path.DirectorySeparatorChar).SkipWhile(a=>a.ToLower()!="lib"));
            else
                Text="SAC: "+Text.Split(Path.DirectorySeparatorChar).Last();
            // Handlers are attached before either thread starts, so output and suspend requests
            // from the script reach the window.
            pause_thr=new Thread(controller.RunPauseWatcher);
            ScriptInstance.otp+=controller.AppendOutput;
            ScriptInstance.susp_called+=controller.SuspendOnRequest;
            ScriptInstance.stoped+=PABCSystem.PABCSystem.Halt;
            ScriptThread.Start();
            pause_thr.Start();
         
            // Blocks until the window closes; the Closing handler halts the program at that point.
            Application.Run(this);
        }
        catch (Exception ex)
        {
            PABCSystem.PABCSystem.Writeln(ex);
            PABCSystem.PABCSystem.Readln();
            PABCSystem.PABCSystem.Halt();
        }
    }

    protected internal ScriptExecutionForm()
    {
        InitializePauseKeys();
    }

    protected internal Script ScriptHost { get => this.ScriptInstance; set => this.ScriptInstance = value; }

    protected internal Thread ScriptThreadHandle { get => this.ScriptThread; set => this.ScriptThread = value; }

    protected internal Thread FormThreadHandle { get => this.form_thr; set => this.form_thr = value; }

    protected internal List<byte> PauseKeyList { get => this.pause_keys; set => this.pause_keys = value; }

    protected internal Thread PauseThreadHandle { get => this.pause_thr; set => this.pause_thr = value; }
    
protected internal void OnClosing(object s,System.ComponentModel.CancelEventArgs e)
{
  PABCSystem.PABCSystem.Halt();
}

protected internal bool IsNotLib(string a)
{
  return a.ToLower()!="lib";
}
}
}
