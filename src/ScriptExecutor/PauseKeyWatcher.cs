using System;
using System.Collections.Generic;
using System.Linq;

namespace ScriptExecutor
{
    /// <summary>
    /// The four tests check the latest key snapshot; two mean "down" and two mean "up" and exist
    /// only to name the wait phases.
    /// </summary>
    public class PauseKeyWatcher
    {
        public List<byte> PressedKeys;
        public PauseKeyController Owner;

        public void InitializeWatcher()
        { }

        public bool IsPressed(byte a)
        { bool b=PressedKeys.Contains(a);
            return b; }

        public bool IsNotPressed(byte a)
        { bool b=!PressedKeys.Contains(a);
            return b; }

        public bool IsHeldDown(byte a)
        { bool b=PressedKeys.Contains(a);
            return b; }

        public bool IsReleased(byte a)
        { bool b=!PressedKeys.Contains(a);
            return b; }
        public PauseKeyWatcher()
        {
            InitializeWatcher();
        }

        static PauseKeyWatcher()
        {                
        }
    }
}
