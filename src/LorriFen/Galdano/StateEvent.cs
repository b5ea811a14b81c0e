/*
 * Pairs a callback with the time, in seconds after state entry, at which StateManager.Update
 * invokes it once, and both are fixed at construction and exposed read-only.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class StateEvent
    {
        private System.Action _eventCallback;
        /// <summary>
        /// Read as seconds, not frames: 0.5 fires the callback on the first update more than half a
        /// second after entry, whatever the frame rate.
        /// </summary>
        private float _frame;

        public StateEvent(System.Action eventCb, float frame)
        {
            _eventCallback = eventCb;
            _frame = frame;
        }

        public System.Action eventCallback
        {
            get
            {
                return _eventCallback;
            }
        }

        public float frame
        {
            get
            {
                return _frame;
            }
        }
    }
}
