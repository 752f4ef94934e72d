/*
 * Gives every button command one dialog service, looked up by key in the application resources
 * when the command is built. It also ties CanExecuteChanged to WPF's
 * CommandManager.RequerySuggested, so the UI polls CanExecute again on its own.
 */
using TelmeRo.Services;
using TelmeRo.ViewModels;
using System;
using System.Windows;
using System.Windows.Input;

namespace TelmeRo.Commands
{
    /// <summary>
    /// This is the abstract base class for support of MVVM button commands that are 
    /// issued via key (key button for calibrate, for example) or are activated by the
    /// user (start, for example).
    /// </summary>
    public abstract class ButtonCommandsBase : ICommand
    {
        protected IDialogService DialogService { get; }

        protected ButtonCommandsBase()
        {
            // The resource must be registered before any command is constructed, and a resource of
            // another type makes this cast throw.
            DialogService = (IDialogService)Application.Current.Resources["DialogService"];
        }

        public abstract bool CanExecute(object parameter);
        public abstract void Execute(object parameter);

       public int ClickedCount { get; protected set; }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }
    }
}
