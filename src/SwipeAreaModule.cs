/*
 * Makes a tutorial help-board area swipeable with mouse or touch. Whichever source begins first
 * owns the start and current positions until it ends. Each update drags the help board two levels
 * up the hierarchy by the UI-world offset from the start point, and the end decides between paging
 * left, paging right or snapping back. The module sets a high handler priority and keeps handling
 * input while paused.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

    /// <summary>
    /// This modul is used to make an area in the tutorial swipeable.
    /// </summary>
    public class SwipeAreaModule : IInputModule
    {
        private ModularInputHandler mInputHandler;
        /// <summary>
        /// Real time at the start of the press; realtimeSinceStartup keeps advancing while the game
        /// is paused.
        /// </summary>
        private float time = 0f;
        private Vector3 startPosition = Vector3.zero;
        private Vector3 currentPosition = Vector3.zero;
        /// <summary>
        /// These flags name the source that owns the positions; each one stops the other source
        /// from overwriting them until its own end clears it.
        /// </summary>
        private bool touchUpdate = false;
        private bool mouseUpdate = false;

        protected override void Start()
        {
            base.Start();
            mInputHandler = GetComponent<ModularInputHandler>();
            mInputHandler.SetPriority(12000);
        }

        public override bool WantsToClaim()
        {
            return true;
        }

        public override bool ContinueOnPause()
        {
            return true;
        }

        public override float GetInputValue(Vector3 screenPosition)
        {
            return 1f;
        }

        ////////////////////////////
        // Mouse
        ////////////////////////////

        public override bool MouseBegin(int mouseBtn)
        {
            // Timing restarts on every begin, even from the source that does not own the
            // positions.
            InputBegin();
            if (!touchUpdate)
            {
                startPosition = Input.mousePosition;
                currentPosition = startPosition;
                mouseUpdate = true;
            }
            return base.MouseBegin(mouseBtn);
        }

        public override bool MouseUpdate(int btnId, Vector3 movement)
        {
            InputUpdate(movement);
            if (!touchUpdate)
            {
                currentPosition = Input.mousePosition;
            }
            return base.MouseUpdate(btnId, movement);
        }

        public override bool MouseEnded(int mouseBtn, bool justCleanUp)
        {
            InputEnd();
            // Cleared after InputEnd so that a later touch can take ownership.
            mouseUpdate = false;
            return base.MouseEnded(mouseBtn, justCleanUp);
        }

        ////////////////////////////
        // Touch
        ////////////////////////////

        public override bool TouchBegin(int fingerId)
        {
            InputBegin();
            Touch touch;
            if (!mouseUpdate && Helper.GetTouchByFingerId(fingerId, out touch))
            {
                startPosition = touch.position;
                currentPosition = startPosition;
                touchUpdate = true;
            }

            return base.TouchBegin(fingerId);
        }

        public override bool TouchUpdate(int fingerId, Vector3 movement, Touch touch)
        {
            InputUpdate(movement);
            if (!mouseUpdate)
            {
                currentPosition = touch.position;
            }

            return base.TouchUpdate(fingerId, movement, touch);
        }

        public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
        {
            InputEnd();
            // Cleared after InputEnd so that a later mouse press can take ownership.
            touchUpdate = false;
            return base.TouchEnded(fingerId, t, justCleanUp);
        }

        ////////////////////////////
        // Methods
        ////////////////////////////

        private void InputBegin()
        {
            time = Time.realtimeSinceStartup;
        }

        private void InputUpdate(Vector3 movement)
        {
            // Requires a PopupHelpBoard on the grandparent. The offset between the two screen
            // points is converted through the UI camera before it is applied.
            transform.parent.parent.GetComponent<PopupHelpBoard>().UpdatePosition(GlobalGameObjects.UICamera.ScreenToWorldPoint(currentPosition) - GlobalGameObjects.UICamera.ScreenToWorldPoint(startPosition));
        }

        private void InputEnd()
        {
            // height holds the horizontal travel, start x minus current x, in screen pixels; it is
            // positive when the pointer moved left.
            float height = startPosition.x - currentPosition.x;
            float t = Time.realtimeSinceStartup - time;

            // A swipe must last under 0.75 s and travel more than 50 pixels. Going from x 400 to x
            // 300 in 0.3 s gives 100 and pages right, while 30 pixels, or any drag lasting 1 s,
            // resets the board.
            if (t < 0.75f && Mathf.Abs(height) > 50)
            {
                if (height > 0)
                {
                    transform.parent.parent.GetComponent<PopupHelpBoard>().ArrowRight();
                }
                else
                {
                    transform.parent.parent.GetComponent<PopupHelpBoard>().ArrowLeft();
                }
            }
            else
            {
                transform.parent.parent.GetComponent<PopupHelpBoard>().ResetPosition();
            }
        }
    }
