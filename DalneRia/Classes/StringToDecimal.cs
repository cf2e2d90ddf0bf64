/*
 * Converts between decimal source values and string text for bindings. Convert shows a decimal as
 * text, and ConvertBack parses edited text back into a decimal.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DalneRia.Classes
{
    public class StringToDecimal : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A null source gives the integer 0, not a string. Any non-null value must be a
                // boxed decimal, or the cast throws and the exception is rethrown.
                if (value == null)
                {
                    return 0;
                }
                else
                {
                    decimal i = (decimal)value;
                    return i.ToString();
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }


        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                string s = value as string;

                //If the string is empty return 0
                if (string.IsNullOrEmpty(s))
                {
                    s = "0";
                }

                //Try to parse the decimal
                decimal i;
                // Parsing uses the current thread culture, not the culture argument. "12.5" gives
                // 12.5m, while "abc" gives the integer 0.
                if (decimal.TryParse(s, out i))
                {
                    //On success return the concrete value
                    return i;
                }
                else
                {
                    //In any other case return 0
                    return 0;
                }


            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
