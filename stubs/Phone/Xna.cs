// Stands in for the Windows Phone 7.1 SDK's XNA: sprite batches keep what each frame drew,
// textures keep their asset names, and the phone steps the game timers and feeds the touch panel
// and the mouse. Nothing is rendered.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework {
  public struct Vector2 {
    public float X;
    public float Y;
    public static Vector2 Zero { get { return new Vector2(); } }
  }

  public struct Rectangle {
    public int X, Y, Width, Height;

    public Rectangle(int x, int y, int width, int height) {
      X = x;
      Y = y;
      Width = width;
      Height = height;
    }

    public override string ToString() {
      return X + "," + Y + " " + Width + "x" + Height;
    }
  } // struct Rectangle

  public struct Color {
    public byte R, G, B;

    public Color(int r, int g, int b) {
      R = (byte) r;
      G = (byte) g;
      B = (byte) b;
    }

    public static Color White { get { return new Color(255, 255, 255); } }
    public static Color Black { get { return new Color(0, 0, 0); } }
  } // struct Color

  public class GameTimerEventArgs : EventArgs {
  }

  /// <summary>
  /// The phone steps the started timers a frame at a time, UpdateInterval apart in real time.
  /// </summary>
  public class GameTimer {
    static readonly List<GameTimer> started = new List<GameTimer>();

    public TimeSpan UpdateInterval { get; set; } = TimeSpan.FromTicks(333333);
    public event EventHandler<GameTimerEventArgs> Update;
    public event EventHandler<GameTimerEventArgs> Draw;
    public event EventHandler<EventArgs> FrameAction;

    public void Start() {
      if (!started.Contains(this)) started.Add(this);
    }

    public void Stop() {
      started.Remove(this);
    }

    internal static void Frame() {
      SpriteBatch.LastFrame.Clear();
      foreach (GameTimer timer in started.ToArray()) {
        if (timer.FrameAction != null) timer.FrameAction(timer, EventArgs.Empty);
        if (timer.Update != null) timer.Update(timer, new GameTimerEventArgs());
        if (timer.Draw != null) timer.Draw(timer, new GameTimerEventArgs());
      }
      Thread.Sleep(TimeSpan.FromTicks(333333));
    } // Frame()
  } // class GameTimer

  public static class FrameworkDispatcher {
    public static void Update() {
    }
  }

  public class SharedGraphicsDeviceManager : IGraphicsDeviceService {
    public SharedGraphicsDeviceManager() {
      Current = this;
    }

    public static SharedGraphicsDeviceManager Current { get; private set; }
    public GraphicsDevice GraphicsDevice { get; } = new GraphicsDevice();
    public int PreferredBackBufferWidth { get; set; }
    public int PreferredBackBufferHeight { get; set; }
  }
} // namespace Microsoft.Xna.Framework

namespace Microsoft.Xna.Framework.Graphics {
  public interface IGraphicsDeviceService {
    GraphicsDevice GraphicsDevice { get; }
  }

  public class GraphicsDevice {
    public void Clear(Color color) {
    }
  }

  public static class GraphicsDeviceExtensions {
    public static void SetSharingMode(this GraphicsDevice device, bool enabled) {
    }
  }

  public class Texture2D {
    object data;

    public Texture2D(GraphicsDevice graphicsDevice, int width, int height) {
    }

    internal string Name { get; set; }

    public void SetData<T>(T[] data) {
      this.data = data;
    }

    /// <summary>
    /// The asset name of a loaded texture, else the colour of a one-colour one.
    /// </summary>
    public override string ToString() {
      Color[] colors = data as Color[];
      return Name ?? (colors != null ? "#" + colors[0].R.ToString("x2") + colors[0].G.ToString("x2") +
        colors[0].B.ToString("x2") : "texture");
    }
  } // class Texture2D

  /// <summary>
  /// Keeps the sprites of the frame, each a texture and its place; LastFrame holds those of the
  /// last frame ended.
  /// </summary>
  public class SpriteBatch {
    internal static List<KeyValuePair<Texture2D, string>> LastFrame = new List<KeyValuePair<Texture2D, string>>();
    List<KeyValuePair<Texture2D, string>> sprites;

    public SpriteBatch(GraphicsDevice graphicsDevice) {
    }

    public void Begin() {
      sprites = new List<KeyValuePair<Texture2D, string>>();
    }

    public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color) {
      sprites.Add(new KeyValuePair<Texture2D, string>(texture, destinationRectangle.ToString()));
    }

    public void Draw(Texture2D texture, Vector2 position, Color color) {
      sprites.Add(new KeyValuePair<Texture2D, string>(texture, position.X + "," + position.Y));
    }

    public void End() {
      LastFrame = sprites;
    }
  } // class SpriteBatch

  /// <summary>
  /// The XAML layer drawn over the game: a texture named XAML.
  /// </summary>
  public class UIElementRenderer {
    public UIElementRenderer(UIElement rootElement, int textureWidth, int textureHeight) {
    }

    public Texture2D Texture { get; } = new Texture2D(null, 0, 0) { Name = "XAML" };

    public void Render() {
    }
  }
} // namespace Microsoft.Xna.Framework.Graphics

namespace Microsoft.Xna.Framework.Content {
  public class ContentManager {
    IServiceProvider services;
    string root;

    public ContentManager(IServiceProvider serviceProvider, string rootDirectory) {
      services = serviceProvider;
      root = rootDirectory;
    }

    /// <summary>
    /// Loads root/assetName.png, throwing when it is missing.
    /// </summary>
    public T Load<T>(string assetName) {
      File.ReadAllBytes(Path.Combine(root, assetName + ".png"));
      IGraphicsDeviceService service = (IGraphicsDeviceService) services.GetService(typeof(IGraphicsDeviceService));
      return (T) (object) new Texture2D(service.GraphicsDevice, 0, 0) { Name = assetName };
    }
  } // class ContentManager
} // namespace Microsoft.Xna.Framework.Content

namespace Microsoft.Xna.Framework.Audio {
  /// <summary>
  /// Imported by the app and not used.
  /// </summary>
  public class SoundEffect {
  }
}

namespace Microsoft.Xna.Framework.Media {
  /// <summary>
  /// Imported by the app and not used.
  /// </summary>
  public class Song {
  }
}

namespace Microsoft.Xna.Framework.Input {
  public enum ButtonState { Released, Pressed }

  public struct MouseState {
    public int X { get; internal set; }
    public int Y { get; internal set; }
    public ButtonState LeftButton { get; internal set; }
  }

  public static class Mouse {
    internal static MouseState State;

    public static MouseState GetState() {
      return State;
    }
  }
} // namespace Microsoft.Xna.Framework.Input

namespace Microsoft.Xna.Framework.Input.Touch {
  [Flags]
  public enum GestureType { None = 0, Tap = 1, FreeDrag = 32, DragComplete = 256 }

  public struct GestureSample {
    public GestureType GestureType { get; internal set; }
    public Vector2 Position { get; internal set; }
  }

  /// <summary>
  /// The phone queues the gestures; only the enabled ones are reported.
  /// </summary>
  public static class TouchPanel {
    static readonly Queue<GestureSample> gestures = new Queue<GestureSample>();

    public static GestureType EnabledGestures { get; set; }
    public static bool IsGestureAvailable { get { return gestures.Count > 0; } }

    public static GestureSample ReadGesture() {
      return gestures.Dequeue();
    }

    internal static void Add(GestureType type, int x, int y) {
      if ((EnabledGestures & type) != 0) {
        gestures.Enqueue(new GestureSample { GestureType = type, Position = new Vector2 { X = x, Y = y } });
      }
    }
  } // class TouchPanel
} // namespace Microsoft.Xna.Framework.Input.Touch
