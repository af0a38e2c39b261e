/*
 * Builds two exports from a list of Meranie readings: an .xls sheet through NPOI with one row a
 * reading, and a PDF protocol through PdfSharp that copies the main window's route fields and
 * grades each reading against an attenuation limit computed from the route details. The PDF is
 * drawn line by line by WriteCells, which keeps the current page's graphics and vertical position
 * in fields. NewPage must run before the first line, and each CreateSmartProtocol resets these
 * fields, so one instance runs one export at a time.
 */
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using SmartProtocol.Base;
using SmartProtocol.Model;
using SmartProtocol.View;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;

namespace SmartProtocol {
  /// <summary>
  /// Writes the ticked readings to an .xls file and the smart protocol to a PDF file.
  /// </summary>
  public class ExportManager {
    /// <summary>
    /// Page margin, line step and column step, all in PDF points; cell i starts at x = 50 + i x 95,
    /// so the fifth cell starts at 430.
    /// </summary>
    private const double MARGIN = 50;
    private const double LINE_HEIGHT = 16;
    private const double CELL_WIDTH = 95;

    private PdfDocument _document;
    private XGraphics _graphics;
    /// <summary>
    /// Baseline of the last written line; WriteCells advances it before drawing, so the first line
    /// on a page lands at 50 + 16 = 66.
    /// </summary>
    private double _y;

    public void SaveDataToXLS(string iFileName, List<Meranie> iMerania) {
      HSSFWorkbook workbook = new HSSFWorkbook();
      ISheet sheet = workbook.CreateSheet("Route data");
      // Row 0 is the header; reading i goes to row i + 1, so the readings follow it in list order.
      IRow header = sheet.CreateRow(0);
      string[] captions = { "Direction", "Position", "Wavelength", "Value" };

      for (int i = 0; i < captions.Length; i++) {
        header.CreateCell(i).SetCellValue(captions[i]);
      }

      for (int i = 0; i < iMerania.Count; i++) {
        IRow row = sheet.CreateRow(i + 1);
        // Position is written as text; direction, wavelength and value are written as numbers.
        row.CreateCell(0).SetCellValue(iMerania[i].SmerMerania);
        row.CreateCell(1).SetCellValue(iMerania[i].Pozicia);
        row.CreateCell(2).SetCellValue(iMerania[i].WaveLength);
        row.CreateCell(3).SetCellValue(iMerania[i].Hodnota);
      }

      // FileMode.Create overwrites an existing file of the same name.
      using (FileStream stream = new FileStream(iFileName, FileMode.Create, FileAccess.Write)) {
        workbook.Write(stream);
      }
    }

    /// <summary>
    /// Captions come from the window's labels, so they are already in the active language; the
    /// bool picks the words that stand on no label.
    /// </summary>
    public void CreateSmartProtocol(string iFileName, MainWindow iWindow, List<Meranie> iMerania, bool iEnglish) {
      // Unicode encoding lets the fonts draw characters outside basic Latin, such as those in the
      // Czech captions.
      XPdfFontOptions options = new XPdfFontOptions(PdfFontEncoding.Unicode);
      XFont titleFont = new XFont("Arial", 16, XFontStyleEx.Bold, options);
      XFont boldFont = new XFont("Arial", 10, XFontStyleEx.Bold, options);
      XFont font = new XFont("Arial", 10, XFontStyleEx.Regular, options);

      // The route's attenuation limit: length [m] / 1000 x fiber attenuation [dB/km] plus the
      // losses of the splices, connectors and passive devices.
      double limit = GetValue(iWindow.txtRouteDetailLength) / 1000 * GetValue(iWindow.txtRouteDetailFiberAttenuation)
        + GetValue(iWindow.txtRouteDetailNoOfSplices) * GetValue(iWindow.txtRouteDetailSpliceLoss)
        + GetValue(iWindow.txtRouteDetailNoOfConnectors) * GetValue(iWindow.txtRouteDetailConnectorsLoss)
        + GetValue(iWindow.txtRouteDetailNoOfPassiveDevices) * GetValue(iWindow.txtRouteDetailPassiveDevLoss);

      // With 2000 m, 0.35 dB/km, 4 splices of 0.1 dB, 2 connectors of 0.5 dB and no passive
      // devices, the limit is 0.7 + 0.4 + 1.0 = 2.1 dB.
      _document = new PdfDocument();
      // Creates the first page and its graphics, which every WriteCells call draws on.
      NewPage();
      WriteCells(titleFont, iEnglish ? "Smart protocol" : "Smart protokol");
      WriteCells(font, iWindow.txtDeviceName.Text, iWindow.txtDeviceSN.Text);
      // Leaves an empty line between blocks.
      _y += LINE_HEIGHT;

      WriteCells(boldFont, iWindow.tabItemRoute.Header.ToString());
      WriteRow(font, iWindow.lblOperator, iWindow.txtOperator.Text);
      WriteRow(font, iWindow.lblDate, iWindow.dtDate.Text);
      WriteRow(font, iWindow.lblCompany, iWindow.txtCompany.Text);
      WriteRow(font, iWindow.lblTrace, iWindow.txtTrace.Text);
      WriteRow(font, iWindow.lblRoute, iWindow.txtRoute.Text);
      WriteRow(font, iWindow.lblFromPlaceA, iWindow.txtFromPlaceA.Text);
      WriteRow(font, iWindow.lblToPlaceB, iWindow.txtToPlaceB.Text);
      _y += LINE_HEIGHT;

      WriteCells(boldFont, iWindow.tabItemRouteDetail.Header.ToString());
      WriteRow(font, iWindow.lblRouteDetailLength, iWindow.txtRouteDetailLength.Text);
      WriteRow(font, iWindow.lblRouteDetailNoOfSplices, iWindow.txtRouteDetailNoOfSplices.Text);
      WriteRow(font, iWindow.lblRouteDetailNoOfConnectors, iWindow.txtRouteDetailNoOfConnectors.Text);
      WriteRow(font, iWindow.lblRouteDetailNoOfPassiveDevices, iWindow.txtRouteDetailNoOfPassiveDevices.Text);
      WriteRow(font, iWindow.lblRouteDetailWaveLength, iWindow.cboRouteDetailWaveLength.Text);
      WriteRow(font, iWindow.lblRouteDetailSpliceLoss, iWindow.txtRouteDetailSpliceLoss.Text);
      WriteRow(font, iWindow.lblRouteDetailConnectorsLoss, iWindow.txtRouteDetailConnectorsLoss.Text);
      WriteRow(font, iWindow.lblRouteDetailPassiveDevLoss, iWindow.txtRouteDetailPassiveDevLoss.Text);
      WriteRow(font, iWindow.lblRouteDetailFiberAttenuation, iWindow.txtRouteDetailFiberAttenuation.Text);
      // Laid out like WriteRow: the caption goes in the first column and the limit in the third,
      // with three decimals in the current culture, so 2.1 prints as 2.100.
      WriteCells(boldFont, iEnglish ? "Attenuation limit [dB]" : "Limit útlumu trasy [dB]", string.Empty, limit.ToString("0.000"));
      _y += LINE_HEIGHT;

      WriteCells(boldFont, iWindow.colDirection.Header.ToString(), iWindow.colPosition.Header.ToString(),
        iWindow.colWaveLength.Header.ToString(), iWindow.colValue.Header.ToString());

      foreach (Meranie meranie in iMerania) {
        // A reading equal to the limit counts as within it: with a limit of 2.1, a value of 2.1 is
        // within and 2.2 is over.
        string result = meranie.Hodnota <= limit ? (iEnglish ? "within the limit" : "v limitu") : (iEnglish ? "over the limit" : "nad limitem");
        WriteCells(font, meranie.SmerMerania.ToString(), meranie.Pozicia, meranie.WaveLength.ToString(), meranie.Hodnota.ToString(), result);
      }

      // NewPage releases the graphics of each earlier page; the last page's graphics are released
      // here, before the document is saved.
      _graphics.Dispose();
      _document.Save(iFileName);
    }

    /// <summary>
    /// Reads a route-detail box as a number and passes 0 as the default to Helpers.GetDouble.
    /// </summary>
    private static double GetValue(TextBox iTextBox) {
      return Helpers.GetDouble(iTextBox.Text, 0);
    }

    private void NewPage() {
      if (_graphics != null) {
        _graphics.Dispose();
      }

      _graphics = XGraphics.FromPdfPage(_document.AddPage());
      _y = MARGIN;
    }

    private void WriteRow(XFont iFont, TextBlock iCaption, string iValue) {
      // Puts the caption in the first column, leaves the second empty and puts the value in the
      // third, at x = 240.
      WriteCells(iFont, iCaption.Text, string.Empty, iValue);
    }

    /// <summary>
    /// Writes one line, a cell every CELL_WIDTH points, and starts a new page when the page is full.
    /// </summary>
    private void WriteCells(XFont iFont, params string[] iCells) {
      // The check runs before _y advances: if the next baseline would pass the bottom margin, the
      // line goes to the top of a new page.
      if (_y + LINE_HEIGHT > _graphics.PageSize.Height - MARGIN) {
        NewPage();
      }

      _y += LINE_HEIGHT;

      for (int i = 0; i < iCells.Length; i++) {
        // A null cell is drawn as empty text.
        _graphics.DrawString(iCells[i] ?? string.Empty, iFont, XBrushes.Black, MARGIN + i * CELL_WIDTH, _y);
      }
    }
  }
}
