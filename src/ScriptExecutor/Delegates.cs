namespace ScriptExecutor
{
    /// <summary>
    /// Reads a virtual key's state; the high-order bit is set while the key is down.
    /// </summary>
    public delegate short KeyStateGetter(byte key);
    public delegate void KeyListRefresher();
    public delegate void CheckRunningAction();
    public delegate void UncheckRunningAction();
    public delegate void AppendOutputAction();
    public delegate void ClearCheckAction();
}
