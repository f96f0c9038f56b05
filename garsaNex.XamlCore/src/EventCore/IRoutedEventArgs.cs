using System.Windows;

namespace garsaNex.XamlCore.EventCore
{
	/// <summary>
	/// Event hander for a routed event.
	/// </summary>
	public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

	/// <summary>
	/// Enumeration to specify the routed propagation strategy.
	/// </summary>
	public enum RoutingStrategy
	{
		/// <summary>
		/// Event is fired on parent and if it is not marked as handled
		/// it is fired on its children.
		/// </summary>
		Tunnel = 0,
		/// <summary>
		/// Event is fired on its children and then on its parent.
		/// </summary>
		Bubble = 1,
		/// <summary>
		/// Event is directly fired.
		/// </summary>
		Direct = 2
	}
}
