/*
 * Removes the most recent case measurement by calling UndoLast on the case volume model given as
 * the command parameter. The command is always enabled. A null parameter is skipped, while a
 * parameter of another type throws on the cast.
 */
using TelmeRo.Models;
using TelmeRo.Services;
using TelmeRo.ViewModels;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace TelmeRo.Commands
{
    /// <summary>
    /// This ICommand implementation allows the user to undo the previous cartridge case measurement.
    /// Sometimes cases are bad and should be removed from the data set.
    /// </summary>
    public class UndoLastButtonCommand : ButtonCommandsBase
    {
        public UndoLastButtonCommand()
        {
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            ((CaseVolumeModel?)parameter)?.UndoLast();
        }
    }
}
