// Stand-in for QuickBooks' ManagedCommon ProxyToQb: hands commands and browser URLs to the
// FEATURESBRIDGE stand-in's record of what QuickBooks received.
namespace ManagedCommon.Utils
{
    public class ProxyToQb
    {
        public bool ProcessQBCommand(string cmd, bool wait)
        {
            return FEATURESBRIDGE.StartWorksExecuteQBCommand(cmd) == 0;
        }

        public void LaunchQBInternalBrowser(string url, string title)
        {
            FEATURESBRIDGE.StartWorksExecuteQBCommand(url);
        }
    }
}
