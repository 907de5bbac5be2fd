/*
 * Carries one component event: the sending component, the integer event id and the argument array,
 * which is stored as passed and not copied.
 */
using UnityEngine;

namespace BaseGame
{
    public class ComponentEvent
    {
        private IComponent mCmp;
        private int mType;
        private object[] mArguments;

        public ComponentEvent(IComponent cmp, int evt, params object[] arguments)
        {
            this.mCmp = cmp;
            this.mType = evt;
            this.mArguments = arguments;
        }

        public IComponent GetComponent()
        {
            return this.mCmp;
        }

        /// <summary>
        /// Throws InvalidCastException if the sender is not of type T.
        /// </summary>
        public T GetComponent<T>() where T : BaseComponent
        {
            return (T)mCmp;
        }

        public IComponent Component
        {
            set { this.mCmp = value; }
        }

        /// <summary>
        /// Writable, so an event can be sent again under another id through
        /// BaseComponent.Dispatch(ComponentEvent), which routes by this value.
        /// </summary>
        public int Type
        {
            get
            {
                return this.mType;
            }
            set
            {
                this.mType = value;
            }
        }

        public object[] Arguments
        {
            get
            {
                return this.mArguments;
            }
        }
    }
}
