using System.Windows.Input;
using EvviTia.Common;
using EvviTia.Common.Tasks;

namespace NightStandClock
{
    /// <summary>
    /// Provides bindable properties and commands for the Command page.
    /// </summary>
    public class CommandSampleViewModel
    {
        /// <summary>
        /// Gets the command to rate this application.
        /// </summary>
        /// <value>The rate this app command.</value>
        public ICommand RateThisAppCommand { get; private set; }

        /// <summary>
        /// Gets the command to send an email.
        /// </summary>
        /// <value>The  send an email command.</value>
        public ICommand SendAnEmailCommand { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandSampleViewModel"/> class.
        /// </summary>
        public CommandSampleViewModel()
        {
            // Both commands are created once in the constructor, and the private setters keep
            // bindings pointing at the same instances.
            this.RateThisAppCommand = new RateThisAppCommand();
            this.SendAnEmailCommand = new SendAnEmailCommand();
        }
    }
}
