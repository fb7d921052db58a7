/*
 * Paints the top bar of the game screen each frame: a flat brown fill over the section's
 * rectangle, then one or two king sprites chosen from the state of App.ChessGame. LoadContent has
 * to run before Draw, because Draw draws the background texture that LoadContent creates.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ChessLib;

namespace WPChessWell {
    /// <summary>
    /// The top bar: the king of the side to move; once the game is over, the winner's king, or
    /// both kings for a draw.
    /// </summary>
    class TopSection : Section {
        Texture2D background;

        #region Constructors
        public TopSection(Rectangle rect) : base(rect) {
        }
        #endregion

        #region Public Methods
        public override void LoadContent(GraphicsDevice graphicsDevice, ContentManager contentManager) {
            // The background is built once, as a single-colour texture, rather than on every
            // frame.
            background = CreateTexture(graphicsDevice, new Color(96, 64, 32));
        }

        public override void Draw(SpriteBatch spriteBatch) {
            // The fill is drawn first so that the kings drawn after it land on top of it.
            spriteBatch.Draw(background, rect, Color.White);
            switch (App.ChessGame.GameState) {
            case ChessGameState.Ongoing:
                // While the game is ongoing, the king shows whose turn it is rather than a result.
                DrawKing(spriteBatch, App.ChessGame.Board.SideToMove, 210);
                break;
            case ChessGameState.WhiteWins:
                DrawKing(spriteBatch, ChessPieceColor.White, 210);
                break;
            case ChessGameState.BlackWins:
                DrawKing(spriteBatch, ChessPieceColor.Black, 210);
                break;
            case ChessGameState.Draw:
                // For a draw the kings sit 60 pixels apart, at 150 to 210 and 270 to 330, centred
                // on 240 just as the single king at 210 to 270 is.
                DrawKing(spriteBatch, ChessPieceColor.White, 150);
                DrawKing(spriteBatch, ChessPieceColor.Black, 270);
                break;
            }
        } // Draw()
        #endregion

        #region Private Methods
        /// <summary>
        /// x is an offset from the section's left edge, and each king is a 60 by 60 square placed
        /// 10 pixels below the section's top.
        /// </summary>
        void DrawKing(SpriteBatch spriteBatch, ChessPieceColor color, int x) {
            spriteBatch.Draw(GetPieceTexture(color, ChessPieceType.King),
                             new Rectangle(rect.X + x, rect.Y + 10, 60, 60), Color.White);
        } // DrawKing()
        #endregion
    } // class TopSection
} // namespace WPChessWell
