namespace Telranix.SolneVo.Controls
{
	using System.Windows;
	using System.Windows.Documents;
	using System.Windows.Media;

	/// <summary>
	///     Adorner that implements a smoke layer. This adorner draws its adorned element background using the smoke
	///     brush to make the element (and more specifically its child controls, and eventually a modal dialog bound
	///     to it) stand out.
	/// </summary>
	public class SmokeAdorner : Adorner
	{
		#region Private Fields

		// Default brush used by the smoke adorner
		private static Brush smokeBrush;
		#endregion

		#region Public Properties

		/// <summary>
		///     Defines the brush used to draw the smoke
		/// </summary>
		public static Brush SmokeBrush
		{
			get { return smokeBrush; }
			// The brush is static, so every adorner shares it. Setting it does not re-render
			// adorners already shown; they pick it up on their next render. A null brush draws
			// nothing.
			set { smokeBrush = value; }
		}
		#endregion

		#region Constructor

		/// <summary>
		///     Static ctor, picks the smoke brush from the application resources or falls back to a default one
		/// </summary>
		static SmokeAdorner()
		{
			// Runs once, on first use of the type, and reads Application.Current, so an
			// Application must exist by then. A missing key or a non-Brush resource gives null and
			// falls back to alpha 153 of 255, about 60% opaque.
			smokeBrush = Application.Current.Resources["ContentDialogSmokeFill"] as Brush
				?? new SolidColorBrush( Color.FromArgb( 153, 255, 0, 255 ) );
		}

		/// <summary>
		///     Ctor
		/// </summary>
		/// <param name="adornerElement">Element being adorned</param>
		public SmokeAdorner( UIElement adornerElement )
			: base( adornerElement )
		{
		}
		#endregion

		#region Overriden functions

		/// <summary>
		///     Override to fill the entire layer with the smoke brush.
		/// </summary>
		/// <param name="dc">Drawing context to render into</param>
		protected override void OnRender( DrawingContext dc )
		{
			// Actually draw the window background using the smoke effect
			dc.DrawRectangle( SmokeBrush, null, new Rect( this.AdornedElement.RenderSize ) );
		}
		#endregion
	}
}
