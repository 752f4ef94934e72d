/*
 * Keeps the calibration values (two case volumes, two apparatus volumes and two sensor slopes) in
 * memory and writes the whole set to the YAML file through CalibrationReaderWriter whenever one
 * changes. CalibrationData holds the raw numbers and resets them to the defaults in Constants.
 * CalibrationConfiguration loads that data once, at construction, and falls back to defaults if
 * loading fails. Each of its setters saves at once, so every assignment costs one file write.
 * ConfigurationChangedEventArgs carries the name and value reported by the change event.
 */
using System;

namespace TelmeRo.Configuration
{
    public class ConfigurationChangedEventArgs : EventArgs
    {
        public object Value { get; }
        public string Name { get; }

        public ConfigurationChangedEventArgs(string name, object value)
        {
            Value = value;
            Name = name;
        }
    }

    public class CalibrationData
    {
        public double caseVolume1FileDataGrH2o { get; set; }
        public double caseVolume2FileDataGrH2o { get; set; }
        public double ApparatusVolume1FileDataGrH2o { get; set; }
        public double ApparatusVolume2FileDataGrH2o { get; set; }
        public double Sensor1SlopeFileDataKpa { get; set; }
        public double Sensor2SlopeFileDataKpa { get; set; }

        public CalibrationData()
        {
            // Because every field starts at its default, a new instance is usable before any file
            // is read.
            Reset();
        }

        public void Reset()
        {
            caseVolume1FileDataGrH2o = Constants.DEFAULT_CV1_GRH2O;
            caseVolume2FileDataGrH2o = Constants.DEFAULT_CV2_GRH2O;
            ApparatusVolume1FileDataGrH2o = Constants.DEFAULT_AV_GRH2O;
            // Both apparatus volumes share one default, and both sensor slopes below share
            // another.
            ApparatusVolume2FileDataGrH2o = Constants.DEFAULT_AV_GRH2O;
            Sensor1SlopeFileDataKpa = Constants.DEFAULT_SS_KPA;
            Sensor2SlopeFileDataKpa = Constants.DEFAULT_SS_KPA;
        }
    }

    public class CalibrationConfiguration : ICalibrationManager
    {
        CalibrationReaderWriter _calReaderWriter;

        /// <summary>
        /// Public field: other classes change it directly, for example CalibrationText.Reset. Those
        /// changes reach the file only when a setter or OnConfigurationChanged writes it.
        /// </summary>
        public CalibrationData calData;

        public event EventHandler<ConfigurationChangedEventArgs> ConfigurationChanged;

        public double CaseVolumes1_grH2O
        {
            get { return calData.caseVolume1FileDataGrH2o; }
            set
            {
                calData.caseVolume1FileDataGrH2o = value;
                // Every setter writes the whole calData object, not just the field that changed.
                _calReaderWriter.WriteCalibrationData(calData);
            }
        }

        public double CaseVolumes2_grH2O
        {
            get { return calData.caseVolume2FileDataGrH2o; }
            set
            {
                calData.caseVolume2FileDataGrH2o = value;
                _calReaderWriter.WriteCalibrationData(calData);
            }
        }

        public double ApparatusVolume1_grH2O
        {
            get { return calData.ApparatusVolume1FileDataGrH2o; }
            set
            {
                calData.ApparatusVolume1FileDataGrH2o = value;
                _calReaderWriter.WriteCalibrationData(calData);
            }
        }

        public double ApparatusVolume2_grH2O
        {
            get { return calData.ApparatusVolume2FileDataGrH2o; }
            set
            {
                calData.ApparatusVolume2FileDataGrH2o = value;
                _calReaderWriter.WriteCalibrationData(calData);
            }
        }

        public double Sensor1Slope_kPa
        {
            get { return calData.Sensor1SlopeFileDataKpa; }
            set
            {
                calData.Sensor1SlopeFileDataKpa = value;
                _calReaderWriter.WriteCalibrationData(calData);
            }
        }

        public double Sensor2Slope_kPa
        {
            get { return calData.Sensor2SlopeFileDataKpa; }
            set
            {
                calData.Sensor2SlopeFileDataKpa = value;
                _calReaderWriter.WriteCalibrationData(calData);
            }
        }

        public CalibrationConfiguration()
        {
            // Create and load calibration reader/writer

            _calReaderWriter = new CalibrationReaderWriter();

            try
            {
                // Reading Calibration loads the file, creating it with defaults if it is absent,
                // and yields null on any failure. The null check turns that null into an
                // exception, so the catch below falls back to in-memory defaults.
                calData = _calReaderWriter?.Calibration;
                if (calData == null)
                {
                    throw new NullReferenceException("Calibration reader not instantiated.");
                }
            }
            catch (Exception)
            {
                calData = new CalibrationData();
            }
        }

        protected virtual void OnConfigurationChanged(string name, object value, bool shouldSerialize = false)
        {
            // The event fires before the optional write, so handlers see the new value whether or
            // not it is saved.
            ConfigurationChanged?.Invoke(this, new ConfigurationChangedEventArgs(name, value));
            if (shouldSerialize)
            {
                _calReaderWriter.WriteCalibrationData(calData);
            }
        }
    }
}
