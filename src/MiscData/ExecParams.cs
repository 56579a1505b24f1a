namespace MiscData
{
    /// <summary>
    /// How the script window treats its script.
    /// </summary>
    public class ExecParams
    {
        /// <summary>
        /// Saves the precompiled script instead of running it.
        /// </summary>
        public bool lib_mode;
    }
}
