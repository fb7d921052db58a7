using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ChessLib;

namespace WPChessWell {
    /// <summary>
    /// The board, 60-pixel squares with the player's colour at the bottom: takes the player's
    /// moves by taps and drags, and draws the computer's move moving.
    /// </summary>
    class BoardSection : Section {
        const int SquareSize = 60;

        Texture2D lightSquare;
        Texture2D darkSquare;
        Texture2D selectedSquare;

        #region Constructors
        public BoardSection(Rectangle rect) : base(rect) {
        }
        #endregion

        #region Public Methods
        public override void LoadContent(GraphicsDevice graphicsDevice, ContentManager contentManager) {
            lightSquare = CreateTexture(graphicsDevice, new Color(240, 217, 181));
            darkSquare = CreateTexture(graphicsDevice, new Color(181, 136, 99));
            selectedSquare = CreateTexture(graphicsDevice, new Color(246, 246, 105));
        }

        /// <summary>
        /// Tells whether position falls on the board.
        /// </summary>
        /// <param name="square">The column and row of the square on the screen.</param>
        public override bool HitTest(Vector2 position, out Vector2 square) {
            bool hit = base.HitTest(position, out square);
            square.X = (int) (square.X / SquareSize);
            square.Y = (int) (square.Y / SquareSize);
            return hit;
        } // HitTest()

        public void SelectPiece(Vector2 square) {
            if (PickUpPiece(square)) {
                PlayScene.MoveState = MoveState.SelectedPiece;
            }
        }

        /// <summary>
        /// Moves the selected piece to square, or selects the player's piece standing there.
        /// </summary>
        public void MoveSelectedPiece(Vector2 square) {
            if (!PickUpPiece(square)) {
                MovePiece(square);
            }
        }

        public void StartDragPiece(Vector2 square) {
            if (PickUpPiece(square)) {
                PlayScene.MoveState = MoveState.DraggingPiece;
            }
        }

        public void EndDragPiece(Vector2 square) {
            MovePiece(square);
        }

        public override void Draw(SpriteBatch spriteBatch) {
            PlayScene scene = PlayScene;
            MoveState moveState = scene.MoveState;
            ChessBoard board = App.ChessGame.Board;
            int hidden = -1;
            for (int i = 0; i < 64; i++) {
                spriteBatch.Draw((i / 8 + i % 8) % 2 == 0 ? lightSquare : darkSquare, GetSquareRectangle(i), Color.White);
            }
            if (moveState == MoveState.SelectedPiece || moveState == MoveState.DraggingPiece) {
                int selected = scene.MovingPiece.FromY * 8 + scene.MovingPiece.FromX;
                spriteBatch.Draw(selectedSquare, GetSquareRectangle(selected), Color.White);
                if (moveState == MoveState.DraggingPiece) hidden = selected;
            }
            if (moveState == MoveState.AnimatingMove) {
                hidden = scene.AnimationMove.ToIndex;
            }
            for (int i = 0; i < 64; i++) {
                ChessPiece piece = board.GetPiece(i);
                if (piece != null && i != hidden) {
                    spriteBatch.Draw(GetPieceTexture(piece.PieceColor, piece.PieceType), GetSquareRectangle(i), Color.White);
                }
            }
            if (moveState == MoveState.DraggingPiece) {
                // The dragged piece follows the finger.
                MouseState mouse = Mouse.GetState();
                ChessPiece piece = scene.MovingPiece.Piece;
                spriteBatch.Draw(GetPieceTexture(piece.PieceColor, piece.PieceType),
                                 new Rectangle(mouse.X - SquareSize / 2, mouse.Y - SquareSize / 2, SquareSize, SquareSize),
                                 Color.White);
            } else if (moveState == MoveState.AnimatingMove && board.GetPiece(hidden) != null) {
                // The computer's piece moves from its square to the target over AnimationMax frames.
                Rectangle from = GetSquareRectangle(scene.AnimationMove.FromIndex);
                Rectangle to = GetSquareRectangle(hidden);
                ChessPiece piece = board.GetPiece(hidden);
                from.X += (to.X - from.X) * scene.AnimationCount / scene.AnimationMax;
                from.Y += (to.Y - from.Y) * scene.AnimationCount / scene.AnimationMax;
                spriteBatch.Draw(GetPieceTexture(piece.PieceColor, piece.PieceType), from, Color.White);
            }
        } // Draw()
        #endregion

        #region Private Methods
        PlayScene PlayScene { get { return (PlayScene) Scene; } }

        /// <summary>
        /// The board index of a square on the screen, the player's colour at the bottom.
        /// </summary>
        static int GetIndex(Vector2 square) {
            int index = (int) square.Y * 8 + (int) square.X;
            return App.MyColor == ChessPieceColor.Black ? 63 - index : index;
        }

        Rectangle GetSquareRectangle(int index) {
            if (App.MyColor == ChessPieceColor.Black) index = 63 - index;
            return new Rectangle(rect.X + index % 8 * SquareSize, rect.Y + index / 8 * SquareSize, SquareSize, SquareSize);
        }

        /// <summary>
        /// Keeps the player's piece on square in PlayScene.MovingPiece, when it is the player's turn.
        /// </summary>
        bool PickUpPiece(Vector2 square) {
            int index = GetIndex(square);
            ChessPiece piece = App.ChessGame.Board.GetPiece(index);
            if (piece == null || piece.PieceColor != App.MyColor || App.ChessGame.Board.SideToMove != App.MyColor ||
                App.ChessGame.ChessComputer.IsThinking) {
                return false;
            }
            PlayScene.MovingPiece = new MovingPiece { Piece = piece, FromX = index % 8, FromY = index / 8 };
            return true;
        } // PickUpPiece()

        /// <summary>
        /// Moves the piece kept in PlayScene.MovingPiece to square if that is legal. A pawn reaching
        /// the last rank waits for the promotion dialog; a move that ends the game ends play.
        /// </summary>
        void MovePiece(Vector2 square) {
            MovingPiece piece = PlayScene.MovingPiece;
            int to = GetIndex(square);
            piece.ToX = to % 8;
            piece.ToY = to / 8;
            List<ChessMove> moves = App.ChessGame.Board.GetLegalMoves().FindAll(
                m => m.FromIndex == piece.FromY * 8 + piece.FromX && m.ToIndex == to);
            if (moves.Count > 1) {
                PlayScene.MoveState = MoveState.PromotingPawn;
                return;
            }
            PlayScene.MoveState = MoveState.None;
            if (moves.Count == 1) {
                App.ChessGame.MakeMove(moves[0]);
            }
            if (App.ChessGame.GameState != ChessGameState.Ongoing) {
                PlayScene.MoveState = MoveState.GameOver;
            }
        } // MovePiece()
        #endregion
    } // class BoardSection
} // namespace WPChessWell
