/*
 * Marks a property with a database location ID and name, plus an optional metadata flag and a
 * chain of container names. Several instances may sit on one property, and overriding properties
 * do not inherit them. Each value is fixed by a constructor and exposed read-only.
 */
namespace Jalsavo.Sdk.Devices.Id.Business.Attributes
{
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = true)]
    public sealed class DbInfo : Attribute
    {
        private readonly string _dbLocationId, _dbLocationName;
        private readonly bool _isMetaData = false;
        private readonly string[] _hierarchicalContainers;

        /// <summary>
        /// A call with exactly two strings binds here rather than to the params overload, so
        /// HierarchicalContainers stays null instead of becoming an empty array.
        /// </summary>
        public DbInfo(string dbLocationId, string dbLocationName)
        {
            _dbLocationId = dbLocationId;
            _dbLocationName = dbLocationName;
        }

        public DbInfo(string dbLocationId, string dbLocationName, params string[] hierarchicalContainers)
        {
            _dbLocationId = dbLocationId;
            _dbLocationName = dbLocationName;
            _hierarchicalContainers = hierarchicalContainers;
        }

        /// <summary>
        /// A bool third argument selects this overload; a string third argument goes to the
        /// previous one, leaving IsMetaData false.
        /// </summary>
        public DbInfo(string dbLocationId, string dbLocationName, bool isMetaData, params string[] hierarchicalContainers)
        {
            _dbLocationId = dbLocationId;
            _dbLocationName = dbLocationName;
            _isMetaData = isMetaData;
            _hierarchicalContainers = hierarchicalContainers;
        }

        public string DbLocationId => _dbLocationId;
        public string DbLocationName => _dbLocationName;
        public bool IsMetaData => _isMetaData;
        /// <summary>
        /// Returns the same array instance the constructor received.
        /// </summary>
        public string[] HierarchicalContainers => _hierarchicalContainers;
    }
}
