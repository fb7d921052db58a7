using System;

namespace ChessLib {
  /// <summary>
  /// The colour of a piece: the high nibble of a square's byte.
  /// </summary>
  public enum ChessPieceColor { None = 0, White = 0x10, Black = 0x20 }

  /// <summary>
  /// The type of a piece: the low nibble of a square's byte.
  /// </summary>
  public enum ChessPieceType { None = 0, Pawn, Horse, Bishop, Rook, Queen, King }

  /// <summary>
  /// Mate gives the winner, stalemate a draw.
  /// </summary>
  public enum ChessGameState { Ongoing, WhiteWins, BlackWins, Draw }

  /// <summary>
  /// A piece standing on a square.
  /// </summary>
  public class ChessPiece {
    public ChessPieceColor PieceColor { get; set; }
    public ChessPieceType PieceType { get; set; }
  } // class ChessPiece

  /// <summary>
  /// A move from one square index to another; PromotionType is the piece a pawn becomes.
  /// </summary>
  public class ChessMove {
    public int FromIndex { get; set; }
    public int ToIndex { get; set; }
    public ChessPieceType PromotionType { get; set; }

    /// <summary>
    /// The move as the opening book writes it, such as "e2e4" or "e7e8q".
    /// </summary>
    public override string ToString() {
      return Square(FromIndex) + Square(ToIndex) +
        (PromotionType == ChessPieceType.None ? "" : "phbrqk"[(int) PromotionType - 1].ToString());
    } // ToString()

    static string Square(int index) {
      return "" + (char) ('a' + index % 8) + (char) ('8' - index / 8);
    } // Square()
  } // class ChessMove

  /// <summary>
  /// Carries the move the computer has just played.
  /// </summary>
  public class DoneThinkingEventArgs : EventArgs {
    public ChessMove Move { get; set; }
  } // class DoneThinkingEventArgs
} // namespace ChessLib
