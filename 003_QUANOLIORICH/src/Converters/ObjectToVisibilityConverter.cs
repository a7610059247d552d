/*
 * Maps a bound value to Visibility for XAML: null collapses the element, anything else shows it,
 * and Inverse swaps the two.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace QUANOLIO_RICH.Converters;

public class ObjectToVisibilityConverter : MarkupExtension, IValueConverter
{
	public bool Inverse { get; set; }

	public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
	{
		var isNull = ( value is null );
		// With Inverse set, a null value is shown and a non-null value collapses.
		if ( Inverse )
			isNull = !isNull;

		return ( isNull ) ? Visibility.Collapsed : Visibility.Visible;
	}

	public object? ConvertBack( object value, Type targetType, object parameter, CultureInfo culture ) => throw new NotSupportedException();

	public override object ProvideValue( IServiceProvider serviceProvider ) => this;

}
