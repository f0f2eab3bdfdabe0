/*
 * Wraps an aggregate in an insert, update or delete operation. Each class exposes its typed
 * aggregate, and through explicit implementations of IAggregateOperation also an untyped Aggregate
 * and Original. Code such as the database tree builder can therefore switch on the aggregate's
 * type without knowing T. Only an update has an Original; inserts and deletes report null.
 */
using VALNEVIK.Huxley.API.Operations;

namespace VALNEVIK.ARLive.BusinessOperations.Operations
{
    /// <summary>An insert, update or delete of an aggregate, whatever its type.</summary>
    public interface IAggregateOperation : IBusinessOperation
    {
        /// <summary>
        /// The same object as the typed Aggregate property, seen as object.
        /// </summary>
        object Aggregate { get; }

        /// <summary>
        /// Null for inserts and deletes. The tree builder reads a null original as a new business
        /// event.
        /// </summary>
        object Original { get; }
    }

    public class InsertBusinessOperation<T> : IAggregateOperation
    {
        public InsertBusinessOperation(T aggregate)
        {
            this.Aggregate = aggregate;
        }

        public T Aggregate { get; }

        object IAggregateOperation.Aggregate
        {
            get { return this.Aggregate; }
        }

        /// <summary>
        /// Always null, which is how the tree builder knows this is a new row.
        /// </summary>
        object IAggregateOperation.Original
        {
            get { return null; }
        }
    }

    public class UpdateBusinessOperation<T> : IAggregateOperation
    {
        public UpdateBusinessOperation(T aggregate, T original)
        {
            this.Aggregate = aggregate;
            this.Original = original;
        }

        public T Aggregate { get; }

        /// <summary>The aggregate as it is saved in the company file.</summary>
        public T Original { get; }

        object IAggregateOperation.Aggregate
        {
            get { return this.Aggregate; }
        }

        object IAggregateOperation.Original
        {
            get { return this.Original; }
        }
    }

    /// <summary>
    /// The tree builder tells deletes apart by comparing an operation's open generic type with this
    /// class.
    /// </summary>
    public class DeleteBusinessOperation<T> : IAggregateOperation
    {
        public DeleteBusinessOperation(T aggregate)
        {
            this.Aggregate = aggregate;
        }

        public T Aggregate { get; }

        object IAggregateOperation.Aggregate
        {
            get { return this.Aggregate; }
        }

        object IAggregateOperation.Original
        {
            // Always null; a delete needs only the aggregate, for its id.
            get { return null; }
        }
    }
}
