/*
 * Holds the live state of the pressure measurement. It owns the absolute and two differential
 * PressureSensor wrappers plus a temperature sensor, and opens and closes them as the
 * PhidgetManager reports hub ports attaching and detaching. Each voltage-ratio reading goes
 * through ProcessPressureData, which records the arrival time, updates the per-channel
 * DifferentialPressureData entries and a shared smoothed differential pressure, and publishes a
 * PressureDataMessage. The pressure-data state machine polls the query methods for reporting
 * timeouts, steady states and the search threshold, and calls the reset and capture methods at
 * each phase change. While IsCalibrating is set, calibration snapshots go out through the
 * messenger and the calibration window view model.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using TelmeRo.Configuration;
using TelmeRo.InputDevices;
using TelmeRo.Messages;
using TelmeRo.ViewModels;


namespace TelmeRo.Models
{
    public class SensorDataModel : ObservableRecipient, IDisposable
    {
        private const double DEFAULT_SETTLING_TIME_SECONDS = 3.0;

        public const double LOWER_DIFFERENTIAL_PRESSURE_THRESHOLD_PA = 0.5;
        public const double UPPER_DIFFERENTIAL_PRESSURE_THRESHOLD_PA = 100;
        public const double FAST_FILTER_PRESSURE_THRESHOLD_PA = 10000;
        /// <summary>
        /// Pressure in Pa above which a channel counts as pressurized. The state machine uses it to
        /// start the high-pressure search and, negated, to end cool-down.
        /// </summary>
        public const double SEARCH_PRESSURE_THRESHOLD_PA = 10000;

        // Sensor calibration data slope is pressure in Pa
        public const double ABSOLUTE_PRESSURE_SENSOR_OFFSET = -0.3359;
        public const double ABSOLUTE_PRESSURE_SENSOR_SCALE_FACTOR_PA = 88712.0;

        /// <summary>
        /// Age in seconds after which a sensor is treated as no longer reporting.
        /// </summary>
        public const double ABSOLUTE_MEASUREMENT_TIMEOUT_SECONDS = 1.0;
        public const double DIFFERENTIAL_MEASUREMENT_TIMEOUT_SECONDS = 1.0;

        /// <summary>
        /// Sample counter driven by the pressure-data state machine, which zeros it on several
        /// state entries and increments it once per update while searching for high pressure.
        /// </summary>
        public int pCount { get; set; }
        public double AbsolutePressure_Pa { get; set; }
        public double DifferentialPressure_Pa { get; private set; }
        public double DifferentialPressureAtSteadyStateHigh_Pa { get; private set; }

        /// <summary>
        /// Null until the first reading and again after a detach or Dispose; a null time makes the
        /// sensor count as not reporting.
        /// </summary>
        public DateTime? LastAbsolutePressureMeasurementUtc { get; private set; }
        public DateTime? LastDifferentialPressureMeasurementUtc { get; private set; }

        public int DataCount { get; set; }
        public bool IsNewAbsolutePressureData { get; set; }
        public bool IsNewDifferentialPressureData { get; set; }
        public bool IsCalibrating { get; set; }

        public PhidgetManager PhidgetManager { get; set; }
        public CalibrationConfiguration CalibrationConfiguration { get; set; }

        public SensorCalibrationData SensorCalibrationData { get; set; }

        public List<DifferentialPressureData> DifferentialPressureDataList { get; set; }
        public PressureSensor AbsolutePressureSensor { get; set; }
        public PressureSensor DifferentialPressureSensor1 { get; set; }
        public PressureSensor DifferentialPressureSensor2 { get; set; }
        public TemperatureSensor TemperatureSensor { get; set; }

        public double SettlingTime_seconds { get; set; }

        // Constructor
        public SensorDataModel()
        {
            // The CalibrationConfiguration resource must already be registered, since the
            // differential scale factors below read its slopes, given in kPa and converted to Pa
            // with kpa2Pa.
            CalibrationConfiguration = (CalibrationConfiguration)Application.Current.Resources[@"CalibrationConfiguration"];

            AbsolutePressureSensor = new PressureSensor(new VoltageRatioSensor("AbsolutePressureSensor", VoltageRatioSensorType.AbsolutePressureSensor, hubPort: Constants.ABSOLUTE_PRESSURE_SENSOR_PORT))
            {
                ScaleFactor = ABSOLUTE_PRESSURE_SENSOR_SCALE_FACTOR_PA,
                Offset = ABSOLUTE_PRESSURE_SENSOR_OFFSET,
            };

            // No Offset is set for the differential sensors, so it stays 0.0 until
            // UpdateZeroDifferentialPressureSignal sets it from recent samples.
            DifferentialPressureSensor1 = new PressureSensor(new VoltageRatioSensor("DifferentialPressureSensor", VoltageRatioSensorType.DifferentialPressureSensor, hubPort: Constants.DIFFERENTIAL_PRESSURE_SENSOR_PORT_1))
            {
                ScaleFactor = CalibrationConfiguration.Sensor1Slope_kPa * Constants.kpa2Pa
            };

            DifferentialPressureSensor2 = new PressureSensor(new VoltageRatioSensor("DifferentialPressureSensor", VoltageRatioSensorType.DifferentialPressureSensor, hubPort: Constants.DIFFERENTIAL_PRESSURE_SENSOR_PORT_2))
            {
                ScaleFactor = CalibrationConfiguration.Sensor2Slope_kPa * Constants.kpa2Pa
            };

            PhidgetManager = new PhidgetManager
            {
                Handler = new PhidgetManager.PhidgetManagerEventHandler(ManageSensors)
            };

            TemperatureSensor = new TemperatureSensor("TemperatureSensor", Constants.TEMPERATURE_SENSOR_PORT);

            // Entry 0 belongs to differential sensor 1 and entry 1 to sensor 2.
            // ProcessPressureData and the calibration snapshot both rely on this order and on the
            // count of two.
            DifferentialPressureDataList = new List<DifferentialPressureData>();
            for (int i = 0; i < 2; i++)
            {
                DifferentialPressureDataList.Add(new DifferentialPressureData());
            }

            SettlingTime_seconds = SensorDataModel.DEFAULT_SETTLING_TIME_SECONDS;
        }

        public void ManageSensors(PhidgetEvent phidgetEvent, int hubPort)
        {
            // Called by the PhidgetManager for each hub port. An attach opens the matching sensor
            // and routes its readings to ProcessPressureData, and ports not listed are ignored.
            if (phidgetEvent == PhidgetEvent.attach)
            {
                switch (hubPort)
                {
                    case Constants.ABSOLUTE_PRESSURE_SENSOR_PORT:
                        AbsolutePressureSensor?.Open();
                        AbsolutePressureSensor.VoltageRatioSensor.Handler =
                            new VoltageRatioSensor.VoltageRatioUpdateHandler(ProcessPressureData);
                        break;
                    case Constants.DIFFERENTIAL_PRESSURE_SENSOR_PORT_1:
                        DifferentialPressureSensor1?.Open();
                        DifferentialPressureSensor1.VoltageRatioSensor.Handler =
                            new VoltageRatioSensor.VoltageRatioUpdateHandler(ProcessPressureData);
                        break;
                    case Constants.DIFFERENTIAL_PRESSURE_SENSOR_PORT_2:
                        DifferentialPressureSensor2?.Open();
                        DifferentialPressureSensor2.VoltageRatioSensor.Handler =
                            new VoltageRatioSensor.VoltageRatioUpdateHandler(ProcessPressureData);
                        break;
                    case Constants.TEMPERATURE_SENSOR_PORT:
                        TemperatureSensor?.Open();
                        break;
                }
            }
            else if (phidgetEvent == PhidgetEvent.detach)
            {
                switch (hubPort)
                {
                    // Clearing the timestamp makes the absolute sensor count as not reporting at
                    // once, without waiting for the timeout; the differential timestamp is left to
                    // age out.
                    case Constants.ABSOLUTE_PRESSURE_SENSOR_PORT:
                        LastAbsolutePressureMeasurementUtc = null;
                        AbsolutePressureSensor.Close();
                        break;
                    case Constants.DIFFERENTIAL_PRESSURE_SENSOR_PORT_1:
                        DifferentialPressureSensor1.Close();
                        break;
                    case Constants.DIFFERENTIAL_PRESSURE_SENSOR_PORT_2:
                        DifferentialPressureSensor2.Close();
                        break;
                    case Constants.TEMPERATURE_SENSOR_PORT:
                        TemperatureSensor.Close();
                        break;
                }
            }
        }

        /// <summary>
        /// Clears both timestamps so the reporting checks fail, then closes every sensor.
        /// </summary>
        public void Dispose()
        {
            LastAbsolutePressureMeasurementUtc = null;
            LastDifferentialPressureMeasurementUtc = null;
            AbsolutePressureSensor.Close();
            DifferentialPressureSensor1.Close();
            DifferentialPressureSensor2.Close();
            TemperatureSensor.Close();
        }

        public void ComputeDifferentialPressureVectorSlope()
        {
            foreach (DifferentialPressureData dpData in DifferentialPressureDataList)
                dpData.ComputeDataVectorSlope();
        }

        /// <summary>
        /// Re-zeros both differential sensors. Each Offset becomes the mean of its last ten voltage
        /// ratios, clamped at zero, and each channel records its low steady-state ratio with its
        /// slope counter reset. Call it while the differential pressure is at rest, as the state
        /// machine does on entering Ready.
        /// </summary>
        public void UpdateZeroDifferentialPressureSignal()
        {
            DifferentialPressureSensor1.SetOffset();
            DifferentialPressureSensor2.SetOffset();

            foreach (DifferentialPressureData dpData in DifferentialPressureDataList)
            {
                dpData.SetVoltageRatioAtSteadyStateLow();
                dpData.SlopeCount = 0;
            }
        }

        public void ResetDifferentialPressureVectorSlope()
        {
            foreach (DifferentialPressureData dpData in DifferentialPressureDataList)
                dpData.ResetDifferentialPressureVectorSlope();
        }

        /// <summary>
        /// Both raw differential ratios must lie strictly between 0 and 0.1 before each channel is
        /// asked, so a ratio of exactly 0.0 fails. All channels must agree, whereas in
        /// CheckSteadyStatePressureHigh one channel suffices.
        /// </summary>
        public bool CheckSteadyStatePressureLow()
        {
            // If we don't have exactly 2 differential pressure data lists, probably something wrong; just return false.
            if (DifferentialPressureDataList.Count != 2)
                return false;

            bool zeroTest = DifferentialPressureSensor1.VoltageRatio > 0.0 && DifferentialPressureSensor1.VoltageRatio < 0.1;
            zeroTest &= DifferentialPressureSensor2.VoltageRatio > 0.0 && DifferentialPressureSensor2.VoltageRatio < 0.1;

            if (!zeroTest)
                return false;

            bool retVal = true;
            foreach (DifferentialPressureData dpData in DifferentialPressureDataList)
                retVal &= dpData.CheckSteadyStatePressureLow();

            return retVal;
        }

        public bool CheckSteadyStatePressureHigh()
        {
            foreach (DifferentialPressureData dpData in DifferentialPressureDataList)
                if (dpData.CheckSteadyStatePressureHigh())
                    return true;

            return false;
        }

        /// <summary>
        /// An index past the end of the list returns 0.0 instead of throwing.
        /// </summary>
        public double GetDifferentialPressureMeasurement(int sensorIndex)
        {
            if (sensorIndex < DifferentialPressureDataList.Count)
                return DifferentialPressureDataList[sensorIndex].DifferentialPressure_Pa;

            return 0.0;
        }

        /// <summary>
        /// Captures the high steady-state ratio on every channel and stores the current smoothed
        /// differential pressure as the high value; ResetMaxDifferentialPressureEstimate clears it
        /// again.
        /// </summary>
        public void SetDifferentialPressureAtSteadyStateHigh()
        {
            foreach (DifferentialPressureData dpData in DifferentialPressureDataList)
            {
                dpData.SlopeCount = 0;
                dpData.SetVoltageRatioAtSteadyStateHigh();
            }
            DifferentialPressureAtSteadyStateHigh_Pa = DifferentialPressure_Pa;
        }

        /// <summary>
        /// Builds a snapshot of both channels, labelled ports 1 and 2, with the current, low and
        /// high steady-state ratios. The snapshot is sent through the messenger before the
        /// calibration window is refreshed.
        /// </summary>
        public void SendCalibrationData()
        {
            SensorCalibrationData = new SensorCalibrationData();
            SensorCalibrationData.AbsolutePressure_Pa = AbsolutePressure_Pa;

            for (int i = 0; i < 2; i++)
            {
                SensorCalibrationData.VoltageRatioDataList[i].Port = i + 1;
                SensorCalibrationData.VoltageRatioDataList[i].S_VpV = DifferentialPressureDataList[i].VoltageRatio;
                SensorCalibrationData.VoltageRatioDataList[i].S0_VpV = DifferentialPressureDataList[i].VoltageRatioAtSteadyStateLow;
                SensorCalibrationData.VoltageRatioDataList[i].S1_VpV = DifferentialPressureDataList[i].VoltageRatioAtSteadyStateHigh;
                SensorCalibrationData.VoltageRatioDataList[i].IsFoundSteadyStatePressureHigh = DifferentialPressureDataList[i].IsFoundSteadyStatePressureHigh;
            }
            Messenger.Send(SensorCalibrationData);

            GetCalibrationWindowViewModel()?.UpdateDifferentialPressureData();
            // Scale factors are re-read from CalibrationConfiguration after the send and refresh,
            // so later readings use whatever slopes it holds at that point.
            DifferentialPressureSensor1.ScaleFactor = CalibrationConfiguration.Sensor1Slope_kPa * Constants.kpa2Pa;
            DifferentialPressureSensor2.ScaleFactor = CalibrationConfiguration.Sensor2Slope_kPa * Constants.kpa2Pa;
        }

        public void UpdateDifferentialPressureCalibrationData()
        {
            GetCalibrationWindowViewModel()?.UpdateCalibrationData();
        }

        /// <summary>
        /// Returns null when the resource is missing or of another type, and the callers then skip
        /// the update.
        /// </summary>
        private CalibrationWindowViewModel? GetCalibrationWindowViewModel()
        {
            return Application.Current.Resources["CalibrationWindowViewModel"] as CalibrationWindowViewModel;
        }

        public void ResetMaxDifferentialPressureEstimate()
        {
            DifferentialPressureAtSteadyStateHigh_Pa = 0.0;
        }

        /// <summary>
        /// The second argument is a hub port number compared against the port constants; readings
        /// from any other port change nothing.
        /// </summary>
        public void ProcessPressureData(double data_VpV, int sensorIndex)
        {
            DateTime now = DateTime.UtcNow;

            switch (sensorIndex)
            {
                case Constants.ABSOLUTE_PRESSURE_SENSOR_PORT:
                    LastAbsolutePressureMeasurementUtc = now;
                    AbsolutePressureSensor.VoltageRatio = data_VpV;
                    // Reading Pressure_Pa also invokes the sensor's display handler, once per
                    // read, and the differential branches below read it more than once.
                    AbsolutePressure_Pa = AbsolutePressureSensor.Pressure_Pa;
                    break;
                case Constants.DIFFERENTIAL_PRESSURE_SENSOR_PORT_1:
                    LastDifferentialPressureMeasurementUtc = now;
                    DifferentialPressureSensor1.VoltageRatio = data_VpV;
                    // Uses the port number minus one as the list index, so the differential port
                    // constants must map onto entries 0 and 1.
                    DifferentialPressureDataList?[sensorIndex - 1].AddData(DifferentialPressureSensor1.Pressure_Pa, data_VpV);
                    // Both differential sensors feed one running value that moves halfway toward
                    // each new reading: starting from 0 Pa, readings of 100 and then 100 give 50
                    // and then 75.
                    DifferentialPressure_Pa = (DifferentialPressureSensor1.Pressure_Pa + DifferentialPressure_Pa) / 2.0;
                    IsNewDifferentialPressureData = true;
                    break;
                case Constants.DIFFERENTIAL_PRESSURE_SENSOR_PORT_2:
                    LastDifferentialPressureMeasurementUtc = now;
                    DifferentialPressureSensor2.VoltageRatio = data_VpV;
                    DifferentialPressureDataList?[sensorIndex - 1].AddData(DifferentialPressureSensor2.Pressure_Pa, data_VpV);
                    DifferentialPressure_Pa = (DifferentialPressureSensor2.Pressure_Pa + DifferentialPressure_Pa) / 2.0;
                    IsNewDifferentialPressureData = true;
                    break;
                default:
                    break;
            }
            // The message carries both this sensor's own estimate and the shared smoothed value,
            // each converted with pa2kPa.
            if (sensorIndex == Constants.DIFFERENTIAL_PRESSURE_SENSOR_PORT_1 || sensorIndex == Constants.DIFFERENTIAL_PRESSURE_SENSOR_PORT_2)
            {
                PressureData pressureData = new PressureData();
                pressureData.Port = sensorIndex;
                if (sensorIndex == Constants.DIFFERENTIAL_PRESSURE_SENSOR_PORT_1)
                    pressureData.PressureSensorEstimate_kPa = DifferentialPressureSensor1.Pressure_Pa * Constants.pa2kPa;
                else
                    pressureData.PressureSensorEstimate_kPa = DifferentialPressureSensor2.Pressure_Pa * Constants.pa2kPa;
                pressureData.PressureEstimate_kPa = DifferentialPressure_Pa * Constants.pa2kPa;
                Messenger.Send(new PressureDataMessage(pressureData));
            }
        }

        public void ProcessTemperatureData(double temperature_degF)
        {

        }

        /// <summary>
        /// True as soon as any channel's vector slope is negative; one channel is enough.
        /// </summary>
        public bool IsFoundSteadyStatePressureHigh()
        {
            foreach (DifferentialPressureData dpData in DifferentialPressureDataList)
            {
                if (dpData.DifferentialPressureVectorSlope < 0.0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True when any channel exceeds SEARCH_PRESSURE_THRESHOLD_PA; one channel is enough.
        /// </summary>
        public bool IsDifferentialPressureAboveSearchThreshold()
        {
            foreach (DifferentialPressureData dpData in DifferentialPressureDataList)
            {
                if (dpData.DifferentialPressure_Pa > SEARCH_PRESSURE_THRESHOLD_PA)
                    return true;
            }
            return false;
        }

        public double SecondsSinceLastAbsoluteMeasurement()
        {
            return SecondsSinceLastMeasurement(LastAbsolutePressureMeasurementUtc);
        }

        public double SecondsSinceLastDifferentialMeasurement()
        {
            return SecondsSinceLastMeasurement(LastDifferentialPressureMeasurementUtc);
        }

        public bool IsAbsolutePressureReportingData()
        {
            return SecondsSinceLastAbsoluteMeasurement() <= ABSOLUTE_MEASUREMENT_TIMEOUT_SECONDS;
        }

        public bool IsDifferentialPressureReportingData()
        {
            return SecondsSinceLastDifferentialMeasurement() <= DIFFERENTIAL_MEASUREMENT_TIMEOUT_SECONDS;
        }

        /// <summary>
        /// A missing timestamp gives positive infinity, which never falls within a timeout, so a
        /// sensor that has not reported counts as silent.
        /// </summary>
        private double SecondsSinceLastMeasurement(DateTime? lastMeasurementUtc)
        {
            if (!lastMeasurementUtc.HasValue)
            {
                return double.PositiveInfinity;
            }
            return (DateTime.UtcNow - lastMeasurementUtc.Value).TotalSeconds;
        }
    }
}
