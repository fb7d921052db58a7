/*
 * Runs the game screen. It stacks the header, two captured-piece rows and the 480-pixel board in a
 * fixed vertical layout, then turns each frame's gestures and mouse position into board actions.
 * One MoveState value, guarded by a lock, decides how input is read. Board and dialog calls may
 * change that state, so Update checks it again right after them. The computer's reply comes in
 * through ChessComputerDoneThinking, which starts a frame-counted animation that Update counts
 * down.
 */
using System;
using System.Windows;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using ChessLib;

namespace WPChessWell
{
  /// <summary>
  /// Update switches on these values to decide what each gesture means.
  /// </summary>
  public enum MoveState {
    None,
    DraggingPiece,
    SelectedPiece,
    PromotingPawn,
    AnimatingMove,
    GameOver,
    EditMode,
    EditModeDraggingPiece
  }
  /// <summary>
  /// Describes a piece travelling from one board square to another by its start and end
  /// coordinates.
  /// </summary>
  public class MovingPiece
  {
    public ChessPiece Piece { get; set; }
    public int FromX { get; set; }
    public int FromY { get; set; }
    public int ToX { get; set; }
    public int ToY { get; set; }
  }

  class PlayScene : Scene
  {
    private MoveState moveState;
    /// <summary>
    /// Every read and write of moveState goes through this one lock, so a write from
    /// ChessComputerDoneThinking never interleaves with a read in Update.
    /// </summary>
    private Object moveStateLock = new Object();
    public MoveState MoveState { 
      get {
        MoveState ret;
        lock (moveStateLock) {
          ret = moveState;
        }
        return ret;
      }
      set {
        lock (moveStateLock) {
          moveState = value;
        }
      }
    }

    TopSection topSection;
    CapturedPiecesSection topCapturedPiecesSection;
    CapturedPiecesSection bottomCapturedPiecesSection;
    BoardSection boardSection;
    PromotionDialog promotionDialog;

    Microsoft.Xna.Framework.Input.MouseState lastMouseState;

    public MovingPiece MovingPiece { get; set; }

    public int AnimationMax { get; set; }
    public int AnimationCount { get; set; }
    public ChessMove AnimationMove { get; set; }

    public PlayScene(PhoneApplicationPage owner)
      : base(owner) 
    {
    }

    public override void Initialize() {
      // Sections tile the 480-wide screen top to bottom: header 0 to 80, captured pieces 80 to
      // 160, board 160 to 640, captured pieces 640 to 700. The promotion dialog is added last and
      // starts hidden, over the header area.
      AddSection(topSection = new TopSection(new Rectangle(0, 0, 480, 80)));
      AddSection(topCapturedPiecesSection = new CapturedPiecesSection(new Rectangle(0, 80, 480, 80), ChessPieceColor.White, 30, 30));
      AddSection(boardSection = new BoardSection(new Rectangle(0, 160, 480, 480)));
      CapturedPiecesSection section = new CapturedPiecesSection(new Rectangle(0, 640, 480, 60), ChessPieceColor.Black, 30, 30);
      section.BottomToTop = true;
      AddSection(bottomCapturedPiecesSection = section);
      promotionDialog = new PromotionDialog(new Rectangle(220, 0, 200, 50));
      promotionDialog.Visible = false;
      AddSection(promotionDialog);
    }

    /// <summary>
    /// Limits gestures to the three kinds Update handles and puts the White row on top when the
    /// player is White, swapping the rows otherwise. It also clears any unfinished drag or
    /// selection.
    /// </summary>
    public override void Activate() {
      TouchPanel.EnabledGestures = GestureType.Tap | GestureType.FreeDrag | GestureType.DragComplete;
      if (App.MyColor == ChessPieceColor.White) {
        topCapturedPiecesSection.PieceColor = ChessPieceColor.White;
        bottomCapturedPiecesSection.PieceColor = ChessPieceColor.Black;
      } else {
        topCapturedPiecesSection.PieceColor = ChessPieceColor.Black;
        bottomCapturedPiecesSection.PieceColor = ChessPieceColor.White;
      }
      MoveState = MoveState.None;
      MovingPiece = null;
    }

    public void ChessComputerDoneThinking(object sender, DoneThinkingEventArgs e) {
      AnimationMove = e.Move;
      // The animation lasts 5 frames per square of column plus row distance, so a move from column
      // 4, row 1 to column 4, row 3 gives 5 * (0 + 2) = 10.
      AnimationMax = 5 * ( 
        Math.Abs(ChessBoard.GetColumnFromIndex(e.Move.FromIndex) - ChessBoard.GetColumnFromIndex(e.Move.ToIndex)) +
        Math.Abs(ChessBoard.GetRowFromIndex(e.Move.FromIndex) - ChessBoard.GetRowFromIndex(e.Move.ToIndex))
        );
      AnimationCount = 0;
      MoveState = MoveState.AnimatingMove;
    }

    public override void Update(GameTimerEventArgs e, InputState input) {
      MouseState mouseState = Mouse.GetState();
      Vector2 mousePos = new Vector2();
      mousePos.X = mouseState.X;
      mousePos.Y = mouseState.Y;

      // Once the game ends, input is ignored, but a running animation may still finish so the last
      // move is shown.
      if (App.ChessGame.GameState == ChessGameState.Ongoing || MoveState == MoveState.AnimatingMove) {
        GestureSample sample = new GestureSample();

        switch (MoveState) {
          case MoveState.None:
            if (input.Gestures.Count > 0) {
              switch (input.Gestures[0].GestureType) {
                case GestureType.FreeDrag:
                  Vector2 drag;
                  // The drag starts from the gesture's own position, and StartDragPiece may switch
                  // MoveState, which is tested again below.
                  if (boardSection.HitTest(input.Gestures[0].Position, out drag)) {
                    boardSection.StartDragPiece(drag);
                    // When the drag start and its DragComplete arrive in the same batch, the drop
                    // happens at once at the mouse position.
                    if ((MoveState == MoveState.DraggingPiece || MoveState == MoveState.EditModeDraggingPiece) &&
                        ContainsGestureType(input.Gestures, GestureType.DragComplete, ref sample)) {
                      if (boardSection.HitTest(mousePos, out drag)) {
                        boardSection.EndDragPiece(drag);
                      }
                      if (MoveState == MoveState.PromotingPawn) {
                        promotionDialog.Visible = true;
                      } else if (MoveState != MoveState.GameOver) {
                        MoveState = MoveState.None;
                      }
                    }
                  }
                  break;
                case GestureType.Tap:
                  Vector2 intPos;
                  // Taps hit-test the mouse position, not the gesture position.
                  if (boardSection.HitTest(mousePos, out intPos)) {
                    boardSection.SelectPiece(intPos);
                  }
                  break;
              }
            }
            break;
          case MoveState.DraggingPiece:
          case MoveState.EditModeDraggingPiece:
            if (input.Gestures.Count > 0) {
              if (ContainsGestureType(input.Gestures, GestureType.DragComplete, ref sample)) {
                Vector2 boardPos;
                if (boardSection.HitTest(mousePos, out boardPos)) {
                  boardSection.EndDragPiece(boardPos);
                }
                // A drop onto a promotion square leaves PromotingPawn, so the dialog is shown and
                // the state is kept; any other result except GameOver goes back to None.
                if (MoveState == MoveState.PromotingPawn) {
                  promotionDialog.Visible = true;
                } else if (MoveState != MoveState.GameOver) {
                  MoveState = MoveState.None;
                }
              }
            }
            break;
          case MoveState.AnimatingMove:
            // The post-increment compares before counting, so the animation ends on update
            // AnimationMax + 1. With AnimationMax 10 that is the eleventh frame, and a
            // zero-distance move ends on the first.
            if (AnimationCount++ == AnimationMax) {
              AnimationCount = 0;
              AnimationMax = 0;
              AnimationMove = null;
              MoveState = MoveState.None;
              // GameOver then keeps the gate above closed to all further input.
              if (App.ChessGame.GameState != ChessGameState.Ongoing) {
                MoveState = MoveState.GameOver;
              }
            }
            break;
          case MoveState.SelectedPiece:
            if (input.Gestures.Count > 0) {
              if (input.Gestures[0].GestureType == GestureType.Tap) {
                Vector2 intPos;
                if (boardSection.HitTest(mousePos, out intPos)) {
                  boardSection.MoveSelectedPiece(intPos);
                }
                // MoveSelectedPiece sets the next state, and only promotion needs the dialog shown
                // here.
                if (MoveState == MoveState.PromotingPawn)
                  promotionDialog.Visible = true;
              }
            }
            break;
          case MoveState.PromotingPawn:
            // Any press closes the dialog. The state is set to None before Click so Click can
            // still change it, and a press outside the dialog hides it without calling Click.
            if (mouseState.LeftButton == ButtonState.Pressed) {
              MoveState = MoveState.None;
              Vector2 intPos;
              if (promotionDialog.HitTest(mousePos, out intPos))
                promotionDialog.Click(intPos);
              promotionDialog.Visible = false;
            }
            break;
        }
      }
      // This is stored every frame, even when input is ignored.
      lastMouseState = mouseState;
    }
  }
}
