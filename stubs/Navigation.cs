// Stand-in for the phone: its page frame and navigation, which create the page that a XAML path's
// x:Class names and keep the back stack.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;
using PhoneStandIn;

namespace System.Windows.Navigation
{
    public class NavigationService
    {
        readonly Microsoft.Phone.Controls.PhoneApplicationFrame frame;

        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        public bool Navigate(Uri source)
        {
            return frame.Navigate(source);
        }
    }

    public class NavigationEventArgs : EventArgs { }

    public class NavigationFailedEventArgs : EventArgs { }
}

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : FrameworkElement
    {
        internal Uri Source;

        public ApplicationBar ApplicationBar { get; set; }

        public NavigationService NavigationService { get; internal set; }
    }

    public class PhoneApplicationFrame : FrameworkElement
    {
        readonly List<PhoneApplicationPage> backStack = new List<PhoneApplicationPage>();

        public PhoneApplicationFrame()
        {
            Device.Frame = this;
        }

        public event EventHandler<NavigationEventArgs> Navigated;

        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        internal PhoneApplicationPage Page => backStack.Count > 0 ? backStack[backStack.Count - 1] : null;

        /// <summary>
        /// Navigation happens at once inside the call, and a failure is thrown after
        /// NavigationFailed, while the phone navigates asynchronously and reports failures through
        /// NavigationFailed.
        /// </summary>
        internal bool Navigate(Uri source)
        {
            PhoneApplicationPage page;
            try
            {
                string type = Xaml.Read(Device.App, source).Attribute(Xaml.X + "Class").Value;
                page = (PhoneApplicationPage)Activator.CreateInstance(Device.App.GetType(type, true));
            }
            catch (Exception e)
            {
                NavigationFailed?.Invoke(this, new NavigationFailedEventArgs());
                throw (e as TargetInvocationException)?.InnerException ?? e;
            }
            page.Source = source;
            page.NavigationService = new NavigationService(this);
            backStack.Add(page);
            Show();
            return true;
        }

        /// <summary>The phone's Back key; false when it leaves the first page and so closes the app.</summary>
        internal bool GoBack()
        {
            backStack.RemoveAt(backStack.Count - 1);
            if (backStack.Count == 0)
                return false;
            Show();
            return true;
        }

        void Show()
        {
            Navigated?.Invoke(this, new NavigationEventArgs());
            Page.OnLoaded();
        }
    }
}
