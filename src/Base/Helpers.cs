using System;
using System.ComponentModel;
using System.Globalization;

namespace SmartProtocol.Base {
  public static class Helpers {
    /// <summary>
    /// Unknown setting names are ignored, but the settings are saved on every call.
    /// </summary>
    public static void SaveSettingValue(string propertyName, object value) {
      PropertyDescriptor propertyDescriptor = TypeDescriptor.GetProperties(Properties.Settings.Default)[propertyName];

      if (!ReferenceEquals(propertyDescriptor, null)) {
        propertyDescriptor.SetValue(Properties.Settings.Default, value);
      }

      Properties.Settings.Default.Save();
    }

    /// <summary>
    /// The value is a fraction of a day; 0.5 gives "12:00". Whole days are dropped, so 1.25 gives
    /// "06:00".
    /// </summary>
    public static string DoubleToTimeText(double iTime) {
      TimeSpan ts = TimeSpan.FromDays(iTime);
      return string.Format("{0}:{1}", ts.Hours.ToString("00"), ts.Minutes.ToString("00"));
    }

    /// <summary>
    /// Tries the current culture, then en-US, then invariant; with a comma culture, "1.5" still
    /// parses through en-US.
    /// </summary>
    public static double GetDouble(string value, double defaultValue) {
      double result;

      // Try parsing in the current culture, without group separators, so a culture whose group
      // separator is the dot leaves "1.5" to en-US
      if (!double.TryParse(value, NumberStyles.Any & ~NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out result) &&
        // Then try in US english
        !double.TryParse(value, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out result) &&
        // Then in neutral language
        !double.TryParse(value, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out result)) {
        result = defaultValue;
      }

      return result;
    }
  }
}
