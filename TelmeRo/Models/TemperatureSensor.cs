/*
 * Wraps a Phidget22 temperature channel on a given hub port, converts each Celsius reading to
 * Fahrenheit and passes the formatted text to Handler. The event handlers are hooked in the
 * constructor, and the sampling interval is set when the channel attaches. A detach resets the
 * stored value, reports "Detached" to Handler and closes the channel. Open and Close swallow every
 * exception, so callers get no signal of failure.
 */
using System.ComponentModel;
using Phidget22;
using Phidget22.Events;

namespace TelmeRo.Models
{
    public class TemperatureSensor : INotifyPropertyChanged
    {
        public const int DATA_INTERVAL_TEMPERATURE_MS = 1000;
        private const int OPEN_CHANNEL_TIMEOUT_MS = 5000;

        private Phidget22.TemperatureSensor _temperatureSensor;
        private string _sensorName;

        private double _temperature_F;
        /// <summary>
        /// Only this setter raises PropertyChanged. The event handlers write the backing field
        /// directly, so measurements and detaches do not notify bound views.
        /// </summary>
        public double Temperature_F
        {
            get => _temperature_F;
            set
            {
                _temperature_F = value;
                PropertyChangedEvent("Temperature_F");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void PropertyChangedEvent(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        public delegate void TemperatureSensorUpdateHandler(string temperatureText_degF);
        public TemperatureSensorUpdateHandler Handler;

        public TemperatureSensor(string sensorName, int hubPort)
        {
            _sensorName = sensorName;
            _temperatureSensor = new Phidget22.TemperatureSensor();

            // The hub port is set before Open, since Phidget22 uses it to match the channel when
            // opening.
            _temperatureSensor.HubPort = hubPort;

            // Hook Events
            _temperatureSensor.Attach += TemperatureSensorAttach;
            _temperatureSensor.Detach += TemperatureSensorDetach;
            _temperatureSensor.TemperatureChange += TemperatureSensor_MeasurementEvent;
        }


        private void TemperatureSensorAttach(object sender, AttachEventArgs e)
        {
            Phidget22.TemperatureSensor attached = (Phidget22.TemperatureSensor)sender;

            try
            {
                // If the device rejects the interval, the exception is dropped and the device
                // keeps its current interval.
                attached.DataInterval = TemperatureSensor.DATA_INTERVAL_TEMPERATURE_MS;
            }
            catch (PhidgetException)
            {
                return;
            }
        }

        private void TemperatureSensorDetach(object sender, DetachEventArgs e)
        {
            try
            {
                Phidget22.TemperatureSensor detached = (Phidget22.TemperatureSensor)sender;
                try
                {
                    _temperature_F = 0.0;
                    Handler?.Invoke("Detached");
                    detached.Close();
                }
                catch (PhidgetException)
                {
                    return;
                }                
            }
            catch (Exception)
            {
                return;
            }
        }

        private void TemperatureSensor_MeasurementEvent(object sender, TemperatureSensorTemperatureChangeEventArgs args)
        {
            // Converts Celsius to Fahrenheit: 25 °C gives 77.00.
            _temperature_F = args.Temperature * 9.0 / 5.0 + 32.0;
            Handler?.Invoke(string.Format("{0:0.00}", _temperature_F));
        }

        public void Open()
        {
            try
            {
                // Waits up to five seconds for the channel to attach; a timeout or any other
                // failure is ignored.
                _temperatureSensor.Open(OPEN_CHANNEL_TIMEOUT_MS);
            }
            catch (Exception)
            {
            }
        }

        public void Close()
        {
            try
            {
                _temperatureSensor.Close();               
            }
            catch (Exception)
            {
            }
        }
    }
}
