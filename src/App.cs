using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Marketplace;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Resources;
using WPChessWell.Resources;
using ChessLib;

namespace WPChessWell
{
  public partial class App : Application
  {
    /// <summary>
    /// Queried on every launch and activation through CheckLicense, so IsTrial follows the current
    /// license state rather than a value cached when the app first started.
    /// </summary>
    static LicenseInformation _licenseInfo = new LicenseInformation();
    /// <summary>
    /// Null until a game is created or restored from settings, and cleared again by ClearGame; the
    /// Deactivated handler saves nothing while it is null.
    /// </summary>
    static ChessGame game = null;
    static ChessPieceColor myColor = default(ChessPieceColor);
    static private bool _isTrial = true;
    public static ChessGame ChessGame { get { return App.game; } }
    public static ChessPieceColor MyColor { get { return App.myColor; } }
    public static bool Loading { get; set; }
    public bool IsTrial { get { return _isTrial; } }
    public int StartCounter { get; set; }
    public bool NagPageShown { get; set; }

    /// <summary>
    /// Provides easy access to the root frame of the Phone Application.
    /// </summary>
    /// <returns>The root frame of the Phone Application.</returns>
    public PhoneApplicationFrame RootFrame { get; private set; }
    public ContentManager Content { get; private set; }
    public GameTimer FrameworkDispatcherTimer { get; private set; }
    public AppServiceProvider Services { get; private set; }

    /// <summary>
    /// Constructor for the Application object.
    /// </summary>
    public App() {
      // Global handler for uncaught exceptions.
      UnhandledException += Application_UnhandledException;

      // Standard Silverlight initialization
      InitializeComponent();

      // Phone-specific initialization
      InitializePhoneApplication();

      // Khởi tạo ứng dụng XNA
      InitializeXnaApplication();

      // Show graphics profiling information while debugging.
      if (Debugger.IsAttached) {
        // Display the current frame rate counters.
        Application.Current.Host.Settings.EnableFrameRateCounter = true;

        // Prevent the screen from turning off while under the debugger by disabling
        // the application's idle detection.
        // Caution:- Use this under debug mode only. Application that disables user idle detection will continue to run
        // and consume battery power when the user is not using the phone.
        PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
      }

    }

    /// <summary>
    /// The constructor fills myColor through the ref argument, so the color actually assigned may
    /// differ from desiredColor. The openings reader is closed even when construction throws.
    /// </summary>
    public static void NewChessGame(ChessPieceColor desiredColor, int depth) {
      XmlReader reader = XmlReader.Create("Content/openings.xml");
      try {
        game = new ChessGame(depth, reader, desiredColor, ref App.myColor);
      } finally {
        reader.Close();
      }
    }

    /// <summary>
    /// Resets both fields together, so the next Deactivated removes any saved game and stores
    /// nothing in its place.
    /// </summary>
    public static void ClearGame() {
      App.game = null;
      App.myColor = default(ChessPieceColor);
    }

    /// <summary>
    /// Bumps the persisted launch counter and restores a game saved at deactivation. Runs on both
    /// launch and activation, so the counter counts both.
    /// </summary>
    void LoadState() {
      IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

      if (settings.Contains("Counter")) {
        StartCounter = (int)settings["Counter"];
        StartCounter += 1;
        settings["Counter"] = StartCounter;
      } else {
        StartCounter = 1;
        settings.Add("Counter", 1);
      }

      // The saved entries are removed once read, so the same game is not restored twice; Loading
      // tells other code that this game came from storage.
      if (settings.Contains("ChessGame")) {
        XmlSerializer serializer = new XmlSerializer(typeof(ChessGame));
        string savedData = (string)settings["ChessGame"];
        StringReader stringReader = new StringReader(savedData);
        game = (ChessGame)serializer.Deserialize(stringReader);
        // Assumes MyColor was written together with ChessGame; Deactivated always adds both
        // entries together or neither.
        myColor = (ChessPieceColor)settings["MyColor"];
        // Deserialization rebuilds the objects without their links back to the game, so each part
        // is hooked up again before anything uses it. UndoBoard may be absent from the saved data.
        game.Board.HookUp(game);
        if (game.UndoBoard != null)
          game.UndoBoard.HookUp(game);
        game.ChessComputer.HookUp(game);
        game.HookUp();
        settings.Remove("ChessGame");
        settings.Remove("MyColor");
        App.Loading = true;
      }
    }

    void CheckLicense() {
      _isTrial = _licenseInfo.IsTrial();
    }

    // Code to execute when the application is launching (eg, from Start)
    // This code will not execute when the application is reactivated
    private void Application_Launching(object sender, LaunchingEventArgs e) {
      CheckLicense();
      LoadState();
    }

    // Code to execute when the application is activated (brought to foreground)
    // This code will not execute when the application is first launched
    private void Application_Activated(object sender, ActivatedEventArgs e) {
      CheckLicense();
      LoadState();
    }

    // Code to execute when the application is deactivated (sent to background)
    // This code will not execute when the application is closing
    private void Application_Deactivated(object sender, DeactivatedEventArgs e) {
      // Ensure that required application state is persisted here.
      IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
      // Old entries are removed first because settings.Add throws if the key already exists.
      settings.Remove("ChessGame");
      settings.Remove("MyColor");
      if (game != null) {
        XmlSerializer serializer = new XmlSerializer(typeof(ChessGame));
        StringBuilder stringBuilder = new StringBuilder();
        StringWriter stringWriter = new StringWriter(stringBuilder);
        // The whole game is written as one XML string so it fits in a single settings entry.
        serializer.Serialize(stringWriter, game);
        string savedData = stringBuilder.ToString();
        settings.Add("ChessGame", savedData);
        settings.Add("MyColor", App.MyColor);
      }
    }

    // Code to execute when the application is closing (eg, user hit Back)
    // This code will not execute when the application is deactivated
    private void Application_Closing(object sender, ClosingEventArgs e) {
    }

    // Code to execute if a navigation fails
    private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e) {
      if (Debugger.IsAttached) {
        // A navigation has failed; break into the debugger
        Debugger.Break();
      }
    }

    // Code to execute on Unhandled Exceptions
    private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e) {
      if (Debugger.IsAttached) {
        // An unhandled exception has occurred; break into the debugger
        Debugger.Break();
      }
    }

    #region Phone application initialization

    // Avoid double-initialization
    private bool phoneApplicationInitialized = false;

    // Do not add any additional code to this method
    private void InitializePhoneApplication() {
      if (phoneApplicationInitialized)
        return;

      // Create the frame but don't set it as RootVisual yet; this allows the splash
      // screen to remain active until the application is ready to render.
      RootFrame = new PhoneApplicationFrame();
      RootFrame.Navigated += CompleteInitializePhoneApplication;

      // Handle navigation failures
      RootFrame.NavigationFailed += RootFrame_NavigationFailed;

      // Ensure we don't initialize again
      phoneApplicationInitialized = true;
    }

    // Do not add any additional code to this method
    private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e) {
      // Set the root visual to allow the application to render

      if (RootVisual != RootFrame)
        RootVisual = RootFrame;


      // Remove this handler since it is no longer needed
      RootFrame.Navigated -= CompleteInitializePhoneApplication;
    }

    #endregion

    #region Initialization của ứng dụng XNA

    /// <summary>
    /// SpriteBatch needs IGraphicsDeviceService, which here comes from the
    /// SharedGraphicsDeviceManager declared among the lifetime objects in App.xaml.
    /// </summary>
    private void InitializeXnaApplication() {
      Services = new AppServiceProvider();
      // Thiết lập dịch vụ GraphicsDeviceService để SpriteBatch có thể tạo ra được
      foreach (var lifetimeObject in ApplicationLifetimeObjects) {
        if (lifetimeObject is IGraphicsDeviceService)
        {
          Services.AddService(typeof(IGraphicsDeviceService), lifetimeObject);
        }
      }

      // Khởi tạo bộ nhớ tài nguyên
      Content = new ContentManager(Services, "Content");

      // Khởi tạo bộ thời gian khung logic trò chơi
      FrameworkDispatcherTimer = new GameTimer();
      // XNA audio and media need FrameworkDispatcher.Update called regularly when no XNA Game loop
      // is running, so a GameTimer pumps it every frame.
      FrameworkDispatcherTimer.FrameAction += new EventHandler<EventArgs>(FrameworkDispatcherFrameAction);
      FrameworkDispatcherTimer.Start();
    }

    private void FrameworkDispatcherFrameAction(object sender, EventArgs e) {
      FrameworkDispatcher.Update();
    }

    #endregion
  }
}
