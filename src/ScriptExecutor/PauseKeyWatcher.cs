/*
 * Answers, for one pause key, whether it appears in the latest sampled PressedKeys list; the two
 * pairs of identical predicates give each wait loop in RunPauseWatcher a name that fits its phase.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ScriptExecutor
{
    public class PauseKeyWatcher
    {
        public List<byte> PressedKeys;
        public PauseKeyController Owner;

        public void InitializeWatcher()
        { }

        public bool IsPressed(byte a)
        { return PressedKeys.Contains(a); }

        public bool IsNotPressed(byte a)
        { return !PressedKeys.Contains(a); }

        public bool IsHeldDown(byte a)
        { return PressedKeys.Contains(a); }

        public bool IsReleased(byte a)
        { return !PressedKeys.Contains(a); }
        public PauseKeyWatcher()
        {
            InitializeWatcher();
        }

        static PauseKeyWatcher()
        {                
        }
    }
}
