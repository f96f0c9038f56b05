/*
 * Holds the hierarchy names and the drill-down flag for custom calculations, both set once in the
 * constructor, which keeps the caller's list reference.
 */
using System.Collections.Generic;
using garsaNex.Core;
using garsaNex.Core.Monads;

namespace Lanvafen.Olap.Core.Common
{
  public class MdxActionsSettings
  {
    public readonly List<string> Hierarchies;
    public readonly bool IncludeCustomCalculationsInDrillDown;
    public MdxActionsSettings(List<string> hierarchies, bool useCustomCalculationsInDrillDown)
    {
      Hierarchies = hierarchies;
      IncludeCustomCalculationsInDrillDown = useCustomCalculationsInDrillDown;
    }
  }
}
