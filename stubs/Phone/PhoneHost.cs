// Stands in for the phone itself: starts the app, shows its start page and plays the touch and
// button commands read from standard input, one a line, printing what each changed.
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Microsoft.Phone {
  public static class PhoneHost {
    /// <summary>
    /// Runs the app: Launching, or Activated when started with "activate", then the commands
    /// tap X Y, drag X1 Y1 X2 Y2, click NAME, back, wait N, show, deactivate and close. Each
    /// touch and click runs its frames.
    /// </summary>
    public static void Run(Application app, string[] args) {
      Directory.SetCurrentDirectory(AppContext.BaseDirectory);
      PhoneApplicationService service = PhoneApplicationService.Current;
      service.Start(args.Contains("activate"));
      PhoneApplicationFrame frame = PhoneApplicationFrame.Current;
      string start = XElement.Load("Properties/WMAppManifest.xml").Descendants()
        .First(e => e.Name.LocalName == "DefaultTask").Attribute("NavigationPage").Value;
      frame.Navigate(new Uri("/" + start, UriKind.Relative));
      string line;
      while ((line = Console.ReadLine()) != null) {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int[] n = words.Skip(1).Select(w => { int i; int.TryParse(w, out i); return i; }).ToArray();
        switch (words.FirstOrDefault()) {
        case "tap":
          Touch(n[0], n[1], ButtonState.Pressed, GestureType.None);
          Touch(n[0], n[1], ButtonState.Released, GestureType.Tap);
          break;
        case "drag":
          Touch(n[0], n[1], ButtonState.Pressed, GestureType.FreeDrag);
          Touch(n[2], n[3], ButtonState.Pressed, GestureType.FreeDrag);
          Touch(n[2], n[3], ButtonState.Released, GestureType.DragComplete);
          break;
        case "click":
          string name = string.Join(" ", words.Skip(1));
          Button button = frame.Page.FindName(name) as Button;
          ApplicationBarIconButton barButton = frame.Page.ApplicationBar == null ? null :
            frame.Page.ApplicationBar.Buttons.FirstOrDefault(b => b.Text == name);
          if (button != null) button.OnClick();
          else if (barButton != null) barButton.OnClick();
          else Console.WriteLine("no button " + name);
          GameTimer.Frame();
          break;
        case "back":
          if (!frame.GoBack()) {
            service.Stop(false);
            return;
          }
          GameTimer.Frame();
          break;
        case "wait":
          for (int i = 0; i < n[0]; i++) GameTimer.Frame();
          break;
        case "show":
          Console.WriteLine("page: " + frame.Page.GetType().Name);
          Show(frame.Page, frame.Page);
          if (frame.Page.ApplicationBar != null) {
            foreach (ApplicationBarIconButton b in frame.Page.ApplicationBar.Buttons) {
              Console.WriteLine("appbar: " + b.Text);
            }
          }
          // The sprites by texture; those of a plain colour drawn many times are counted.
          foreach (IGrouping<Texture2D, string> sprites in SpriteBatch.LastFrame.ToLookup(s => s.Key, s => s.Value)) {
            if (sprites.Count() > 1 && sprites.Key.ToString().StartsWith("#")) {
              Console.WriteLine("sprite " + sprites.Key + " x" + sprites.Count());
            } else {
              foreach (string place in sprites) Console.WriteLine("sprite " + sprites.Key + " " + place);
            }
          }
          break;
        case "deactivate":
          service.Stop(true);
          return;
        case "close":
          service.Stop(false);
          return;
        case null:
          break;
        default:
          Console.WriteLine("commands: tap X Y, drag X1 Y1 X2 Y2, click NAME, back, wait N, show, deactivate, close");
          break;
        }
      }
      service.Stop(false);
    } // Run()

    /// <summary>
    /// One frame with the mouse at x, y and the gesture, if any, on the touch panel.
    /// </summary>
    static void Touch(int x, int y, ButtonState button, GestureType gesture) {
      Mouse.State = new MouseState { X = x, Y = y, LeftButton = button };
      TouchPanel.Add(gesture, x, y);
      GameTimer.Frame();
    }

    /// <summary>
    /// Prints the buttons and texts below element.
    /// </summary>
    static void Show(object element, PhoneApplicationPage page) {
      string name = page.Names.FirstOrDefault(pair => pair.Value == element).Key;
      if (element is Button) Console.WriteLine("button " + name + ": " + ((Button) element).Content);
      if (element is TextBlock) Console.WriteLine("text: " + ((TextBlock) element).Text);
      if (element is Panel) foreach (UIElement child in ((Panel) element).Children) Show(child, page);
      if (element is PhoneApplicationPage) Show(((PhoneApplicationPage) element).Content, page);
    } // Show()
  } // class PhoneHost
} // namespace Microsoft.Phone
