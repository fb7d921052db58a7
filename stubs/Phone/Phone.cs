// Stands in for the Windows Phone 7.1 SDK's Microsoft.Phone assembly: pages and their frame, the
// application service, the application bar, and the store. The store answers unpaid.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Microsoft.Phone.Controls {
  public class PhoneApplicationPage : ContentControl {
    public NavigationService NavigationService { get; internal set; }
    public NavigationContext NavigationContext { get; internal set; }
    public Microsoft.Phone.Shell.ApplicationBar ApplicationBar { get; set; }
    public event EventHandler<CancelEventArgs> BackKeyPress;

    protected virtual void OnNavigatedTo(NavigationEventArgs e) {
    }

    protected virtual void OnNavigatedFrom(NavigationEventArgs e) {
    }

    internal void NavigatedTo(NavigationEventArgs e) {
      OnNavigatedTo(e);
    }

    internal void NavigatedFrom(NavigationEventArgs e) {
      OnNavigatedFrom(e);
    }

    /// <summary>
    /// Raises BackKeyPress; true when a handler cancelled it.
    /// </summary>
    internal bool BackKeyCancelled() {
      CancelEventArgs e = new CancelEventArgs();
      if (BackKeyPress != null) BackKeyPress(this, e);
      return e.Cancel;
    }
  } // class PhoneApplicationPage

  /// <summary>
  /// Shows one page at a time, 480 x 800, and keeps the pages navigated from on a back stack. A
  /// navigation asked for during another runs after it.
  /// </summary>
  public class PhoneApplicationFrame : ContentControl {
    internal static PhoneApplicationFrame Current;
    Stack<PhoneApplicationPage> backStack = new Stack<PhoneApplicationPage>();
    Uri pending;
    bool navigating;

    public PhoneApplicationFrame() {
      Current = this;
    }

    public event EventHandler<NavigationEventArgs> Navigated;
    public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

    internal PhoneApplicationPage Page { get { return Content as PhoneApplicationPage; } }

    public bool Navigate(Uri source) {
      if (navigating) {
        pending = source;
        return true;
      }
      string[] parts = source.OriginalString.Split('?');
      PhoneApplicationPage page = (PhoneApplicationPage) System.Windows.Xaml.Create(parts[0].TrimStart('/'));
      page.NavigationContext = new NavigationContext();
      foreach (string pair in parts.Skip(1).SelectMany(query => query.Split('&'))) {
        string[] keyValue = pair.Split('=');
        page.NavigationContext.QueryString[keyValue[0]] = keyValue.Length > 1 ? keyValue[1] : "";
      }
      page.NavigationService = new NavigationService { Frame = this };
      Show(page, source, true);
      return true;
    } // Navigate()

    /// <summary>
    /// The Back key: false when the back stack is empty and the app closes.
    /// </summary>
    internal bool GoBack() {
      if (Page.BackKeyCancelled()) return true;
      if (backStack.Count == 0) return false;
      Show(backStack.Pop(), null, false);
      return true;
    } // GoBack()

    void Show(PhoneApplicationPage page, Uri source, bool forward) {
      navigating = true;
      NavigationEventArgs e = new NavigationEventArgs { Uri = source };
      if (Page != null) {
        Page.NavigatedFrom(e);
        if (forward) backStack.Push(Page);
      }
      Content = page;
      Console.WriteLine("page: " + page.GetType().Name);
      if (Navigated != null) Navigated(this, e);
      page.NavigatedTo(e);
      page.Layout(480, 800);
      navigating = false;
      if (pending != null) {
        Uri next = pending;
        pending = null;
        Navigate(next);
      }
    } // Show()
  } // class PhoneApplicationFrame
} // namespace Microsoft.Phone.Controls

namespace Microsoft.Phone.Shell {
  public class LaunchingEventArgs : EventArgs {
  }

  public class ActivatedEventArgs : EventArgs {
  }

  public class DeactivatedEventArgs : EventArgs {
  }

  public class ClosingEventArgs : EventArgs {
  }

  public enum IdleDetectionMode { Enabled, Disabled }

  public class PhoneApplicationService {
    public PhoneApplicationService() {
      Current = this;
    }

    public static PhoneApplicationService Current { get; private set; }
    public IdleDetectionMode UserIdleDetectionMode { get; set; }
    public event EventHandler<LaunchingEventArgs> Launching;
    public event EventHandler<ActivatedEventArgs> Activated;
    public event EventHandler<DeactivatedEventArgs> Deactivated;
    public event EventHandler<ClosingEventArgs> Closing;

    internal void Start(bool activated) {
      if (activated && Activated != null) Activated(this, new ActivatedEventArgs());
      if (!activated && Launching != null) Launching(this, new LaunchingEventArgs());
    }

    internal void Stop(bool deactivated) {
      if (deactivated && Deactivated != null) Deactivated(this, new DeactivatedEventArgs());
      if (!deactivated && Closing != null) Closing(this, new ClosingEventArgs());
    }
  } // class PhoneApplicationService

  public class ApplicationBarIconButton {
    public string Text { get; set; }
    public Uri IconUri { get; set; }
    public event EventHandler Click;

    internal void OnClick() {
      if (Click != null) Click(this, EventArgs.Empty);
    }
  }

  public class ApplicationBar {
    public List<ApplicationBarIconButton> Buttons { get; } = new List<ApplicationBarIconButton>();
  }
} // namespace Microsoft.Phone.Shell

namespace Microsoft.Phone.Marketplace {
  /// <summary>
  /// The store's licence: this stand-in always answers trial, and nothing sets it otherwise.
  /// </summary>
  public class LicenseInformation {
    public bool IsTrial() {
      return true;
    }
  }
} // namespace Microsoft.Phone.Marketplace

namespace Microsoft.Phone.Tasks {
  /// <summary>
  /// Prints the store page that would open.
  /// </summary>
  public class MarketplaceDetailTask {
    public string ContentIdentifier { get; set; }

    public void Show() {
      Console.WriteLine("store: details of " + ContentIdentifier);
    }
  }

  public class MarketplaceReviewTask {
    public void Show() {
      Console.WriteLine("store: review");
    }
  }
} // namespace Microsoft.Phone.Tasks
