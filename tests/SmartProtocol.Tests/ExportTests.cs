/*
 * Round-trips two readings through ExportManager.SaveDataToXLS into a temporary file and reads it
 * back with NPOI, checking the header captions and that each reading's four values land in its own
 * row.
 */
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using SmartProtocol.Model;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace SmartProtocol.Tests {
  public class ExportTests {
    [Fact]
    public void SaveDataToXLSWritesAHeaderAndARowAReading() {
      string fileName = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xls");
      // The first reading leaves SmerMerania at its default and the second sets 2, so the
      // direction column is checked with two values.
      List<Meranie> merania = new List<Meranie>() {
        new Meranie() { Pozicia = "1/2", WaveLength = 1310, Hodnota = 0.35, Zapisat = true },
        new Meranie() { Pozicia = "3/4", WaveLength = 1550, Hodnota = 1.25, Zapisat = true, SmerMerania = 2 }
      };

      try {
        new ExportManager().SaveDataToXLS(fileName, merania);

        using (FileStream stream = File.OpenRead(fileName)) {
          ISheet sheet = new HSSFWorkbook(stream).GetSheetAt(0);
          Assert.Equal(new[] { "Direction", "Position", "Wavelength", "Value" }, CellTexts(sheet.GetRow(0)));
          // LastRowNum is zero-based: header row 0 plus two readings ends at 2.
          Assert.Equal(2, sheet.LastRowNum);

          for (int i = 0; i < merania.Count; i++) {
            IRow row = sheet.GetRow(i + 1);
            Assert.Equal(merania[i].SmerMerania, row.GetCell(0).NumericCellValue);
            Assert.Equal(merania[i].Pozicia, row.GetCell(1).StringCellValue);
            Assert.Equal(merania[i].WaveLength, row.GetCell(2).NumericCellValue);
            Assert.Equal(merania[i].Hodnota, row.GetCell(3).NumericCellValue);
          }
        }
      }
      finally {
        // The file is deleted even when an assertion fails.
        File.Delete(fileName);
      }
    }

    private static string[] CellTexts(IRow iRow) {
      // LastCellNum is one past the last cell index, so a four-caption header gives four texts.
      string[] texts = new string[iRow.LastCellNum];

      for (int i = 0; i < texts.Length; i++) {
        texts[i] = iRow.GetCell(i).StringCellValue;
      }

      return texts;
    }
  }
}
