/*
 * Each visitor here derives from one abstract base whose Visit is empty, so applying any of them
 * to a tree of database command operations adds, removes or changes nothing. The Inject visitors
 * take an execution context in their constructors, but none of them stores or reads it.
 */
using VALNEVIK.ARLive.API;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessOperationProcessor.DatabaseOperationMappingVisitor
{
    /// <summary>
    /// The database visitors whose kind of entity (registers, balances, caches, inventory, super portal information,
    /// journal transactions, company properties) no service of this library writes: they leave the tree unchanged.
    /// </summary>
    public abstract class PassThroughDatabaseOperationVisitor : ApplyVisitor<IDatabaseCommandOperation>
    {
        /// <summary>
        /// The empty body is the whole behaviour: a subclass that needs to write must override this
        /// method, since the base does nothing with the node.
        /// </summary>
        public override void Visit(Tree<IDatabaseCommandOperation> node)
        {
        }
    }

    /// <summary>
    /// Adds no members; it visits exactly as the base does.
    /// </summary>
    public class InventoryTransactionDatabaseOperationVisitor : PassThroughDatabaseOperationVisitor
    {
    }

    public class SuperPortalEventInfoDatabaseOperationVisitor : PassThroughDatabaseOperationVisitor
    {
    }

    public class JournalTransactionDatabaseOperationVisitor : PassThroughDatabaseOperationVisitor
    {
    }

    public class InjectNewEmployeePayrollDetailsEntitlementAccrualKeysVisitor : PassThroughDatabaseOperationVisitor
    {
        /// <summary>
        /// The execution context is accepted and discarded; passing null changes nothing here.
        /// </summary>
        public InjectNewEmployeePayrollDetailsEntitlementAccrualKeysVisitor(IExecutionContext executionContext)
        {
        }
    }

    public class InjectNewAccountRegisterKeysVisitor : PassThroughDatabaseOperationVisitor
    {
        public InjectNewAccountRegisterKeysVisitor(IExecutionContext executionContext)
        {
        }
    }

    public class InjectNewCardBalanceForeignKeysVisitor : PassThroughDatabaseOperationVisitor
    {
        public InjectNewCardBalanceForeignKeysVisitor(IExecutionContext executionContext)
        {
        }
    }

    public class InjectNewJobRegisterKeysVisitor : PassThroughDatabaseOperationVisitor
    {
        public InjectNewJobRegisterKeysVisitor(IExecutionContext executionContext)
        {
        }
    }

    public class InjectNewJobBalanceKeysVisitor : PassThroughDatabaseOperationVisitor
    {
        public InjectNewJobBalanceKeysVisitor(IExecutionContext executionContext)
        {
        }
    }

    public class InjectNewJobCacheKeysVisitor : PassThroughDatabaseOperationVisitor
    {
        public InjectNewJobCacheKeysVisitor(IExecutionContext executionContext)
        {
        }
    }

    public class InjectNewCardRegisterKeysVisitor : PassThroughDatabaseOperationVisitor
    {
        public InjectNewCardRegisterKeysVisitor(IExecutionContext executionContext)
        {
        }
    }

    public class InjectNewItemRegisterKeysVisitor : PassThroughDatabaseOperationVisitor
    {
        public InjectNewItemRegisterKeysVisitor(IExecutionContext executionContext)
        {
        }
    }

    /// <summary>
    /// Like the other Inject visitors, this writes no company property despite its name; its
    /// constructor ignores the context.
    /// </summary>
    public class InjectNewCompanyPropertyVisitor : PassThroughDatabaseOperationVisitor
    {
        public InjectNewCompanyPropertyVisitor(IExecutionContext executionContext)
        {
        }
    }

    public class InjectNewAccountBalanceForeignVisitor : PassThroughDatabaseOperationVisitor
    {
        /// <summary>
        /// Removing this constructor would break callers that pass a context, though the visitor
        /// itself never uses one.
        /// </summary>
        public InjectNewAccountBalanceForeignVisitor(IExecutionContext executionContext)
        {
        }
    }
}
