using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace ChessLib {
  /// <summary>
  /// The computer player: a book move while the moves played begin an opening line, else a
  /// negamax search with alpha-beta, Depth plies deep. It thinks on a thread of its own.
  /// </summary>
  public class ChessComputer {
    public delegate void DoneThinkingHandler(object sender, DoneThinkingEventArgs e);

    /// <summary>
    /// Raised from the computer's thread once its move is played on the game.
    /// </summary>
    public event DoneThinkingHandler DoneThinking;

    const int Mate = 100000;
    static readonly int[] Values = { 0, 100, 320, 330, 500, 900, 0 };
    static readonly Random random = new Random();

    ChessGame game;
    volatile bool thinking;

    #region Public Properties
    public int Depth { get; set; }
    public ChessPieceColor PieceColor { get; set; }
    /// <summary>
    /// The opening lines, each the moves of a line separated by spaces.
    /// </summary>
    public List<string> Openings { get; set; } = new List<string>();
    public bool IsThinking { get { return thinking; } }
    #endregion

    #region Public Methods
    public void HookUp(ChessGame game) {
      this.game = game;
    }

    public void StartThinking() {
      thinking = true;
      Thread thread = new Thread(Think);
      thread.IsBackground = true;
      thread.Start();
    } // StartThinking()

    /// <summary>
    /// The move the computer would play on the board.
    /// </summary>
    public ChessMove FindMove(ChessBoard board) {
      List<ChessMove> moves = board.GetLegalMoves();
      int played = board.MovesPlayed.Count;
      List<string[]> lines = Openings.Select(o => o.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        .Where(l => l.Length > played && l.Take(played).SequenceEqual(board.MovesPlayed)).ToList();
      if (lines.Count > 0) {
        string next = lines[random.Next(lines.Count)][played];
        ChessMove book = moves.Find(m => m.ToString() == next);
        if (book != null) return book;
      }
      ChessMove best = null;
      int alpha = -Mate * 2;
      foreach (ChessMove move in Order(board, moves)) {
        int score = -Search(Play(board, move), Depth - 1, -Mate * 2, -alpha);
        if (best == null || score > alpha) {
          best = move;
          alpha = score;
        }
      }
      return best;
    } // FindMove()
    #endregion

    #region Private Methods
    void Think() {
      ChessMove move = FindMove(game.Board);
      game.Board = Play(game.Board, move);
      game.UpdateState();
      thinking = false;
      if (DoneThinking != null) {
        DoneThinking(this, new DoneThinkingEventArgs { Move = move });
      }
    } // Think()

    static ChessBoard Play(ChessBoard board, ChessMove move) {
      ChessBoard next = board.Clone();
      next.MakeMove(move);
      return next;
    }

    /// <summary>
    /// Captures first, so alpha-beta cuts more.
    /// </summary>
    static IEnumerable<ChessMove> Order(ChessBoard board, List<ChessMove> moves) {
      return moves.OrderByDescending(m => board.Squares[m.ToIndex] & 0x0f);
    }

    /// <summary>
    /// Negamax with alpha-beta, scored for the side to move. A mate sooner scores higher.
    /// </summary>
    int Search(ChessBoard board, int depth, int alpha, int beta) {
      if (depth <= 0) return Evaluate(board);
      List<ChessMove> moves = board.GetLegalMoves();
      if (moves.Count == 0) {
        return board.IsInCheck(board.SideToMove) ? -Mate - depth : 0;
      }
      foreach (ChessMove move in Order(board, moves)) {
        int score = -Search(Play(board, move), depth - 1, -beta, -alpha);
        if (score > alpha) alpha = score;
        if (alpha >= beta) break;
      }
      return alpha;
    } // Search()

    /// <summary>
    /// Material, and a small bonus for pieces near the centre, for the side to move.
    /// </summary>
    static int Evaluate(ChessBoard board) {
      int score = 0;
      for (int i = 0; i < 64; i++) {
        int square = board.Squares[i];
        if (square == 0) continue;
        int type = square & 0x0f;
        int value = Values[type];
        if (type != (int) ChessPieceType.King) {
          value += 7 - Math.Abs(2 * (i % 8) - 7) - Math.Abs(2 * (i / 8) - 7);
        }
        score += (square & 0xf0) == (int) board.SideToMove ? value : -value;
      }
      return score;
    } // Evaluate()
    #endregion
  } // class ChessComputer
} // namespace ChessLib
