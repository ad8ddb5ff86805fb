/*
 * Raises Deleted when the wrapped look is removed from its parent entity, by listening to that
 * parent's Changed event for as long as the look is assigned.
 */
using System;
using Model;
using Protocol;
using UnityEngine;

namespace UI.Album
{
    [Serializable]
    public class UserLookPair
    {
        public event Action<UserLookPair> Deleted;

        [InspectedProperty]
        public LookEntity Look
        {
            get { return _look; }
            set
            {
                // The old look's parent is unsubscribed before the field changes, so a replaced
                // look no longer fires Deleted.
                if (_look != null)
                {
                    Look.Entity().Parent.Changed -= OnLookParentChanged;
                }

                _look = value;

                if (_look != null)
                {
                    Look.Entity().Parent.Changed += OnLookParentChanged;
                }
            }
        }

        private LookEntity _look;

        protected virtual void FireDeleted()
        {
            if (Deleted != null)
                Deleted(this);
        }

        private void OnLookParentChanged(IEntity parent, IEntity child, bool added)
        {
            if (added == false && child == _look.Entity())
                FireDeleted();
        }
    }
}
