/*
 * Supplies a WPF UIElement as the root element when asked.
 */
using System.Windows;

namespace App.Metadata;

internal interface IRootElementProvider
{
	UIElement GetRootElement();
}
