namespace ROAHelper.Model
{
    /// <summary>
    /// Options of a call to Intuit's cloud (IUS) on behalf of a user.
    /// </summary>
    public class IUSOptions
    {
        public IUSOptions(string userName, bool offline, string realmId = null)
        {
            UserName = userName;
            Offline = offline;
            RealmId = realmId;
        }

        public string UserName { get; private set; }

        public bool Offline { get; private set; }

        public string RealmId { get; private set; }
    }
}
