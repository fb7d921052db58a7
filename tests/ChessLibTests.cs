/*
 * Exercises the ChessLib board, game and computer through xUnit facts. Position builds a position
 * square by square from a 64-character picture, and Move picks a legal move by its text. Games
 * that start the computer read an opening book from Content/openings.xml, and WaitForComputer
 * polls until the computer stops thinking. A square holds one byte: the piece type in the low
 * bits, plus 0x10 for white or 0x20 for black.
 */
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using ChessLib;
using Xunit;

public class ChessLibTests {
  /// <summary>
  /// A position from 64 characters, row 0 (the eighth rank) first: letters as in FEN, '.' empty.
  /// </summary>
  internal static ChessBoard Position(string rows, ChessPieceColor side = ChessPieceColor.White) {
    // Castling rights start at zero, so a test has castling only if it sets the rights itself.
    ChessBoard board = new ChessBoard { Castling = 0, SideToMove = side };
    for (int i = 0; i < 64; i++) {
      // The index in the string gives the type: p 1, h 2, b 3, r 4, q 5, k 6. A '.' is not found
      // and gives -1, and a space gives 0, so both leave the square empty. For example, 'R'
      // becomes 4 | 0x10 = 0x14.
      int type = " phbrqk".IndexOf(char.ToLower(rows[i]));
      board.Squares[i] = (byte) (type <= 0 ? 0 : type | (char.IsUpper(rows[i]) ? 0x10 : 0x20));
    }
    return board;
  }

  static string[] Moves(ChessBoard board) {
    return board.GetLegalMoves().Select(m => m.ToString()).ToArray();
  }

  static ChessGame NewGame(ChessPieceColor color, ref ChessPieceColor myColor) {
    // The reader is disposed as soon as the constructor returns.
    using (XmlReader reader = XmlReader.Create("Content/openings.xml")) {
      return new ChessGame(2, reader, color, ref myColor);
    }
  }

  static void WaitForComputer(ChessGame game) {
    // Polls at most 200 times, 50 ms apart, so a search still running after about ten seconds
    // fails the assertion below.
    for (int i = 0; i < 200 && game.ChessComputer.IsThinking; i++) Thread.Sleep(50);
    Assert.False(game.ChessComputer.IsThinking);
  }

  static ChessMove Move(ChessBoard board, string text) {
    // Single throws unless exactly one legal move prints as the text, so an illegal move fails the
    // test at once.
    return board.GetLegalMoves().Single(m => m.ToString() == text);
  }

  [Fact]
  public void NewGameGivesColoursAndTheComputerOpensWithWhite() {
    ChessPieceColor mine = ChessPieceColor.None;
    ChessGame game = NewGame(ChessPieceColor.Black, ref mine);
    Assert.Equal(ChessPieceColor.Black, mine);
    // The computer plays White and opens, which leaves one move played and Black to move.
    WaitForComputer(game);
    Assert.Single(game.Board.MovesPlayed);
    Assert.Equal(ChessPieceColor.Black, game.Board.SideToMove);

    game = NewGame(ChessPieceColor.None, ref mine);
    // When no colour is asked for, one is chosen and the computer gets the other.
    Assert.NotEqual(ChessPieceColor.None, mine);
    Assert.Equal(ChessBoard.Other(mine), game.ChessComputer.PieceColor);
  }

  [Fact]
  public void Castling() {
    ChessBoard board = Position("r...k..r" + "........" + "........" + "........" +
                  "........" + "........" + "........" + "R...K..R");
    // 15 sets the four low bits of the rights.
    board.Castling = 15;
    Assert.Contains("e1g1", Moves(board));
    Assert.Contains("e1c1", Moves(board));
    board.MakeMove(Move(board, "e1g1"));
    // Kingside castling moves the rook from h1 (63) to f1 (61), and the rights drop from 15 to 12
    // as the two low bits are cleared.
    Assert.Equal(0x14, board.Squares[61]);
    Assert.Equal(0, board.Squares[63]);
    Assert.Equal(12, board.Castling);
    // A rook on the e-file: no castling out of check. One on the f-file: none through it.
    board = Position("....k..." + "........" + "........" + "........" +
            "........" + "........" + "........" + "R...K..R", ChessPieceColor.Black);
    // Index 5 is f8, and 0x24 puts a black rook there. It attacks f1, so kingside castling is gone
    // while queenside stays.
    board.Squares[5] = 0x24;
    board.Castling = 3;
    board.SideToMove = ChessPieceColor.White;
    Assert.DoesNotContain("e1g1", Moves(board));
    Assert.Contains("e1c1", Moves(board));
  }

  [Fact]
  public void EnPassantIsOnlyOnTheNextMove() {
    ChessBoard board = Position("....k..." + "...p...." + "........" + "....P..." +
                  "........" + "........" + "........" + "....K...", ChessPieceColor.Black);
    // The pawn goes from d7 (11) to d5 (27), next to the white pawn on e5 (28). Capturing onto d6
    // empties d5 and records the black pawn 0x21.
    board.MakeMove(Move(board, "d7d5"));
    board.MakeMove(Move(board, "e5d6"));
    Assert.Equal(0, board.Squares[27]);
    Assert.Equal(new byte[] { 0x21 }, board.CapturedPieces);

    board = Position("....k..." + "...p...." + "........" + "....P..." +
            "........" + "........" + "........" + "....K...", ChessPieceColor.Black);
    board.MakeMove(Move(board, "d7d5"));
    // A pair of other moves in between makes the capture lapse.
    board.MakeMove(Move(board, "e1e2"));
    board.MakeMove(Move(board, "e8e7"));
    Assert.DoesNotContain("e5d6", Moves(board));
  }

  [Fact]
  public void PromotionOffersFourPieces() {
    ChessBoard board = Position("....k..." + ".P......" + "........" + "........" +
                  "........" + "........" + "........" + "....K...");
    // Promotions come in the order q, r, b, h. Here h is type 2, so b8 (1) then holds 0x12.
    Assert.Equal(new[] { "b7b8q", "b7b8r", "b7b8b", "b7b8h" }, Moves(board).Where(m => m.StartsWith("b7")));
    board.MakeMove(Move(board, "b7b8h"));
    Assert.Equal(0x12, board.Squares[1]);
  }

  [Fact]
  public void MovesMayNotLeaveTheKingInCheck() {
    // The bishop on e2 is pinned by the rook on e8; the king in check from a8 must step aside.
    ChessBoard board = Position("....r..k" + "........" + "........" + "........" +
                  "........" + "........" + "....B..." + "....K...");
    Assert.DoesNotContain(Moves(board), m => m.StartsWith("e2"));
    board = Position("r......k" + "........" + "........" + "........" +
            "........" + "........" + ".....PPP" + "......K.");
    Assert.True(board.IsInCheck(ChessPieceColor.White) == false);
    // Moving the rook from a8 (0) to a1 (56) gives a back-rank mate, since the g1 king is boxed in
    // by its own pawns.
    board.Squares[0] = 0;
    board.Squares[56] = 0x24;
    Assert.True(board.IsInCheck(ChessPieceColor.White));
    Assert.Empty(Moves(board));
  }

  [Fact]
  public void MateAndStalemateEndTheGame() {
    ChessGame game = new ChessGame { ChessComputer = new ChessComputer { PieceColor = ChessPieceColor.Black } };
    // Black king a8, white king b6, queen g3, White to move.
    game.Board = Position("k......." + "........" + ".K......" + "........" +
               "........" + "......Q." + "........" + "........");
    game.UpdateState();
    Assert.Equal(ChessGameState.Ongoing, game.GameState);
    // The queen on c7 covers a7, b7 and b8 without giving check. That is stalemate, so a draw, and
    // the next move is refused.
    Assert.True(game.MakeMove(Move(game.Board, "g3c7")));
    Assert.Equal(ChessGameState.Draw, game.GameState);
    Assert.False(game.MakeMove(new ChessMove { FromIndex = 0, ToIndex = 1 }));

    // UndoBoard gives back the position before the queen moved to c7, which the g3g8 move relies
    // on. The state is set back by hand.
    game.Board = game.UndoBoard;
    game.GameState = ChessGameState.Ongoing;
    // The queen on g8 checks along the eighth rank while the king on b6 covers a7 and b7, so it is
    // mate.
    Assert.True(game.MakeMove(Move(game.Board, "g3g8")));
    Assert.Equal(ChessGameState.WhiteWins, game.GameState);
  }

  [Fact]
  public void ComputerFindsMateInOneAndPlaysTheBook() {
    ChessComputer computer = new ChessComputer { Depth = 2 };
    ChessBoard board = Position("......k." + ".....ppp" + "........" + "........" +
                  "........" + "........" + "........" + "R.....K.");
    // The rook goes from a1 to a8 and mates the g8 king behind its own pawns.
    Assert.Equal("a1a8", computer.FindMove(board).ToString());

    // Book lines are move strings separated by spaces. After e2e4 the matching line supplies e7e5.
    computer.Openings.Add("e2e4 e7e5 g1f3");
    computer.Openings.Add("d2d4 d7d5");
    board = new ChessBoard();
    board.MakeMove(Move(board, "e2e4"));
    Assert.Equal("e7e5", computer.FindMove(board).ToString());
  }

  [Fact]
  public void UndoTakesBackTheMoveAndTheReply() {
    ChessPieceColor mine = ChessPieceColor.None;
    ChessGame game = NewGame(ChessPieceColor.White, ref mine);
    Assert.False(game.Undo());
    // 52 is e2 and 20 is e6, a pawn move too long to be legal.
    Assert.False(game.MakeMove(new ChessMove { FromIndex = 52, ToIndex = 28 - 8 }));
    Assert.True(game.MakeMove(Move(game.Board, "e2e4")));
    WaitForComputer(game);
    Assert.Equal(2, game.Board.MovesPlayed.Count);
    // One undo takes back both the player's move and the computer's reply. UndoBoard is then null
    // and the white pawn 0x11 is back on e2.
    Assert.True(game.Undo());
    Assert.Empty(game.Board.MovesPlayed);
    Assert.Null(game.UndoBoard);
    Assert.Equal(0x11, game.Board.Squares[52]);
  }

  [Fact]
  public void SavedGameResumesAfterHookUp() {
    ChessPieceColor mine = ChessPieceColor.None;
    ChessGame game = NewGame(ChessPieceColor.White, ref mine);
    // These moves go to the board directly, not through the game. After three of them it is
    // Black's turn, the computer's side.
    game.Board.MakeMove(Move(game.Board, "e2e4"));
    game.Board.MakeMove(Move(game.Board, "d7d5"));
    game.Board.MakeMove(Move(game.Board, "e4d5"));
    XmlSerializer serializer = new XmlSerializer(typeof(ChessGame));
    StringWriter writer = new StringWriter();
    serializer.Serialize(writer, game);
    ChessGame restored = (ChessGame) serializer.Deserialize(new StringReader(writer.ToString()));
    Assert.Equal(game.Board.Squares, restored.Board.Squares);
    Assert.Equal(new byte[] { 0x21 }, restored.Board.CapturedPieces);
    Assert.Equal(game.ChessComputer.Openings, restored.ChessComputer.Openings);
    // The deserialized board, computer and game are hooked up in this order, and then the computer
    // plays the fourth move.
    restored.Board.HookUp(restored);
    restored.ChessComputer.HookUp(restored);
    restored.HookUp();
    WaitForComputer(restored);
    Assert.Equal(4, restored.Board.MovesPlayed.Count);
  }
}
