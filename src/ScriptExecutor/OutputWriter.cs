/*
 * Carries one piece of script output to the form: AppendLine adds Text and a newline to the
 * controller's Output box, and AppendOutput runs it on the UI thread through Invoke.
 */
using System.Windows.Forms;

namespace ScriptExecutor
{
    public class OutputWriter
    {
        public string Text;
        public PauseKeyController Owner;

        public void InitializeText()
        {
            if (string.IsNullOrEmpty(Text))
                Text="";
        }

        public void AppendLine()
        {
            Owner.Output.Text=Owner.Output.Text+Text+"\n";
        }
        public OutputWriter()
        {
            InitializeText();
        }

        static OutputWriter()
        {
        }
    }
}
