using System;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.DatabaseOperations.LLBLGen
{
    /// <summary>Collects, through the selector, every database operation of type TOperation in the tree.</summary>
    public class FindDatabaseOperationVisitor<TOperation, TResult> : FindVisitor<IDatabaseCommandOperation, TOperation, TResult>
    {
        public FindDatabaseOperationVisitor(Func<TOperation, TResult> selector) : base(selector)
        {
        }
    }
}
