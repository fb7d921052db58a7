using System;
using System.Diagnostics;
using System.IO;
using System.Xml.Linq;
using System.Xml.Serialization;
using ChessLib;
using Xunit;

/// <summary>
/// The app on the phone stand-in, as its README starts it, one test a job.
/// </summary>
public class AppTests {
  /// <summary>
  /// The app's stored settings, shared across runs, so the launch count and saved game written by
  /// one run are read by the next.
  /// </summary>
  static readonly string settings = Path.Combine(AppContext.BaseDirectory, "IsolatedStorage.xml");

  static string Run(string commands, string args = "") {
    ProcessStartInfo info = new ProcessStartInfo("dotnet", "WPChessWell.dll " + args) {
      RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = AppContext.BaseDirectory };
    using (Process phone = Process.Start(info)) {
      // Semicolons become line breaks, one command per line. Closing the input ends the host's
      // read loop, which closes the app, so ReadToEnd returns once the process is done.
      phone.StandardInput.Write(commands.Replace(";", "\n"));
      phone.StandardInput.Close();
      string output = phone.StandardOutput.ReadToEnd();
      phone.WaitForExit();
      return output;
    }
  }

  static string NewPhone(string commands, string args = "") {
    File.Delete(settings);
    return Run(commands, args);
  }

  /// <summary>
  /// Resumes a game of the player as White in the position, as a saved game is.
  /// </summary>
  static string Resume(ChessBoard board, string commands) {
    // The game is stored the same way the app saves it: the serialized XML as a string under
    // ChessGame, with the player's colour under MyColor. Starting with "activate" then takes the
    // resume path.
    ChessGame game = new ChessGame { Board = board, ChessComputer = new ChessComputer { Depth = 2, PieceColor = ChessPieceColor.Black } };
    StringWriter xml = new StringWriter();
    new XmlSerializer(typeof(ChessGame)).Serialize(xml, game);
    new XElement("settings",
      new XElement("entry", new XAttribute("key", "ChessGame"), new XAttribute("type", typeof(string).AssemblyQualifiedName), xml),
      new XElement("entry", new XAttribute("key", "MyColor"), new XAttribute("type", typeof(ChessPieceColor).AssemblyQualifiedName), "White")
    ).Save(settings);
    return Run(commands, "activate");
  }

  /// <summary>
  /// The screen position of a square such as "e2", White at the bottom.
  /// </summary>
  static string At(string square) {
    // The result is the centre of the square, with 60-pixel squares and the board starting 160
    // pixels down. For e2 this gives x = 4*60+30 = 270 and y = 160 + 6*60 + 30 = 550.
    return (square[0] - 'a') * 60 + 30 + " " + (160 + ('8' - square[1]) * 60 + 30);
  }

  [Fact]
  public void LaunchShowsTheMenuAndEveryFifthStartTheNagPage() {
    string output = NewPhone("show");
    Assert.Contains("button pieceColorButton: Piece color: random", output);
    Assert.Contains("button buyButton: Buy", output);
    // The NewPhone run above is start one. Starts two to four must not show the nag page, and the
    // run below is the fifth, which does.
    for (int i = 2; i < 5; i++) Assert.DoesNotContain("NagPage", Run("close"));
    output = Run("click buyButton;click noButton");
    Assert.Contains("page: NagPage", output);
    Assert.Contains("store: details of", output);
    Assert.EndsWith("page: MainPage\n", output);
  }

  [Fact]
  public void MenuButtons() {
    string output = NewPhone("click pieceColorButton;show;click pieceColorButton;show;click pieceColorButton;show;" +
      "click buyButton;click aboutButton;show;click reviewButton");
    Assert.Matches("(?s)color: white.*color: black.*color: random", output);
    Assert.Contains("store: details of", output);
    Assert.Contains("text: Version 1.2.0.0", output);
    Assert.Contains("store: review", output);
  }

  [Fact]
  public void NewGameInTheChosenColour() {
    string output = NewPhone("click pieceColorButton;click easyButton;show");
    Assert.Contains("sprite WhiteKing 210,10 60x60", output);
    Assert.Contains("sprite WhitePawn 0,520 60x60", output);
    // Two clicks choose black, and 50 frames give the computer time to move. The rook at 0,160
    // puts White at the top, and the black king shows that Black is to move.
    output = NewPhone("click pieceColorButton;click pieceColorButton;click hardButton;wait 50;show");
    Assert.Contains("sprite WhiteRook 0,160 60x60", output);
    Assert.Contains("sprite BlackKing 210,10 60x60", output);
  }

  [Fact]
  public void MovesByTapAndDragAndTakeBack() {
    string output = NewPhone($"click pieceColorButton;click easyButton;tap {At("e2")};tap {At("e4")};wait 40;" +
      $"drag {At("g1")} {At("f3")};wait 40;show;click take back;show");
    // shows[0] is the output before the first show. The pawn on e4 is at 4*60 = 240 and 160 + 4*60
    // = 400. Taking back moves the knight from f3 (300,460) to g1 (360,580) and leaves the pawn
    // where it is.
    string[] shows = output.Split("page: GamePage\nappbar");
    Assert.Contains("sprite WhitePawn 240,400", shows[1]);
    Assert.Contains("sprite WhiteHorse 300,460", shows[1]);
    Assert.Contains("sprite WhitePawn 240,400", shows[2]);
    Assert.Contains("sprite WhiteHorse 360,580", shows[2]);
  }

  [Fact]
  public void PromotionThroughTheDialog() {
    ChessBoard board = ChessLibTests.Position("....k..." + ".P......" + "........" + "........" +
                                              "........" + "........" + "........" + "....K...");
    // The promotion choices are drawn in the top bar. Tapping 100,700, off the choices, leaves the
    // pawn on b7 (60,220), and tapping 290,25 promotes it to a rook on b8.
    string output = Resume(board, $"tap {At("b7")};tap {At("b8")};show;tap 100 700;show;tap {At("b7")};tap {At("b8")};tap 290 25;show");
    string[] shows = output.Split("page: GamePage\nappbar");
    Assert.Contains("sprite WhiteQueen 220,0 50x50", shows[1]);
    Assert.Contains("sprite WhitePawn 60,220", shows[2]);
    Assert.Contains("sprite WhiteRook 60,160", shows[3]);
  }

  [Fact]
  public void MateAndStalemateEndTheGameForEitherSide() {
    ChessBoard board = ChessLibTests.Position("k......." + "........" + ".K......" + "........" +
                                              "........" + "......Q." + "........" + "........");
    string output = Resume(board, $"drag {At("g3")} {At("g8")};show;click quit");
    Assert.Contains("sprite WhiteKing 210,10", output);
    Assert.DoesNotContain("message", output);
    Assert.EndsWith("page: MainPage\n", output);
    output = Resume(board, $"drag {At("g3")} {At("c7")};show");
    Assert.Contains("sprite WhiteKing 150,10", output);
    Assert.Contains("sprite BlackKing 270,10", output);
    board = ChessLibTests.Position("r.....k." + "........" + "........" + "........" +
                                   "........" + "........" + ".P....PP" + ".......K");
    // The computer's reply, Ra1 mate, is animated: after 15 frames the rook is at neither a8 nor
    // a1, and after 40 more frames it stands on a1 with Black shown as the winner.
    output = Resume(board, $"tap {At("b2")};tap {At("b3")};wait 15;show;wait 40;show");
    string[] shows = output.Split("page: GamePage\nappbar");
    Assert.DoesNotContain("sprite BlackRook 0,160", shows[1]);
    Assert.DoesNotContain("sprite BlackRook 0,580", shows[1]);
    Assert.Contains("sprite BlackRook 0,580", shows[2]);
    Assert.Contains("sprite BlackKing 210,10", shows[2]);
  }

  [Fact]
  public void CapturedPiecesShowBesideTheBoard() {
    ChessBoard board = ChessLibTests.Position("....k..." + "........" + "........" + "...p...." +
                                              "....P..." + "........" + "........" + "....K...");
    board.CapturedPieces.Add(0x15);
    string output = Resume(board, $"tap {At("e4")};tap {At("d5")};show");
    // Taking on d5 adds a small black pawn below the board at 10,670, while the capture stored
    // before the move is shown above the board.
    Assert.Contains("sprite WhiteQueen 10,80 30x30", output);
    Assert.Contains("sprite BlackPawn 10,670 30x30", output);
  }

  [Fact]
  public void RestartQuitAndBackAskFirst() {
    // Each ok or cancel answers the confirmation that the command before it raised. After every
    // cancel the pawn stays on e4, and after ok on restart it is back on e2 (240,520).
    string output = NewPhone($"click pieceColorButton;click easyButton;tap {At("e2")};tap {At("e4")};" +
      "click restart;cancel;click quit;cancel;back;cancel;show;click restart;ok;show;back;ok");
    Assert.Contains("message: Restart game: Really restart game?", output);
    string[] shows = output.Split("page: GamePage\nappbar");
    Assert.Contains("sprite WhitePawn 240,400", shows[1]);
    Assert.Contains("sprite WhitePawn 240,520", shows[2]);
    Assert.EndsWith("page: MainPage\n", output);
  }

  [Fact]
  public void DeactivationSavesTheGameAndActivationResumesIt() {
    NewPhone($"click pieceColorButton;click easyButton;tap {At("e2")};tap {At("e4")};wait 40;deactivate");
    // The single waited frame is needed because show prints the sprites of the last drawn frame,
    // and no frame has run since activation.
    string output = Run("wait 1;show", "activate");
    Assert.Contains("page: GamePage", output);
    Assert.Contains("sprite WhitePawn 240,400", output);
  }
}
