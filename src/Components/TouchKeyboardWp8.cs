/*
 * A component with an empty constructor and an empty Update.
 */
using UnityEngine;

namespace Components
{
    public class TouchKeyboardWp8 : MonoBehaviour
    {
        public TouchKeyboardWp8()
        {
        }

        public void Update()
        {
        }
    }
}
