// Stand-in for the phone: the parts of Silverlight's System.Windows that the app calls.
using System;
using System.Collections.Generic;
using PhoneStandIn;

namespace System.Windows
{
    public class Application
    {
        public static Application Current { get; private set; }

        public Application()
        {
            Current = this;
        }

        public Dictionary<object, object> Resources { get; } = new Dictionary<object, object>();

        public List<object> ApplicationLifetimeObjects { get; } = new List<object>();

        public UIElement RootVisual { get; set; }

        public Interop.SilverlightHost Host { get; } = new Interop.SilverlightHost();

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        internal void OnUnhandledException(ApplicationUnhandledExceptionEventArgs e)
        {
            UnhandledException?.Invoke(this, e);
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            Xaml.Load(component, Xaml.Read(component.GetType().Assembly, resourceLocator), component);
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    public enum Visibility { Visible, Collapsed }

    public class RoutedEventArgs : EventArgs { }

    public class UIElement
    {
        internal string Name;
        internal UIElement Parent;
        internal readonly List<UIElement> Children = new List<UIElement>();

        public Visibility Visibility { get; set; }

        public event EventHandler<Input.GestureEventArgs> Tap;

        internal bool IsShown => Visibility == Visibility.Visible && (Parent == null || Parent.IsShown);

        internal void OnTap()
        {
            Tap?.Invoke(this, new Input.GestureEventArgs());
        }
    }

    public class FrameworkElement : UIElement
    {
        internal readonly Dictionary<string, object> Names = new Dictionary<string, object>();

        public event EventHandler<RoutedEventArgs> Loaded;

        public object FindName(string name)
        {
            return Names.TryGetValue(name, out object found) ? found : null;
        }

        internal void OnLoaded()
        {
            Loaded?.Invoke(this, new RoutedEventArgs());
        }
    }

    public enum MessageBoxButton { OK, OKCancel }

    public enum MessageBoxResult { OK = 1, Cancel = 2 }

    /// <summary>Prints the box on the console phone and takes the next line as the answer.</summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, "", MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Device.Out.WriteLine("== MessageBox: " + caption);
            Device.Out.WriteLine(messageBoxText);
            Device.Out.WriteLine(button == MessageBoxButton.OK ? "[ok]" : "[ok] [cancel]");
            return Device.ReadLine() == "ok" ? MessageBoxResult.OK : MessageBoxResult.Cancel;
        }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }
}

namespace System.Windows.Controls
{
    public class Grid : FrameworkElement { }

    public class StackPanel : FrameworkElement { }

    public class ScrollViewer : FrameworkElement { }

    public class Image : FrameworkElement { }

    public class TextBlock : FrameworkElement
    {
        /// <summary>
        /// Text is an internal field, set only from XAML here, where the phone's TextBlock has a
        /// public Text property the app can set.
        /// </summary>
        internal string Text;
    }
}

namespace System.Windows.Input
{
    public class GestureEventArgs : RoutedEventArgs { }
}
