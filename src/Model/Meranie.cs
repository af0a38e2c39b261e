/*
 * A measurement row that reports its changes: each setter stores its value and then passes its own
 * property name to OnPropertyChanged from NotificationObject. The view model filters rows by
 * Zapisat when exporting, so only rows with that flag set reach the PDF or XLS output.
 */
using SmartProtocol.Base;

namespace SmartProtocol.Model
{
    public class Meranie : NotificationObject
    {       
        private string _pozicia;
        private double _hodnota;
        private bool _zapisat;
        private int _smerMerania;
        private double _waveLength;
        

        /// <summary>
        /// A new row starts with Zapisat false, so it is left out of exports until set, and
        /// SmerMerania 1; the other fields keep their type defaults (null and 0.0).
        /// </summary>
        public Meranie()
        {
            _zapisat = false;
            _smerMerania = 1;
        }
        
        public string Pozicia 
        { 
            get { return _pozicia; }
            set
            {
                _pozicia = value;
                OnPropertyChanged("Pozicia");
            }
        }

        public double Hodnota 
        { 
            get { return _hodnota; }
            set
            {
                _hodnota = value;
                OnPropertyChanged("Hodnota");
            }
        }

        public double WaveLength
        {
            get { return _waveLength; }
            set
            {
                _waveLength = value;
                OnPropertyChanged("WaveLength");
            }
        }

        public bool Zapisat 
        { 
            get { return _zapisat; }
            set
            {
                _zapisat = value;
                OnPropertyChanged("Zapisat");
            }
        }

        public int SmerMerania 
        { 
            get { return _smerMerania; }
            set
            {
                _smerMerania = value;
                OnPropertyChanged("SmerMerania");
            }
        }
    }
}
