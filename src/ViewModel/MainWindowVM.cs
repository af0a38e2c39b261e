/*
 * Drives the main window: it lists COM ports, connects to a device on the chosen port, imports
 * measurements into ZoznamMerani, exports rows marked Zapisat to PDF or XLS, loads and saves
 * measurement files and switches language. Assigning AktualnyPort is the hinge: its setter calls
 * SetActiveComPort, so RefreshPorts, the delayed startup action and the port selector all start a
 * connection attempt or a reset just by setting it. _window.IsEnabled doubles as shared state:
 * OnImportData clears it while reading the device, and the USB removal handler uses it to tell an
 * interrupted import from an idle disconnect. Message and status texts come from _languageManager.
 */
using SmartProtocol.Base;
using SmartProtocol.Model;
using SmartProtocol.Properties;
using SmartProtocol.View;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using UsbManagement;

namespace SmartProtocol.ViewModel
{
    public class MainWindowVM : NotificationObject
    {
        /// <summary>
        /// File extension placed in both the open and save dialog filters, so the two dialogs offer
        /// the same file type.
        /// </summary>
        const string OPT_EXTENSION = "optx";

        MainWindow _window;
        ComPortManager _portManager;
        /// <summary>
        /// Replaced on every connection attempt in SetActiveComPort and used by OnImportData; it
        /// stays null until a port has been selected once.
        /// </summary>
        private DeviceManager _deviceManager;
        private ObservableCollection<string> _zoznamPortov;
        private string _aktualnyPort;
        private bool _canCheckConnection = true;
        
        private LanguageManager _languageManager;

        private string _deviceName;
        private string _deviceSN;
        private string _btnImportText;
        private bool _isDeviceDisconect;

        UsbManager _usbManager;

        /// <summary>
        /// Rows shown in the grid; null until an import or a file load replaces it, which is why
        /// both export commands check for null first.
        /// </summary>
        private ObservableCollection<Meranie> _zoznamMerani;



        public MainWindowVM(MainWindow iWindow)
        {
            _window = iWindow;
            _window.dtDate.SelectedDate = DateTime.Now.Date;            

            _portManager = new ComPortManager();
            // Created before InitWindowVM and SetNoConnectedDevice because the latter reads
            // NoConnectedDeviceText; the stored integer setting is cast straight to eLanguage, so
            // 1 gives CZ and 2 gives EN.
            _languageManager = new LanguageManager(_window, (LanguageManager.eLanguage)Settings.Default.LastUsedLanguage);
            
            this.InitWindowVM();    

            SetNoConnectedDevice();

            // Port discovery runs once after a delay of 300 ms, not inside the constructor, so the
            // window can appear before port opening and device probing begin.
            var oneTimeAct = new OneTimeAction((p) =>
            {                
                RefreshPorts();
                // With exactly one port, RefreshPorts has already selected it, so the saved port
                // is restored only when there are two or more and it is still listed. For example,
                // with COM1 and COM3 present and COM3 saved, assigning AktualnyPort connects to
                // COM3; if the saved port is gone, nothing is selected.
                if (ZoznamPortov.Count>1)
                {
                    if (ZoznamPortov.Any(x => x == Settings.Default.LastUsedComPort))
                    {
                        AktualnyPort = Settings.Default.LastUsedComPort;
                    }
                }                
            }, 300);

            oneTimeAct.Execute();

            _usbManager = new UsbManager();
            _usbManager.StateChanged += _usbManager_StateChanged;
        }

        private void _usbManager_StateChanged(UsbStateChangedEventArgs e)
        {
            // Only removal is handled; other state changes are ignored.
            if (e.State == UsbStateChange.Removed)
            {                
                // A disabled window means OnImportData is in the middle of reading the device, so
                // the user is told and the process is killed at once; otherwise the display is
                // reset and the port list rescanned, which also closes the active port.
                if (!_window.IsEnabled)
                {                    
                    MessageBox.Show(_languageManager.DisconectDeviceInImporting, string.Empty, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    System.Diagnostics.Process.GetCurrentProcess().Kill();                                        
                }
                else
                {
                    SetNoConnectedDevice();  
                    RefreshPorts();
                }      
              
            }
        }


        #region properties

        /// <summary>
        /// Gets or sets the list of measurements.
        /// </summary>
        /// <value>
        /// The list of measurements.
        /// </value>
        public ObservableCollection<Meranie> ZoznamMerani
        {
            get { return _zoznamMerani; }
            set
            {
                // Replacing the collection, as import and file load do, raises the notification;
                // edits inside an existing collection are reported by the ObservableCollection
                // itself.
                _zoznamMerani = value;
                OnPropertyChanged("ZoznamMerani");
            }
        }

        /// <summary>
        /// Gets or sets the zoznam portov.
        /// </summary>
        /// <value>
        /// The zoznam portov.
        /// </value>
        public ObservableCollection<string> ZoznamPortov
        {
            get { return _zoznamPortov; }
            set
            {
                _zoznamPortov = value;
                OnPropertyChanged("ZoznamPortov");
            }
        }

        /// <summary>
        /// Gets or sets the aktualny port.
        /// </summary>
        /// <value>
        /// The aktualny port.
        /// </value>
        public string AktualnyPort
        {
            get { return _aktualnyPort; }
            set
            {
                // After notifying, the setter always calls SetActiveComPort, even for an unchanged
                // value: null or blank resets the device display, while a port name opens the port
                // and probes for a device. RefreshPorts relies on assigning null to reach that
                // reset.
                _aktualnyPort = value; 
                OnPropertyChanged("AktualnyPort");
                this.SetActiveComPort();
            }
        }

        /// <summary>
        /// Gets or sets the name of the device.
        /// </summary>
        /// <value>
        /// The name of the device.
        /// </value>
        public string DeviceName
        {
            get { return _deviceName; }
            set
            {
                _deviceName = value;
                OnPropertyChanged("DeviceName");               
            }
        }

        /// <summary>
        /// Gets or sets the device sn.
        /// </summary>
        /// <value>
        /// The device sn.
        /// </value>
        public string DeviceSN
        {
            get { return _deviceSN; }
            set
            {
                _deviceSN = value;
                OnPropertyChanged("DeviceSN");
            }
        }

        /// <summary>
        /// Gets or sets the BTN import text.
        /// </summary>
        /// <value>
        /// The BTN import text.
        /// </value>
        public string BtnImportText
        {
            get { return _btnImportText; }
            set
            {
                _btnImportText = value;
                OnPropertyChanged("BtnImportText");
            }
        }
        #endregion


        #region "Mvvm Command"

        private RelayCommand _refreshPortsCommand;

        public RelayCommand RefreshPortsCommand
        {
            get
            {
                if (_refreshPortsCommand == null)
                {
                    // CanRefreshPorts always returns true, so this command is always executable.
                    _refreshPortsCommand = new RelayCommand(p => this.OnRefreshPorts(), p => this.CanRefreshPorts());
                }
                return _refreshPortsCommand;
            }
        }

        /// <summary>
        /// Called when [refresh ports].
        /// </summary>
        private void OnRefreshPorts()
        {
            this.RefreshPorts();
        }

        private bool CanRefreshPorts()
        {
            return true;
        }

        private RelayCommand _createSmartProtocolCommand;

        public RelayCommand CreateSmartProtocolCommand
        {
            get
            {
                if (_createSmartProtocolCommand == null)
                {
                    _createSmartProtocolCommand = new RelayCommand(p => this.OnCreateSmartProtocol());
                }
                return _createSmartProtocolCommand;
            }
        }

        private void OnCreateSmartProtocol()
        {
            // Both an unset list and a list with no Zapisat rows end in the same
            // NoDataToExportText message.
            if (ZoznamMerani!=null)
            {
                if (ZoznamMerani.Where(p=>p.Zapisat).Count()>0)
                {
                    var dlg = new Microsoft.Win32.SaveFileDialog();
                    dlg.Filter = "PDF file (*.pdf)|*.pdf";

                    if (dlg.ShowDialog() == true)
                    {
                        //zalozenie a exportovanie dat
                        ExportManager export = new ExportManager();
                        // Only rows with Zapisat set are exported, and the last argument is true
                        // only when the active language is EN.
                        export.CreateSmartProtocol(dlg.FileName, _window, ZoznamMerani.Where(p => p.Zapisat).ToList(), (_languageManager.ActualLanguage == LanguageManager.eLanguage.EN));
                    }
                }
                else
                {
                    MessageBox.Show(_languageManager.NoDataToExportText, string.Empty, MessageBoxButton.OK, MessageBoxImage.Information); 
                }

            }
            else
            {
                MessageBox.Show(_languageManager.NoDataToExportText, string.Empty, MessageBoxButton.OK, MessageBoxImage.Information); 
            }
        }

        private RelayCommand _exportXLSCommand;

        public RelayCommand ExportXLSCommand
        {
            get
            {
                if (_exportXLSCommand == null)
                {
                    _exportXLSCommand = new RelayCommand(p => this.OnExportXLS());
                }
                return _exportXLSCommand;
            }
        }

        private void OnExportXLS()
        {
            if (ZoznamMerani != null)
            {
                // Same selection rule as the PDF export: only Zapisat rows are written, and with
                // none selected nothing is saved.
                if (ZoznamMerani.Where(p => p.Zapisat).Count()>0)
                {
                    var dlg = new Microsoft.Win32.SaveFileDialog();
                    dlg.Filter = "Excel file (*.xls)|*.xls";

                    if (dlg.ShowDialog() == true)
                    {
                        //zalozenie a exportovanie dat
                        ExportManager export = new ExportManager();
                        export.SaveDataToXLS(dlg.FileName, ZoznamMerani.Where(p => p.Zapisat).ToList());
                    }
                }
                else
                {
                    MessageBox.Show("No data to export. Choose route data to export.", string.Empty, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            else
            {
                MessageBox.Show("No data to export. Choose route data to export.", string.Empty, MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private RelayCommand _changeLanguageCommand;

        /// <summary>
        /// Gets the ChangeLanguage command.
        /// </summary>
        public RelayCommand ChangeLanguageCommand
        {
            get
            {
                if (_changeLanguageCommand == null)
                {
                    _changeLanguageCommand = new RelayCommand(p => this.OnChangeLanguage(p));
                }
                return _changeLanguageCommand;
            }
        }

        /// <summary>
        /// Called when [change language].
        /// </summary>
        /// <param name="p">The language to activate.</param>
        private void OnChangeLanguage(object p)
        {
            // p must unbox to eLanguage; a null or a string parameter makes this cast throw before
            // anything changes.
            _languageManager.SetActiveLanguage((LanguageManager.eLanguage)p);
            
            // The language is stored as its integer value and saved immediately, so the next start
            // opens in it through the constructor.
            Settings.Default.LastUsedLanguage = (int)(_languageManager.ActualLanguage);
            Settings.Default.Save();                       
        }
       

        private RelayCommand _importDataCmd;

        /// <summary>
        /// Gets the ImportDataCmd.
        /// </summary>
        public RelayCommand ImportDataCmd
        {
            get
            {
                if (_importDataCmd == null)
                {
                    _importDataCmd = new RelayCommand(p => this.OnImportData(), p => this.CanImportData());
                }
                return _importDataCmd;
            }
            set
            {
                _importDataCmd = value;
            }
        }

        /// <summary>
        /// Called when [import data].
        /// </summary>
        private void OnImportData()
        {
            // The current button text is kept so it can be put back after the import.
            var defButtonText = _window.lblBtnImportData.Text;
            
            _window.lblBtnImportData.Text = _languageManager.ImportingText;
            // Disabling the window both blocks input and tells the USB handler that an import is
            // running; Refresh is called on the label before the read, which runs synchronously on
            // this thread.
            _window.IsEnabled = false;
            _window.lblBtnImportData.Refresh();
            
            // The result replaces the whole collection through the property, so earlier rows and
            // their Zapisat choices are dropped.
            ZoznamMerani = new ObservableCollection<Meranie>(_deviceManager.GetMeraniaFromDevice());
                        
            _window.IsEnabled = true;

            _window.lblBtnImportData.Text = defButtonText;
        }
       
        /// <summary>
        /// Determines whether this instance [can import data].
        /// </summary>
        /// <returns></returns>
        private bool CanImportData()
        {
            // Import is possible only after a successful probe: DeviceSN is set in
            // SetActiveComPort right after _deviceManager is created, and SetNoConnectedDevice
            // empties it, so a non-blank serial also means _deviceManager is present.
            return (!string.IsNullOrWhiteSpace(DeviceSN));
        }

        private RelayCommand _loadOPTFileCmd;

        /// <summary>
        /// Gets the LoadOPTFileCmd.
        /// </summary>
        public RelayCommand LoadOPTFileCmd
        {
            get
            {
                if (_loadOPTFileCmd == null)
                {
                    _loadOPTFileCmd = new RelayCommand(p => this.OnLoadOPTFile(), p => this.CanLoadOPTFile());
                }
                return _loadOPTFileCmd;
            }
            set
            {
                _loadOPTFileCmd = value;
            }
        }

        /// <summary>
        /// Called when [load opt file].
        /// </summary>
        private void OnLoadOPTFile()
        {
            var dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = string.Format("Cyritia file (*.{0})|*.{0}", OPT_EXTENSION);

            if (dlg.ShowDialog() == true)
            {                                                                
                // LoadDataFromXML writes the field through ref, bypassing the setter, so assigning
                // the property afterwards is what raises the change notification.
                XMLManager.LoadDataFromXML(dlg.FileName, _window, ref _zoznamMerani);                
                ZoznamMerani = _zoznamMerani;      
            }
        }

        /// <summary>
        /// Determines whether this instance [can load OPT file].
        /// </summary>
        /// <returns></returns>
        private bool CanLoadOPTFile()
        {
            return true;
        }

        private RelayCommand _saveOPTFileCmd;

        /// <summary>
        /// Gets the SaveOPTFileCmd.
        /// </summary>
        public RelayCommand SaveOPTFileCmd
        {
            get
            {
                if (_saveOPTFileCmd == null)
                {
                    _saveOPTFileCmd = new RelayCommand(p => this.OnSaveOPTFile(), p => this.CanSaveOPTFile());
                }
                return _saveOPTFileCmd;
            }
            set
            {
                _saveOPTFileCmd = value;
            }
        }

        /// <summary>
        /// Called when [save opt file].
        /// </summary>
        private void OnSaveOPTFile()
        {
            var dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter = string.Format("Cyritia file (*.{0})|*.{0}", OPT_EXTENSION);

            if (dlg.ShowDialog() == true)
            {
                // Saves whatever ZoznamMerani holds, including rows without Zapisat; no selection
                // filter is applied here.
                XMLManager.SaveDataToXML(dlg.FileName, _window, ZoznamMerani);
            }
        }

        /// <summary>
        /// Determines whether this instance [can save OPT file].
        /// </summary>
        /// <returns></returns>
        private bool CanSaveOPTFile()
        {
            return true;
        }
        
       
        #endregion



        /// <summary>
        /// Refreshes the ports.
        /// </summary>
        private void RefreshPorts()
        {
            // The open port is closed before rescanning; setting AktualnyPort to null then runs
            // SetActiveComPort, which shows the no-device state. The list is replaced rather than
            // edited, and a single port is selected at once, starting a connection; with zero or
            // several ports the user must choose.
            _portManager.CloseActivePort();           
            AktualnyPort = null;
            ZoznamPortov = new ObservableCollection<string>(_portManager.GetPortNames());

            if (ZoznamPortov.Count == 1)
            {
                AktualnyPort = ZoznamPortov[0];
            }
        }

        /// <summary>
        /// Sets the active com port.
        /// </summary>
        private void SetActiveComPort()
        {
            if (!string.IsNullOrWhiteSpace(AktualnyPort))
            {
                // The gray connecting text is shown and the window refreshed before the blocking
                // open and probe, so the user sees it during the wait.
                _window.txtDeviceName.Foreground = Brushes.Gray;
                DeviceName = _languageManager.ConnectingText;
                _window.Refresh();
                _portManager.OpenComPort(AktualnyPort);                

                // A new DeviceManager is built on the just-opened port for every attempt; a
                // non-blank DeviceName from it counts as a successful connection.
                _deviceManager = new DeviceManager(_portManager);

                if (!string.IsNullOrWhiteSpace(_deviceManager.DeviceName))
                {
                    DeviceName = _deviceManager.DeviceName;                   
                    _window.txtDeviceName.Foreground = Brushes.Green;

                    DeviceSN = _deviceManager.DeviceSN;                    
                    _window.txtDeviceSN.Foreground = Brushes.Green;                                                                               

                    //zapisanie aktualnu pouziteho portu
                    Settings.Default.LastUsedComPort = AktualnyPort;
                    Settings.Default.Save();
                }
                else
                {
                    // On failure AktualnyPort keeps its value, but the display falls back to the
                    // no-device state, which leaves import disabled.
                    MessageBox.Show(_languageManager.CanNotConnectText, string.Empty, MessageBoxButton.OK, MessageBoxImage.Warning);
                    SetNoConnectedDevice();                    
                }
            }
            else
            {
                SetNoConnectedDevice();               
            }
        }

        /// <summary>
        /// Sets the no connected device.
        /// </summary>
        private void SetNoConnectedDevice()
        {
            // Clearing DeviceSN is what disables ImportDataCmd through CanImportData; both texts
            // turn gray.
            DeviceName = _languageManager.NoConnectedDeviceText;
            _window.txtDeviceName.Foreground = Brushes.Gray;
            DeviceSN = string.Empty;           
            _window.txtDeviceSN.Foreground = Brushes.Gray; 
        }

        /// <summary>
        /// Inits the window vm.
        /// </summary>
        private void InitWindowVM()
        {
            // Fixes the wavelength choices to 850, 1300, 1310 and 1550 (the label shows nm) and
            // preselects the first, 850; clearing first keeps repeated calls from duplicating
            // entries.
            _window.cboRouteDetailWaveLength.Items.Clear();
            _window.cboRouteDetailWaveLength.Items.Add("850");
            _window.cboRouteDetailWaveLength.Items.Add("1300");
            _window.cboRouteDetailWaveLength.Items.Add("1310");
            _window.cboRouteDetailWaveLength.Items.Add("1550");
            _window.cboRouteDetailWaveLength.SelectedIndex = 0;                   
        }
    }
}
