using SD.LLBLGen.Pro.ORMSupportClasses;
using VALNEVIK.Huxley.API.Operations;

namespace VALNEVIK.ARLive.DatabaseOperations.LLBLGen
{
    /// <summary>The root of a database operation tree; it writes nothing.</summary>
    public class RootDatabaseOperation : IDatabaseCommandOperation
    {
    }

    public interface IEntityOperation : IDatabaseCommandOperation
    {
        IEntity2 Target { get; }
    }

    /// <summary>Inserts (IsNew) or updates the entity. A child save's foreign key to its parent's entity is set when the parent is saved.</summary>
    public class SaveEntityOperation<TEntity> : IEntityOperation where TEntity : IEntity2
    {
        public SaveEntityOperation(TEntity entity)
        {
            this.Entity = entity;
        }

        public TEntity Entity { get; }

        public IEntity2 Target
        {
            get { return this.Entity; }
        }
    }

    public class DeleteEntityOperation<TEntity> : IEntityOperation where TEntity : IEntity2
    {
        public DeleteEntityOperation(TEntity entity)
        {
            this.Entity = entity;
        }

        public TEntity Entity { get; }

        public IEntity2 Target
        {
            get { return this.Entity; }
        }
    }

    /// <summary>The new status of a super portal batch, saved on its row.</summary>
    public class SuperPortalEventInfoUpdateDatabaseOperation : IDatabaseCommandOperation
    {
        public SuperPortalEventInfoUpdateDatabaseOperation(Huxley.API.MSuper.ISuperBatchPayment batchPayment)
        {
            this.BatchPayment = batchPayment;
        }

        public Huxley.API.MSuper.ISuperBatchPayment BatchPayment { get; }
    }
}
