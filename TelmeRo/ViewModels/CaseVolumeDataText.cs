/*
 * Holds the display strings for the case-volume window: formatted statistics, plus two parallel
 * collections of cell text and cell colour indexed by measurement. Both collections start with
 * MAX_DATA_COUNT slots and grow through AddColumn, which CaseVolumeDataViewModel calls while it
 * raises MaxDataCount. The constructor registers for StatusMessages, and each status colours and
 * labels the cell at CurrentDataIndex. SampleSize is received only after
 * ActivateSampleSizeDataEvent has been called.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using TelmeRo.Messages;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace TelmeRo.ViewModels
{
    public class CaseVolumeDataText : ObservableRecipient, INotifyPropertyChanged
    {
        /// <summary>
        /// Starting number of slots in both cell collections.
        /// </summary>
        public const int MAX_DATA_COUNT = 10;

        private string _caseVolumeText = "---";
        private string _medianText = "---";
        private string _meanText = "---";
        private string _standardDeviationText = "---";
        private string _minVolumeText = "---";
        private string _maxVolumeText = "---";
        private string _extremeSpreadText = "---";

        /// <summary>
        /// Same index as _caseVolumeDataTextCollection: slot i holds the colour name for the text
        /// in slot i, so the two must always grow together.
        /// </summary>
        private ObservableCollection<string> _caseVolumeDataForeground;
        private ObservableCollection<string> _caseVolumeDataTextCollection;
        /// <summary>
        /// Starts with five entries of "0", independent of the cell collections.
        /// </summary>
        private ObservableCollection<string> _calVolumeDataText;

        /// <summary>
        /// Mirrors the length of the cell collections: it starts at 10 and is raised by the caller
        /// alongside AddColumn, and ReceiveStatusMessage uses it as its index bound.
        /// </summary>
        public int MaxDataCount { get; set; }
        /// <summary>
        /// Slot of the measurement in progress, which CaseVolumeDataViewModel sets to the number of
        /// volumes already stored.
        /// </summary>
        public int CurrentDataIndex { get; set; }

        public int SampleSize { get; set; }

        /// <summary>
        /// Not called from the constructor, so SampleSize stays 0 until a caller activates this
        /// registration and a message arrives.
        /// </summary>
        public void ActivateSampleSizeDataEvent()
        {
            Messenger.Register<CaseVolumeDataText, SampleSizeMessage>(this, (rec, mes) =>
            {
                rec.ReceiveSampleSize(mes);
            });
        }

        public void ReceiveSampleSize(SampleSizeMessage message)
        {
            this.SampleSize = message.Value.SampleSize;
        }


        public CaseVolumeDataText() {

            MaxDataCount = MAX_DATA_COUNT;

            _caseVolumeDataForeground = new ObservableCollection<string>();
            _caseVolumeDataTextCollection = new ObservableCollection<string>();
            for(int i = 0; i < MaxDataCount; i++)
            {
                _caseVolumeDataForeground.Add("DarkBlue");
                _caseVolumeDataTextCollection.Add("---");
            }
         

            _calVolumeDataText = new ObservableCollection<string>();
            for (int i = 0; i < 5; i++)
            {
                _calVolumeDataText.Add("0");
            }

            // Status registration runs during construction, so every instance receives
            // StatusMessages from the start.
            ActivateStatusMessageEvent();
        }

        /// <summary>
        /// Appends numRows slots to both cell collections with their default text and colour;
        /// MaxDataCount is not changed here and must be raised by the caller.
        /// </summary>
        public void AddColumn(int numRows)
        {
            for(int i = 0; i < numRows; ++i)
            {
                _caseVolumeDataForeground.Add("DarkBlue");
                _caseVolumeDataTextCollection.Add("---");
            }
        }

        public string CaseVolumeText
        {
            get { return _caseVolumeText; }
            // Each text setter raises PropertyChanged through ObservableObject's
            // OnPropertyChanged(string), even when the value is unchanged.
            set
            {
                _caseVolumeText = value;
                OnPropertyChanged("CaseVolumeText");
            }
        }

        public string MedianText
        {
            get { return _medianText; }
            set
            {
                _medianText = value;
                OnPropertyChanged("MedianText");
            }
        }

        public string MeanText
        {
            get { return _meanText; }
            set
            {
                _meanText = value;
                OnPropertyChanged("MeanText");
            }
        }

        public string StandardDeviationText
        {
            get { return _standardDeviationText; }
            set
            {
                _standardDeviationText = value;
                OnPropertyChanged("StandardDeviationText");
            }
        }

        public string MinVolumeText
        {
            get { return _minVolumeText; }
            set
            {
                _minVolumeText = value;
                OnPropertyChanged("MinVolumeText");
            }
        }
        public string MaxVolumeText
        {
            get { return _maxVolumeText; }
            set
            {
                _maxVolumeText = value;
                OnPropertyChanged("MaxVolumeText");
            }
        }
        public string ExtremeSpreadText
        {
            get { return _extremeSpreadText; }
            set
            {
                _extremeSpreadText = value;
                OnPropertyChanged("ExtremeSpreadText");
            }
        }
        public ObservableCollection<string> CaseVolumeDataForeground 
        {
            get { return _caseVolumeDataForeground; }
            // The collection setters replace the instance without raising PropertyChanged; changes
            // to cell contents reach bindings through the collections' own change events.
            set
            {
                _caseVolumeDataForeground = value;
            }
        }
        public ObservableCollection<string> CaseVolumeDataTextCollection
        {
            get { return _caseVolumeDataTextCollection; }
            set
            {
                _caseVolumeDataTextCollection = value;
            }
        }

        public ObservableCollection<string> CalVolumeDataTextCollection
        {
            get { return _calVolumeDataText; }
            set
            {
                _calVolumeDataText = value;
            }
        }

        public event PropertyChangedEventHandler CaseVolumePropertyChanged;
        /// <summary>
        /// Raises CaseVolumePropertyChanged, a separate event from PropertyChanged, only when it
        /// has subscribers.
        /// </summary>
        protected void OnCaseVolumePropertyChanged(string propertyName)
        {
            if (CaseVolumePropertyChanged != null)
            {
                CaseVolumePropertyChanged(this,
                    new PropertyChangedEventArgs(propertyName));
            }
        }

        public void ActivateStatusMessageEvent()
        {
            Messenger.Register<CaseVolumeDataText, StatusMessages>(this, (rec, mes) =>
            {
                rec.ReceiveStatusMessage(mes);           
            });
        }

        public void ReceiveStatusMessage(StatusMessages message)
        {
            // Statuses that arrive once CurrentDataIndex has reached MaxDataCount are dropped,
            // which avoids writing past the end of the collections.
            if (CurrentDataIndex < MaxDataCount)
            {
                // Exact, case-sensitive matches choose the colour: "Go" gives Green, "Wait" gives
                // Red, "Meas" gives Purple, and any other text gives Blue. For example, "Wait" at
                // index 3 turns slot 3 red and shows "Wait".
                if (string.Compare(message.Message.Text, "Go") == 0)
                {
                    _caseVolumeDataForeground[CurrentDataIndex] = "Green";
                }
                else if (string.Compare(message.Message.Text, "Wait") == 0)
                {
                    _caseVolumeDataForeground[CurrentDataIndex] = "Red";
                }
                else if (string.Compare(message.Message.Text, "Meas") == 0)
                {
                    _caseVolumeDataForeground[CurrentDataIndex] = "Purple";
                }
                else
                {
                    _caseVolumeDataForeground[CurrentDataIndex] = "Blue";
                }
                this.CaseVolumeDataTextCollection[CurrentDataIndex] = message.Message.Text;
            }
        }
    }
}
