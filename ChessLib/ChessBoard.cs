using System;
using System.Collections.Generic;

namespace ChessLib {
  /// <summary>
  /// 64 squares, a byte each (colour | type, 0 empty); index = row * 8 + column, row 0 being the
  /// eighth rank. Every member is public and read/write so XmlSerializer keeps the position.
  /// </summary>
  public class ChessBoard {
    static readonly int[] Straight = { 1, 0, -1, 0, 0, 1, 0, -1 };
    static readonly int[] Diagonal = { 1, 1, 1, -1, -1, 1, -1, -1 };
    static readonly int[] Jumps = { 1, 2, 2, 1, -1, 2, -2, 1, 1, -2, 2, -1, -1, -2, -2, -1 };
    static readonly byte[] BackRow = { 4, 2, 3, 5, 6, 3, 2, 4 };

    ChessGame game;

    #region Constructors
    /// <summary>
    /// Constructs the start position, White to move.
    /// </summary>
    public ChessBoard() {
      for (int column = 0; column < 8; column++) {
        Squares[column] = (byte) (0x20 | BackRow[column]);
        Squares[8 + column] = 0x21;
        Squares[48 + column] = 0x11;
        Squares[56 + column] = (byte) (0x10 | BackRow[column]);
      }
    }
    #endregion

    #region Public Properties
    public byte[] Squares { get; set; } = new byte[64];
    /// <summary>
    /// Every piece taken, in order, in the encoding of Squares.
    /// </summary>
    public List<byte> CapturedPieces { get; set; } = new List<byte>();
    public ChessPieceColor SideToMove { get; set; } = ChessPieceColor.White;
    /// <summary>
    /// Castling rights: 1 white king side, 2 white queen side, 4 and 8 the same for Black.
    /// </summary>
    public int Castling { get; set; } = 15;
    /// <summary>
    /// The square a pawn passed over on the last move, or -1.
    /// </summary>
    public int EnPassant { get; set; } = -1;
    /// <summary>
    /// The moves played so far, as the opening book writes them.
    /// </summary>
    public List<string> MovesPlayed { get; set; } = new List<string>();
    #endregion

    #region Public Methods
    public static int GetColumnFromIndex(int index) {
      return index % 8;
    }

    public static int GetRowFromIndex(int index) {
      return index / 8;
    }

    public void HookUp(ChessGame game) {
      this.game = game;
    }

    /// <summary>
    /// The piece on a square, or null for an empty one.
    /// </summary>
    public ChessPiece GetPiece(int index) {
      byte square = Squares[index];
      if (square == 0) return null;
      return new ChessPiece { PieceColor = (ChessPieceColor) (square & 0xf0),
                  PieceType = (ChessPieceType) (square & 0x0f) };
    } // GetPiece()

    public ChessBoard Clone() {
      ChessBoard copy = (ChessBoard) MemberwiseClone();
      copy.Squares = (byte[]) Squares.Clone();
      copy.CapturedPieces = new List<byte>(CapturedPieces);
      copy.MovesPlayed = new List<string>(MovesPlayed);
      return copy;
    } // Clone()

    public bool IsInCheck(ChessPieceColor color) {
      int king = Array.IndexOf(Squares, (byte) ((int) color | (int) ChessPieceType.King));
      return king >= 0 && IsAttacked(king, Other(color));
    } // IsInCheck()

    /// <summary>
    /// The moves of the side to move that leave its own king out of check.
    /// </summary>
    public List<ChessMove> GetLegalMoves() {
      List<ChessMove> moves = new List<ChessMove>();
      foreach (ChessMove move in GetPseudoMoves()) {
        ChessBoard next = Clone();
        next.MakeMove(move);
        if (!next.IsInCheck(SideToMove)) {
          moves.Add(move);
        }
      }
      return moves;
    } // GetLegalMoves()

    /// <summary>
    /// Plays a move without checking it: captures (en passant too), promotion, the rook of a
    /// castling, the rights and en-passant square that follow, and the side to move.
    /// </summary>
    public void MakeMove(ChessMove move) {
      int from = move.FromIndex, to = move.ToIndex;
      byte piece = Squares[from];
      int type = piece & 0x0f;
      if (type == (int) ChessPieceType.Pawn && to == EnPassant) {
        int passed = from - from % 8 + to % 8;
        CapturedPieces.Add(Squares[passed]);
        Squares[passed] = 0;
      }
      if (Squares[to] != 0) {
        CapturedPieces.Add(Squares[to]);
      }
      Squares[to] = move.PromotionType == ChessPieceType.None ?
        piece : (byte) ((piece & 0xf0) | (int) move.PromotionType);
      Squares[from] = 0;
      if (type == (int) ChessPieceType.King && Math.Abs(to - from) == 2) {
        int rook = to > from ? to + 1 : to - 2;
        Squares[(from + to) / 2] = Squares[rook];
        Squares[rook] = 0;
      }
      EnPassant = type == (int) ChessPieceType.Pawn && Math.Abs(to - from) == 16 ? (from + to) / 2 : -1;
      Castling &= ~(CastlingMask(from) | CastlingMask(to));
      SideToMove = Other(SideToMove);
      MovesPlayed.Add(move.ToString());
    } // MakeMove()

    public static ChessPieceColor Other(ChessPieceColor color) {
      return color == ChessPieceColor.White ? ChessPieceColor.Black : ChessPieceColor.White;
    }
    #endregion

    #region Private Methods
    static int CastlingMask(int index) {
      switch (index) {
      case 63: return 1;
      case 56: return 2;
      case 60: return 3;
      case 7: return 4;
      case 0: return 8;
      case 4: return 12;
      }
      return 0;
    } // CastlingMask()

    /// <summary>
    /// The square at column, row, or -1 off the board.
    /// </summary>
    static int Target(int column, int row) {
      return column < 0 || column > 7 || row < 0 || row > 7 ? -1 : row * 8 + column;
    }

    /// <summary>
    /// Whether the first piece met from index along each step of steps is one of a or b.
    /// </summary>
    bool Meets(int index, int[] steps, bool slide, int a, int b) {
      for (int i = 0; i < steps.Length; i += 2) {
        int column = index % 8, row = index / 8, target;
        do {
          column += steps[i];
          row += steps[i + 1];
          target = Target(column, row);
        } while (slide && target >= 0 && Squares[target] == 0);
        if (target >= 0 && (Squares[target] == a || Squares[target] == b)) return true;
      }
      return false;
    } // Meets()

    bool IsAttacked(int index, ChessPieceColor by) {
      int c = (int) by;
      int pawnRow = index / 8 + (by == ChessPieceColor.White ? 1 : -1);
      foreach (int target in new[] { Target(index % 8 - 1, pawnRow), Target(index % 8 + 1, pawnRow) }) {
        if (target >= 0 && Squares[target] == c + 1) return true;
      }
      return Meets(index, Jumps, false, c + 2, c + 2) ||
        Meets(index, Straight, false, c + 6, c + 6) || Meets(index, Diagonal, false, c + 6, c + 6) ||
        Meets(index, Straight, true, c + 4, c + 5) || Meets(index, Diagonal, true, c + 3, c + 5);
    } // IsAttacked()

    void AddSteps(List<ChessMove> moves, int from, int[] steps, bool slide) {
      for (int i = 0; i < steps.Length; i += 2) {
        int column = from % 8, row = from / 8;
        while (true) {
          column += steps[i];
          row += steps[i + 1];
          int target = Target(column, row);
          if (target < 0 || (Squares[target] & 0xf0) == (int) SideToMove) break;
          moves.Add(new ChessMove { FromIndex = from, ToIndex = target });
          if (!slide || Squares[target] != 0) break;
        }
      }
    } // AddSteps()

    /// <summary>
    /// Adds a pawn's move, as the four promotions when it reaches the last rank.
    /// </summary>
    static void AddPawnMove(List<ChessMove> moves, int from, int to) {
      if (to < 8 || to > 55) {
        for (int type = (int) ChessPieceType.Queen; type >= (int) ChessPieceType.Horse; type--) {
          moves.Add(new ChessMove { FromIndex = from, ToIndex = to, PromotionType = (ChessPieceType) type });
        }
      } else {
        moves.Add(new ChessMove { FromIndex = from, ToIndex = to });
      }
    } // AddPawnMove()

    List<ChessMove> GetPseudoMoves() {
      List<ChessMove> moves = new List<ChessMove>();
      bool white = SideToMove == ChessPieceColor.White;
      ChessPieceColor enemy = Other(SideToMove);
      for (int from = 0; from < 64; from++) {
        if ((Squares[from] & 0xf0) != (int) SideToMove) continue;
        int column = from % 8, row = from / 8;
        switch ((ChessPieceType) (Squares[from] & 0x0f)) {
        case ChessPieceType.Pawn:
          int forward = white ? -1 : 1;
          int one = Target(column, row + forward);
          if (one >= 0 && Squares[one] == 0) {
            AddPawnMove(moves, from, one);
            int two = one + forward * 8;
            if (row == (white ? 6 : 1) && Squares[two] == 0) AddPawnMove(moves, from, two);
          }
          foreach (int target in new[] { Target(column - 1, row + forward), Target(column + 1, row + forward) }) {
            if (target >= 0 && ((Squares[target] & 0xf0) == (int) enemy || target == EnPassant)) {
              AddPawnMove(moves, from, target);
            }
          }
          break;
        case ChessPieceType.Horse:
          AddSteps(moves, from, Jumps, false);
          break;
        case ChessPieceType.Bishop:
          AddSteps(moves, from, Diagonal, true);
          break;
        case ChessPieceType.Rook:
          AddSteps(moves, from, Straight, true);
          break;
        case ChessPieceType.Queen:
          AddSteps(moves, from, Straight, true);
          AddSteps(moves, from, Diagonal, true);
          break;
        case ChessPieceType.King:
          AddSteps(moves, from, Straight, false);
          AddSteps(moves, from, Diagonal, false);
          int rights = Castling >> (white ? 0 : 2);
          if ((rights & 1) != 0 && Squares[from + 1] == 0 && Squares[from + 2] == 0 &&
            !IsAttacked(from, enemy) && !IsAttacked(from + 1, enemy) && !IsAttacked(from + 2, enemy)) {
            moves.Add(new ChessMove { FromIndex = from, ToIndex = from + 2 });
          }
          if ((rights & 2) != 0 && Squares[from - 1] == 0 && Squares[from - 2] == 0 && Squares[from - 3] == 0 &&
            !IsAttacked(from, enemy) && !IsAttacked(from - 1, enemy) && !IsAttacked(from - 2, enemy)) {
            moves.Add(new ChessMove { FromIndex = from, ToIndex = from - 2 });
          }
          break;
        }
      }
      return moves;
    } // GetPseudoMoves()
    #endregion
  } // class ChessBoard
} // namespace ChessLib
