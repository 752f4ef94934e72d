/*
 * Defines a per-port sensor reading and a calibration record of an absolute pressure plus
 * VoltageRatioData entries.
 */
namespace TelmeRo.Messages
{
    public class SensorData
    {
        public int    Port { get; set; }
        public double VoltageRatio { get; set; }
        public double Pressure_Pa { get; set; }
    }
    
    public class SensorCalibrationData
    {
        public double                  AbsolutePressure_Pa { get; set; }
        public List<VoltageRatioData>  VoltageRatioDataList { get; set; }

        public SensorCalibrationData() 
        { 
            // Defaults to 100000 Pa with two default VoltageRatioData entries, so indices 0 and 1
            // exist at once.
            AbsolutePressure_Pa = 100000.0;
            VoltageRatioDataList = new List<VoltageRatioData>();
            VoltageRatioDataList.Add(new VoltageRatioData());
            VoltageRatioDataList.Add(new VoltageRatioData());
        }
    }
}
