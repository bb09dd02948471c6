/*
 * Formats a bound TimeSpan for display in one direction only; ConvertBack throws, so any binding
 * that uses it must be one-way.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ScribeAssistEntitlementManagement.Converters
{
    /// <summary>
    /// TimeSpanを hh:mm:ss 形式の文字列に変換する (24時間を超えても時で数える)
    /// </summary>
    public class TimeSpanToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var timeSpan = (TimeSpan)value;
            // Example: 1 day 2 h 3 min 4 s has TotalHours 26.05, which is cast down to 26, giving
            // 26:03:04.
            return $"{(int)timeSpan.TotalHours:00}:{timeSpan.Minutes:00}:{timeSpan.Seconds:00}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
