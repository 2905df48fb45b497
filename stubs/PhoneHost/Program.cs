/*
 * Stand-in for the phone the app runs on: starts the app on the stand-in phone runtime and takes
 * its user's input, one command a line (the README lists them). A message box takes the next line
 * as its answer (ok or cancel). What the phone shows, plays and opens is printed as it happens.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using WindowsPhone;

namespace PhoneHost
{
    /// <summary>
    /// Runs the app and each console command on worker tasks while the main thread keeps reading
    /// input, so a message box opened mid-command can still be answered: the box handler blocks on
    /// a queue that the main loop fills with the next line while _boxOpen is set. Run waits only
    /// until its task ends or a box opens, and prints failures after "!".
    /// </summary>
    public static class Program
    {
        private static readonly BlockingCollection<string> _answers = new BlockingCollection<string>();
        private static volatile bool _boxOpen;

        public static int Main()
        {
            Phone.Told += text => Console.WriteLine("* " + text);
            Phone.MessageBoxAnswer = (text, caption, button) =>
            {
                _boxOpen = true;
                var answer = _answers.Take();
                _boxOpen = false;
                return answer.Trim().StartsWith("c", StringComparison.OrdinalIgnoreCase) ? MessageBoxResult.Cancel : MessageBoxResult.OK;
            };
            Run(() => Phone.Start(() => new NightStandClock.App()));
            Console.WriteLine("The phone is on. Type commands (screen, tap X, back, ...).");
            string line;
            while (Phone.IsRunning && (line = Console.ReadLine()) != null)
            {
                if (_boxOpen)
                {
                    _answers.Add(line);
                    Thread.Sleep(100);
                    continue;
                }
                if (line.Trim().Length == 0) continue;
                Run(() => Command(line.Trim()));
            }
            Phone.Stop();
            return 0;
        }

        /// <summary>Runs a command until it is done or a message box waits for the user.</summary>
        private static void Run(Action action)
        {
            var task = Task.Run(action);
            while (!task.IsCompleted && !_boxOpen)
            {
                Thread.Sleep(20);
            }
            if (task.IsFaulted) Console.WriteLine("! " + task.Exception.GetBaseException().Message);
        }

        private static void Command(string line)
        {
            var space = line.IndexOf(' ');
            var verb = space < 0 ? line : line.Substring(0, space);
            var rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            var second = rest.IndexOf(' ');
            var name = second < 0 ? rest : rest.Substring(0, second);
            var value = second < 0 ? string.Empty : rest.Substring(second + 1).Trim();
            switch (verb)
            {
                case "screen": Console.Write(Phone.Screen()); break;
                case "tap": Phone.Tap(rest); break;
                case "doubletap": Phone.Tap(rest, true); break;
                case "appbar": Phone.AppBar(rest); break;
                case "type": Phone.Type(name, value); break;
                case "pick":
                case "time": Phone.Choose(name, value); break;
                case "pivot": Phone.SwipeToPivot(rest); break;
                case "swipe": Phone.Swipe(Number(name), Number(value)); break;
                case "rotate": Phone.Rotate(rest == "landscape"); break;
                case "shake": Phone.Shake(); break;
                case "location": Phone.Locate(Number(name), Number(value)); break;
                case "back": Phone.Back(); break;
                case "deactivate": Phone.Deactivate(); break;
                case "activate": Phone.Activate(); break;
                case "tile": Console.Write(Phone.Tile()); break;
                case "scheduled": foreach (var alarm in Phone.Scheduled()) Console.WriteLine(alarm); break;
                case "wait": Phone.Wait(Number(rest)); break;
                default: Console.WriteLine("! unknown command " + verb); break;
            }
        }

        private static double Number(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
