using Lanvafen.Olap.Core.Types;

namespace Lanvafen.Olap.Core.Wrappers
{
    /// <summary>
    /// How a written value is spread over the leaves (the USE_..._ALLOCATION / _INCREMENT options of
    /// UPDATE CUBE); WeighExpression is the BY expression of a weighted allocation.
    /// </summary>
    public class WriteBackSettingWrapper
    {
        public WritebackMethodAllocationType MethodAllocation { get; set; }

        public WritebackValueAllocationType ValueAllocate { get; set; }

        public string WeighExpression { get; set; }
    }
}
