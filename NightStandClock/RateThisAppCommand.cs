/*
 * An ICommand that is always enabled and opens the store review page for this app when executed.
 */
using System;
using System.Windows.Input;
using Microsoft.Phone.Tasks;

namespace NightStandClock
{
    public class RateThisAppCommand : ICommand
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
            var marketplaceReviewTask = new MarketplaceReviewTask();
            marketplaceReviewTask.Show();
        }
        #endregion
    }
}
