/*
 * WPF element and DataGrid layout helpers. SaveDataGridView writes each column's display position
 * and width into two settings through Helpers.SaveSettingValue, and LoadDataGridView applies such
 * collections back, matching entries to columns by index.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace SmartProtocol.Base {
  public static class UIHelpers {
    private static Action EmptyDelegate = delegate { };

    /// <summary>
    /// Lets the element paint now, before the caller blocks the UI thread.
    /// </summary>
    public static void Refresh(this UIElement iElement) {
      // Invoking an empty delegate synchronously at Render priority returns only after the
      // dispatcher has processed pending work of higher priority, which includes layout.
      iElement.Dispatcher.Invoke(DispatcherPriority.Render, EmptyDelegate);
    }

    /// <summary>
    /// Stores each column's display position and current width in column collection order, as
    /// current-culture text.
    /// </summary>
    public static void SaveDataGridView(DataGrid iDataGrid, string iSettingColOrderName, string iSettingColWidthName) {
      StringCollection columnOrders = new StringCollection();
      StringCollection columnWidths = new StringCollection();

      foreach (DataGridColumn column in iDataGrid.Columns) {
        columnOrders.Add(column.DisplayIndex.ToString());
        columnWidths.Add(column.ActualWidth.ToString());
      }

      Helpers.SaveSettingValue(iSettingColOrderName, columnOrders);
      Helpers.SaveSettingValue(iSettingColWidthName, columnWidths);
    }

    public static void LoadDataGridView(DataGrid iDataGrid, StringCollection iColumnOrders, StringCollection iColumnWidths) {
      // Any failure, such as unparsable text or more entries than columns, is swallowed, and the
      // columns already set keep their new values.
      try {
        if (iColumnOrders != null) {//ColumnOrders
          for (int i = 0; i < iColumnOrders.Count; i++) {
            int order = Convert.ToInt32(iColumnOrders[i]);

            // A stored -1 leaves that column's position unchanged.
            if (order != -1) {
              iDataGrid.Columns[i].DisplayIndex = order;
            }
          }
        }

        if (iColumnWidths != null) {
          for (int i = 0; i < iColumnWidths.Count; i++) {
            // Widths are parsed with the current culture, matching how SaveDataGridView wrote
            // them.
            double width = Convert.ToDouble(iColumnWidths[i]);
            iDataGrid.Columns[i].Width = width;
          }
        }
      }
      catch (Exception) {
      }
    }
  }
}
