using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Phone.Controls;

namespace WPChessWell {
    /// <summary>
    /// An area of screen space.
    /// </summary>
    abstract class Scene {
        /// <summary>
        /// Sections draw in the order they were added, so later sections paint over earlier ones.
        /// </summary>
        private List<Section> sections = new List<Section>();

        /// <summary>
        /// The owning page.
        /// </summary>
        public PhoneApplicationPage Owner { get; set; }

        #region Constructors
        /// <summary>
        /// Constructs a scene.
        /// </summary>
        /// <param name="owner">The owning page.</param>
        public Scene(PhoneApplicationPage owner) {
            this.Owner = owner;
        }
        #endregion

        #region Public Methods
        abstract public void Initialize();
        abstract public void Update(GameTimerEventArgs e, InputState input);
        /// <summary>
        /// Does nothing by default. GamePage calls it after each new game is created.
        /// </summary>
        virtual public void Activate() { }

        /// <summary>
        /// Draws the scene and all sections in it.
        /// </summary>
        /// <param name="e">The arguments sent by the GameTimer.</param>
        /// <param name="spriteBatch">The app's SpriteBatch object.</param>
        virtual public void Draw(GameTimerEventArgs e,
                                 SpriteBatch spriteBatch) {
            foreach (Section section in sections) {
                if (section.Visible) {
                    section.Draw(spriteBatch);
                }
            }
        } // Draw()

        /// <summary>
        /// Loads content used by the scene from the specified ContentManager.
        /// </summary>
        /// <param name="contentManager">The app's ContentManager object.</param>
        public void LoadContent(GraphicsDevice graphicsDevice,
                                ContentManager contentManager) {
            // Only sections added before this call get content. GamePage runs Initialize in its
            // constructor, before LoadContent in OnNavigatedTo.
            foreach (Section section in sections) {
                section.LoadContent(graphicsDevice, contentManager);
            }
        } // LoadContent()
        #endregion

        #region Protected Methods
        /// <summary>
        /// Adds a section to the scene.
        /// </summary>
        /// <param name="section">The section to add.</param>
        protected void AddSection(Section section) {
            // Sections reach the owning page through Scene.Owner, so this must be set before the
            // section draws.
            section.Scene = this;
            sections.Add(section);
        } // AddSection()

        /// <summary>
        /// Checks for gesture type in gesture list.
        /// </summary>
        /// <param name="gestures">List of gestures sampled at this location.</param>
        /// <param name="gestureType">GestureType to look for.</param>
        /// <param name="gestureRes">If gesture found return the gesture.</param>
        protected bool ContainsGestureType(List<GestureSample> gestures,
                                           GestureType gestureType,
                                           ref GestureSample gestureRes) {
            // Returns the first matching gesture. gestureRes is left unchanged when nothing
            // matches.
            bool found = false;
            foreach (GestureSample gesture in gestures) {
                if (gesture.GestureType == gestureType) {
                    found = true;
                    gestureRes = gesture;
                    break;
                }
            }
            return found;
        } // ContainsGestureType()
        #endregion
    } // class Scene
} // namespace WPChessWell
