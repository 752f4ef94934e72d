/*
 * Wraps one Phidget voltage-ratio input on a given hub port. Each reading goes through a Filter,
 * and the filtered value is passed to the Handler delegate with the hub port. The same value is
 * sent as a SensorDataMessage through the recipient's Messenger. The constructor only configures
 * the channel and wires its events; readings start after Open, and Close or Dispose release the
 * channel. On detach the raw ratio is zeroed and Handler receives 0, so listeners see the port
 * drop out.
 */
using System;
using Phidget22;
using Phidget22.Events;
using TelmeRo.MathExtra;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using TelmeRo.Messages;


namespace TelmeRo.InputDevices
{
    public class VoltageRatioSensor : ObservableRecipient, IDisposable
    {
        private readonly string _sensorName;
        private readonly VoltageRatioSensorType _sensorType;
        /// <summary>
        /// Open waits up to this many milliseconds for the channel to attach. Phidget22 throws if
        /// it does not, and Open swallows that exception.
        /// </summary>
        private const int OPEN_CHANNEL_TIMEOUT_MS = 5000;

        private const double DEFAULT_FILTER_CONSTANT = 0.35;

        /// <summary>
        /// The Filter's flag is true only for the differential pressure sensor type.
        /// </summary>
        private Filter _dataFilter;

        private double _filterConstant;
        public double FilterConstant
        {
            get { return _filterConstant; }
            set { _filterConstant = value; }

        }

        private double _voltageRatio;
        public double VoltageRatio
        {
            get { return _voltageRatio; }
            set { _voltageRatio = value; }
        }

        private double _voltageRatioFiltered;
        public double VoltageRatioFiltered
        {
            get { return _voltageRatioFiltered; }
            set { _voltageRatioFiltered = value; }
        }

        private VoltageRatioInput _voltageRatioSensor;
        public VoltageRatioUpdateHandler? Handler;
        public delegate void VoltageRatioUpdateHandler(double measurement, int index);

        public VoltageRatioSensor(string sensorName, VoltageRatioSensorType sensorType, int hubPort)
        {
            _sensorName = sensorName;
            _sensorType = sensorType;

            _filterConstant = DEFAULT_FILTER_CONSTANT;

            _voltageRatioSensor = new VoltageRatioInput();
            {
                _voltageRatioSensor.IsHubPortDevice = true;
                _voltageRatioSensor.HubPort = hubPort;
                _voltageRatioSensor.Attach += VoltageRatioInput_Attach;
                _voltageRatioSensor.Detach += VoltageRatioInput_Detach;
                _voltageRatioSensor.VoltageRatioChange += VoltageRatioInput_VoltageRatioChange;
            }
            _dataFilter = new Filter(sensorType == VoltageRatioSensorType.DifferentialPressureSensor);
        }

        public void Dispose()
        {
            _voltageRatioSensor?.Close();
        }

        void VoltageRatioInput_Attach(object sender, AttachEventArgs e)
        {
            VoltageRatioInput voltageRatioInput = (VoltageRatioInput)sender;
            try
            {
                voltageRatioInput.SensorValueChangeTrigger = 0;
                // These settings are applied on attach, when the channel accepts them. A failure
                // here is ignored and leaves the device defaults in place.
                voltageRatioInput.DataInterval = Constants.DATA_INTERVAL_PRESSURE_MS;
            }
            catch (PhidgetException)
            {
            }
        }

        //Event Handler callback functions
        void VoltageRatioInput_Detach(object sender, DetachEventArgs e)
        {
            VoltageRatioInput voltageRatioInput = (VoltageRatioInput)sender;
            try
            {
                // Only the raw ratio is zeroed; VoltageRatioFiltered keeps its last value. Handler
                // gets 0 with the port, so listeners can mark that port as lost.
                _voltageRatio = 0;
                Handler?.Invoke(0, voltageRatioInput.HubPort);
                // The channel closes itself on detach. Open must be called again to receive
                // readings after the device reattaches.
                voltageRatioInput.Close();
            }
            catch (PhidgetException)
            {
            }

        }

        void VoltageRatioInput_VoltageRatioChange(object sender, VoltageRatioInputVoltageRatioChangeEventArgs e)
        {
            VoltageRatioInput voltageRatioInput = (VoltageRatioInput)sender;

            _voltageRatio = e.VoltageRatio;
            // Every raw sample reaches Filter.update in arrival order. Listeners and the message
            // only ever see the returned filtered value, never the raw ratio.
            _voltageRatioFiltered = _dataFilter.update(_voltageRatio);
            Handler?.Invoke(_voltageRatioFiltered, voltageRatioInput.HubPort);

            SensorData sensorData = new SensorData()
            {
                VoltageRatio = VoltageRatioFiltered,
                Port = _voltageRatioSensor.HubPort
            };
            // Messenger comes from ObservableRecipient. The message carries this sensor's own
            // channel port, which is the same port passed to Handler.
            Messenger.Send(new SensorDataMessage(sensorData));
        }

        public void Open()
        {
            try
            {
                _voltageRatioSensor.Open(OPEN_CHANNEL_TIMEOUT_MS);
            }
            catch (PhidgetException)
            {

            }
        }

        public void Close()
        {
            _voltageRatioSensor.Close();
        }

    }
}
