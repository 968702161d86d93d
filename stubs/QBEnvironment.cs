// Stand-in for QuickBooks' ManagedCommon environment settings: each key is read from the
// environment variable QBENV_<key> (for example QBENV_InProdRegEnv), null when unset.
using System;

namespace ManagedCommon.QBEnvironment
{
    public class QBEnvironment
    {
        public static QBEnvironment CreateQBEnvironment()
        {
            return new QBEnvironment();
        }

        public string ReadBaseURLForKey(string key)
        {
            return Environment.GetEnvironmentVariable("QBENV_" + key);
        }
    }
}
