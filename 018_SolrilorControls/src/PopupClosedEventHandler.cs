using Solrilor.Controls.Containers;

namespace Solrilor.Controls
{
	/// <summary>
	/// Event handler for <see cref="Popup.Closed"/> event.
	/// </summary>
	public delegate void PopupClosedEventHandler(object sender, PopupClosedEventArgs e);
}
