/*
 * Localizes the main window between two languages, CZ and EN. SetActiveLanguage writes caption
 * text straight into named controls of the MainWindow given to the constructor. It also caches the
 * message texts that the view model later shows in dialogs and device status, records the chosen
 * language and ticks the matching menu item. Each caption comes from GetTextByLng, which picks one
 * of two literal strings per language. The constructor applies the starting language at once, so
 * every text property is filled before any caller reads it.
 */
using SmartProtocol.View;
using System.Linq;

namespace SmartProtocol
{
    public class LanguageManager
    {

        /// <summary>
        /// The numeric values matter: the view model stores (int)ActualLanguage in the
        /// LastUsedLanguage setting and casts it back at startup, so 1 restores CZ and 2 restores
        /// EN; any other stored number becomes an eLanguage that matches neither case.
        /// </summary>
        public enum eLanguage
        {
            CZ=1,
            EN=2
        }

        /// <summary>
        /// Window whose controls are rewritten on every language change; apart from the message
        /// texts below, this class keeps no caption state of its own.
        /// </summary>
        private MainWindow _window;
        private eLanguage _actualLng;

        /// <summary>
        /// Texts not attached to any control; SetActiveLanguage refreshes them together with the
        /// captions, and the view model reads them through the properties below when it shows a
        /// message or the device status.
        /// </summary>
        private string _importingText;
        private string _connectingText;
        private string _canNotConnectText;
        private string _noConnectedDeviceText;
        private string _noDataToExportText;
        private string _disconectDeviceInImporting;
             


        /// <summary>
        /// Calls SetActiveLanguage before returning, so iWindow must already have its controls
        /// created (MainWindow runs InitializeComponent first), and every text property is set on
        /// the first read.
        /// </summary>
        public LanguageManager(MainWindow iWindow, eLanguage iDefaultLng)
        {
            _window = iWindow;

            SetActiveLanguage(iDefaultLng);
        }

        #region properties

        /// <summary>
        /// Gets the actual language.
        /// </summary>
        /// <value>
        /// The actual language.
        /// </value>
        public eLanguage ActualLanguage
        {
            // Updated only at the end of SetActiveLanguage; the view model uses it to pick the
            // English flag for the protocol export and to persist the choice.
            get { return _actualLng; }
        }

        /// <summary>
        /// Gets the Importing text.
        /// </summary>
        /// <value>
        /// The Importing text.
        /// </value>
        public string ImportingText
        {
            get { return _importingText; }
        }

        /// <summary>
        /// Gets the connecting text.
        /// </summary>
        /// <value>
        /// The connecting text.
        /// </value>
        public string ConnectingText
        {
            get { return _connectingText; }
        }

        /// <summary>
        /// Gets the can not connect text.
        /// </summary>
        /// <value>
        /// The can not connect text.
        /// </value>
        public string CanNotConnectText
        {
            get { return _canNotConnectText; }
        }

        /// <summary>
        /// Gets the no connected device text.
        /// </summary>
        /// <value>
        /// The no connected device text.
        /// </value>
        public string NoConnectedDeviceText
        {
            get { return _noConnectedDeviceText; }
        }


        /// <summary>
        /// Gets the no data to export text.
        /// </summary>
        /// <value>
        /// The no data to export text.
        /// </value>
        public string NoDataToExportText
        {
            get { return _noDataToExportText; }
        }

        /// <summary>
        /// Gets the disconnected by device in importing.
        /// </summary>
        /// <value>
        /// The disconnected by device in importing.
        /// </value>
        public string DisconectDeviceInImporting
        {
            get
            {
                // Shown by the view model when the USB device is removed while the window is
                // disabled for an import, just before the process is ended.
                return _disconectDeviceInImporting;
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Sets the active language.
        /// </summary>
        /// <param name="iActiveLng">The i active Language.</param>
        public void SetActiveLanguage(eLanguage iActiveLng)
        {
            // Steps run in a fixed order: captions for the menu, serial ports, file, route report,
            // route details and grid columns first, then the cached messages, then the language
            // itself, and last the check marks, which read _actualLng and so must follow its
            // assignment. Calling it again with the same language just rewrites the same texts.
            _window.itmSettings.Header = GetTextByLng(iActiveLng, "Nastavení", "Settings");
            _window.itmOptions.Header = GetTextByLng(iActiveLng, "Nastavení", "Options");
            _window.itmLanguage.Header = GetTextByLng(iActiveLng, "Jazyk", "Language");
            _window.itmExit.Header = GetTextByLng(iActiveLng, "Konec", "Exit");

            _window.grpBoxSerialPorts.Header = GetTextByLng(iActiveLng, "Sériové porty", "Serial ports");
            _window.lblBtnRefreshPorts.Text = GetTextByLng(iActiveLng, "Obnovit", "Refresh ports");
            _window.lblPorts.Text = GetTextByLng(iActiveLng, "Porty", "Ports");
            
            _window.grpBoxFile.Header = GetTextByLng(iActiveLng, "Soubor", "File");
            _window.lblBtnOpenFile.Text = GetTextByLng(iActiveLng, "Otevřít", "Open");            
            _window.lblBtnSaveFile.Text = GetTextByLng(iActiveLng, "Uložit", "Save");
            _window.lblBtnImportData.Text = GetTextByLng(iActiveLng, "Načíst údaje se zařízení", "Import data from device");


            _window.grpBoxRouteReport.Header = GetTextByLng(iActiveLng, "Údaje o trase", "Route report");
            _window.tabItemRoute.Header = GetTextByLng(iActiveLng, "Trasa", "Route");
            _window.lblOperator.Text = GetTextByLng(iActiveLng, "Operátor", "Operator");
            _window.lblDate.Text = GetTextByLng(iActiveLng, "Datum", "Date");
            _window.lblCompany.Text = GetTextByLng(iActiveLng, "Společnost", "Company");
            _window.lblTrace.Text = GetTextByLng(iActiveLng, "Trasa", "Trace");
            _window.lblRoute.Text = GetTextByLng(iActiveLng, "Úsek", "Route");
            _window.lblFromPlaceA.Text = GetTextByLng(iActiveLng, "Z místa (A)", "From place (A)");
            _window.lblToPlaceB.Text = GetTextByLng(iActiveLng, "Do místa (B)", "To place (B)");

            _window.tabItemRouteDetail.Header = GetTextByLng(iActiveLng, "Detaily trasy", "Route details");
            _window.lblRouteDetailLength.Text = GetTextByLng(iActiveLng, "Délka [m]", "Length [m]");
            _window.lblRouteDetailNoOfSplices.Text = GetTextByLng(iActiveLng, "Počet svárů [-]", "No. of splices [-]");
            _window.lblRouteDetailNoOfConnectors.Text = GetTextByLng(iActiveLng, "Počet konektorů [-]", "No. of connectors [-]");
            _window.lblRouteDetailNoOfPassiveDevices.Text = GetTextByLng(iActiveLng, "Počet pasivních prvků [-]", "No. of passive devices [-]");
            _window.lblRouteDetailWaveLength.Text = GetTextByLng(iActiveLng, "Měřený útlum pro [nm]", "Wavelength [nm]");
            _window.lblRouteDetailSpliceLoss.Text = GetTextByLng(iActiveLng, "Limit na svár [dB]", "Splice loss [dB]");
            _window.lblRouteDetailConnectorsLoss.Text = GetTextByLng(iActiveLng, "Limit na konektor [dB]", "Connectors loss [dB]");
            _window.lblRouteDetailPassiveDevLoss.Text = GetTextByLng(iActiveLng, "Limit na pas. prvek [dB]", "Passive dev. loss [dB]");
            _window.lblRouteDetailFiberAttenuation.Text = GetTextByLng(iActiveLng, "Hodnota [dB/km]", "Fiber attenuation [dB/km]");


            _window.grpBoxRouteData.Header = GetTextByLng(iActiveLng, "Naměřené hodnoty trasy", "Route data");
            _window.lblBtnExportXLS.Text = GetTextByLng(iActiveLng, "Export dat (XLS)", "Export route data (XLS)");
            _window.lblBtnCreateSmartProtocol.Text = GetTextByLng(iActiveLng, "Vytvořit smart protokol (PDF)", "Create smart protocol (PDF)");

            _window.colDirection.Header = GetTextByLng(iActiveLng, "Směr", "Direction");
            _window.colPosition.Header = GetTextByLng(iActiveLng, "Pozice", "Position");
            _window.colUseData.Header = GetTextByLng(iActiveLng, "Export", "Export");
            _window.colValue.Header = GetTextByLng(iActiveLng, "Hodnota", "Value");
            _window.colWaveLength.Header = GetTextByLng(iActiveLng, "Útlum", "Wavelength");

            // Cached rather than written to a control, because the view model decides when to show
            // them, for example ConnectingText while a port is being opened.
            _importingText = GetTextByLng(iActiveLng, "Importováni...", "Importing...");
            _connectingText = GetTextByLng(iActiveLng, "Připojování k zařízení...", "Connecting...");
            _canNotConnectText = GetTextByLng(iActiveLng, "Připojení k zařízení se nezdařilo.", "Can not connect to device.");
            _noConnectedDeviceText = GetTextByLng(iActiveLng, "Zařízení nepřipojeno", "No connected device");
            _noDataToExportText = GetTextByLng(iActiveLng, "Nejsou vybrány žádné hodnoty pro export.", "No data to export. Choose route data to export.");
            _disconectDeviceInImporting = GetTextByLng(iActiveLng, "Zařízení přestalo komunikovat během importu nebo jiné činnosti. Aplikace bude ukončena.", "Device has stopped communicating during import or other activity. Application will be terminated.");

            _actualLng = iActiveLng;

            // Exactly one menu item is ticked for CZ or EN; for any other value both are cleared,
            // matching the empty texts GetTextByLng returns in that case.
            _window.itmChkCZ.IsChecked = (_actualLng == eLanguage.CZ);
            _window.itmChkEN.IsChecked = (_actualLng == eLanguage.EN);
        }

        #endregion

        #region private methods

        /// <summary>
        /// Gets the text by language.
        /// </summary>
        /// <param name="iLng">The language.</param>
        /// <param name="iCzText">The czech text.</param>
        /// <param name="iEnText">The english text.</param>
        /// <returns></returns>
        private string GetTextByLng(eLanguage iLng, string iCzText, string iEnText)
        {
            // Returns iCzText for CZ and iEnText for EN, so (EN, "Jazyk", "Language") gives
            // "Language"; any other enum value falls to the default branch and leaves
            // string.Empty, so every caption and message becomes blank instead of throwing.
            var retVal = string.Empty;

            switch (iLng)
            {
                case eLanguage.CZ:
                    retVal = iCzText;
                    break;
                case eLanguage.EN:
                    retVal = iEnText;
                    break;
                default:
                    break;
            }

            return retVal;
        }

        #endregion
    }
}
