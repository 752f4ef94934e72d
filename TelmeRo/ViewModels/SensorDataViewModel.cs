/*
 * Connects a sensor data model to bindable display strings. The view model creates the model and a
 * SensorDataText, then points each sensor's Handler at a setter on the text object. Whenever a
 * sensor invokes its handler, the matching string property changes and raises PropertyChanged for
 * the bound UI. Settling time is copied only once, at construction, so later values reach the UI
 * only through SetSettlingTimeText. SensorReset simply forwards to
 * UpdateZeroDifferentialPressureSignal on the model.
 */
using TelmeRo.Models;
using System.ComponentModel;

namespace TelmeRo.ViewModels
{
    public class SensorDataViewModel
    {
        private SensorDataModel _sensorDataModel;
        public SensorDataModel SensorDataModel
        { 
            get
            {
                return _sensorDataModel;
            }
            set
            {
                _sensorDataModel = value;
            }
        }

        private SensorDataText _sensorDataText;
        public SensorDataText SensorDataText
        {
            get
            {
                return _sensorDataText;
            }
            set
            {
                _sensorDataText = value;
            }
        }
        public SensorDataViewModel()
        {
            this._sensorDataModel = new SensorDataModel();
            this._sensorDataText = new SensorDataText();
            // The "0.0" format always shows one decimal place using the current culture's
            // separator, so a value of 3 displays as "3.0".
            this._sensorDataText.SettlingTimeText = this._sensorDataModel.SettlingTime_seconds.ToString("0.0");
            // Plain assignment replaces any handler a sensor already held, so from here on only
            // this text object receives that sensor's text.
            this._sensorDataModel.AbsolutePressureSensor.Handler = this._sensorDataText.SetAbsolutePressureSensorText;
            this._sensorDataModel.DifferentialPressureSensor1.Handler = this._sensorDataText.SetDifferentialPressureSensor1Text;
            this._sensorDataModel.DifferentialPressureSensor2.Handler = this._sensorDataText.SetDifferentialPressureSensor2Text;
            this._sensorDataModel.TemperatureSensor.Handler = this._sensorDataText.SetTemperatureSensorText;

        }

        public void SensorReset()
        {
            this._sensorDataModel.UpdateZeroDifferentialPressureSignal();
        }
    }

    /// <summary>
    /// Every setter raises PropertyChanged even when the value is unchanged. The string names
    /// passed must match the property names exactly, or bound controls stop refreshing.
    /// </summary>
    public class SensorDataText : INotifyPropertyChanged
    {
        private string _absolutePressureSensorText;
        public string AbsolutePressureSensorText 
        { 
            get
            {
                return _absolutePressureSensorText;
            }
            set
            {
                _absolutePressureSensorText = value;
                OnPropertyChanged("AbsolutePressureSensorText");
            }
        }

        private string _differentialPressureSensor1Text;
        public string DifferentialPressureSensor1Text
        {
            get
            {
                return _differentialPressureSensor1Text;
            }
            set
            {
                _differentialPressureSensor1Text = value;
                OnPropertyChanged("DifferentialPressureSensor1Text");

            }
        }

        private string _differentialPressureSensor2Text;
        public string DifferentialPressureSensor2Text
        {
            get
            {
                return _differentialPressureSensor2Text;
            }
            set
            {
                _differentialPressureSensor2Text = value;
                OnPropertyChanged("DifferentialPressureSensor2Text");
            }
        }

        private string _temperatureSensorText;
        public string TemperatureSensorText
        {
            get
            {
                return _temperatureSensorText;
            }
            set
            {
                _temperatureSensorText = value;
                OnPropertyChanged("TemperatureSensorText");
            }
        }

        private string _settlingTimeText;
        public string SettlingTimeText
        {
            get
            {
                return _settlingTimeText;
            }
            set
            {
                _settlingTimeText = value;
                OnPropertyChanged("SettlingTimeText");
            }
        }

        /// <summary>
        /// This stays null until a binding or another listener subscribes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // The null-conditional skips the raise when nobody listens, and the handlers run on
            // whichever thread set the property.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// These Set methods take a single string, so they can be assigned directly as sensor
        /// handlers.
        /// </summary>
        public void SetAbsolutePressureSensorText(string text)
        {
            AbsolutePressureSensorText = text;
        }

        public void SetDifferentialPressureSensor1Text(string text)
        {
            DifferentialPressureSensor1Text = text;
        }

        public void SetDifferentialPressureSensor2Text(string text)
        {
            DifferentialPressureSensor2Text = text;
        }

        public void SetTemperatureSensorText(string text)
        {
            TemperatureSensorText = text;
        }

        /// <summary>
        /// The constructor wires no sensor to this setter, so settling time changes only when code
        /// calls it directly.
        /// </summary>
        public void SetSettlingTimeText(string text)
        {
            SettlingTimeText = text;
        }
    }
}
