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

        /// <summary>
        /// The result of evaluator on o, or the default of TResult when o is null.
        /// </summary>
        public static TResult Return<TInput, TResult>(this TInput o, Func<TInput, TResult> evaluator)
            where TInput : class
        {
            return o.Return(evaluator, default(TResult));
        }

        /// <summary>
        /// Like Return without a failure value: the next link of a chain, null when o is null.
        /// </summary>
        public static TResult With<TInput, TResult>(this TInput o, Func<TInput, TResult> evaluator)
            where TInput : class
        {
            return o.Return(evaluator, default(TResult));
        }

        /// <summary>
        /// Runs action on o when o is not null; returns o either way, so the chain goes on.
        /// </summary>
        public static TInput Do<TInput>(this TInput o, Action<TInput> action)
            where TInput : class
        {
            if (o != null)
                action(o);
            return o;
        }

        /// <summary>
        /// Runs action on o when o is not null, then returns result in its place (e.g. null after a Dispose).
        /// </summary>
        public static TInput Do<TInput>(this TInput o, Action<TInput> action, TInput result)
            where TInput : class
        {
            o.Do(action);
            return result;
        }

        /// <summary>
        /// Runs action when o is null; returns o either way.
        /// </summary>
        public static TInput ElseDo<TInput>(this TInput o, Action action)
            where TInput : class
        {
            if (o == null)
                action();
            return o;
        }

        public static bool IsNull<TInput>(this TInput o)
            where TInput : class
        {
            return o == null;
        }

        /// <summary>
        /// o as TResult: null when o is null or of another type.
        /// </summary>
        public static TResult As<TResult>(this object o)
            where TResult : class
        {
            return o as TResult;
        }

        /// <summary>
        /// A plain cast of o to TResult, which throws InvalidCastException when o is of another type.
        /// </summary>
        public static TResult DirectCast<TResult>(this object o)
        {
            return (TResult)o;
        }
    }
}
