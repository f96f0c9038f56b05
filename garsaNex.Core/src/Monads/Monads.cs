using System;

namespace garsaNex.Core.Monads
{
    /// <summary>
    /// Null-safe chaining (maybe monad) over reference types.
    /// </summary>
    public static class Monads
    {
        /// <summary>
        /// The result of evaluator on o, or failureValue when o is null.
        /// </summary>
        public static TResult Return<TInput, TResult>(this TInput o, Func<TInput, TResult> evaluator, TResult failureValue)
            where TInput : class
        {
            return o == null ? failureValue : evaluator(o);
        }
    }
}
