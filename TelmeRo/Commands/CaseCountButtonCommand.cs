/*
 * An always-enabled command that ignores its parameter and opens the case count dialog through the
 * inherited dialog service, doing no other work itself.
 */
using TelmeRo.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Windows;

namespace TelmeRo.Commands
{
    /// <summary>
    /// This command implementation handles the use case where the user wants to reset the data collection
    /// to zero.
    /// </summary>
    public class CaseCountButtonCommand : ButtonCommandsBase
    {
        public CaseCountButtonCommand()
        {

        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            DialogService.ShowCaseCountWindow();
        }
    }
}
