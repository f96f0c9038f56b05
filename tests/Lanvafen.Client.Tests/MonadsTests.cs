/*
 * Checks the null-propagating extensions of garsaNex.Core.Monads: on a null receiver Return, With
 * and Do never run their delegate, as the ran counter staying at 0 shows, and give their fallback
 * or default, while ElseDo runs its action only on null.
 */
using garsaNex.Core.Monads;
using Xunit;

namespace Lanvafen.Client.Tests
{
    public class MonadsTests
    {
        [Fact]
        public void Monads_OnNull_SkipTheirDelegatesAndGiveTheFallbacks()
        {
            string none = null;
            var ran = 0;

            Assert.Equal(-1, none.Return(s => { ran++; return s.Length; }, -1));
            // Without a fallback, Return gives default(int), 0.
            Assert.Equal(0, none.Return(s => { ran++; return s.Length; }));
            Assert.Null(none.With(s => { ran++; return s.Trim(); }));
            Assert.Null(none.Do(s => ran++));
            Assert.Equal("next", none.Do(s => ran++, "next"));
            Assert.Equal(0, ran);

            Assert.Null(none.ElseDo(() => ran++));
            Assert.Equal(1, ran);
            Assert.Equal("x", "x".ElseDo(() => ran++));
            Assert.Equal(1, ran);

            Assert.True(none.IsNull());
            Assert.False("x".IsNull());
            // As gives null for a type that the object does not implement, rather than throwing.
            Assert.Null(((object)"x").As<System.IDisposable>());
            Assert.Null(((object)null).DirectCast<string>());
            Assert.Equal(2, "xy".Return(s => s.Length, -1));
        }
    }
}
