// Stands in for the Windows Phone 7.1 SDK's XAML loader: builds a page or the application from
// the XAML embedded in the app. Markup extensions, attached properties and the properties and
// types this stand-in lacks are passed over.
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace System.Windows {
  static class Xaml {
    static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
    const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

    static XElement Read(Assembly assembly, string file) {
      using (Stream stream = assembly.GetManifestResourceStream(file)) {
        return XElement.Load(stream);
      }
    }

    /// <summary>
    /// Fills component from the XAML file that resourceLocator ends with.
    /// </summary>
    internal static void Load(object component, Uri resourceLocator) {
      string file = resourceLocator.OriginalString.Split('/').Last();
      Fill(component, Read(component.GetType().Assembly, file), component);
    }

    /// <summary>
    /// Creates the class that the app's XAML file names with x:Class.
    /// </summary>
    internal static object Create(string file) {
      Assembly app = Assembly.GetEntryAssembly();
      return Activator.CreateInstance(app.GetType((string) Read(app, file).Attribute(X + "Class")));
    }

    static void Fill(object target, XElement element, object root) {
      Type type = target.GetType();
      foreach (XAttribute attribute in element.Attributes()) {
        string name = attribute.Name.LocalName, value = attribute.Value;
        if (attribute.Name == X + "Name" && root is FrameworkElement) {
          ((FrameworkElement) root).Names[value] = target;
        }
        if (attribute.Name.Namespace != XNamespace.None || value.StartsWith("{")) continue;
        EventInfo info = type.GetEvent(name);
        if (info != null) {
          MethodInfo handler = root.GetType().GetMethod(value,
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
          info.AddEventHandler(target, Delegate.CreateDelegate(info.EventHandlerType, root, handler));
          continue;
        }
        PropertyInfo property = type.GetProperty(name);
        object converted = property != null && property.PropertyType == typeof(Uri) ?
          new Uri(value, UriKind.RelativeOrAbsolute) : value;
        if (property != null && property.CanWrite && property.PropertyType.IsInstanceOfType(converted)) {
          property.SetValue(target, converted);
        }
      }
      foreach (XElement child in element.Elements()) {
        string name = child.Name.LocalName;
        if (name.Contains('.')) {
          // A property element: its children are the property's value or items.
          PropertyInfo property = type.GetProperty(name.Substring(name.IndexOf('.') + 1));
          if (property == null) continue;
          foreach (XElement item in child.Elements()) {
            Add(target, property, Build(item, root));
          }
        } else {
          PropertyInfo property = new[] { "Children", "Buttons", "Content" }
            .Select(type.GetProperty).FirstOrDefault(p => p != null);
          if (property != null) Add(target, property, Build(child, root));
        }
      }
    } // Fill()

    static void Add(object target, PropertyInfo property, object value) {
      if (value == null) return;
      IList list = property.GetValue(target) as IList;
      if (list != null) {
        list.Add(value);
      } else {
        property.SetValue(target, value);
      }
    } // Add()

    /// <summary>
    /// The element's object, from the default namespace (System.Windows.Controls) or a
    /// clr-namespace; null for a type this stand-in lacks.
    /// </summary>
    static object Build(XElement element, object root) {
      string space = element.Name.NamespaceName;
      string typeName = space == Presentation ? "System.Windows.Controls." :
        space.StartsWith("clr-namespace:") ? space.Substring(14).Split(';')[0] + "." : null;
      Type type = typeName == null ? null : AppDomain.CurrentDomain.GetAssemblies()
        .Select(a => a.GetType(typeName + element.Name.LocalName)).FirstOrDefault(t => t != null);
      if (type == null) return null;
      object built = Activator.CreateInstance(type);
      Fill(built, element, root);
      return built;
    } // Build()
  } // class Xaml
} // namespace System.Windows
