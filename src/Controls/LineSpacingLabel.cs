using Xamarin.Forms;

namespace PravCalendar.Controls
{
	/// <summary>
	/// Tells LineSpacingLabel whether its text is plain or HTML.
	/// </summary>
	public enum TextType
	{
		Text,        // Contains ordinary text
		Html         // Contains HTML-formatted text
	}

    
	/// <summary>
	/// Label with bindable LineSpacing (default 1.0) and TextType; this class only stores the
	/// values.
	/// </summary>
	public partial class LineSpacingLabel : Label
	{
		// The line spacing for this label's text
		public static readonly BindableProperty LineSpacingProperty =
			BindableProperty.Create(nameof(LineSpacing), typeof(double), typeof(Label), 1.0);

		// Set and get the line spacing
		public double LineSpacing
		{
			set { SetValue(LineSpacingProperty, value); }
			get { return (double)GetValue(LineSpacingProperty); }
		}

		// Declare the property
		public static readonly BindableProperty TextTypeProperty =
			BindableProperty.Create(nameof(TextType), typeof(TextType), typeof(LineSpacingLabel), TextType.Text);

		// Set the Binding property
		public TextType TextType
		{
			set { SetValue(TextTypeProperty, value); }
			get { return (TextType)GetValue(TextTypeProperty); }
		}


    }
}
