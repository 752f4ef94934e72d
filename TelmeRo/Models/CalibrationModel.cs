/*
 * Computes the apparatus volume and the pressure-sensor calibration slope from three sensor
 * signals: one at zero and one at each of two known volumes. New results are stored only when both
 * lie inside the Constants limits. Otherwise the previous values remain, which start as the
 * constructor defaults.
 */
using System;

namespace TelmeRo.Models
{
    public class CalibrationModel
    {
        private double _calSlope_Pa;
        private double _apparatusVolume_grH2O;

        public double CalSlope_Pa
        {
            get => _calSlope_Pa;
        }

        public double ApparatusVolume_grH2O 
        {
            get => _apparatusVolume_grH2O;
        }

        public double ZeroPressureSignal_VpV { get; set; }
        public double Case1PressureSignal_VpV { get; set; }
        public double Case2PressureSignal_VpV { get; set; }


        public CalibrationModel()
        {
            _calSlope_Pa = 118000.0;
            _apparatusVolume_grH2O = Constants.DEFAULT_AV_GRH2O;
        }

        /// <summary>
        /// s0_VpV is the zero signal and s1_VpV and s2_VpV are the signals at volumes v1 and v2.
        /// Returns false and changes nothing when atmospheric pressure is not positive, s1 and s2
        /// are nearly equal, or dV nearly vanishes.
        /// </summary>
        public bool ComputeCalibrationParameters(
            double v1_grH2O, double v2_grH2O, 
            double s0_VpV, double s1_VpV, double s2_VpV, 
            double atmosphericPressure_Pa)
        {
            double dS                   = s1_VpV - s2_VpV;
            double dV                   = (v1_grH2O - v2_grH2O) * (s0_VpV - s1_VpV) * (s0_VpV - s2_VpV);
            

            if (atmosphericPressure_Pa <= 0.0 || Math.Abs(dS) < 1e-9 || Math.Abs(dV) < 1e-09)
            {
                return false;
            }

            // Example with v1=10, v2=20, s0=0, s1=-3, s2=-2: dS=-1 and (10*3 - 20*2)/-1 = 10
            // grH2O.
            double apparatusVolume_grH2O = (v1_grH2O * (s0_VpV - s1_VpV) - v2_grH2O * (s0_VpV - s2_VpV)) / dS;
            double calSlope_Pa           = -(Constants.DELTA_VOLUME_GRH2O * atmosphericPressure_Pa * dS ) / dV;

            // Very small divisors can still overflow to infinity, so results are checked before
            // the range test.
            if (double.IsNaN(apparatusVolume_grH2O) || double.IsInfinity(apparatusVolume_grH2O) ||
                double.IsNaN(calSlope_Pa) || double.IsInfinity(calSlope_Pa))
            {
                return false;
            }

            bool isApparatusVolumeInRange = apparatusVolume_grH2O >= Constants.MIN_APPARATUS_VOLUME_GRH2O && apparatusVolume_grH2O <= Constants.MAX_APPARATUS_VOLUME_GRH2O;
            bool isCalSlopeInRange = calSlope_Pa >= Constants.MIN_CAL_SLOPE_PA && calSlope_Pa <= Constants.MAX_CAL_SLOPE_PA;
            bool isCalibrationOK = isApparatusVolumeInRange && isCalSlopeInRange;
       
            // Both values update together or not at all.
            if (isCalibrationOK)
            { 
                _apparatusVolume_grH2O = apparatusVolume_grH2O;
                _calSlope_Pa = calSlope_Pa;
            }
            
            return isCalibrationOK;
        }
    }
}
