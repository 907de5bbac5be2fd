/*
 * Latches each WASD key's held state from its press and release events, then each frame picks one
 * direction from those flags and writes it directly as the Rigidbody's velocity, with W and S on
 * the y axis. Start must run before Update so that the body is fetched.
 */
using UnityEngine;

namespace Components
{
    /// <summary>
    /// Turns WASD into rigidbody velocity, moving 3 per axis, with diagonals allowed.
    /// </summary>
    public class RunCmp : MonoBehaviour
    {
        /// <summary>
        /// These are set only on press and release events, so a key already held when the component
        /// starts reads as released until it is pressed again.
        /// </summary>
        private bool mIsUp, mIsRight, mIsDown, mIsLeft;
        Rigidbody rb;
        /// <summary>
        /// Only x and y are ever written, so z stays 0.
        /// </summary>
        Vector3 mEndPoint = new Vector3();
        /// <summary>
        /// This is the speed per axis, so a diagonal gives a magnitude of 3·√2, about 4.24.
        /// </summary>
        private float mStep = 3;

        void Start()
        {
            rb = GetComponent<Rigidbody>();
            mIsUp = mIsRight = mIsDown = mIsLeft = false;
        }

        void Update()
        {

            if (Input.GetKeyDown(KeyCode.W)) mIsUp = true;
            else if (Input.GetKeyUp(KeyCode.W)) mIsUp = false;

            if (Input.GetKeyDown(KeyCode.D)) mIsRight = true;
            else if (Input.GetKeyUp(KeyCode.D)) mIsRight = false;

            if (Input.GetKeyDown(KeyCode.S)) mIsDown = true;
            else if (Input.GetKeyUp(KeyCode.S)) mIsDown = false;

            if (Input.GetKeyDown(KeyCode.A)) mIsLeft = true;
            else if (Input.GetKeyUp(KeyCode.A)) mIsLeft = false;

            bool moving = true;

            // Diagonal pairs are checked first. Opposite keys held together resolve to whichever
            // branch comes first.
            if (mIsUp && mIsRight)
            {
                mEndPoint.x = mStep;
                mEndPoint.y = mStep;
            }
            else if (mIsUp && mIsLeft)
            {
                mEndPoint.x = -mStep;
                mEndPoint.y = mStep;
            }
            else if (mIsDown && mIsRight)
            {
                mEndPoint.x = mStep;
                mEndPoint.y = -mStep;
            }
            else if (mIsDown && mIsLeft)
            {
                mEndPoint.x = -mStep;
                mEndPoint.y = -mStep;
            }
            else if (mIsUp)
            {
                // W and S held together, with neither A nor D, resolve here to (0, 3, 0).
                mEndPoint.x = 0;
                mEndPoint.y = mStep;
            }
            else if (mIsRight)
            {
                mEndPoint.x = mStep;
                mEndPoint.y = 0;
            }
            else if (mIsDown)
            {
                mEndPoint.x = 0;
                mEndPoint.y = -mStep;
            }
            else if (mIsLeft)
            {
                mEndPoint.x = -mStep;
                mEndPoint.y = 0;
            }
            else
                moving = false;

            // With no key held, the body stops.
            if (moving)
            {
                // This replaces any velocity that physics added, including on z, every frame.
                rb.velocity = mEndPoint;
            }
            else
                rb.velocity = Vector3.zero;
        }
    }
}
