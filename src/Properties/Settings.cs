/*
 * Declares the user-scoped settings reached through Settings.Default: the last language, the last
 * COM port, and the route grid's column orders and widths as string collections.
 */
using System.Collections.Specialized;
using System.Configuration;

namespace SmartProtocol.Properties {
  /// <summary>
  /// User settings; Save keeps them between runs. LastUsedLanguage holds LanguageManager.eLanguage
  /// (1 CZ, 2 EN).
  /// </summary>
  internal sealed class Settings : ApplicationSettingsBase {
    /// <summary>
    /// Synchronized wraps the single instance so the shared Default can be used from more than one
    /// thread.
    /// </summary>
    private static Settings _default = (Settings)Synchronized(new Settings());

    public static Settings Default {
      get { return _default; }
    }

    /// <summary>
    /// Starts at 2 until a value is saved.
    /// </summary>
    [UserScopedSetting]
    [DefaultSettingValue("2")]
    public int LastUsedLanguage {
      get { return (int)this["LastUsedLanguage"]; }
      set { this["LastUsedLanguage"] = value; }
    }

    [UserScopedSetting]
    [DefaultSettingValue("")]
    public string LastUsedComPort {
      // Starts as an empty string until a port is saved.
      get { return (string)this["LastUsedComPort"]; }
      set { this["LastUsedComPort"] = value; }
    }

    [UserScopedSetting]
    public StringCollection RouteDataColumnOrders {
      get { return (StringCollection)this["RouteDataColumnOrders"]; }
      set { this["RouteDataColumnOrders"] = value; }
    }

    [UserScopedSetting]
    public StringCollection RouteDataColumnWidths {
      get { return (StringCollection)this["RouteDataColumnWidths"]; }
      set { this["RouteDataColumnWidths"] = value; }
    }
  }
}
