using System;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessOperationProcessor.Visitor
{
    /// <summary>Collects, through the selector, every business operation of type TOperation in the tree.</summary>
    public class FindBusinessOperationVisitor<TOperation, TResult> : FindVisitor<IBusinessOperation, TOperation, TResult>
    {
        public FindBusinessOperationVisitor(Func<TOperation, TResult> selector) : base(selector)
        {
        }
    }
}
