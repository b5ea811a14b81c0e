/*
 * Tracks which autonomous word entity overlaps this hand trigger and damages it on demand. Enter
 * and Stay keep the entity reference and collision flag current, and Exit clears them.
 * generateDamage hits the stored entity with the neutral element when both are set.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorriFen.Galdano
{
    public class HandCollision : MonoBehaviour
    {

        public float damage;

        List<WordEntity.Element> _attackElement = new List<WordEntity.Element>();
        private bool _isInCollision;

        /**
         * Variables
         */
        WordEntity _entity;

        /// <summary>
        /// The attack element list holds a single NEUTRAL entry, added once at construction and
        /// passed with every hit.
        /// </summary>
        public HandCollision()
        {
            _attackElement.Add(WordEntity.Element.NEUTRAL);
        }

        public void reset()
        {
            // Only the entity is cleared, but generateDamage still does nothing until Enter or
            // Stay stores an entity again.
            _entity = null;
        }

        public void generateDamage()
        {
            if (_isInCollision && _entity != null && _entity.isAutonomousEntity())
            {
                _entity.ToAutonomousEntity().hitWithElement(damage, _attackElement, null);
            }
        }

        void OnTriggerEnter2D(Collider2D targetObject)
        {
            if (targetObject.tag == "WordEntity")
            {
                _entity = targetObject.GetComponentInParent<WordEntity>();
                if (_entity != null && _entity.isAutonomousEntity())
                {
                    _isInCollision = true;
                }
            }
        }

        void OnTriggerStay2D(Collider2D targetObject)
        {
            if (targetObject.tag == "WordEntity")
            {
                _entity = targetObject.GetComponentInParent<WordEntity>();
                if (_entity != null && _entity.isAutonomousEntity())
                {
                    _isInCollision = true;
                }
            }
        }

        void OnTriggerExit2D(Collider2D targetObject)
        {
            if (targetObject.tag == "WordEntity")
            {
                if (_entity == null)
                {
                    return;
                }
                // Clearing depends on the stored entity, not on which collider left. The exit of
                // any tagged collider therefore drops the current target.
                if (_entity.type == WordEntity.Type.AUTONOMOUS_ENTITY)
                {
                    _entity = null;
                    _isInCollision = false;
                }
            }
        }

        // Update is called once per frame
        void Update()
        {
            // The two moves cancel out, leaving the position unchanged at the end of each frame.
            this.transform.Translate(1, 0, 0);
            this.transform.Translate(-1, 0, 0);
        }

        public bool isInCollision
        {
            get
            {
                return _isInCollision;
            }
            set
            {
                _isInCollision = value;
            }
        }
    }
}
