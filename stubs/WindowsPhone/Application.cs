/*
 * Stand-in for Silverlight's application model (System.Windows, System.Windows.Resources): the
 * Application with its resources, root visual and lifetime objects, resource streams from the
 * app's assembly, XAML loading and the message box the phone's user answers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Resources;
using WindowsPhone;

namespace System.Windows
{
    public interface IApplicationService
    {
        void StartService(ApplicationServiceContext context);
        void StopService();
    }

    public class ApplicationServiceContext
    {
    }

    /// <summary>
    /// Has no ExceptionObject or Handled here, unlike Silverlight's
    /// ApplicationUnhandledExceptionEventArgs, which carries both.
    /// </summary>
    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
    }

    public class Application
    {
        private UIElement _rootVisual;

        public Application()
        {
            Current = this;
            Resources = new ResourceDictionary();
            ApplicationLifetimeObjects = new List<object>();
        }

        public static Application Current { get; internal set; }

        public ResourceDictionary Resources { get; set; }

        public List<object> ApplicationLifetimeObjects { get; private set; }

        public UIElement RootVisual
        {
            get { return _rootVisual; }
            set
            {
                _rootVisual = value;
                var element = value as FrameworkElement;
                if (element != null) element.ScheduleLoaded();
            }
        }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>Tells the app of an exception that escaped.</summary>
        internal void RaiseUnhandledException()
        {
            if (UnhandledException != null) UnhandledException(this, new ApplicationUnhandledExceptionEventArgs());
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            var info = GetResourceStream(resourceLocator);
            if (info == null) throw new ArgumentException("No such XAML resource: " + resourceLocator);
            using (info.Stream)
            {
                XamlLoader.Load(component, info.Stream);
            }
        }

        /// <summary>Opens "/Assembly;component/path" from that assembly's embedded resources.</summary>
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            var text = uriResource.OriginalString.TrimStart('/');
            var marker = text.IndexOf(";component/", StringComparison.Ordinal);
            // A URI without ";component/" gives null here, where Silverlight would also look among
            // the application package's content files.
            if (marker < 0) return null;
            var assemblyName = text.Substring(0, marker);
            var path = text.Substring(marker + ";component/".Length);
            var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == assemblyName)
                ?? Assembly.Load(assemblyName);
            var stream = assembly.GetManifestResourceStream(path);
            return stream == null ? null : new StreamResourceInfo(stream);
        }
    }

    public enum MessageBoxButton
    {
        OK, OKCancel
    }

    public enum MessageBoxResult
    {
        None = 0, OK = 1, Cancel = 2
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, string.Empty, MessageBoxButton.OK);
        }

        /// <summary>The phone shows the box and waits for its user's answer.</summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            return Phone.ShowMessageBox(messageBoxText, caption, button);
        }
    }
}

namespace System.Windows.Resources
{
    /// <summary>
    /// Has no ContentType here, unlike Silverlight's StreamResourceInfo, which takes one in its
    /// constructor and exposes it.
    /// </summary>
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream)
        {
            Stream = stream;
        }

        public Stream Stream { get; private set; }
    }
}
