// Stand-in for the Silverlight runtime, which draws nothing and has one thread, and for the browser
// page that hosts the plug-in (System.Windows.Browser), whose script Jint runs.
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Threading;
using System.Xml.Linq;

namespace System.Windows
{
    public class StartupEventArgs : EventArgs { }
    public class RoutedEventArgs : EventArgs { }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public Exception ExceptionObject { get; init; }
        public bool Handled { get; set; }
    }

    public class Application
    {
        public Application() => Current = this;

        public static Application Current { get; private set; }
        public event EventHandler<StartupEventArgs> Startup;
        public event EventHandler Exit;
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public UIElement RootVisual
        {
            get;
            set
            {
                field = value;
                // Raises Loaded on every element the XAML made as soon as the root visual is set,
                // whereas Silverlight raises Loaded later, once the element is in the live tree.
                value.made.ForEach(element => element.OnLoaded());
            }
        }

        // The plug-in's part: start the app, and end it.
        public void Start() => Raise(Startup, this, new StartupEventArgs());
        public void Stop() => Exit?.Invoke(this, EventArgs.Empty);

        // Unless an UnhandledException handler sets Handled, a handler's exception stops the app.
        internal static void Raise<T>(EventHandler<T> handler, object sender, T args)
        {
            try
            {
                handler?.Invoke(sender, args);
            }
            catch (Exception ex)
            {
                var unhandled = new ApplicationUnhandledExceptionEventArgs { ExceptionObject = ex };
                Current.UnhandledException?.Invoke(Current, unhandled);
                if (!unhandled.Handled) throw;
            }
        }

        // Makes the XAML's elements, sets the x:Name fields and joins the events it names.
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            var resource = resourceLocator.OriginalString.Split("component/")[1];
            var xaml = XDocument.Load(component.GetType().Assembly.GetManifestResourceStream(resource));
            foreach (var node in xaml.Root.Descendants())
            {
                var type = typeof(UIElement).Assembly.GetType("System.Windows.Controls." + node.Name.LocalName);
                if (type == null) continue;
                var element = (UIElement)Activator.CreateInstance(type);
                ((UIElement)component).made.Add(element);
                var name = (string)node.Attribute(XName.Get("Name", "http://schemas.microsoft.com/winfx/2006/xaml"));
                component.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, element);
                foreach (var attribute in node.Attributes())
                    if (type.GetEvent(attribute.Name.LocalName) is { } e)
                        e.AddEventHandler(element, Delegate.CreateDelegate(e.EventHandlerType, component, attribute.Value));
            }
        }
    }

    public class Deployment
    {
        public static Deployment Current { get; } = new();
        public Dispatcher Dispatcher { get; } = new();
    }

    public class UIElement
    {
        internal readonly List<UIElement> made = new();
        public event EventHandler<RoutedEventArgs> Loaded;
        public Dispatcher Dispatcher => Deployment.Current.Dispatcher;
        internal void OnLoaded() => Application.Raise(Loaded, this, new RoutedEventArgs());
    }

    public static class MessageBox
    {
        /// <summary>
        /// Writes the text to the console and returns at once, unlike Silverlight, which shows a
        /// modal dialog.
        /// </summary>
        public static void Show(string text) => Console.WriteLine(text);
    }
}

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        /// <summary>
        /// Runs the action at once, before returning, unlike Silverlight, which queues it to run
        /// later on the UI thread.
        /// </summary>
        public void BeginInvoke(Action action) => action();
    }
}

namespace System.Windows.Controls
{
    public class UserControl : UIElement { }
    public class Grid : UIElement { }
    public class Label : UIElement { }

    public class TextBox : UIElement
    {
        public string Text { get; set; } = "";
    }

    public class Button : UIElement
    {
        public event EventHandler<RoutedEventArgs> Click;

        // The user's part: press the button.
        public void Press() => Application.Raise(Click, this, new RoutedEventArgs());
    }
}

namespace System.Windows.Browser
{
    public static class HtmlPage
    {
        public static HtmlWindow Window { get; } = new();
    }

    // Runs every script of the page in one engine, so what one defines the next sees.
    public class HtmlWindow
    {
        private readonly Jint.Engine engine = new();

        public object Eval(string code)
        {
            try
            {
                return engine.Evaluate(code).ToObject();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Script error: " + ex.Message);
                throw new InvalidOperationException(ex.Message, ex);
            }
        }
    }
}
