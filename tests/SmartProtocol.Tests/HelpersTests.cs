/*
 * Checks Helpers.GetDouble under Czech and German cultures, whose decimal separator is the comma:
 * "0.35" still reads as 0.35, unreadable text gives the default, and the previous culture is
 * restored in finally.
 */
using SmartProtocol.Base;
using System.Globalization;
using Xunit;

namespace SmartProtocol.Tests {
  public class HelpersTests {
    [Fact]
    public void GetDoubleFallsBackToEnglishThenToTheDefault() {
      CultureInfo culture = CultureInfo.CurrentCulture;
      CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("cs-CZ");

      try {
        Assert.Equal(0.35, Helpers.GetDouble("0.35", -1));
        Assert.Equal(-1, Helpers.GetDouble("dB", -1));
        // A culture whose group separator is the dot
        CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
        Assert.Equal(0.35, Helpers.GetDouble("0.35", -1));
      }
      finally {
        CultureInfo.CurrentCulture = culture;
      }
    }
  }
}
