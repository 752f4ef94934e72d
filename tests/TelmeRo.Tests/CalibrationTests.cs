/*
 * Tests calibration. CalibrationModel must recover the apparatus volume and sensor slope from two
 * reference cases, and must refuse out-of-range results while keeping its earlier values. Signals
 * are built from the same pressure relation the model inverts, so exact recovery is expected.
 * CalibrationConfiguration must create its settings file with defaults, save each value as it is
 * set, fall back to defaults when the file is empty or unreadable, and throw when the file cannot
 * be written. The file tests run inside a SavedSettingsFiles wrapper around the calibration file.
 */
using TelmeRo.Configuration;
using TelmeRo.Models;
using Xunit;

namespace TelmeRo.Tests
{
    // Jobs 9 and 10: the calibration and its file
    public class CalibrationTests
    {
        /// <summary>
        /// 100 kPa atmosphere, two reference cases in grains of water, and the sensor's zero signal
        /// in V/V.
        /// </summary>
        private const double AtmosphericPressure_Pa = 100000.0;
        private const double CaseVolume1_grH2O = 30.0;
        private const double CaseVolume2_grH2O = 55.0;
        private const double ZeroSignal_VpV = 0.01;

        // The signal of a differential sensor of slope k (Pa per V/V) with a case of volume v in an apparatus of volume A
        private static double Signal(double caseVolume_grH2O, double apparatusVolume_grH2O, double calSlope_Pa) =>
            ZeroSignal_VpV + 60.7 * AtmosphericPressure_Pa / (calSlope_Pa * (caseVolume_grH2O + apparatusVolume_grH2O));

        /// <summary>
        /// Returns whether the model accepted the calibration. For an apparatus of 45 and a slope
        /// of 120000, the signals are 0.01 + 6.07e6 / (120000 × 75) ≈ 0.68444 and 0.01 + 6.07e6 /
        /// (120000 × 100) ≈ 0.51583.
        /// </summary>
        private static bool Calibrate(CalibrationModel calibrationModel, double apparatusVolume_grH2O, double calSlope_Pa) =>
            calibrationModel.ComputeCalibrationParameters(CaseVolume1_grH2O, CaseVolume2_grH2O, ZeroSignal_VpV,
                Signal(CaseVolume1_grH2O, apparatusVolume_grH2O, calSlope_Pa),
                Signal(CaseVolume2_grH2O, apparatusVolume_grH2O, calSlope_Pa),
                AtmosphericPressure_Pa);

        [Fact]
        public void ComputeCalibrationParametersRecoversTheApparatusVolumeAndSlope()
        {
            var calibrationModel = new CalibrationModel();

            // The two synthetic signals must invert back to 45 gr H2O and 120000 Pa per V/V.
            Assert.True(Calibrate(calibrationModel, 45.0, 120000.0));

            Assert.Equal(45.0, calibrationModel.ApparatusVolume_grH2O, 1e-9);
            Assert.Equal(120000.0, calibrationModel.CalSlope_Pa, 1e-6);
        }

        [Fact]
        public void ComputeCalibrationParametersRefusesResultsOutOfRangeAndKeepsTheOldValues()
        {
            var calibrationModel = new CalibrationModel();
            Calibrate(calibrationModel, 45.0, 120000.0);

            // An apparatus of 70 and a slope of 160000 are both refused, while 45 and 120000 are
            // accepted.
            Assert.False(Calibrate(calibrationModel, 70.0, 120000.0));
            Assert.False(Calibrate(calibrationModel, 45.0, 160000.0));
            // Equal signals for two different cases are refused, and so is an atmospheric pressure
            // of zero.
            Assert.False(calibrationModel.ComputeCalibrationParameters(CaseVolume1_grH2O, CaseVolume2_grH2O, ZeroSignal_VpV, 0.6, 0.6, AtmosphericPressure_Pa));
            Assert.False(calibrationModel.ComputeCalibrationParameters(CaseVolume1_grH2O, CaseVolume2_grH2O, ZeroSignal_VpV, 0.7, 0.6, 0.0));

            // The refused calls must leave the first accepted calibration in place.
            Assert.Equal(45.0, calibrationModel.ApparatusVolume_grH2O, 1e-9);
            Assert.Equal(120000.0, calibrationModel.CalSlope_Pa, 1e-6);
        }

        [Fact]
        public void CalibrationFileIsCreatedWithDefaultsAndKeepsWhatIsSet()
        {
            using var calibrationFile = new SavedSettingsFiles(SavedSettingsFiles.CalibrationFile);
            // With the file removed, the constructor itself must create it.
            File.Delete(SavedSettingsFiles.CalibrationFile);

            var calibrationConfiguration = new CalibrationConfiguration();
            Assert.True(File.Exists(SavedSettingsFiles.CalibrationFile));
            Assert.Equal((41.0, 118.0), (calibrationConfiguration.ApparatusVolume1_grH2O, calibrationConfiguration.Sensor2Slope_kPa));

            // Each setter writes the file straight away, as the line read back below shows.
            calibrationConfiguration.Sensor1Slope_kPa = 123.5;
            calibrationConfiguration.ApparatusVolume2_grH2O = 44.25;

            Assert.Contains("sensor1SlopeFileDataKpa: 123.5", File.ReadAllLines(SavedSettingsFiles.CalibrationFile));
            // A fresh instance reads the saved values, and values that were never set keep their
            // defaults.
            var readBack = new CalibrationConfiguration();
            Assert.Equal((123.5, 44.25, 41.0), (readBack.Sensor1Slope_kPa, readBack.ApparatusVolume2_grH2O, readBack.ApparatusVolume1_grH2O));
        }

        [Fact]
        public void CalibrationFileThatCannotBeReadGivesTheDefaultsAndOneThatCannotBeWrittenSaysSo()
        {
            using var calibrationFile = new SavedSettingsFiles(SavedSettingsFiles.CalibrationFile);
            // An empty file must still give the default values.
            File.WriteAllText(SavedSettingsFiles.CalibrationFile, "");

            Assert.Equal(41.0, new CalibrationConfiguration().ApparatusVolume1_grH2O);

            File.Delete(SavedSettingsFiles.CalibrationFile);
            // A folder with the file's name makes reading fail and writing throw
            // UnauthorizedAccessException; the constructor still gives the defaults.
            Directory.CreateDirectory(SavedSettingsFiles.CalibrationFile);
            try
            {
                var calibrationConfiguration = new CalibrationConfiguration();
                Assert.Equal(118.0, calibrationConfiguration.Sensor1Slope_kPa);
                Assert.Throws<UnauthorizedAccessException>(() => calibrationConfiguration.Sensor1Slope_kPa = 123.5);
            }
            finally
            {
                // The folder is removed in finally so that later tests find the path free.
                Directory.Delete(SavedSettingsFiles.CalibrationFile);
            }
        }
    }
}
