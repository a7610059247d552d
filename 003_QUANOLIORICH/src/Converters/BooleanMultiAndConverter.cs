/*
 * Combines several bound values into one bool for XAML: true only when every value is a bool and
 * all of them are true.
 */
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace QUANOLIO_RICH.Converters;

public class BooleanMultiAndConverter : MarkupExtension, IMultiValueConverter
{
	/// <summary>
	/// The &amp;&amp; stops before the cast if any value is not a bool, and an empty array yields
	/// true.
	/// </summary>
	public object Convert( object[] values, Type targetType, object parameter, CultureInfo culture )
		=> ( values.All( v => v is bool ) && values.All( v => (bool)v ) );

	public object[] ConvertBack( object value, Type[] targetTypes, object parameter, CultureInfo culture ) => [value];
	public override object ProvideValue( IServiceProvider serviceProvider ) => this;

}
