using ManagedCommon.Utils.Tracing;
using System;

namespace HBUI.Utils
{
    /// <summary>
    /// Proxy class to get the application properties from QBW
    /// </summary>
    class ProxyToQB
    {

        #region Construction

        public ProxyToQB()
        {
        }

        #endregion

        #region Functions

        /// <summary>
        /// This function executes commands that starts with QB. These commands are prefixed by QB to indicate that
        /// they need to be handled and executed by QB Integration layer.
        /// All commands start with HB for homebase integration. QB for OCI integrations. 
        /// Each command must have "QB_APP_" as the initial string to indicate that this command is called from Web Pages.
        /// </summary>
        /// <param name="cmd">QB Specific command that needs to be sent from web page to QB</param>
        /// <returns>True if the operation succeeds else returns false.</returns>
        public bool ExecQBCommand(string cmd)
        {
            bool bRetVal = false;

            try
            {
                // Zero from the bridge means success; any other return value leaves the result
                // false.
                if (FEATURESBRIDGE.StartWorksExecuteQBCommand(cmd) == 0)
                {
                    bRetVal = true;
                }
                else
                {
                    bRetVal = false;
                }
            }
            catch (Exception ex)
            {
                // On an exception the method logs, shows a message box and still returns false, so
                // callers see the same result as a non-zero return code.
                TraceMessage.Error("Error in ExecQBCommand :" + ex.ToString());
                System.Windows.MessageBox.Show("Failed to get QuickBooks Data. " + "Please view logs for more details.");
            }
            return bRetVal;
        }

        /// <summary>
        /// IsProductActivated
        /// </summary>
        /// <returns></returns>
        public bool IsProductActivated()
        {
            return FEATURESBRIDGE.IsProductActive();
        }

        /// <summary>
        /// IsTrial
        /// </summary>
        /// <returns></returns>
        public bool IsTrial()
        {
            return FEATURESBRIDGE.IsTrial();
        }

        /// <summary>
        /// IsUserHasPermissionForEdit
        /// </summary>
        /// <returns></returns>
        public bool IsUserHasPermissionForEdit()
        {
            return FEATURESBRIDGE.IsUserHasPermission();
        }

        /// <summary>
        /// IsSampleCoFile ? 
        /// </summary>
        /// <returns></returns>
        public bool IsSampleCoFile()
        {
            return FEATURESBRIDGE.IsSampleCoFile();
        }

        /// <summary>
        /// TrackUsageEvents
        /// </summary>
        /// <param name="code"></param>
        public static void TrackQBHomeBaseEvents(HomeBaseTrackingCode code)
        {
            try
            {
                // The enum value is widened to UInt64 for the bridge call. Failures are only
                // logged, so tracking never interrupts the caller.
                FEATURESBRIDGE.TrackQBHomeBaseEvents(Convert.ToUInt64(code));
            }
            catch (Exception ex)
            {
                TraceMessage.Error(ex.ToString());
            }
        }

        static public string GetQBHAPId(string strHAPID)
        {
            // The help id is appended as given, with no escaping.
            return "qbw:qbhelp?" + "hapid=" + strHAPID + "&action=show&scope=topicAndContext&mode=default";
        }

        /// <summary>
        /// formattedValue keeps its incoming value if the bridge returns no string or throws.
        /// </summary>
        public void FormatSSNorEIN(string fieldName, string fieldValue, ref string formattedValue)
        {
            try
            {
                IntPtr strResult = IntPtr.Zero;

                FEATURESBRIDGE.FormatSSNorEIN(fieldName, fieldValue, ref strResult);

                if (strResult != IntPtr.Zero)
                {
                    // Copy the ANSI string into managed memory before DeleteString frees the
                    // native buffer. Reversing these two steps would read freed memory.
                    formattedValue = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(strResult);
                    FEATURESBRIDGE.DeleteString(strResult);
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("FormatSSNorEIN failed. Error:" + ex.ToString());
            }
        }
        #endregion
    }
}
