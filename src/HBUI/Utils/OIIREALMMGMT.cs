/*
 * Exposes two parameterless native functions from RealmMgmt.DLL as static methods, each returning
 * a boolean flag.
 */
using System.Runtime.InteropServices;
namespace HBUI.Utils
{
    class OIIREALMMGMT
    {
        /// <summary>
        /// Without a MarshalAs attribute, the bool return is read as a 4-byte Win32 BOOL.
        /// </summary>
        [DllImport("RealmMgmt.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool IsRealmReclaimEnabled();
        [DllImport("RealmMgmt.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool IsOIIRealmMgmtEnabled();
    }
}
