using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ChessLib;

namespace WPChessWell {
    /// <summary>
    /// The pieces a pawn may become, in the player's colour, 50 pixels each.
    /// </summary>
    class PromotionDialog : Section {
        static readonly ChessPieceType[] pieceTypes = {
            ChessPieceType.Queen, ChessPieceType.Rook, ChessPieceType.Bishop, ChessPieceType.Horse };
        Texture2D background;

        #region Constructors
        public PromotionDialog(Rectangle rect) : base(rect) {
        }
        #endregion

        #region Public Methods
        public override void LoadContent(GraphicsDevice graphicsDevice, ContentManager contentManager) {
            background = CreateTexture(graphicsDevice, new Color(232, 155, 66));
        }

        public override void Draw(SpriteBatch spriteBatch) {
            spriteBatch.Draw(background, rect, Color.White);
            for (int i = 0; i < pieceTypes.Length; i++) {
                spriteBatch.Draw(GetPieceTexture(App.MyColor, pieceTypes[i]),
                                 new Rectangle(rect.X + i * 50, rect.Y, 50, 50), Color.White);
            }
        } // Draw()

        /// <summary>
        /// Makes the move kept in PlayScene.MovingPiece with the piece pressed.
        /// </summary>
        /// <param name="position">The position pressed inside the dialog.</param>
        public void Click(Vector2 position) {
            PlayScene scene = (PlayScene) Scene;
            MovingPiece piece = scene.MovingPiece;
            App.ChessGame.MakeMove(new ChessMove {
                FromIndex = piece.FromY * 8 + piece.FromX,
                ToIndex = piece.ToY * 8 + piece.ToX,
                PromotionType = pieceTypes[(int) position.X / 50] });
            if (App.ChessGame.GameState != ChessGameState.Ongoing) {
                scene.MoveState = MoveState.GameOver;
            }
        } // Click()
        #endregion
    } // class PromotionDialog
} // namespace WPChessWell
