/*
 * Provides a sliding-puzzle piece in a UI grid that can move along one axis only. Every physics
 * step it casts 2D rays outward from just past both ends of its collider along that axis and keeps
 * the hits. When a mouse drag of at least 3 pixels leans along the same axis, it raises DragEvent
 * with the direction and the hit on that side, so a listener can decide how far the block may
 * slide. Move tweens the block with DOTween while its detached shadow follows, and IsMoving blocks
 * input until the tween ends. Key adds events for entering a trigger and for the right-side ray
 * reaching or leaving a collider named "exit".
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace RoadTrip2017.MiniGames.BlockSlide
{
    public class Block : MonoBehaviour
    {
        /// <summary>
        /// Arguments are the block, a unit direction and the ray hit on that side; the hit's
        /// collider is null if that cast found nothing.
        /// </summary>
        public event Action<Block, Vector2, RaycastHit2D> DragEvent;
        #region Implementation
        #region Attributes

        [SerializeField]
        private Image shadow;
        [SerializeField]
        private Image normal;
        [SerializeField]
        private Image over;
        [SerializeField]
        private Direction direction;
        /// <summary>
        /// Sizes are in grid cells; only the size along the block's Direction is used by Col2 and
        /// Row2.
        /// </summary>
        [SerializeField, Range(1, 3)]
        private int width;
        [SerializeField, Range(1, 3)]
        private int height;

        private Coroutine moveCoroutine;
        private RectTransform rectTransform;
        /// <summary>
        /// World-space offset from block to shadow, recorded in Setup. Reset and the move tween
        /// reapply it, so the shadow keeps the offset even after ReparentShadow puts it under the
        /// grid.
        /// </summary>
        private Vector3 shadowOrigin;
        /// <summary>
        /// Mouse position at the press. Drags are measured from this point and it is not updated
        /// during a drag, so each offset is counted from the press.
        /// </summary>
        private Vector3 lastPosition;

        private Vector2 originR;
        private Vector2 originL;
        private Vector2 originT;
        private Vector2 originB;

        /// <summary>
        /// Vectors from each ray origin to its last hit point, used only for debug drawing. A
        /// vector keeps its previous value when a cast hits nothing.
        /// </summary>
        Vector3 rayL = new Vector3();
        Vector3 rayR = new Vector3();
        Vector3 rayT = new Vector3();
        Vector3 rayB = new Vector3();

        RaycastHit2D raycastL;
        /// <summary>
        /// Protected so Key can read the right-side hit.
        /// </summary>
        protected RaycastHit2D raycastR;
        RaycastHit2D raycastT;
        RaycastHit2D raycastB;

        /// <summary>
        /// Captured once in Start, so the ray offsets use the collider's extents as they were at
        /// that moment.
        /// </summary>
        private Bounds bounds;

        #endregion Attributes
        #region Properties

        public Image Over { get { return over; } }
        public RectTransform RectTransform
        {
            get
            {
                // Looked up on first use and cached, so it works even if it is read before Start.
                return rectTransform ?? (rectTransform = GetComponent<RectTransform>());
            }
        }
        public int Width { get { return width; } }

        public int Height { get { return height; } }

        public float PixelWidth { get { return RectTransform.sizeDelta.x; } }
        public float PixelHeight { get { return RectTransform.sizeDelta.y; } }

        public Direction Direction { get { return direction; } }

        public bool IsInteractable { get; set; }
        public bool IsDragging { get; set; }
        public bool IsMoving { get; set; }

        public int Row { get; set; }
        public int Col { get; set; }

        /// <summary>
        /// Last occupied cell along the block's axis. A vertical block at Row 2 with Height 3 gives
        /// Row2 = 4, and a horizontal block keeps Row2 = Row; Col2 works the same way with Width.
        /// </summary>
        public int Row2 { get { return direction == Direction.Vertical ? Row + Height - 1 : Row; } }
        public int Col2 { get { return direction == Direction.Horizontal ? Col + Width - 1 : Col; } }

        #endregion Properties
        #region Methods
        /// <summary>
        /// Starts in the normal, unhighlighted look.
        /// </summary>
        public void Start()
        {
            ShowHighlight(false);
            bounds = GetComponent<BoxCollider2D>().bounds;
        }

        public virtual void FixedUpdate()
        {
            // Origins sit 0.01 beyond the collider's edges, so each cast starts outside the
            // block's own collider rather than inside it.
            originL = new Vector2(transform.position.x + (-(bounds.extents.x + 0.01f)), transform.position.y);
            originR = new Vector2(transform.position.x + ((bounds.extents.x + 0.01f)), transform.position.y);
            originT = new Vector2(transform.position.x, transform.position.y + ((bounds.extents.y + 0.01f)));
            originB = new Vector2(transform.position.x, transform.position.y - ((bounds.extents.y + 0.01f)));


            // Only the pair along the block's axis is cast. The other two hits keep their default
            // values, because direction is a serialized field and never changes at run time.
            if (direction == Direction.Horizontal)
            {
                raycastL = RayCast(originL, Vector2.left, ref rayL);
                raycastR = RayCast(originR, Vector2.right, ref rayR);
            }
            else
            {
                raycastT = RayCast(originT, Vector2.up, ref rayT);
                raycastB = RayCast(originB, Vector2.down, ref rayB);
            }

            if (direction == Direction.Horizontal)
            {
                // Scene-view drawing for debugging; it has no effect on the game.
                Debug.DrawRay(originL, rayL, Color.red);
                Debug.DrawRay(originR, rayR, Color.red);
            }
            else
            {
                Debug.DrawRay(originT, rayT, Color.red);
                Debug.DrawRay(originB, rayB, Color.red);
            }
        }

        /// <summary>
        /// Casts with no distance limit and the default layer mask. The ray vector is written only
        /// on a hit.
        /// </summary>
        private static RaycastHit2D RayCast(Vector2 origin, Vector2 dir, ref Vector3 ray)
        {
            RaycastHit2D hit = Physics2D.Raycast(origin, dir);
            if (hit.collider != null)
            {
                ray = hit.point - origin;
            }
            return hit;
        }

        public void OnMouseDown()
        {
            if (IsMoving || !IsInteractable)
                return;

            lastPosition = Input.mousePosition;
        }

        public void OnMouseDrag()
        {
            if (IsMoving || !IsInteractable)
                return;

            // Offset from the press point, ignored below 3 pixels. A move of (5, 2) has a larger
            // x, so a horizontal block raises a Right event with raycastR, and a vertical block
            // raises nothing.
            var newPosition = Input.mousePosition - lastPosition;
            float distance = Vector3.Distance(Input.mousePosition, lastPosition);
            if (distance < 3)
                return;

            var x = newPosition.x;
            var y = newPosition.y;
            // Equal magnitudes fall to the vertical branch.
            if (Mathf.Abs(x) > Mathf.Abs(y))
            {
                if (direction == Direction.Horizontal)
                {
                    // This runs on every drag callback past the threshold. If the listener calls
                    // Move, IsMoving becomes true at once, because StartCoroutine runs the
                    // coroutine up to its first yield, and that stops further events until the
                    // move ends.
                    if (x > 0)
                        OnDragEvent(Vector2.right, raycastR);
                    else
                        OnDragEvent(Vector2.left, raycastL);
                }
            }
            else
            {
                if(direction == Direction.Vertical)
                {
                    if (y > 0)
                        OnDragEvent(Vector2.up, raycastT);
                    else
                        OnDragEvent(Vector2.down, raycastB);
                }
            }
           
        }

        /// <summary>
        /// Hover highlighting applies only while the block is interactable.
        /// </summary>
        public void OnMouseEnter()
        {
            if (!IsInteractable)
                return;

            ShowHighlight(true);
        }

        public void OnMouseExit()
        {
            if (!IsInteractable)
                return;

            ShowHighlight(false);
        }

        public void OnMouseUp()
        {
        }

        /// <summary>
        /// Moves the block and realigns the shadow using the offset recorded by Setup, so Setup
        /// must have run first.
        /// </summary>
        public void Reset(Vector2 position)
        {
            RectTransform.anchoredPosition = position;
            shadow.transform.position = transform.position + shadowOrigin;
        }

        /// <summary>
        /// Records the shadow offset after placing the block; Reset and Move depend on it.
        /// </summary>
        public void Setup(Vector2 position)
        {
            RectTransform.anchoredPosition = position;

            shadowOrigin = shadow.transform.position - transform.position;
        }

        /// <summary>
        /// Stopping the pending coroutine means only the newest move's onComplete will run.
        /// </summary>
        public void Move(Vector3 position, float time, Ease easing, Action onComplete)
        {
            if (moveCoroutine != null)
                StopCoroutine(moveCoroutine);

            moveCoroutine = StartCoroutine(MoveCoroutine(position, time, easing, onComplete));
        }

        private IEnumerator MoveCoroutine(Vector3 end, float time, Ease easing, Action onComplete)
        {
            IsMoving = true;

            // The OnUpdate callback moves the shadow on every tween step, so it follows the block
            // even though it is not a child of it.
            var tweener = transform.DOLocalMove(end, time, false).SetEase(easing).OnUpdate(() =>
            {
                shadow.transform.position = (transform.position + shadowOrigin);
            });

            yield return tweener.WaitForCompletion();
            // Sets the exact end position after the tween completes.
            transform.localPosition = end;

            // The callback runs before IsMoving is cleared, so it still sees the block as moving.
            if (onComplete != null) onComplete();

            IsMoving = false;
        }

        private void ShowHighlight(bool isOver)
        {
            // Exactly one of the normal and over images is active at a time.
            normal.gameObject.SetActive(!isOver);
            Over.gameObject.SetActive(isOver);
        }

        protected virtual void OnDragEvent(Vector2 vector, RaycastHit2D raycast)
        {
            // Copying the delegate before the null check keeps an unsubscribe between check and
            // call from causing a null invocation.
            var evt = DragEvent;
            if (evt != null) evt(this, vector, raycast);
        }

        #endregion Methods
        #region UI

        public void ReparentShadow(RectTransform grid)
        {
            // Being first sibling makes the shadow draw before, and so behind, every other child
            // of the grid.
            shadow.transform.SetParent(grid);
            shadow.transform.SetAsFirstSibling();
        }
        #endregion UI

        #region Debug

        public override string ToString()
        {
            // Gives "name:Row,Col", for example "blockA:2,3".
            return string.Format("{0}:{1},{2}", name, Row, Col);
        }

        #endregion Debug

        #endregion Implementation
    }
    /// <summary>
    /// Block that reports trigger contacts and whether its right-side ray currently reaches the
    /// exit.
    /// </summary>
    public class Key : Block
    {
        /// <summary>
        /// Name of the last collider hit on the right, so ExitOpenEvent fires only when that name
        /// changes.
        /// </summary>
        private string lastCollider;
        public event Action<Key> ExitEvent;

        /// <summary>
        /// Any trigger entry raises ExitEvent, whatever the collider; its name is only logged.
        /// </summary>
        public void OnTriggerEnter2D(Collider2D collision)
        {
            Debug.LogFormat("collision {0}", collision.name);
            OnExitEvent();
        }

        protected virtual void OnExitEvent()
        {
            var evt = ExitEvent;
            if (evt != null)
                evt(this);
        }

        /// <summary>
        /// Raised with true when the right-side hit changes to a collider named "exit", and with
        /// false when it changes to any other name.
        /// </summary>
        public event Action<bool> ExitOpenEvent;

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // When the right ray hits nothing, lastCollider stays unchanged, so no event fires.
            if (raycastR.collider != null && !raycastR.collider.name.Equals(lastCollider))
            {
                lastCollider = raycastR.collider.name;
                if(raycastR.collider.name.Equals("exit"))
                {
                    Debug.LogFormat("EXIT OPEN!!");
                    OnExitOpenEvent(true);
                }
                else
                {
                    Debug.LogFormat("EXIT CLOSE!!");
                    OnExitOpenEvent(false);
                }
            }
        }

        protected virtual void OnExitOpenEvent(bool isOpen)
        {
            var evt = ExitOpenEvent;
            if (evt != null)
                evt(isOpen);
        }
    }
}
