using System.Collections.Generic;
using VALNEVIK.Huxley.Utilities.API;

namespace VALNEVIK.Huxley.Utilities.Core
{
    public abstract class ApplyVisitor<T> : IVisitor<T>
    {
        public abstract void Visit(Tree<T> node);
    }

    public abstract class MapVisitor<TIn, TOut> : IVisitor<TIn>
    {
        /// <summary>Maps one node (not its children) to zero or more subtrees.</summary>
        public abstract IEnumerable<Tree<TOut>> Map(Tree<TIn> node);
    }
}
