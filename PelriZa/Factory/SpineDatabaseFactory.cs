using SylaTec;
using PelriZa.Interface;

namespace PelriZa.Factory
{
    /// <summary>
    /// Creates the database object for a provider type (GlobalFunctions.GetDatabaseType); the
    /// provider is the encoded connection string.
    /// </summary>
    public class SpineDatabaseFactory
    {
        public static IDatabase CreateFactory(string mProvider)
        {
            return CreateFactory(mProvider, (int)GlobalFunctions.GetDatabaseType.SqlServer);
        }

        public static IDatabase CreateFactory(string mProvider, int dbType)
        {
            switch (dbType)
            {
                case (int)GlobalFunctions.GetDatabaseType.SqlServer:
                    return new SpineMsSQL(mProvider);
                default:
                    return null;
            }
        }
    }
}
