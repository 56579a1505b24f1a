using System.Windows.Forms;

namespace KCDData
{
    /// <summary>
    /// Names of virtual-key codes.
    /// </summary>
    public static class KCDData
    {
        /// <summary>
        /// The name Windows Forms gives the key, for example 192 is "Oemtilde".
        /// </summary>
        public static string GetKeyName(byte key)
        {
            return ((Keys)key).ToString();
        }
    }
}
