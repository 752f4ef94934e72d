/*
 * Holds shared unit conversion factors, sensor timing values, calibration defaults and
 * plausibility limits for case and apparatus volumes. They are compile-time constants, so their
 * values are built into every caller.
 */
namespace TelmeRo
{
    public static class Constants
    {
        public const double gr2kg = 6.48e-5; // Grains per kg - kg per grain
        public const double rhoH2o_kgPerM3 = 998.6; // Water density at 20 C (68 F) - kg per cubic meter
        public const double kpa2Pa = 1000; // kPa per Pa - Pa per kPa
        public const double pa2kPa = 0.001;

        /// <summary>
        /// Derived from the two values above: 998.6 / 6.48e-5 is about 1.541e7 grains of water per
        /// cubic meter, so 1 cc (1e-6 m3) holds about 15.4 grains.
        /// </summary>
        public const double m3_2_grH2O = rhoH2o_kgPerM3 / gr2kg; // Conversion factor for cubic meters to grains of H20
        /// <summary>
        /// This is the reciprocal of the line above, about 6.489e-8 m3 per grain.
        /// </summary>
        public const double grH2O_2_m3 = gr2kg / rhoH2o_kgPerM3;//  Conversion factor for grains of H20 to cubic meters

        public const double in2m = 0.00064516;

        /// <summary>
        /// Multiply milliseconds by this to get seconds; for example, the 50 ms pressure interval
        /// becomes 0.05 s.
        /// </summary>
        public const double ms2s = 1e-3;
        public const int PRESSURE_CHART_DATA_COUNT = 100; // in diagnostics mode, this is how many measurement data pairs are collected
        public const int DEFAULT_SAMPLE_SIZE = 50;
        public const int DATA_INTERVAL_PRESSURE_MS = 50; // Phidget specified sample interval for pressure sensors, ms
        public const int DATA_INTERVAL_TEMPERATURE_MS = 1000; // Phidget specified sample period, ms
        public const int MAIN_TIMER_INTERVAL_MS = 100;
        public const int OPEN_CHANNEL_TIMEOUT = 5000; // ms wait for a connect event

        /// <summary>
        /// At the 50 ms pressure interval, 750 rejected samples span about 37.5 seconds.
        /// </summary>
        public const int DEFAULT_PRESSURE_DATA_SETTLING_COUNT = 750; // Number of read samples that will be rejected at the beginning of the measurement interval
        public const double DEFAULT_CV1_GRH2O = 30.0; // Default low case volume
        public const double DEFAULT_CV2_GRH2O = 55.0; // Default high case volume
        public const double DEFAULT_AV_GRH2O = 41.0; // Default apparatus volume
        public const double DEFAULT_SS_KPA = 118.0; // Default slope
        public const double DELTA_VOLUME_GRH2O = 60.7; // This volume displaced by an addition 1/10 cc volume
        public const double MIN_CASE_VOLUME_GRH2O = 10.0; // A case of volume less than this is basically empty
        public const double MAX_CASE_VOLUME_GRH2O = 300.0; // A case of volume great than this is out of limits - probably not a real case
        public const double MIN_APPARATUS_VOLUME_GRH2O = 30.0; // This should never occur.  Must be miscalibrated or something worse is happening.
        public const double MAX_APPARATUS_VOLUME_GRH2O = 60.0; // This should never occur.  Must be miscalibrated or something worse is happening.
        /// <summary>
        /// These slope limits are in Pa, while the default slope above is in kPa; 118 kPa is 118000
        /// Pa, which lies inside this 90000 to 150000 range.
        /// </summary>
        public const double MIN_CAL_SLOPE_PA = 90000.0; // 90 kPa
        public const double MAX_CAL_SLOPE_PA = 150000.0; // 150 kPa
        // Make sure these correspond to the addresses on the Phidget sensors.
        public const int ABSOLUTE_PRESSURE_SENSOR_PORT = 0;
        public const int DIFFERENTIAL_PRESSURE_SENSOR_PORT_1 = 1;
        public const int DIFFERENTIAL_PRESSURE_SENSOR_PORT_2 = 2;
        public const int TEMPERATURE_SENSOR_PORT = 3;
    }
}
