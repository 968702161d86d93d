/*
 * Exercises the service-manager singleton: loading service metadata, telling a registered listener
 * about a subscription change, and launching services, plus HBUtil's INI reader. Launches are
 * checked through the last entries of FEATURESBRIDGE.Commands, so commands recorded by earlier
 * tests do not matter.
 */
using DataSyncUtils;
using HBServiceEngine;
using HBUtility;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace HomeBase.Tests
{
    public class ServiceEngineTests
    {
        [Fact]
        public void ServicesLoadAndTheListenerHearsASubscriptionAndSelectLaunches()
        {
            QBServiceManager manager = QBServiceManager.Instance;
            manager.LoadAllServices();
            List<srvMetaData> services = manager.GetServiceMetaData();
            // Eight services are expected from the loaded definitions, and each must have a launch
            // target.
            Assert.Equal(8, services.Count);
            Assert.All(services, s => Assert.False(string.IsNullOrEmpty(s.srvLaunchTarget)));

            ManualResetEventSlim heard = new ManualResetEventSlim();
            // The listener gets the whole updated list and may be called for other changes, so it
            // signals only when TIMETRACKING shows as subscribed. The wait gives up after 5
            // seconds.
            manager.SetListener(learnt =>
            {
                if (learnt.Any(s => s.serviceID == "TIMETRACKING" && s.isSubscribed))
                {
                    heard.Set();
                }
            });
            // The subscription is marked in the QuickBooks data first, so UpdateService finds it
            // when it refreshes TIMETRACKING.
            QBInformation.SetServiceSubscribed("TIMETRACKING");
            manager.UpdateService("TIMETRACKING");
            Assert.True(heard.Wait(5000));
            manager.ResetListener();
            Assert.True(manager.GetServiceMetaData().Single(s => s.serviceID == "TIMETRACKING").isSubscribed);

            // The subscribed TIMETRACKING service launches a web address, while PAYROLL launches a
            // qbw: command.
            manager.SelectService("TIMETRACKING", "1");
            manager.SelectService("PAYROLL", "1");
            Assert.Equal(new[] { "https://apps.example/time-tracking", "qbw:payroll_setup" }, FEATURESBRIDGE.Commands.Skip(FEATURESBRIDGE.Commands.Count - 2));
        }

        [Fact]
        public void IniReadValueReadsAKeyAndGivesEmptyForAMissingOne()
        {
            // HomeBase.ini is written beside the HBUtil assembly, where IniReadValue reads it.
            string path = Path.Combine(Path.GetDirectoryName(typeof(HBUtil).Assembly.Location), "HomeBase.ini");
            // The same key in another section, and spaces around the equals sign in CAMPS, show
            // that lookup is by section and that the value is trimmed.
            File.WriteAllLines(path, new[] { "[OTHER]", "ESTORE_MY_ACCOUNT_PROD_URL=https://wrong.example", "[CAMPS]", "ESTORE_MY_ACCOUNT_PROD_URL = https://accounts.example/mine" });
            try
            {
                Assert.Equal("https://accounts.example/mine", HBUtil.IniReadValue("CAMPS", "ESTORE_MY_ACCOUNT_PROD_URL"));
                Assert.Equal(string.Empty, HBUtil.IniReadValue("CAMPS", "MISSING"));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
