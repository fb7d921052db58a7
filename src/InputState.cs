using System.Collections.Generic;
using Microsoft.Xna.Framework.Input.Touch;

namespace WPChessWell {
    /// <summary>
    /// The touch input of one frame.
    /// </summary>
    class InputState {
        /// <summary>
        /// The gestures of this frame, in the order they came.
        /// </summary>
        public List<GestureSample> Gestures { get; private set; }

        public InputState() {
            Gestures = new List<GestureSample>();
        }

        /// <summary>
        /// Gathers the frame's gestures from the touch panel.
        /// </summary>
        public void Update() {
            Gestures.Clear();
            while (TouchPanel.IsGestureAvailable) {
                Gestures.Add(TouchPanel.ReadGesture());
            }
        } // Update()
    } // class InputState
} // namespace WPChessWell
