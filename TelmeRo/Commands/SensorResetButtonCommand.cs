/*
 * Passes a reset request to the sensor data view model given as the command parameter. A null
 * parameter does nothing.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Windows.Input;
using TelmeRo.ViewModels;

namespace TelmeRo.Commands
{
    /// <summary>
    /// This ICommand implementation allows the operator to reset the pressure setting and start over.
    /// </summary>
    public class SensorResetButtonCommand : ButtonCommandsBase
    {
        public SensorResetButtonCommand()
        {
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// A parameter that is not a SensorDataViewModel makes the cast throw instead of being
        /// skipped.
        /// </summary>
        public override void Execute(object parameter)
        {
            ((SensorDataViewModel)parameter)?.SensorReset();
        }
    }
}
