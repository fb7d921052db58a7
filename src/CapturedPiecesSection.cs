/*
 * Draws the captured pieces of one color as rows of icons over a solid orange strip. LoadContent
 * makes the one-pixel texture that Draw stretches over the section, so LoadContent has to run
 * before Draw. Draw walks the game's shared captured-piece list and keeps only entries of
 * PieceColor. It gets each icon through the owning GamePage's texture-id mapping and lays the
 * icons left to right, wrapping to a new row at the right edge. With BottomToTop set, the first
 * row is one piece-height down and later rows move upward.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ChessLib;

namespace WPChessWell {
    /// <summary>
    /// Displays captured pieces from the chess game.
    /// </summary>
    class CapturedPiecesSection : Section {
        Texture2D background;

        int pieceWidth;
        int pieceHeight;

        #region Constructors
        public CapturedPiecesSection(Rectangle rect, ChessPieceColor color,
                            int pieceWidth, int pieceHeight) : base(rect) {
            PieceColor = color;
            this.pieceWidth = pieceWidth;
            this.pieceHeight = pieceHeight;
        }
        #endregion

        #region Public Properties
        public ChessPieceColor PieceColor { get; set; }
        public bool BottomToTop { get; set; }
        #endregion

        #region Public Methods
        /// <summary>
        /// Loads content used by the section from the specified ContentManager.
        /// </summary>
        /// <param name="contentManager">
        /// The app's ContentManager object.
        /// </param>
        public override void LoadContent(GraphicsDevice graphicsDevice,
                                         ContentManager contentManager) {
            // One pixel is enough because Draw stretches this texture over the whole section
            // rectangle to give a solid fill.
            background = new Texture2D(graphicsDevice, 1, 1);
            background.SetData<Color>(new Color[] {  // board walls
                new Color(232, 155, 66) });
        }

        /// <summary>
        /// Draws the board and pieces.
        /// </summary>
        /// <param name="spriteBatch">The app's SpriteBatch object.</param>
        public override void Draw(SpriteBatch spriteBatch) {
            spriteBatch.Draw(background, rect, Color.White);

            int x = 0;
            int y = BottomToTop ? 1 : 0;

            foreach (byte piece in App.ChessGame.Board.CapturedPieces) {
                // Each entry keeps the color in its high four bits and the piece type in its low
                // four. Entries of the other color are skipped, so sections of opposite colors can
                // share one list.
                if ((piece & 0xf0) != (int) PieceColor) continue;
                int textureId = (Scene.Owner as GamePage).PieceToTextureId(
                    PieceColor, (ChessPieceType) (piece & 0x0f));
                Texture2D pieceTexture = ChessPieces.GetTexture(textureId);
                // The wrap check runs before each icon is drawn. The icon's right end is the
                // 10-pixel margin plus (x+1) widths. For example, with a width of 200 and a
                // pieceWidth of 40, x = 3 ends at 170 and fits, while x = 4 would end at 210 and
                // starts a new row.
                if (10 + ((x + 1) * pieceWidth) > rect.Width) {
                    x = 0;
                    if (BottomToTop) {
                        y--;
                    }
                    else {
                        y++;
                    }
                }
                spriteBatch.Draw(pieceTexture,
                                 new Rectangle(rect.X + 10 + (x * pieceWidth),
                                               rect.Y + (y * pieceHeight),
                                               pieceWidth, pieceHeight),
                                 Color.White);
                x++;
            }
        } // Draw()
        #endregion
    } // class CapturedPiecesSection
} // namespace WPChessWell
