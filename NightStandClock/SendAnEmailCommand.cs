/*
 * An ICommand that is always enabled and opens the support email for this app when executed.
 */
using System;
using System.Windows.Input;
using EvviTia.Common.Tasks;
using NightStandClock.Common;

namespace NightStandClock
{
    public class SendAnEmailCommand : ICommand
    {
        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Never raised, because CanExecute always returns true.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            AboutTasks.ShowFeedbackComposer(Variables.ApplicationName);
        }
        #endregion
    }
}
