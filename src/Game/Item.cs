/*
 * Makes a sprite item clickable and reports when it is found, working with an ItemBase on the same
 * GameObject that plays the found effect. SetSelectable must run first: it wires FoundEvent and
 * ItemBase's FoundCompleteEvent, and sets up the collider Unity needs to call OnMouseDown. A click
 * marks the item clicked, raises FoundEvent and starts ItemBase's effect. IsFound turns true once
 * ItemBase has also finished, and Reset, called from Start, clears both stages.
 */
using System;
using UnityEngine;

namespace RoadTrip2017.Game
{
    public class Item : MonoBehaviour
    {
        public event Action<Item> FoundEvent;

        protected ItemBase itemBase;

        private SpriteRenderer spriteRenderer;

        /// <summary>
        /// Reset sets this back to false and Start calls Reset, so a value set before Start is
        /// lost.
        /// </summary>
        public bool UsePolygonCollider { get; set; }

        public bool IsFound
        {
            get
            {
                // True only after a click and ItemBase.OnFoundComplete; with no click, itemBase is
                // not read.
                return IsClicked && itemBase.IsFound;
            }
        }

        public bool IsClicked { get; set; }

        public Set Set { get; set; }

        public SpriteRenderer SpriteRenderer
        {
            get
            {
                return spriteRenderer ?? (spriteRenderer = GetComponent<SpriteRenderer>());
            }
        }

        public Bounds Bounds
        {
            get
            {
                return SpriteRenderer.bounds;
            }
        }

        public void Awake()
        {
            // itemBase stays null when the object has no ItemBase; most members skip it then, but
            // SetSelectable throws.
            itemBase = GetComponent<ItemBase>();
        }

        public void Start()
        {
            Reset();
        }

        public void Pause(bool isPaused)
        {
            if (itemBase != null)
            {
                itemBase.Pause(isPaused);
            }
        }

        public void Reset()
        {
            UsePolygonCollider = false;
            IsClicked = false;
            if (itemBase != null)
            {
                itemBase.Reset();
            }
        }

        public void OnMouseDown()
        {
            // Ignores further clicks until Reset, so FoundEvent fires once per reset.
            if (IsClicked)
            {
                return;
            }
            IsClicked = true;
            OnFoundEvent();
            ShowFound();
        }

        #region Methods   
        public void SetIsEnabled(bool isEnabled)
        {
            // Only the collider type selected by UsePolygonCollider is touched; the other kind, if
            // present, keeps its state.
            if (UsePolygonCollider)
            {
                var polygonCollider2D = gameObject.GetComponent<PolygonCollider2D>();
                if (polygonCollider2D != null)
                {
                    polygonCollider2D.enabled = isEnabled;
                }
            }
            else
            {
                var col = gameObject.GetComponent<BoxCollider2D>();
                if (col != null)
                {
                    col.enabled = isEnabled;
                }
            }
        }

        public void SetSelectable(Action<Item> onFoundAction, Action<ItemBase> onFoundCompleteAction)
        {
            // Assignment replaces all earlier FoundEvent listeners, and it happens even when the
            // check below throws.
            FoundEvent = onFoundAction;

            if (itemBase == null)
            {
                throw new NullReferenceException(string.Format("itemBase missing for {0}", this));
            }

            // Removing first keeps one subscription of the same delegate across repeated calls.
            itemBase.FoundCompleteEvent -= onFoundCompleteAction;
            itemBase.FoundCompleteEvent += onFoundCompleteAction;

            // Polygon mode removes a BoxCollider2D so that it does not take the clicks; Destroy
            // takes effect at the end of the frame. Box mode adds one when missing.
            if (UsePolygonCollider)
            {
                if (gameObject.GetComponent<BoxCollider2D>())
                {
                    Destroy(gameObject.GetComponent<BoxCollider2D>());
                }
            }
            else if (gameObject.GetComponent<BoxCollider2D>() == null)
            {
                gameObject.AddComponent<BoxCollider2D>();
            }

            SetIsEnabled(true);
        }
        #endregion

        public override string ToString()
        {
            return name;
        }

        public virtual void ShowFound()
        {
            if (itemBase != null)
            {
                itemBase.ShowFound();
            }
        }

        public void ShowFound(Action<ItemBase> onFoundCompleteAction)
        {
            if (itemBase != null)
            {
                itemBase.FoundCompleteEvent -= onFoundCompleteAction;
                itemBase.FoundCompleteEvent += onFoundCompleteAction;
                itemBase.ShowFound();
            }
        }

        protected virtual void OnFoundEvent()
        {
            var handler = FoundEvent;
            if (handler != null)
            {
                handler(this);
            }
        }
    }
}
