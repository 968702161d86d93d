/*
 * Reads app descriptions from an XML file beside the assembly and keeps them as one list that is
 * swapped whole under a lock. It opens a chosen app in QuickBooks as either a qbw: command or a
 * browser page. Each load, and each UpdateService call, starts a BackgroundWorker that asks
 * QBInformation whether each app is subscribed. The worker writes isSubscribed onto the same
 * objects the list holds and hands the checked ones to the single registered listener. If no
 * listener is set when a check finishes, that check's results are dropped.
 */
using DataSyncUtils;
using ManagedCommon.Utils;
using ManagedCommon.Utils.Tracing;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace HBServiceEngine
{
    /// <summary>
    /// Loads HomeBase's apps from the services data file, learns which are subscribed in the
    /// background and launches them through QuickBooks.
    /// </summary>
    public class QBServiceManager
    {
        /// <summary>
        /// Looked up in the folder of this assembly, not in the working directory.
        /// </summary>
        private const string SERVICES_FILE = "HBServices.xml";
        private static readonly QBServiceManager instance = new QBServiceManager();
        /// <summary>
        /// LoadAllServices replaces this list whole and nothing changes it in place; readers take a
        /// copy under the lock on this. The elements are shared, and worker threads write
        /// isSubscribed onto them.
        /// </summary>
        private List<srvMetaData> services = new List<srvMetaData>();
        /// <summary>
        /// Read once per check on the worker thread; null means that check's results go nowhere.
        /// </summary>
        private WORKCOMPLETEDUI listener;

        private QBServiceManager()
        {
        }

        public static QBServiceManager Instance
        {
            get { return instance; }
        }

        public void LoadAllServices()
        {
            try
            {
                string path = Path.Combine(Path.GetDirectoryName(typeof(QBServiceManager).Assembly.Location), SERVICES_FILE);
                // A missing string attribute gives null; icon and both texts then fall back to
                // empty. A missing or non-numeric priority throws, which abandons the whole load
                // and keeps the previous list.
                List<srvMetaData> loaded = (from s in XDocument.Load(path).Root.Elements("Service")
                                            select new srvMetaData
                                            {
                                                serviceID = (string)s.Attribute("serviceID"),
                                                subTypeID = (string)s.Attribute("subTypeID"),
                                                priority = (int)s.Attribute("priority"),
                                                srvIcon = (string)s.Attribute("icon") ?? string.Empty,
                                                srvText4Image = (string)s.Attribute("text4Image") ?? string.Empty,
                                                srvTextunderImage = (string)s.Attribute("textUnderImage") ?? string.Empty,
                                                srvLaunchTarget = (string)s.Attribute("launch")
                                            }).ToList();
                lock (this)
                {
                    services = loaded;
                }
                // Passes the objects just stored, so the subscription results show up in later
                // copies from GetServiceMetaData.
                CheckSubscriptions(loaded);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Loading HomeBase services failed: " + ex.Message);
            }
        }

        public void SetListener(WORKCOMPLETEDUI callback)
        {
            listener = callback;
        }

        public void ResetListener()
        {
            listener = null;
        }

        public List<srvMetaData> GetServiceMetaData()
        {
            lock (this)
            {
                // A shallow copy: callers may change the list freely, but the srvMetaData objects
                // are shared.
                return new List<srvMetaData>(services);
            }
        }

        public void SelectService(string serviceID, string subTypeID)
        {
            // subTypeID is only used in the log message.
            srvMetaData service = Find(serviceID);
            if (service == null || string.IsNullOrEmpty(service.srvLaunchTarget))
            {
                TraceMessage.Error("No launch target for service " + serviceID + " " + subTypeID);
                return;
            }

            ProxyToQb proxy = new ProxyToQb();
            // A target such as qbw:... goes as a command, without waiting and with its result
            // ignored. Anything else opens in QuickBooks' browser, with srvText4Image as the
            // second argument.
            if (service.srvLaunchTarget.StartsWith("qbw:"))
            {
                proxy.ProcessQBCommand(service.srvLaunchTarget, false);
            }
            else
            {
                proxy.LaunchQBInternalBrowser(service.srvLaunchTarget, service.srvText4Image);
            }
        }

        public void UpdateService(string serviceID)
        {
            srvMetaData service = Find(serviceID);
            if (service != null)
            {
                // An unknown ID, or a call made before any load, does nothing. A known ID reaches
                // the listener as a one-element list.
                CheckSubscriptions(new List<srvMetaData> { service });
            }
        }

        private srvMetaData Find(string serviceID)
        {
            // When IDs repeat, the first entry with an equal ID wins.
            return GetServiceMetaData().FirstOrDefault(s => s.serviceID == serviceID);
        }

        // Asks QuickBooks on a worker thread whether each service is subscribed and tells the listener.
        private void CheckSubscriptions(List<srvMetaData> toCheck)
        {
            // Each call creates a new worker, so checks may overlap. The listener runs on the
            // worker's thread-pool thread, not on the caller's thread.
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (sender, e) =>
            {
                List<srvMetaData> learnt = new List<srvMetaData>();
                foreach (srvMetaData service in toCheck)
                {
                    try
                    {
                        service.isSubscribed = QBInformation.IsServiceSubscribed(service.serviceID);
                        // Only services whose check succeeded are reported; a failed one keeps its
                        // previous isSubscribed.
                        learnt.Add(service);
                    }
                    catch (Exception ex)
                    {
                        TraceMessage.Error("Subscription check of " + service.serviceID + " failed: " + ex.Message);
                    }
                }

                // Copied to a local so that a ResetListener between the test and the call cannot
                // lead to a call on null.
                WORKCOMPLETEDUI callback = listener;
                if (callback != null)
                {
                    callback(learnt);
                }
            };
            worker.RunWorkerAsync();
        }
    }
}
