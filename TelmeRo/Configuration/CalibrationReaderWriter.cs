/*
 * Reads and writes the calibration values as a YAML file in a folder under the machine-wide common
 * application data directory. Reads go through the Calibration property. It creates the folder and
 * a default file when they are missing, loads from disk on every access, and returns null if any
 * step fails.
 */
using YamlDotNet.Serialization;
using System;
using System.Configuration;
using System.IO;


namespace TelmeRo.Configuration
{
    public class CalibrationReaderWriter
    {
        /// <summary>
        /// The folder path ends in a backslash; Path.Combine adds the file name to it later.
        /// </summary>
        private readonly string commonApplicationDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\BisonCaseVolume\";
        private readonly string configFileName = @"calibration.yml";

        public CalibrationReaderWriter()
        {
        }

        public CalibrationData Calibration
        {
            get
            {
                // There is no caching: every get reads the file again and returns a new object.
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
                    // Writing the defaults first means that on the first run the deserialize step
                    // below finds a file to read.
                    WriteCalibrationData(calData);
                }

                // Read Calibration data into application memory
                return YamlDeserializer<CalibrationData>.DeserializeToClass(yamlFilePath);
            }
            catch (Exception)
            {

            }

            // Failure
            return null;
        }
    }
}
