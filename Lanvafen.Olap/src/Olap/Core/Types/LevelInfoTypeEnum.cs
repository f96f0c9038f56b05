/*
 * A level is Regular, the zero default, or All.
 */
namespace Lanvafen.Olap.Core.Types
{
    public enum LevelInfoTypeEnum
    {
        Regular,
        All
    }
}
