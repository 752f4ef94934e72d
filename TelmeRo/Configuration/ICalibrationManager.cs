/*
 * Declares the calibration values the program reads and writes: the case volumes, the two
 * apparatus volumes and the two sensor slopes. It also declares an event for configuration changes
 * that implementers may raise.
 */
using System;

namespace TelmeRo.Configuration
{
    public interface ICalibrationManager
    {
        event EventHandler<ConfigurationChangedEventArgs>? ConfigurationChanged;

        /// <summary>
        /// Volumes measured with load/release button pressed.  This is the case volume specific to each INM.
        /// The API supports a second volume, but we don't use it.
        /// </summary>
        double CaseVolumes1_grH2O { get; set; }

        /// <summary>
        /// Better not to use this.  If we need it in the future, set volume 2 using the user interface.  Don't
        /// use the configuration file
        /// </summary>
        double CaseVolumes2_grH2O { get; set; }

        /// <summary>
        /// Calibration volume corresponding to apparatus with case in place - sets the zero offset on all measurements
        /// </summary>
        double ApparatusVolume1_grH2O { get; set; }
        /// <summary>
        /// Apparatus volume paired with ApparatusVolume1_grH2O, in the same grH2O units.
        /// </summary>
        double ApparatusVolume2_grH2O { get; set; }

        /// <summary>
        /// Sensor signal versus pressure gain - sensor 1
        /// </summary>
        double Sensor1Slope_kPa { get; set; }


        /// <summary>
        /// Sensor signal versus pressure gain - sensor 2
        /// </summary>
        double Sensor2Slope_kPa { get; set; }
    }
}
