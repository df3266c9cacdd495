/*
 * Exposes one writable static string shared by all callers.
 */
namespace Eldeto.SCOM.Controls
{
    public class GlobalVars
    {
        public GlobalVars()
        {
        }
        /// <summary>
        /// Static, so instances share one value.
        /// </summary>
        public static string GUID = "";
    }


}
