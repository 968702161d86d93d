/*
 * Tracking codes in an enum backed by ulong, numbered consecutively from 11.
 */
namespace HBUI.Utils
{
    public enum HomeBaseTrackingCode : ulong
    {
        QB_HB_SignIn = 11,
        /// <summary>
        /// Later members take implicit values counting up from 11, so SignOut is 12 and
        /// ClickMyAcctBtn is 19.
        /// </summary>
        QB_HB_SignOut,
        QB_HB_AdminView,
        QB_HB_NonAdminView,
        QB_HB_RegisterNow,
        QB_HB_EditWindow,
        QB_HB_ClickViewOwner,
        QB_HB_ViewOwnerFailure,
        QB_HB_ClickMyAcctBtn
    }
}
