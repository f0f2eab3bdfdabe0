/*
 * Wraps a company file transaction in a disposable scope: constructing it begins the transaction,
 * Complete commits it, and Dispose rolls it back only when no commit succeeded.
 */
using System;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace VALNEVIK.Huxley.BusinessLayer.Framework.Utilities
{
    /// <summary>A transaction on the company file: Complete commits it, Dispose without Complete rolls it back.</summary>
    public class HuxleyTransactionScope : IDisposable
    {
        private readonly CompanyFile connection;
        private bool completed;
        private bool disposed;

        public HuxleyTransactionScope(CompanyFile connection)
        {
            this.connection = connection;
            this.connection.BeginTransaction();
        }

        public void Complete()
        {
            if (!this.completed)
            {
                this.connection.Commit();
                // Set only after Commit returns, so a Commit that throws leaves completed false
                // and Dispose still rolls back; a second Complete does nothing.
                this.completed = true;
            }
        }

        public void Dispose()
        {
            if (!this.disposed)
            {
                this.disposed = true;
                if (!this.completed)
                {
                    this.connection.Rollback();
                }
            }
        }
    }
}
