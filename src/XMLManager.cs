/*
 * Maps the main window's fields to and from an XML document with RouteReport, RouteDetails and
 * Merania sections under a SmartProtocol root. Saving and loading use the same two box lists, so a
 * text box added to a list is covered in both directions. The date picker and the wavelength combo
 * are not text boxes, so they are handled apart and are left out of the file when empty. Loading
 * overwrites every listed box and replaces the caller's reading collection.
 */
using SmartProtocol.Model;
using SmartProtocol.View;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Xml.Linq;

namespace SmartProtocol {
  /// <summary>
  /// Saves and opens the .optx file: the route report, the route details and the readings. Each
  /// text box is stored under its own name; numbers and the date are written culture-invariant.
  /// The device name and serial number are not stored, they come from the connected device.
  /// </summary>
  public static class XMLManager {
    public static void SaveDataToXML(string iFileName, MainWindow iWindow, ObservableCollection<Meranie> iMerania) {
      XElement routeReport = new XElement("RouteReport", RouteReportBoxes(iWindow).Select(box => new XElement(box.Name, box.Text)));
      XElement routeDetails = new XElement("RouteDetails", RouteDetailBoxes(iWindow).Select(box => new XElement(box.Name, box.Text)));
      XElement merania = new XElement("Merania");

      if (iWindow.dtDate.SelectedDate.HasValue) {
        // Written only when a date is chosen, in the XML date-time form.
        routeReport.Add(new XElement(iWindow.dtDate.Name, iWindow.dtDate.SelectedDate.Value));
      }

      if (iWindow.cboRouteDetailWaveLength.SelectedItem != null) {
        // The selected item is stored as its text.
        routeDetails.Add(new XElement(iWindow.cboRouteDetailWaveLength.Name, iWindow.cboRouteDetailWaveLength.SelectedItem));
      }

      // ZoznamMerani is null until something is imported or opened; the file then holds no readings.
      if (iMerania != null) {
        foreach (Meranie meranie in iMerania) {
          merania.Add(new XElement("Meranie",
            new XAttribute("Pozicia", meranie.Pozicia ?? string.Empty),
            new XAttribute("WaveLength", meranie.WaveLength),
            new XAttribute("Hodnota", meranie.Hodnota),
            new XAttribute("Zapisat", meranie.Zapisat),
            new XAttribute("SmerMerania", meranie.SmerMerania)));
        }
      }

      new XDocument(new XElement("SmartProtocol", routeReport, routeDetails, merania)).Save(iFileName);
    }

    public static void LoadDataFromXML(string iFileName, MainWindow iWindow, ref ObservableCollection<Meranie> iMerania) {
      XElement root = XDocument.Load(iFileName).Root;
      XElement routeReport = root.Element("RouteReport");
      XElement routeDetails = root.Element("RouteDetails");

      foreach (TextBox box in RouteReportBoxes(iWindow)) {
        // A box whose element is missing is cleared to empty text rather than left as it was.
        box.Text = (string)routeReport.Element(box.Name) ?? string.Empty;
      }

      foreach (TextBox box in RouteDetailBoxes(iWindow)) {
        box.Text = (string)routeDetails.Element(box.Name) ?? string.Empty;
      }

      // A missing date element yields null and clears the picker.
      iWindow.dtDate.SelectedDate = (System.DateTime?)routeReport.Element(iWindow.dtDate.Name);
      iWindow.cboRouteDetailWaveLength.SelectedItem = (string)routeDetails.Element(iWindow.cboRouteDetailWaveLength.Name);

      // Each Meranie element must carry all five attributes, because the casts to double, bool and
      // int throw on a missing one; a missing RouteReport, RouteDetails or Merania element also
      // fails. The ref parameter gets a new collection rather than having the old one filled.
      iMerania = new ObservableCollection<Meranie>(root.Element("Merania").Elements("Meranie").Select(item => new Meranie() {
        Pozicia = (string)item.Attribute("Pozicia"),
        WaveLength = (double)item.Attribute("WaveLength"),
        Hodnota = (double)item.Attribute("Hodnota"),
        Zapisat = (bool)item.Attribute("Zapisat"),
        SmerMerania = (int)item.Attribute("SmerMerania")
      }));
    }

    /// <summary>
    /// The order here does not shape the file's meaning, because elements are looked up by name.
    /// </summary>
    private static TextBox[] RouteReportBoxes(MainWindow iWindow) {
      return new TextBox[] { iWindow.txtOperator, iWindow.txtCompany, iWindow.txtTrace, iWindow.txtRoute, iWindow.txtFromPlaceA, iWindow.txtToPlaceB };
    }

    private static TextBox[] RouteDetailBoxes(MainWindow iWindow) {
      return new TextBox[] {
        iWindow.txtRouteDetailLength, iWindow.txtRouteDetailNoOfSplices, iWindow.txtRouteDetailNoOfConnectors,
        iWindow.txtRouteDetailNoOfPassiveDevices, iWindow.txtRouteDetailSpliceLoss, iWindow.txtRouteDetailConnectorsLoss,
        iWindow.txtRouteDetailPassiveDevLoss, iWindow.txtRouteDetailFiberAttenuation
      };
    }
  }
}
