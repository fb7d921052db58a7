// Stands in for the Windows Phone 7.1 SDK's Silverlight (System.Windows) and its isolated
// storage settings: only what the app uses, with no layout and no pixels.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace System.Windows {
  public class UIElement {
  }

  public class FrameworkElement : UIElement {
    /// <summary>
    /// The objects that the loaded XAML named with x:Name.
    /// </summary>
    internal Dictionary<string, object> Names = new Dictionary<string, object>();

    /// <summary>
    /// ActualWidth and ActualHeight stay 0 until Layout sets them, and the shown code lays out only
    /// pages, at 480 x 800; Silverlight measures and arranges every element.
    /// </summary>
    public double ActualWidth { get; private set; }
    public double ActualHeight { get; private set; }
    public event EventHandler LayoutUpdated;

    public object FindName(string name) {
      object element;
      Names.TryGetValue(name, out element);
      return element;
    }

    internal void Layout(double width, double height) {
      ActualWidth = width;
      ActualHeight = height;
      if (LayoutUpdated != null) LayoutUpdated(this, EventArgs.Empty);
    }
  } // class FrameworkElement

  public class RoutedEventArgs : EventArgs {
  }

  public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

  public enum MessageBoxButton { OK, OKCancel }

  public enum MessageBoxResult { None, OK, Cancel }

  /// <summary>
  /// Prints the message and reads the answer, ok or cancel, from standard input.
  /// </summary>
  public static class MessageBox {
    public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button) {
      Console.WriteLine("message: " + caption + ": " + messageBoxText + " [ok/cancel]");
      string answer = Console.ReadLine();
      return button == MessageBoxButton.OK || (answer != null && answer.Trim() == "ok") ?
        MessageBoxResult.OK : MessageBoxResult.Cancel;
    }
  } // class MessageBox

  public class ApplicationUnhandledExceptionEventArgs : EventArgs {
  }

  public class Settings {
    /// <summary>
    /// Setting this draws nothing here, unlike the phone, which shows frame-rate counters on
    /// screen.
    /// </summary>
    public bool EnableFrameRateCounter { get; set; }
  }

  public class SilverlightHost {
    public Settings Settings { get; } = new Settings();
  }

  public class Application {
    public Application() {
      Current = this;
    }

    public static Application Current { get; private set; }
    public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;
    public UIElement RootVisual { get; set; }
    public IList ApplicationLifetimeObjects { get; } = new List<object>();
    public SilverlightHost Host { get; } = new SilverlightHost();

    public static void LoadComponent(object component, Uri resourceLocator) {
      Xaml.Load(component, resourceLocator);
    }
  } // class Application
} // namespace System.Windows

namespace System.Windows.Controls {
  public class Panel : FrameworkElement {
    public List<UIElement> Children { get; } = new List<UIElement>();
  }

  public class Grid : Panel {
  }

  public class StackPanel : Panel {
  }

  public class ContentControl : FrameworkElement {
    public object Content { get; set; }
  }

  public class Button : ContentControl {
    public event RoutedEventHandler Click;

    internal void OnClick() {
      if (Click != null) Click(this, new RoutedEventArgs());
    }
  }

  public class TextBlock : FrameworkElement {
    public string Text { get; set; }
  }
} // namespace System.Windows.Controls

namespace System.Windows.Navigation {
  public class NavigationEventArgs : EventArgs {
    public Uri Uri { get; internal set; }
  }

  public class NavigationFailedEventArgs : EventArgs {
  }

  public class NavigationService {
    internal Microsoft.Phone.Controls.PhoneApplicationFrame Frame;

    public bool Navigate(Uri source) {
      return Frame.Navigate(source);
    }
  }

  public class NavigationContext {
    public IDictionary<string, string> QueryString { get; } = new Dictionary<string, string>();
  }
} // namespace System.Windows.Navigation

namespace System.Windows.Ink {
  /// <summary>
  /// Imported by the app and not used.
  /// </summary>
  public class Stroke {
  }
}

namespace System.Windows.Media.Animation {
  /// <summary>
  /// Imported by the app and not used.
  /// </summary>
  public class Storyboard {
  }
}

namespace System.IO.IsolatedStorage {
  /// <summary>
  /// The app's settings, kept with their types in a file of the app's folder, so they outlive
  /// the phone process.
  /// </summary>
  public class IsolatedStorageSettings {
    static readonly string path = Path.Combine(AppContext.BaseDirectory, "IsolatedStorage.xml");
    static IsolatedStorageSettings settings;
    Dictionary<string, object> values = new Dictionary<string, object>();

    public static IsolatedStorageSettings ApplicationSettings {
      get {
        if (settings == null) {
          settings = new IsolatedStorageSettings();
          if (File.Exists(path)) {
            foreach (XElement entry in XElement.Load(path).Elements()) {
              Type type = Type.GetType((string) entry.Attribute("type"));
              settings.values[(string) entry.Attribute("key")] = type.IsEnum ?
                Enum.Parse(type, entry.Value) : Convert.ChangeType(entry.Value, type, CultureInfo.InvariantCulture);
            }
          }
        }
        return settings;
      }
    } // ApplicationSettings

    public object this[string key] {
      get { return values[key]; }
      // Each set, Add and Remove rewrites the whole file at once, whereas the phone's settings
      // stay in memory until Save is called or the app closes.
      set { values[key] = value; Save(); }
    }

    public bool Contains(string key) {
      return values.ContainsKey(key);
    }

    public void Add(string key, object value) {
      values.Add(key, value);
      Save();
    }

    public bool Remove(string key) {
      bool removed = values.Remove(key);
      Save();
      return removed;
    }

    void Save() {
      new XElement("settings", values.Select(pair => new XElement("entry", new XAttribute("key", pair.Key),
        new XAttribute("type", pair.Value.GetType().AssemblyQualifiedName), pair.Value))).Save(path);
    }
  } // class IsolatedStorageSettings
} // namespace System.IO.IsolatedStorage
