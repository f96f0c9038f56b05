/*
 * Holds one shared string constant, Common.Namespace.
 */
namespace Lanvafen.AgOlap
{
	public class Common
	{
		public const string Namespace = "Lanvafen.UILibrary.Olap";
	}
}
