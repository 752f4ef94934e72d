/*
 * Starts a measurement run from the user parameters panel. It pushes the sample size, the four
 * combo box collections and the data file name into the view model, opens the case count dialog,
 * and then broadcasts a numbered start message. The message goes out through the MVVM Toolkit
 * messenger via a small recipient helper.
 */
using TelmeRo.Messages;
using TelmeRo.ViewModels;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using System.Windows;
using System.Windows.Input;
using TelmeRo.Models;

namespace TelmeRo.Commands
{
    /// <summary>
    /// This ICommand implementation handles the start button click
    /// event on the View's user parameters panel.
    /// </summary>
    public class StartButtonCommand : ButtonCommandsBase
    {
        private StartButtonClicked StartButtonClicked { get; set; }

        public StartButtonCommand()
        {
            ClickedCount = 0;
            this.StartButtonClicked = new StartButtonClicked();
        }

        public override bool CanExecute(object parameter)
        {
            // Because of this type check, a null or wrong parameter keeps the button disabled, so
            // the casts in Execute normally receive a valid view model.
            return parameter is UserParametersViewModel;
        }

        public override void Execute(object parameter)
        {
            ((UserParametersViewModel)parameter)?.UpdateSampleSize();
            ((UserParametersViewModel)parameter)?.UpdateCollectionsComboBox(UserCollections.calibers);
            ((UserParametersViewModel)parameter)?.UpdateCollectionsComboBox(UserCollections.brands);
            ((UserParametersViewModel)parameter)?.UpdateCollectionsComboBox(UserCollections.conditions);
            ((UserParametersViewModel)parameter)?.UpdateCollectionsComboBox(UserCollections.primers);
            ((UserParametersViewModel)parameter)?.SetDataFileName();

            DialogService.ShowCaseCountWindow();
            // Pre-increment makes the first message carry 1, the second 2, and so on.
            StartButtonClicked.SendStartMessage(++ClickedCount);
        }
    }

    public class StartButtonClicked : ObservableRecipient
    {
        public void SendStartMessage(int count)
        {
            Messenger.Send(new StartMessage(count));
        }
    }
}
