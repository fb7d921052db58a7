// GamePage.xaml.cs
// Version 1.2.0.0

namespace WPChessWell {
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.ComponentModel;

public partial class GamePage : PhoneApplicationPage {
    /// <summary>
    /// Content comes from the App and is shared with the other pages, so it is not created or
    /// unloaded here.
    /// </summary>
    ContentManager contentManager;
    GameTimer timer;
    SpriteBatch spriteBatch;
    /// <summary>
    /// This renders the page's XAML controls into a texture, which OnDraw draws over the game
    /// scene.
    /// </summary>
    UIElementRenderer elementRenderer;

    InputState input = new InputState();
    PlayScene playScene;

    // Constructor
    public GamePage() {
        this.InitializeComponent();

        // Get the content manager from the application
        contentManager = (Application.Current as App).Content;

        // Create a timer for this page
        timer = new GameTimer();
        // 333333 ticks of 100 ns make about 33.3 ms, so Update and Draw run about 30 times per
        // second.
        timer.UpdateInterval = TimeSpan.FromTicks(333333);
        timer.Update += OnUpdate;
        timer.Draw += OnDraw;

        this.LayoutUpdated += GamePage_LayoutUpdated;

        // The scene is built and initialized once per page instance. Its content is loaded again
        // on every navigation to the page.
        playScene = new PlayScene(this);
        playScene.Initialize();

        this.BackKeyPress += OnBackKeyPressed;
    }

    /// <summary>
    /// Keeps the XNA back buffer matched to the page size, and the first time layout runs, creates
    /// the renderer that OnDraw needs.
    /// </summary>
    void GamePage_LayoutUpdated(object sender, EventArgs e) {
        // Determine if the layout is correct. If so, update the back buffer.
        if (this.ActualWidth > 0 && this.ActualHeight > 0) {
            SharedGraphicsDeviceManager.Current.PreferredBackBufferWidth = (int) this.ActualWidth;
            SharedGraphicsDeviceManager.Current.PreferredBackBufferHeight = (int) this.ActualHeight;
        }

        // Conditionally create the element renderer when the layout changes. This allows the 
        // rendering surface to be set to the back buffer width and height.
        if (this.elementRenderer == null) {
            // The renderer is created only once, at the size the page has on this first call.
            // Later layout changes still update the back buffer but reuse this renderer.
            this.elementRenderer = new UIElementRenderer(this, (int) this.ActualWidth, (int) this.ActualHeight);
        }
    }

    // When page is navigated to, load content, start the timer and set up the game.
    protected override void OnNavigatedTo(NavigationEventArgs e) {
        // The setup order matters. Sharing mode, the sprite batch, the piece textures and the
        // scene content are all ready before the timer starts calling OnUpdate and OnDraw.
        GraphicsDevice graphicsDevice = SharedGraphicsDeviceManager.Current.GraphicsDevice;

        // Allow the XNA game world and the XAML desktop be composited together.
        GraphicsDeviceExtensions.SetSharingMode(graphicsDevice, true);

        spriteBatch = new SpriteBatch(graphicsDevice);
        ChessPieces.Load(contentManager);
        playScene.LoadContent(graphicsDevice, contentManager);

        timer.Start();

        base.OnNavigatedTo(e);

        // An existing game is kept, for example one resumed from MainPage. Only when none exists
        // are the query values read, so this path needs a URI carrying both color and depth.
        if (App.ChessGame == null) {
            string colorStr = NavigationContext.QueryString["color"];
            string depthStr = NavigationContext.QueryString["depth"];
            // Any value other than "1" or "2" leaves None, including the "0" that MainPage sends
            // for a random color.
            ChessLib.ChessPieceColor myColor = ChessLib.ChessPieceColor.None;
            switch (colorStr) {
            case "1":
                myColor = ChessLib.ChessPieceColor.White;
                break;
            case "2":
                myColor = ChessLib.ChessPieceColor.Black;
                break;
            }
            int depth = Convert.ToInt32(depthStr);
            App.NewChessGame(myColor, depth);
        }

        // Initialize chess computer listener
        if (App.ChessGame != null) {
            // This handler is removed again in OnNavigatedFrom, so each visit to the page adds it
            // exactly once.
            App.ChessGame.ChessComputer.DoneThinking +=
                new ChessLib.ChessComputer.DoneThinkingHandler(
                    playScene.ChessComputerDoneThinking);
            // This runs only when a game exists, whether it was resumed or just created above.
            playScene.Activate();
        }
    }

    // When page is navigated from, deactivate timer etc.
    protected override void OnNavigatedFrom(NavigationEventArgs e) {
        // Stopping the timer halts OnUpdate and OnDraw while another page is shown.
        timer.Stop();
        // The listener is added again when the page is navigated to.
        if (App.ChessGame != null) {
            // A newly created delegate still removes the earlier one, because delegates compare
            // equal by target and method.
            App.ChessGame.ChessComputer.DoneThinking -=
                new ChessLib.ChessComputer.DoneThinkingHandler(playScene.ChessComputerDoneThinking);
        }
        // Turning sharing off hands rendering back to XAML for the next page.
        GraphicsDeviceExtensions.SetSharingMode(
            SharedGraphicsDeviceManager.Current.GraphicsDevice, false);
        base.OnNavigatedFrom(e);
    }

    /// <summary>
    /// Input is sampled every tick even without a game, while the scene updates only when a game
    /// exists.
    /// </summary>
    private void OnUpdate(object sender, GameTimerEventArgs e) {
        // Update input manager
        input.Update();

        if (App.ChessGame != null) {
            playScene.Update(e, input);
        }
    }

    /// <summary>
    /// Order matters here. The XAML texture is rendered before the batch begins and is drawn last
    /// at the origin, so the controls appear above the board.
    /// </summary>
    private void OnDraw(object sender, GameTimerEventArgs e) {
        // Draw the game
        GraphicsDevice g = SharedGraphicsDeviceManager.Current.GraphicsDevice;
        g.Clear(Color.Black);

        // Re-render the texture
        elementRenderer.Render();

        spriteBatch.Begin();

        // Draw game
        if (App.ChessGame != null) {
            playScene.Draw(e, spriteBatch);
        }

        // Draw the XAML elements
        spriteBatch.Draw(elementRenderer.Texture, Vector2.Zero, Color.White);

        spriteBatch.End();
    }

    /// <summary>
    /// Take-back is ignored after the game ends. When the undo succeeds, MoveState is reset to None
    /// so play can continue from the restored position.
    /// </summary>
    private void takeBackApplicationBarIconButton_Click(object sender, EventArgs e) {
        if (playScene.MoveState != MoveState.GameOver) {
            if (App.ChessGame.Undo()) {
                playScene.MoveState = MoveState.None;
            }
        }
    }

    /// <summary>
    /// A finished game quits without asking. Otherwise the game is cleared and the app goes to
    /// MainPage only after the user confirms.
    /// </summary>
    private void quitApplicationBarIconButton_Click(object sender, EventArgs e) {
        if (playScene.MoveState == MoveState.GameOver) {
            App.ClearGame();
            NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
            return;
        }
        MessageBoxResult res = MessageBox.Show("Really quit?", "Quit game", MessageBoxButton.OKCancel);
        if (res == MessageBoxResult.OK) {
            App.ClearGame();
            NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
        }
    }

    /// <summary>
    /// While the game runs, Cancel keeps the user on the page. Otherwise, including after the game
    /// ends, the game is cleared and back navigation proceeds.
    /// </summary>
    private void OnBackKeyPressed(object sender, CancelEventArgs e) {
        if (playScene.MoveState != MoveState.GameOver) {
            MessageBoxResult res = MessageBox.Show("Really quit?", "Quit game", MessageBoxButton.OKCancel);
            if (res == MessageBoxResult.Cancel) {
                e.Cancel = true;
            }
        }
        if (!e.Cancel) {
            App.ClearGame();
        }
    }

    /// <summary>
    /// Restart reuses App.MyColor and the current computer's depth, asking for confirmation only
    /// while the game is still running.
    /// </summary>
    private void restartApplicationBarIconButton_Click(object sender, EventArgs e) {
        if (playScene.MoveState == MoveState.GameOver) {
            // The listener is attached to App.ChessGame's computer as it stands after
            // NewChessGame, and the scene is then reactivated for the new game.
            App.NewChessGame(App.MyColor, App.ChessGame.ChessComputer.Depth);
            // Initialize chess computer listener
            App.ChessGame.ChessComputer.DoneThinking +=
                new ChessLib.ChessComputer.DoneThinkingHandler(playScene.ChessComputerDoneThinking);
            playScene.Activate();
            return;
        }
        MessageBoxResult res = MessageBox.Show("Really restart game?",
            "Restart game", MessageBoxButton.OKCancel);
        if (res == MessageBoxResult.OK) {
            App.NewChessGame(App.MyColor, App.ChessGame.ChessComputer.Depth);
            // Initialize chess computer listener
            App.ChessGame.ChessComputer.DoneThinking +=
                new ChessLib.ChessComputer.DoneThinkingHandler(playScene.ChessComputerDoneThinking);
            playScene.Activate();
        }
    }

    /// <summary>
    /// Maps a color and piece type to the ids used by ChessPieces.Load. White gets 1 to 6 in the
    /// order pawn, horse, bishop, rook, queen, king, and other colors get 7 to 12.
    /// </summary>
    public int PieceToTextureId(ChessLib.ChessPieceColor color, ChessLib.ChessPieceType type) {
        int id = 0;
        if (color == ChessLib.ChessPieceColor.White) {
            // As in ChessPieces.Load
            switch (type) {
            case ChessLib.ChessPieceType.Pawn:
                id = 1;
                break;
            case ChessLib.ChessPieceType.Horse:
                id = 2;
                break;
            case ChessLib.ChessPieceType.Bishop:
                id = 3;
                break;
            case ChessLib.ChessPieceType.Rook:
                id = 4;
                break;
            case ChessLib.ChessPieceType.Queen:
                id = 5;
                break;
            case ChessLib.ChessPieceType.King:
                id = 6;
                break;
            }
            return id;
        }
        // Any color other than White reaches this branch, not only Black. An unlisted type leaves
        // id 0, for which GetTexture returns null.
        switch (type) {
        case ChessLib.ChessPieceType.Pawn:
            id = 7;
            break;
        case ChessLib.ChessPieceType.Horse:
            id = 8;
            break;
        case ChessLib.ChessPieceType.Bishop:
            id = 9;
            break;
        case ChessLib.ChessPieceType.Rook:
            id = 10;
            break;
        case ChessLib.ChessPieceType.Queen:
            id = 11;
            break;
        case ChessLib.ChessPieceType.King:
            id = 12;
            break;
        }
        return id;
    }

    public int PieceToTextureId(ChessLib.ChessPiece piece) {
        return PieceToTextureId(piece.PieceColor, piece.PieceType);
    }
}

/// <summary>
/// Holds the twelve piece textures in a static array shared by every page and section, with id n
/// stored at index n - 1.
/// </summary>
class ChessPieces {
    static Texture2D[] pieces = new Texture2D[12];

    /// <summary>
    /// This runs on every navigation to GamePage and fills the same twelve slots each time.
    /// </summary>
    internal static void Load(ContentManager contentManager) {
        LoadPiece(contentManager, 1, "WhitePawn");
        LoadPiece(contentManager, 2, "WhiteHorse");
        LoadPiece(contentManager, 3, "WhiteBishop");
        LoadPiece(contentManager, 4, "WhiteRook");
        LoadPiece(contentManager, 5, "WhiteQueen");
        LoadPiece(contentManager, 6, "WhiteKing");
        LoadPiece(contentManager, 7, "BlackPawn");
        LoadPiece(contentManager, 8, "BlackHorse");
        LoadPiece(contentManager, 9, "BlackBishop");
        LoadPiece(contentManager, 10, "BlackRook");
        LoadPiece(contentManager, 11, "BlackQueen");
        LoadPiece(contentManager, 12, "BlackKing");
    } // Load()

    internal static void LoadPiece(ContentManager contentManager, int id,
                                   string assetName) {
        Texture2D piece = contentManager.Load<Texture2D>(assetName);
        // An id outside 1 to 12 makes this index fall outside the array.
        pieces[id - 1] = piece;
    } // LoadPiece()

    internal static Texture2D GetTexture(int id) {
        Texture2D texture = null;
        // Id 0 from PieceToTextureId, or any negative id, yields null. Ids above 12 fall outside
        // the array.
        if (id > 0) {
            texture = pieces[id - 1];
        }
        return texture;
    } // GetTexture()
} // class ChessPieces

} // namespace WPChessWell
