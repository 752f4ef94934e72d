/*
 * Holds what the user types for a measurement run, keeps the drop-down lists for caliber, brand,
 * condition and primer, and builds the name of the CSV data file. Each list lives in a text file
 * in a folder under the common application data folder. On every update, the typed value moves to
 * the top of its list, the file is rewritten and the bound collection is replaced.
 * UpdateSampleSize parses the typed size and sends it through the messenger. SetDataFileName
 * builds a caliber\brand\date folder under the data root and picks the next free number for the
 * file. UserParametersText raises PropertyChanged from every setter so that bindings refresh.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime;
using TelmeRo.Messages;
using System.Collections.ObjectModel;
using OxyPlot;
using Path = System.IO.Path;
using YamlDotNet.Core;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;
using System.ComponentModel.Design;

namespace TelmeRo.ViewModels
{
    public class UserParametersViewModel: ObservableRecipient
    {
        /// <summary>
        /// Used as the first sample size text, and whenever that text does not parse as an integer.
        /// </summary>
        public const int DEFAULT_SAMPLE_SIZE = 50;
        /// <summary>
        /// Data root: SetDataFileName builds caliber\brand\date folders under it, and when
        /// Calibers.txt is missing, the names of its subfolders seed the calibers list.
        /// </summary>
        public const string PATH_STRING_ROOT = @"C:\CaseVolumeData\";
        /// <summary>
        /// Full path of the CSV file; it stays null until SetDataFileName runs.
        /// </summary>
        public string DataFileName { get; set; } // Data file that's open for output.
        /// <summary>
        /// Folder of the data file; it always ends with a backslash, so a file name can be appended
        /// directly.
        /// </summary>
        private string PathString { get; set; }
        private UserParametersText _userParametersText;
        public UserParametersText UserParametersText 
        {
            get
            {
                return _userParametersText;
            }
            set
            {
                _userParametersText = value;
            }
        }

        /// <summary>
        /// The text object must exist before the lists load, because UpdateCollectionsComboBox
        /// writes its collections into it. At this point the typed values are still null, so each
        /// list comes straight from its file.
        /// </summary>
        public UserParametersViewModel()
        {
            this._userParametersText = new UserParametersText();
            this._userParametersText.SampleSizeText = DEFAULT_SAMPLE_SIZE.ToString();
            this.UpdateCollectionsComboBox(UserCollections.calibers);
            this.UpdateCollectionsComboBox(UserCollections.brands);
            this.UpdateCollectionsComboBox(UserCollections.conditions);
            this.UpdateCollectionsComboBox(UserCollections.primers);
        }

        /// <summary>
        /// For example, "12" sends 12, while "" or "abc" sends 50; a negative text such as "-5"
        /// parses and is sent unchanged.
        /// </summary>
        public void UpdateSampleSize()
        {
            SampleSizeMessage message = new (
                new()
                {
                    SampleSize = int.TryParse(this._userParametersText.SampleSizeText, out int sampleSize) ? sampleSize : DEFAULT_SAMPLE_SIZE
                }
            );
            this.Messenger.Send(message);
        }

        /// <summary>
        /// Rebuilds one drop-down list. The typed value (if not empty) comes first, followed by the
        /// file's lines in file order, leaving out blank lines and lines equal to the typed value.
        /// For example, a file with A, B, C and typed B gives B, A, C. The comparison is
        /// case-sensitive, and duplicates other than the typed value are kept.
        /// </summary>
        public void UpdateCollectionsComboBox(UserCollections userCollection)
        {
            // Created if missing so that the WriteAllLines call further down has a folder to write
            // into.
            string commonSettingPath = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\BisonCaseVolume\";
            if (!Directory.Exists(commonSettingPath))
            {
                Directory.CreateDirectory(commonSettingPath);
            }
            
            string listPath = commonSettingPath;

            // Each collection has its own file in the settings folder.
            switch (userCollection)
            {
                case UserCollections.brands:
                    listPath += "Brands.txt";
                    break;
                case UserCollections.calibers:
                    listPath += "Calibers.txt";
                    break;
                case UserCollections.conditions:
                    listPath += "Conditions.txt";
                    break;
                case UserCollections.primers:
                    listPath += "Primers.txt";
                    break;
                default: break;
            }

            // The null-conditional reads give null when the text object is absent, and null then
            // adds nothing to the list.
            string? currentTypedValue = null;
            switch (userCollection)
            {
                case UserCollections.brands:
                    currentTypedValue = this.UserParametersText?.BrandText;
                    break;
                case UserCollections.calibers:
                    currentTypedValue = this.UserParametersText?.CaliberText;
                    break;
                case UserCollections.conditions:
                    currentTypedValue = this.UserParametersText?.ConditionText;
                    break;
                case UserCollections.primers:
                    currentTypedValue = this.UserParametersText?.PrimerText;
                    break;
                default: break;
            }
            
            var valuesList = new System.Collections.Generic.List<string>();
            // Leaving out an empty typed value keeps the list from starting with a blank entry.
            if (!String.IsNullOrEmpty(currentTypedValue))
            {
                valuesList.Add(currentTypedValue);
            }
            
            if (System.IO.File.Exists(listPath))
            {
                // The whole file is read into memory before the same path is rewritten below.
                foreach (string str in new System.Collections.Generic.List<string>(System.IO.File.ReadAllLines(listPath)))
                {
                    // add all items from list to the new files, dumping if it's the same as the typed string
                    if (!string.IsNullOrEmpty(str) && string.Compare(str,currentTypedValue) != 0)
                    {
                        valuesList.Add(str);
                    }
                }
            }
            else
            {
                // Only calibers have a fallback source, the folders that SetDataFileName creates
                // per caliber under the data root; the other lists start with just the typed
                // value, or empty.
                if (userCollection == UserCollections.calibers)
                {
                    DirectoryInfo directory = new (PATH_STRING_ROOT);
                    if (!directory.Exists)
                    {
                        // A failure to create the folder is ignored here.
                        try
                        {
                            directory.Create();
                        } 
                        catch(Exception)
                        { 
                            // Just catch exception
                        }
                    }

                    var subdirs = directory.GetDirectories();
                    foreach (var subdir in subdirs)
                    {
                        // The typed value is skipped because it is already first in the list.
                        if(string.Compare(currentTypedValue, subdir.Name) != 0)
                        {
                            valuesList.Add(subdir.Name);
                        }
                    }
                }
            }

            // The file is written on every call, even when the list is empty. After the first run,
            // Calibers.txt therefore exists and is read from then on, so caliber folders added
            // later appear only once they are typed.
            System.IO.File.WriteAllLines(listPath, valuesList);
            // A new collection is assigned instead of changing the old one, so the setter raises
            // PropertyChanged and the combo box rebinds.
            switch (userCollection)
            {
                case UserCollections.brands:
                    this.UserParametersText.BrandsCollection = new ObservableCollection<string>(valuesList);
                    break;
                case UserCollections.calibers:
                    this.UserParametersText.CalibersCollection = new ObservableCollection<string>(valuesList);
                    break;
                case UserCollections.conditions:
                    this.UserParametersText.ConditionsCollection = new ObservableCollection<string>(valuesList);
                    break;
                case UserCollections.primers:
                    this.UserParametersText.PrimersCollection = new ObservableCollection<string>(valuesList);
                    break;
                default: break;
            }
            return;
        }
        
        /// <summary>
        /// Blank caliber or brand values are written back as defaults, so the view shows the values
        /// used in the path. Trim removes the listed characters only at the ends: ".308 Win."
        /// becomes "308 Win", but "7.62" keeps its dot. An example result is C:\CaseVolumeData\308
        /// Win\Lapua\&lt;date&gt;\CaseVolumeData  308 Win Lapua 1.csv.
        /// </summary>
        public void SetDataFileName()
        {
            char[] invalidCharsFilePath = { '.', '\'', '#', '+' };

            // The month abbreviation depends on the current culture.
            string Date = DateTime.Now.ToString("MMM d yyyy");
            if(string.IsNullOrEmpty(UserParametersText.CaliberText))
            {
                UserParametersText.CaliberText = "DefaultCaliber";
            }
            if (string.IsNullOrEmpty(UserParametersText.BrandText))
            {
                UserParametersText.BrandText = "DefaultBrand";
            }
            this.PathString = PATH_STRING_ROOT + this.UserParametersText.CaliberText.Trim(invalidCharsFilePath) + @"\" +
                this.UserParametersText.BrandText.Trim(invalidCharsFilePath) + @"\" + Date + @"\";

            // Creates every missing level at once, and does nothing if the folder already exists.
            Directory.CreateDirectory(this.PathString);
            // The two spaces after "CaseVolumeData" match the name built below, so earlier files
            // of this caliber and brand are found.
            string checkString = "CaseVolumeData  " + this.UserParametersText.CaliberText.Trim(invalidCharsFilePath) + " " + this.UserParametersText.BrandText.Trim(invalidCharsFilePath);
            // Counting starts at 1, so an empty folder gives "... 1.csv".
            int index = 1;
            // Each file whose full path contains checkString raises the index by one, and a second
            // time if it also contains the candidate name. Example with only "... 1.csv" present:
            // the index goes from 1 to 2, the candidate becomes "... 2.csv", which that file does
            // not contain, so the result is 2.
            foreach (string files in Directory.GetFiles(this.PathString, "*.*", SearchOption.TopDirectoryOnly))
            {
                index += files.Contains(checkString) ? 1 : 0;
                this.DataFileName = this.PathString + "CaseVolumeData  " + this.UserParametersText.CaliberText.Trim(invalidCharsFilePath) + " " + this.UserParametersText.BrandText.Trim(invalidCharsFilePath) + " " + index.ToString() + ".csv";
                if (files.Contains(this.DataFileName))
                {
                    index++;
                }
            }
            // This assignment sets the final name; the one inside the loop only serves the check
            // in that loop.
            this.DataFileName = this.PathString + "CaseVolumeData  " + this.UserParametersText.CaliberText.Trim(invalidCharsFilePath) + " " + this.UserParametersText.BrandText.Trim(invalidCharsFilePath) + " " + index.ToString() + ".csv";
        }
    }

    /// <summary>
    /// Bindable strings and list collections for the parameters panel; every setter raises
    /// PropertyChanged with its own name, even when the value has not changed.
    /// </summary>
    public class UserParametersText: INotifyPropertyChanged
    {
        /// <summary>
        /// Kept as text so any input can be typed; UpdateSampleSize does the parsing.
        /// </summary>
        private string _sampleSizeText;
        public string SampleSizeText
        {
            get
            {
                return _sampleSizeText;
            }
            set
            {
                _sampleSizeText = value;
                OnPropertyChanged("SampleSizeText");
            }
        }

        /// <summary>
        /// Replaced as a whole by UpdateCollectionsComboBox, never edited item by item.
        /// </summary>
        private ObservableCollection<string> _calibersCollection;
        public ObservableCollection<string> CalibersCollection
        {
            get
            {
                return _calibersCollection;
            }
            set
            {
                _calibersCollection = value;
                OnPropertyChanged("CalibersCollection");
            }
        }

        private ObservableCollection<string> _brandsCollection;
        public ObservableCollection<string> BrandsCollection
        {
            get
            {
                return _brandsCollection;
            }
            set
            {
                _brandsCollection = value;
                OnPropertyChanged("BrandsCollection");
            }
        }

        private ObservableCollection<string> _conditionsCollection;
        public ObservableCollection<string> ConditionsCollection
        {
            get
            {
                return _conditionsCollection;
            }
            set
            {
                _conditionsCollection = value;
                OnPropertyChanged("ConditionsCollection");
            }
        }

        private ObservableCollection<string> _primersCollection;
        public ObservableCollection<string> PrimersCollection
        {
            get
            {
                return _primersCollection;
            }
            set
            {
                _primersCollection = value;
                OnPropertyChanged("PrimersCollection");
            }
        }

        private string _caliberText;
        public string CaliberText
        {
            get
            {
                return _caliberText;
            }
            set
            {
                _caliberText = value;
                OnPropertyChanged("CaliberText");
            }
        }

        private string _brandText;
        public string BrandText
        {
            get
            {
                return _brandText;
            }
            set
            {
                _brandText = value;
                OnPropertyChanged("BrandText");
            }
        }

        private string _conditionText;
        public string ConditionText
        {
            get
            {
                return _conditionText;
            }
            set
            {
                _conditionText = value;
                OnPropertyChanged("ConditionText");
            }
        }

        /// <summary>
        /// Trim length and notes have no stored list; they are carried only as text, for example
        /// into the exported data file.
        /// </summary>
        private string _trimLengthText;
        public string TrimLengthText
        {
            get
            {
                return _trimLengthText;
            }
            set
            {
                _trimLengthText = value;
                OnPropertyChanged("TrimLengthText");
            }
        }

        private string _primerText;
        public string PrimerText
        {
            get
            {
                return _primerText;
            }
            set
            {
                _primerText = value;
                OnPropertyChanged("PrimerText");
            }
        }

        private string _notesText;
        public string NotesText
        {
            get
            {
                return _notesText;
            }
            set
            {
                _notesText = value;
                OnPropertyChanged("NotesText");
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Nothing is raised when there are no subscribers. The names passed in must match the
        /// property names exactly, or bindings will not update.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
