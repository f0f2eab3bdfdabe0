using System;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace VALNEVIK.Huxley.DataAccessLayer.LLBLGen.Repositories
{
    /// <summary>The data access adapter on a company file connection.</summary>
    public class HuxleyAdapter : IDisposable
    {
        private readonly CompanyFile connection;

        public HuxleyAdapter(CompanyFile connection)
        {
            this.connection = connection;
        }

        /// <summary>Commits the unit of work in one transaction; returns the number of rows written.</summary>
        public int Commit(IUnitOfWorkCore unitOfWork)
        {
            return unitOfWork.Commit(this.connection);
        }

        public void Dispose()
        {
        }
    }
}
