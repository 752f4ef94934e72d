using YamlDotNet.Serialization;
using System;
using System.Configuration;
using System.IO;


namespace TelmeRo.Configuration
{
    public class CalibrationReaderWriter
    {
        private readonly string commonApplicationDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\BisonCaseVolume\";
        private readonly string configFileName = @"calibration.yml";

        public CalibrationReaderWriter()
        {
        }

        public CalibrationData Calibration
        {
            get
            {
                if (this == null)
                {
                    return null;
                }
                return loadCalibration();
            }
        }

        public void WriteCalibrationData(CalibrationData calData)
        {
            if (!Directory.Exists(commonApplicationDataFolder))
            {
                Directory.CreateDirectory(commonApplicationDataFolder);
            }

            string yamlFilePath = Path.Combine(commonApplicationDataFolder, configFileName);
            YamlSerializer.WriteYaml(calData, yamlFilePath);
        }

        private CalibrationData loadCalibration()
        {
            try
            {
                // Build path for config file
                if (!Directory.Exists(commonApplicationDataFolder))
                {
                    Directory.CreateDirectory(commonApplicationDataFolder);
                }
                string yamlFilePath = Path.Combine(commonApplicationDataFolder, configFileName);

                // Create Calibration data file if not present
                if (File.Exists(yamlFilePath) == false)
                {
                    // Create a default calibration data class and write to file
                    CalibrationData calData = new CalibrationData();
                    WriteCalibrationData(calData);
                }

                // Read Calibration data into application memory
                CalibrationData calibrationData = YamlDeserializer<CalibrationData>.DeserializeToClass(yamlFilePath);
                return calibrationData;
            }
            catch (Exception ex)
            {

            }

            // Failure
            return null;
        }
    }
}
