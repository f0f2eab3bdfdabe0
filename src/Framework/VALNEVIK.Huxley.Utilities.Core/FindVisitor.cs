/*
 * An ApplyVisitor that, as Tree.Apply walks the nodes depth-first, adds the selector's result for
 * each item of type TOperation to Results in visit order. Items of other types, and null items,
 * are skipped.
 */
using System;
using System.Collections.Generic;

namespace VALNEVIK.Huxley.Utilities.Core
{
    /// <summary>Collects, through the selector, every operation of type TOperation in a tree of T.</summary>
    public class FindVisitor<T, TOperation, TResult> : ApplyVisitor<T>
    {
        private readonly Func<TOperation, TResult> selector;
        /// <summary>
        /// Kept across Apply runs, so reusing one visitor adds to the earlier results.
        /// </summary>
        private readonly List<TResult> results = new List<TResult>();

        public FindVisitor(Func<TOperation, TResult> selector)
        {
            this.selector = selector;
        }

        public IEnumerable<TResult> Results
        {
            get { return this.results; }
        }

        public override void Visit(Tree<T> node)
        {
            if (node.Item is TOperation operation)
            {
                this.results.Add(this.selector(operation));
            }
        }
    }
}
