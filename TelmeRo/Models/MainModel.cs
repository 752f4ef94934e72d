/*
 * Wires the measurement pipeline together. It takes the shared SensorDataModel from the
 * application resources, builds the main and pressure-data state machines around it, and registers
 * two messenger recipients that turn incoming messages into state machine calls. A StartMessage is
 * forwarded to the main machine's UserStart. A SensorDataMessage marks which sensors are attached
 * and, for differential port 1 only, ticks both machines. The machines are built before the
 * recipients register, so they exist by the time the first message is dispatched.
 */
using TelmeRo.InputDevices;
using TelmeRo.Messages;
using TelmeRo.ViewModels;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using System.Windows;

namespace TelmeRo.Models
{
    public class MainModel
    {
        private SensorDataModel _sensorDataModel;
        private PressureDataStateMachine _pdStateMachine;
        private MainStateMachine _mStateMachine;

        /// <summary>
        /// The recipients are held in fields so they stay referenced for the life of this model,
        /// which matters with the toolkit's default weak-reference messenger.
        /// </summary>
        private StartButtonEventModel _startButtonEventModel;
        private SensorDataChangedModel _sensorDataChangedModel;

        public SensorDataModel SensorDataModel { get => _sensorDataModel; }

        /// <summary>
        /// Requires a SensorDataViewModel resource in Application.Current.Resources, or the cast
        /// fails. The pressure-data machine is built second because it takes the main machine for
        /// reporting a found high pressure.
        /// </summary>
        public MainModel(CaseVolumeModel caseVolumeModel)
        {
            // Build Sensor data model
            _sensorDataModel = ((SensorDataViewModel)Application.Current.Resources["SensorDataViewModel"]).SensorDataModel;

            // Build main state machine
            _mStateMachine = new MainStateMachine(caseVolumeModel, _sensorDataModel);

            // Build pressure data state machine
            _pdStateMachine = new PressureDataStateMachine(_sensorDataModel, _mStateMachine);

            // Build sensor data changed messenger model
            _sensorDataChangedModel = new SensorDataChangedModel(_mStateMachine, _pdStateMachine);
            _sensorDataChangedModel.ActivateSensorDataChangedModel();

            // Build start button event
            _startButtonEventModel = new StartButtonEventModel(_mStateMachine);
            _startButtonEventModel.ActivateStartButtonEventModel();
        }

        public class StartButtonEventModel : ObservableRecipient
        {
            MainStateMachine _mainFsm;

            public StartButtonEventModel(MainStateMachine mainFsm)
            {
                _mainFsm = mainFsm;
            }

            public void ActivateStartButtonEventModel()
            {
                // Call this once per instance, because the toolkit messengers reject a second
                // registration of the same recipient and message type.
                Messenger.Register<StartButtonEventModel, StartMessage>(this, (rec, mes) => { rec.Receive(mes); });
            }

            public void Receive(StartMessage message)
            {
                _mainFsm.UserStart();
            }
        }

        public class SensorDataChangedModel : ObservableRecipient
        {
            private MainStateMachine _mainFsm;
            private PressureDataStateMachine _pdFsm;
            public SensorDataChangedModel(MainStateMachine mainFsm, PressureDataStateMachine pdFsm)
            {
                _mainFsm = mainFsm;
                _pdFsm = pdFsm;
            }
            public void ActivateSensorDataChangedModel()
            {  
                Messenger.Register<SensorDataChangedModel, SensorDataMessage>(this, (rec, mes) => { rec.Receive(mes); }) ;
            }

            public void Receive(SensorDataMessage message)
            {
                // Sent sensor port number to each fsm
                switch (message.Value.Port)
                {
                    case Constants.ABSOLUTE_PRESSURE_SENSOR_PORT: // absolute sensor port
                        _mainFsm.isAbsoluteSensorAttached = true;
                        break;
                    // Only readings from this port advance the state machines, one tick per
                    // message, with the main machine ticked before the pressure-data machine.
                    case Constants.DIFFERENTIAL_PRESSURE_SENSOR_PORT_1: // differential sensor port
                        _mainFsm.isDifferentialSensorAttached = true;
                        _mainFsm.FireEventTick();
                        _pdFsm.FireEventTick();
                        break;
                    // This port sets the differential flag but never ticks either machine.
                    case Constants.DIFFERENTIAL_PRESSURE_SENSOR_PORT_2: // temperature sensor port
                        _mainFsm.isDifferentialSensorAttached = true;
                        break;
                    default:
                        break;
                }
            }
            
        }
    }
}
