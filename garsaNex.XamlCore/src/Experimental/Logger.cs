/*
 * Overwrites a fixed log file with the calling member's name on each call.
 */
using System.Runtime.CompilerServices;

namespace garsaNex.XamlCore.Experimental
{
	public static class Logger
	{
		public static void LogCall([CallerMemberName] string memberName = null)
		{
			System.IO.File.WriteAllText(@"c:\garsanex.log", memberName);
		}
	}
}
