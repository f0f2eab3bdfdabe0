// Stand-in for the LLBLGen Pro runtime (SD.LLBLGen.Pro.ORMSupportClasses): the unit of work, committed on the company file in one transaction.
using System;
using System.Collections.Generic;

namespace SD.LLBLGen.Pro.ORMSupportClasses
{
    public interface IUnitOfWorkCore
    {
        /// <summary>Runs the queued work on the company file in one transaction; returns the number of rows written.</summary>
        int Commit(CompanyFile connection);
    }

    public class UnitOfWork2 : IUnitOfWorkCore
    {
        private readonly List<Func<CompanyFile, int>> work = new List<Func<CompanyFile, int>>();

        public bool AddForSave(IEntity2 entity)
        {
            this.work.Add(c =>
            {
                c.Save((EntityBase2)entity);
                return 1;
            });
            return true;
        }

        public void AddForDelete(IEntity2 entity)
        {
            this.work.Add(c => c.Delete((EntityBase2)entity) ? 1 : 0);
        }

        /// <summary>Queues an UPDATE of the fields changed in entityWithNewValues on every row of its table that the filter matches.</summary>
        public void AddUpdateEntitiesDirectlyCall(IEntity2 entityWithNewValues, IRelationPredicateBucket filter)
        {
            this.work.Add(c => c.UpdateEntitiesDirectly((EntityBase2)entityWithNewValues, filter));
        }

        public int Commit(CompanyFile connection)
        {
            connection.BeginTransaction();
            try
            {
                var written = 0;
                this.work.ForEach(w => written += w(connection));
                connection.Commit();
                return written;
            }
            catch
            {
                connection.Rollback();
                throw;
            }
        }
    }
}
