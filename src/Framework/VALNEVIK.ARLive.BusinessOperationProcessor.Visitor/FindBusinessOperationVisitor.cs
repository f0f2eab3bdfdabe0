using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Operations;
using VALNEVIK.Huxley.Utilities.Core;

namespace VALNEVIK.ARLive.BusinessOperationProcessor.Visitor
{
    public class FindBusinessOperationVisitor<TOperation, TResult> : ApplyVisitor<IBusinessOperation>
    {
        private readonly Func<TOperation, TResult> selector;
        private readonly List<TResult> results = new List<TResult>();

        public FindBusinessOperationVisitor(Func<TOperation, TResult> selector)
        {
            this.selector = selector;
        }

        public IEnumerable<TResult> Results
        {
            get { return this.results; }
        }

        public override void Visit(Tree<IBusinessOperation> node)
        {
            if (node.Item is TOperation operation)
            {
                this.results.Add(this.selector(operation));
            }
        }
    }
}
