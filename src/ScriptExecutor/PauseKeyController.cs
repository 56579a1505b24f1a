/*
 * Holds the executor window's controls and coordinates the threads around a running script.
 * RunScript runs on the script thread and parks it until the user starts it. RunPauseWatcher runs
 * on its own thread and switches the script between suspended and running each time the whole
 * pause-key combination is pressed and released. SetKeyClick records a new combination on a
 * short-lived thread. The Running check box is the shared flag for whether the script should run,
 * and pause_keys is the same list object the form holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using StmParser;
using System.Windows.Forms;
using PABCSystem;
using System.Threading;
namespace ScriptExecutor
{
    public class PauseKeyController
    {
        public ScriptExecutionForm Form;
        public RichTextBox Output;
        public CheckBox Running;
        public Button SetKey;
        public RichTextBox KeyList;
        public KeyStateGetter GetKeyState;
        public List<byte> pause_keys;
        public KeyListRefresher UpdateKeyList;

        public void InitializeFields()
        { }

        public byte ToByte(int a)
        {
            return (byte)a;
        }

        public bool IsKeyDown(byte a)
        {
            // The high-order bit of GetKeyState's result is set while the key is down.
            return (GetKeyState(a) & 0x8000) == 0x8000;
        }

        public void MarkRunning()
        { Running.Checked=true; }

        public void MarkStopped()
        { Running.Checked=false; }

        public void ResetRunning()
        { Running.Checked=false; }

        public void RunPauseWatcher()
        {
            var active=true;
            while (true)
                try
                {
                    var watcher=new PauseKeyWatcher();
                    watcher.Owner=this;
                    // A deferred query: every ToList re-runs IsKeyDown, so each call takes a fresh
                    // sample of the keys that are down.
                    var pressed_key=PABCSystem.PABCSystem.SeqGen<byte>(256,ToByte).Where(IsKeyDown);
                    watcher.PressedKeys=new List<byte>();
                    // While paused, the first loop waits until all pause keys are down together
                    // and the second until all are released, so a full press-and-release of the
                    // combination is needed. A check of Running from the check box ends either
                    // wait early.
                    while (Form.pause_keys.Any(watcher.IsReleased) && !Running.Checked)
                    {
                        PABCSystem.PABCSystem.Sleep(1);
                        watcher.PressedKeys=pressed_key.ToList();
                    }
                    while (Form.pause_keys.Any(watcher.IsHeldDown) && !Running.Checked)
                    {
                        PABCSystem.PABCSystem.Sleep(1);
                        watcher.PressedKeys=pressed_key.ToList();
                    }
                    // Resume happens only if the script is still marked stopped; when the check
                    // box already started it, this step is skipped.
                    if (!Running.Checked)
                    {
                        Form.ScriptThread.Resume();
                        Running.Invoke(new CheckRunningAction(() => Running.Checked=true));
                    }
                    // The same press-and-release wait while running; unchecking Running ends it
                    // early, and the script is then suspended only if still marked running.
                    while (Form.pause_keys.Any(watcher.IsNotPressed) && active && Running.Checked)
                    {
                        PABCSystem.PABCSystem.Sleep(1);
                        watcher.PressedKeys=pressed_key.ToList();
                    }
                    while (Form.pause_keys.Any(watcher.IsPressed) && active && Running.Checked)
                    {
                        PABCSystem.PABCSystem.Sleep(1);
                        watcher.PressedKeys=pressed_key.ToList();
                    }
                    if (Running.Checked)
                    {
                        Form.ScriptThread.Suspend();
                        Running.Invoke(new UncheckRunningAction(() => Running.Checked=false));
                    }
                }
                catch (Exception e)
                {
                    // Any failure prints the exception, waits for a line of input and ends the
                    // program.
                    PABCSystem.PABCSystem.Writeln(e);
                    PABCSystem.PABCSystem.Readln();
                    PABCSystem.PABCSystem.Halt();
                }
        }

        public void SetKeyClick(object sender,EventArgs e)
        {
            // The key capture polls and sleeps, so it runs on its own thread and leaves the UI
            // thread free to process the Invoke calls below.
            var setKeyThread=new Thread((ThreadStart)delegate {
            if (SetKey.Enabled)
            lock (pause_keys)
            {
                // The controls belong to the UI thread, so they are changed there.
                SetKey.Invoke((MethodInvoker)delegate {
                SetKey.Enabled=false;
                Running.Enabled=false;
                Running.AutoCheck=false;
                KeyList.Focus();
                });
                // The pause watcher is suspended so it neither toggles the script nor reads
                // pause_keys while the list is rewritten.
                Form.pause_thr.Suspend();
                var pressed_key=PABCSystem.PABCSystem.SeqGen<byte>(256,ToByte).Where(IsKeyDown);
                // First waits until no key is down, then until some key goes down, so the capture
                // starts with a fresh press.
                while (pressed_key.Any())
                PABCSystem.PABCSystem.Sleep(1);
                while (!pressed_key.Any())
                PABCSystem.PABCSystem.Sleep(1);  
                var pressed=pressed_key.ToList();
                HashSet<byte> keys=new HashSet<byte>();
                // Every key seen down in a 10 ms sample is added, and capture ends only when all
                // are released. For example, pressing key A, then key B, then letting go of A
                // before B records both A and B.
                while (pressed.Any())
                {
                    keys.UnionWith(pressed);
                    pause_keys.Clear();
                    pause_keys.AddRange(PABCSystem_implementation______.PABCSystem_implementation______.Sorted(keys));
                    // The list is a control of the UI thread, so it is refreshed there.
                    KeyList.Invoke(UpdateKeyList);
                    PABCSystem.PABCSystem.Sleep(10);
                    pressed=pressed_key.ToList();
                }
                // The watcher resumes only after pause_keys holds the full combination.
                Form.pause_thr.Resume();
                SetKey.Invoke((MethodInvoker)delegate {
                Running.AutoCheck=true;
                SetKey.Enabled=true;
                Running.Enabled=true;   
                });
            }});
            setKeyThread.Start();
        }

        public void RunningClick(object sender,EventArgs e)
        {
            // Running is auto-checked, so Checked already holds the new state when Click fires:
            // checked resumes the script thread, unchecked suspends it.
            if (Running.Enabled)
                if (Running.Checked)
                {
                    Form.ScriptThread.Resume();
                }
                else
                Form.ScriptThread.Suspend();
        }

        public void RunScript()
        {
            try
            {
                // The thread suspends itself before executing, so the script waits for the first
                // pause combination or a click on Running. This matches Running starting
                // unchecked.
                Form.ScriptThread.Suspend();
                Form.ScriptInstance.Execute();
            }
            catch (Exception ex)
            {
                PABCSystem.PABCSystem.Writeln(ex);
                PABCSystem.PABCSystem.Readln();
                PABCSystem.PABCSystem.Halt();
            }
        }

        public void AppendOutput(string a)
        {
            // Called on the script thread; the text is wrapped in an OutputWriter and appended on
            // the UI thread through Invoke, which waits until the append is done.
            var writer=new OutputWriter();
            writer.Owner=this;
                writer.Text=a;
            Output.Invoke(new AppendOutputAction(writer.AppendLine));
        }

        public void RefreshKeyList()
        {
            StringBuilder sb=new StringBuilder();
            // Starts at 1 and counts each key, so line ends as the key count plus one.
            int line=1;
            foreach (byte key in pause_keys)
            {
                sb.AppendLine(String.Format("{0} : {1}",key,KCDData.KCDData.GetKeyName(key))); 
                line++;
            }
            // Height is 13 pixels per line plus 5, capped at Output.Bottom-KeyList.Top so the list
            // never reaches below the output box; two keys give 3*13+5 = 44.
            KeyList.Height=PABCSystem.PABCSystem.Min(line*13+5,Output.Height-KeyList.Top+Output.Top);
            KeyList.Text=sb.ToString();
        }

        public void SuspendOnRequest()
        {
            // Called through the script's susp_called event on the script thread. Running is
            // unchecked first so the watcher waits for the combination, and then the script thread
            // suspends itself.
            Running.Invoke(new ClearCheckAction(() => {
                    Running.Checked=false;
                }));
            Thread.CurrentThread.Suspend();      
        }

        public PauseKeyController()
        {
            InitializeFields();
        }

        static PauseKeyController()
        {
        }
   }
  
}
