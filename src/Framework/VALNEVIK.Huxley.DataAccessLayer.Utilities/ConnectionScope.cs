using System;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace VALNEVIK.Huxley.DataAccessLayer.Utilities
{
    /// <summary>The company file's connection, shared by the adapters used within the scope.</summary>
    public class ConnectionScope : IDisposable
    {
        public ConnectionScope(CompanyFile connection)
        {
            this.DbConnection = connection;
        }

        public CompanyFile DbConnection { get; }

        public void Dispose()
        {
        }
    }
}
