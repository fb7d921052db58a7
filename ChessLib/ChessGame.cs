using System;
using System.Collections.Generic;
using System.Xml;

namespace ChessLib {
  /// <summary>
  /// A game between the player and the computer. XmlSerializer keeps it; the HookUp methods
  /// then link the parts to it again.
  /// </summary>
  public class ChessGame {
    static readonly Random random = new Random();

    #region Constructors
    public ChessGame() {
    }

    /// <summary>
    /// Starts a game in the start position. The player takes desiredColor, or a colour at random
    /// for None, handed back through myColor; the computer opens when it has White.
    /// </summary>
    public ChessGame(int depth, XmlReader openings, ChessPieceColor desiredColor, ref ChessPieceColor myColor) {
      if (desiredColor == ChessPieceColor.None) {
        desiredColor = random.Next(2) == 0 ? ChessPieceColor.White : ChessPieceColor.Black;
      }
      myColor = desiredColor;
      Board = new ChessBoard();
      ChessComputer = new ChessComputer { Depth = depth, PieceColor = ChessBoard.Other(desiredColor) };
      while (openings.ReadToFollowing("opening")) {
        ChessComputer.Openings.Add(openings.ReadElementContentAsString());
      }
      Board.HookUp(this);
      ChessComputer.HookUp(this);
      HookUp();
    }
    #endregion

    #region Public Properties
    public ChessBoard Board { get; set; }
    /// <summary>
    /// The board before the player's last move, or null.
    /// </summary>
    public ChessBoard UndoBoard { get; set; }
    public ChessComputer ChessComputer { get; set; }
    public ChessGameState GameState { get; set; }
    #endregion

    #region Public Methods
    /// <summary>
    /// Plays the player's move if it is legal, the player's turn and the computer is not
    /// thinking; the computer then replies while the game goes on.
    /// </summary>
    public bool MakeMove(ChessMove move) {
      if (GameState != ChessGameState.Ongoing || ChessComputer.IsThinking ||
        Board.SideToMove == ChessComputer.PieceColor) return false;
      ChessMove legal = Board.GetLegalMoves().Find(m => m.FromIndex == move.FromIndex &&
        m.ToIndex == move.ToIndex && m.PromotionType == move.PromotionType);
      if (legal == null) return false;
      ChessBoard next = Board.Clone();
      next.MakeMove(legal);
      UndoBoard = Board;
      Board = next;
      UpdateState();
      HookUp();
      return true;
    } // MakeMove()

    /// <summary>
    /// Takes back the player's last move and the computer's reply.
    /// </summary>
    public bool Undo() {
      if (UndoBoard == null || ChessComputer.IsThinking) return false;
      Board = UndoBoard;
      UndoBoard = null;
      GameState = ChessGameState.Ongoing;
      return true;
    } // Undo()

    /// <summary>
    /// Sets going what the game needs: the computer thinks when it is its move.
    /// </summary>
    public void HookUp() {
      if (GameState == ChessGameState.Ongoing && Board.SideToMove == ChessComputer.PieceColor &&
        !ChessComputer.IsThinking) {
        ChessComputer.StartThinking();
      }
    } // HookUp()

    /// <summary>
    /// Mate gives the other side the game, stalemate a draw.
    /// </summary>
    public void UpdateState() {
      if (Board.GetLegalMoves().Count > 0) {
        GameState = ChessGameState.Ongoing;
      } else if (!Board.IsInCheck(Board.SideToMove)) {
        GameState = ChessGameState.Draw;
      } else {
        GameState = Board.SideToMove == ChessPieceColor.White ? ChessGameState.BlackWins : ChessGameState.WhiteWins;
      }
    } // UpdateState()
    #endregion
  } // class ChessGame
} // namespace ChessLib
