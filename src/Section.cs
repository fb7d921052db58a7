using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ChessLib;

namespace WPChessWell {
    /// <summary>
    /// A rectangle of a scene that draws itself.
    /// </summary>
    abstract class Section {
        protected Rectangle rect;

        #region Constructors
        public Section(Rectangle rect) {
            this.rect = rect;
            Visible = true;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The scene draws only visible sections.
        /// </summary>
        public bool Visible { get; set; }
        public Scene Scene { get; set; }
        #endregion

        #region Public Methods
        public abstract void LoadContent(GraphicsDevice graphicsDevice, ContentManager contentManager);
        public abstract void Draw(SpriteBatch spriteBatch);

        /// <summary>
        /// Tells whether position falls in the section.
        /// </summary>
        /// <param name="position">A screen position.</param>
        /// <param name="sectionPos">The position inside the section.</param>
        public virtual bool HitTest(Vector2 position, out Vector2 sectionPos) {
            sectionPos = new Vector2 { X = position.X - rect.X, Y = position.Y - rect.Y };
            return sectionPos.X >= 0 && sectionPos.Y >= 0 && sectionPos.X < rect.Width && sectionPos.Y < rect.Height;
        } // HitTest()
        #endregion

        #region Protected Methods
        /// <summary>
        /// A 1x1 texture of one colour, to stretch over a rectangle.
        /// </summary>
        protected static Texture2D CreateTexture(GraphicsDevice graphicsDevice, Color color) {
            Texture2D texture = new Texture2D(graphicsDevice, 1, 1);
            texture.SetData<Color>(new Color[] { color });
            return texture;
        } // CreateTexture()

        protected Texture2D GetPieceTexture(ChessPieceColor color, ChessPieceType type) {
            return ChessPieces.GetTexture((Scene.Owner as GamePage).PieceToTextureId(color, type));
        } // GetPieceTexture()
        #endregion
    } // class Section
} // namespace WPChessWell
