using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;

namespace TallaZa.JKMailEditor.View.Xaml
{
    /// <summary>
    /// Convetes visibility based on a value - or the inverse
    /// </summary>
    public class IntToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {       //Parameter is passed in XAML in the form "Value,Bool". "Visible" is returned when the comparison of the bound property with Value
                //equals Bool, otherwise "Hidden".
                //Split the parameter apart into int and bool
                 string[] pair = ((string)parameter).Split(','); 
                 // The parameter must be a string of the form "int,bool". A parameter that is null
                 // or badly formed throws here.
                 int val = int.Parse(pair[0]);
                 bool result = bool.Parse(pair[1]);
     
                 // This parses as (val == value) == result. With "2,true" a value of 2 gives
                 // Visible. With "2,false" a value of 2 gives Hidden and a value of 3 gives
                 // Visible. The value must be a boxed int.
                 return val == (int)value == result ? Visibility.Visible : Visibility.Hidden;
        }
     
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
