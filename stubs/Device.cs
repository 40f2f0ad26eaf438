// Stand-in for the phone: a console phone. It installs the app on the stand-in device (a folder),
// launches it, then reads lines (tap NAME, button N, menu N, back) and prints the screen after each.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace PhoneStandIn
{
    public static class Device
    {
        internal static string Folder;
        internal static string ProductId;
        internal static Assembly App;
        internal static PhoneApplicationFrame Frame;
        internal static TextReader In;
        internal static TextWriter Out;
        internal static bool Rebooted;

        /// <summary>PhoneStandIn path/to/BatteryPercent.dll; the device is the folder $PHONE_DEVICE, else ./device.</summary>
        public static int Main(string[] args)
        {
            return Run(Assembly.LoadFrom(Path.GetFullPath(args[0])), Console.In, Console.Out);
        }

        /// <summary>Installs and launches the app; returns 0 when it closes or the phone reboots, 1 when it fails.</summary>
        public static int Run(Assembly app, TextReader input, TextWriter output)
        {
            App = app;
            In = input;
            Out = output;
            Frame = null;
            Rebooted = false;
            Folder = System.Environment.GetEnvironmentVariable("PHONE_DEVICE") ?? Path.GetFullPath("device");
            string appFolder = Path.GetDirectoryName(app.Location);
            XDocument manifest = XDocument.Load(Path.Combine(appFolder, "Properties", "WMAppManifest.xml"));
            ProductId = manifest.Descendants("App").Single().Attribute("ProductID").Value.Trim('{', '}');
            string install = Local($@"\Applications\Install\{ProductId}\Install");
            Directory.CreateDirectory(install);
            Directory.CreateDirectory(Local(@"\windows"));
            foreach (string file in Directory.GetFiles(appFolder))
                File.Copy(file, Path.Combine(install, Path.GetFileName(file)), true);
            // Settings are dropped so each Run reads them from the device folder again, as a new
            // app process on the phone would.
            IsolatedStorageSettings.Reset();

            int? end = Step(() =>
            {
                Activator.CreateInstance(app.GetTypes().Single(t => t.IsSubclassOf(typeof(Application))));
                Services().ForEach(s => s.OnLaunching());
                string page = manifest.Descendants("DefaultTask").Single().Attribute("NavigationPage").Value;
                Frame.Navigate(new Uri("/" + page, UriKind.Relative));
                return null;
            });
            while (end == null)
            {
                Show();
                string line = ReadLine();
                end = Step(line == null ? Close : () => Command(line));
            }
            return end.Value;
        }

        /// <summary>Phone paths such as \windows\x are files in the device folder.</summary>
        internal static string Local(string path)
        {
            return Path.Combine(path.Split('\\', StringSplitOptions.RemoveEmptyEntries).Prepend(Folder).ToArray());
        }

        internal static string ReadLine()
        {
            string line = In.ReadLine();
            if (line != null)
                Out.WriteLine("> " + line);
            return line;
        }

        static List<PhoneApplicationService> Services()
        {
            return Application.Current.ApplicationLifetimeObjects.OfType<PhoneApplicationService>().ToList();
        }

        /// <summary>Runs the app's code; an exception out of it goes to Application.UnhandledException.</summary>
        static int? Step(Func<int?> action)
        {
            try
            {
                int? end = action();
                // Once Shutdown has set Rebooted, the run ends with 0 right after the app's code
                // returns, and Closing is not raised.
                return Rebooted ? 0 : end;
            }
            catch (Exception e)
            {
                e = (e as TargetInvocationException)?.InnerException ?? e;
                var args = new ApplicationUnhandledExceptionEventArgs();
                Application.Current?.OnUnhandledException(args);
                if (args.Handled)
                    return null;
                Out.WriteLine("The app ended with an error: " + e.GetType().Name + ": " + e.Message);
                return 1;
            }
        }

        static int? Close()
        {
            Services().ForEach(s => s.OnClosing());
            Out.WriteLine("The app closes.");
            return 0;
        }

        static int? Command(string line)
        {
            string[] words = line.Split(' ', 2);
            string name = words.Length > 1 ? words[1] : "";
            PhoneApplicationPage page = Frame.Page;
            ApplicationBar bar = page.ApplicationBar is { IsVisible: true } shown ? shown : null;
            switch (words[0])
            {
                case "tap":
                    if (page.FindName(name) is UIElement element && element.IsShown)
                        element.OnTap();
                    else
                        Out.WriteLine(name + " is not on the screen.");
                    break;
                case "button":
                    Click(bar?.Buttons, name);
                    break;
                case "menu":
                    Click(bar?.IsMenuEnabled == true ? bar.MenuItems : null, name);
                    break;
                case "back":
                    // Back on the first page closes the app through Close, raising Closing, as the
                    // phone's Back key does there.
                    return Frame.GoBack() ? null : Close();
                default:
                    Out.WriteLine("Type tap NAME, button N, menu N or back.");
                    break;
            }
            return null;
        }

        static void Click(IReadOnlyList<ApplicationBarMenuItem> items, string number)
        {
            if (items != null && int.TryParse(number, out int n) && n >= 1 && n <= items.Count)
                items[n - 1].OnClick();
            else
                Out.WriteLine("No app bar item " + number + ".");
        }

        /// <summary>Prints the current page's visible texts and images, and its app bar.</summary>
        static void Show()
        {
            if (Application.Current.RootVisual is not PhoneApplicationFrame frame)
            {
                Out.WriteLine("(splash screen)");
                return;
            }
            Out.WriteLine("---- " + frame.Page.Source);
            Print(frame.Page);
            if (frame.Page.ApplicationBar is { IsVisible: true } bar)
            {
                for (int i = 0; i < bar.Buttons.Count; i++)
                    Out.WriteLine($"[button {i + 1}] {bar.Buttons[i].Text}");
                for (int i = 0; bar.IsMenuEnabled && i < bar.MenuItems.Count; i++)
                    Out.WriteLine($"[menu {i + 1}] {bar.MenuItems[i].Text}");
            }
            Out.WriteLine("----");
        }

        static void Print(UIElement element)
        {
            if (element.Visibility != Visibility.Visible)
                return;
            if (element is TextBlock text && !string.IsNullOrEmpty(text.Text))
                Out.WriteLine(text.Text);
            if (element is Image)
                Out.WriteLine("[image " + element.Name + "]");
            element.Children.ForEach(Print);
        }
    }
}
