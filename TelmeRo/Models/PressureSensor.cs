/*
 * Converts a raw voltage-ratio reading into pressure with a linear calibration, pressure = (ratio
 * − Offset) × ScaleFactor. It keeps a sliding window of the last ten ratios so the offset can be
 * re-zeroed from their mean. Each assignment to VoltageRatio updates the window, and each read of
 * Pressure_Pa recomputes the value and pushes a formatted string to Handler. Open and Close pass
 * straight through to the wrapped VoltageRatioSensor.
 */
using System;
using System.Windows.Threading;
using TelmeRo.InputDevices;

namespace TelmeRo.Models
{
    public class PressureSensor
    {
        private const double              MIN_VOLTAGE_RATIO_OFFSET = 0.0;
        private double                    _voltageRatio;
        private const int                 VRLIST_N = 10;
        private List<double>              _voltageRatioList;
        public double                     _pressure_Pa;
        private VoltageRatioSensor        _voltageRatioSensor;
        public delegate void PressureSensorUpdateHandler(string sensorValueString);
        public PressureSensorUpdateHandler Handler;

        public double VoltageRatio
        {
            get => _voltageRatio;
            // Keeps the window in arrival order, oldest first. Until ten samples exist it grows;
            // after that each new sample shifts the others down one slot and drops the oldest, so
            // after twelve samples it holds samples 3 to 12.
            set
            {
                _voltageRatio = value;
                
                // Update voltage ratio queue for dynamic offset
                if (_voltageRatioList.Count < VRLIST_N)
                {
                    _voltageRatioList.Add(value);
                }
                else
                {
                    for (int i = 0; i < VRLIST_N - 1;i++)
                    {
                        _voltageRatioList[i] = _voltageRatioList[i + 1];
                    }
                    _voltageRatioList[VRLIST_N - 1] = value;
                }
            }          
        }

        /// <summary>
        /// Average of the most recent voltage ratio samples.
        /// </summary>
        public double VoltageRatioShortAverage  
        {
            // An empty window yields 0.0 rather than dividing by zero.
            get
            {
                double z = 0.0;

                // Compute average over the Q of voltage ratio
                foreach (var item in _voltageRatioList)
                {
                    z += item;
                }
                if (_voltageRatioList.Count > 0)
                {
                    z = z / _voltageRatioList.Count; // average
                }
                else
                {
                    z = 0.0;
                }
                return z;
            }
        }

        public double Pressure_Pa
        {
            // Every read invokes Handler, so a caller that reads this property several times
            // reports the same value several times. Example: Offset 0.01, ScaleFactor 100000 and
            // ratio 0.02 give 1000 Pa.
            get
            {
                _pressure_Pa = (_voltageRatio - Offset) * ScaleFactor;
                Handler?.Invoke(string.Format("{0:0.00}", _pressure_Pa * Constants.pa2kPa));

                return _pressure_Pa;
            }
        }

        public VoltageRatioSensor VoltageRatioSensor { get => _voltageRatioSensor; set => _voltageRatioSensor = value; }

        public double ScaleFactor { get; set; }
        public double Offset { get; set; }

        public PressureSensor(VoltageRatioSensor voltageRatioSensor )
        {
            _voltageRatioSensor = voltageRatioSensor;
            _voltageRatioList = new List<double>();
        }

        /// <summary>
        /// Clamps the offset at zero, so a window mean of −0.002 still sets Offset to 0.0.
        /// </summary>
        public void SetOffset()
        {
            Offset = Math.Max(MIN_VOLTAGE_RATIO_OFFSET, VoltageRatioShortAverage);
        }
        
        public void Open()
        {
            _voltageRatioSensor.Open();
        }

        public void Close()
        {
            _voltageRatioSensor.Close();
        }
    }
}
