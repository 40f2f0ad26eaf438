// Stand-in for the phone: the part of its XAML parser that the app's pages need. It builds the
// elements, names, events, resources, lifetime objects and Text bindings; layout and look are left out.
using System;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml.Linq;

namespace PhoneStandIn
{
    internal static class Xaml
    {
        internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        /// <summary>Reads "/file.xaml" or "/Assembly;component/file.xaml", embedded in the app under its file name.</summary>
        internal static XElement Read(Assembly app, Uri uri)
        {
            string name = uri.OriginalString.Substring(uri.OriginalString.LastIndexOf('/') + 1);
            using var stream = app.GetManifestResourceStream(name)
                ?? throw new InvalidOperationException("No XAML resource " + uri);
            return XDocument.Load(stream).Root;
        }

        /// <summary>Sets up target from element; the component (the app or a page) holds the names and handlers.</summary>
        internal static void Load(object target, XElement element, object component)
        {
            // Attributes other than x:Name, events and a TextBlock's Text, such as layout and
            // styling, are skipped, while the phone's parser applies them.
            foreach (XAttribute attribute in element.Attributes())
            {
                string name = attribute.Name.LocalName;
                if (attribute.Name == X + "Name")
                {
                    ((UIElement)target).Name = attribute.Value;
                    ((FrameworkElement)component).Names[attribute.Value] = target;
                }
                else if (attribute.Name.Namespace != XNamespace.None) { }
                else if (target.GetType().GetEvent(name) is EventInfo e)
                    e.AddEventHandler(target, Delegate.CreateDelegate(e.EventHandlerType, component, attribute.Value));
                else if (name == "Text" && target is System.Windows.Controls.TextBlock text)
                    text.Text = Bind(attribute.Value);
            }
            foreach (XElement child in element.Elements())
            {
                if (child.Name.LocalName.EndsWith(".Resources"))
                    foreach (XElement resource in child.Elements())
                        Application.Current.Resources.Add(resource.Attribute(X + "Key").Value, Create(resource, component));
                else if (child.Name.LocalName.EndsWith(".ApplicationLifetimeObjects"))
                    foreach (XElement lifetime in child.Elements())
                        Application.Current.ApplicationLifetimeObjects.Add(Create(lifetime, component));
                else if (!child.Name.LocalName.Contains('.'))
                {
                    var ui = (UIElement)Create(child, component);
                    ui.Parent = (UIElement)target;
                    ui.Parent.Children.Add(ui);
                }
            }
        }

        static object Create(XElement element, object component)
        {
            string ns = element.Name.NamespaceName;
            string type = (ns.StartsWith("clr-namespace:") ? ns.Substring(14).Split(';')[0] : "System.Windows.Controls")
                + "." + element.Name.LocalName;
            Type found = component.GetType().Assembly.GetType(type) ?? typeof(Application).Assembly.GetType(type)
                ?? throw new InvalidOperationException("Unknown XAML element " + element.Name);
            object created = Activator.CreateInstance(found);
            Load(created, element, component);
            return created;
        }

        /// <summary>{Binding Path=a.b, Source={StaticResource key}} reads the path off that resource.</summary>
        static string Bind(string value)
        {
            // Only this one binding form is understood, and it is read once while the XAML loads;
            // the phone's bindings follow property changes, and any other Text value is shown here
            // as written.
            Match m = Regex.Match(value, @"^\{Binding Path=([\w.]+), Source=\{StaticResource (\w+)\}\}$");
            if (!m.Success)
                return value;
            object source = Application.Current.Resources[m.Groups[2].Value];
            foreach (string property in m.Groups[1].Value.Split('.'))
                source = source.GetType().GetProperty(property).GetValue(source);
            return (string)source;
        }
    }
}
