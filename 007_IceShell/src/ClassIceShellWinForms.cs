using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media.Animation;

namespace IceShell
{
#pragma warning disable 1591

	/// <summary>
	/// Objects that can be dragged only while they are activated.
	/// </summary>
	internal interface IDraggableWhenActive
	{
		/// <summary>
		/// Used to indicate if an object is active.
		/// </summary>
		bool Activated { get; set; }
	}

	/// <summary>
	/// Lets the shell show a captured picture or host the application's panel.
	/// </summary>
	internal interface IHWnd
	{
		/// <summary>
		/// Used to retrieve the image control for displaying the capture window picture.
		/// </summary>
		System.Windows.Controls.Image GetContentImage();

		/// <summary>
		/// Used to retrieve the panel within the form for displaying an application within the shell.
		/// </summary>
		System.Windows.Controls.Grid GetContentPanel();
	}

#pragma warning restore 1591
}
