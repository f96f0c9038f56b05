/*
 * Checks that PrimitiveConverterFactory picks the nested IntStringConverter for an int value with
 * a string target, and returns null for another target type, another value type or a null value.
 */
using garsaNex.Core.Converters;
using Xunit;

namespace Lanvafen.Client.Tests
{
    /// <summary>The factory finds the [FactoryConverter] types of the loaded assemblies that build on garsaNex.Core.</summary>
    public class PrimitiveConverterFactoryTests
    {
        [FactoryConverter]
        public class IntStringConverter : DelegatePrimitiveConverter<int, string>
        {
            /// <summary>
            /// The delegate prefixes "#" to the number, so converting 5 gives "#5", the value the
            /// test expects.
            /// </summary>
            public IntStringConverter() : base(i => "#" + i)
            {
            }
        }

        [Fact]
        public void Factory_FindsTheConverterForTheValueAndTarget_ElseNone()
        {
            Assert.Equal("#5", PrimitiveConverterFactory.GetConverter<string>(5).Convert<string>(5));
            Assert.Null(PrimitiveConverterFactory.GetConverter(5, typeof(System.Guid)));
            Assert.Null(PrimitiveConverterFactory.GetConverter(2.5, typeof(string)));
            Assert.Null(PrimitiveConverterFactory.GetConverter<string>(null));
        }
    }
}
