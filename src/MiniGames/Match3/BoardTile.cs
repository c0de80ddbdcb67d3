/*
 * One tile on the match-three board: it stores its grid position, lock and power-up state, turns
 * mouse input into SelectedEvent and OverEvent, and runs its own clearing and movement. Matching
 * is by GameObject name, which Init sets from the TileTypeInfo, so two tiles match exactly when
 * their type names are equal. ClearTile marks the tile as clearing and, after a delay, either
 * removes its lock through Unlock or plays the clear animation; ClearedEvent is raised only when
 * OnCleared is called. Move tweens the local position with DOTween and keeps IsMoving true until
 * the tween ends, and IsClearable combines these flags to gate selection.
 */
using System;
using System.Collections;
using GameKit.Misc;
using UnityEngine;
using DG.Tweening;

namespace RoadTrip2017.MiniGames.Match3
{
    public class BoardTile : MonoBehaviour
    {
        /// <summary>
        /// Handle of the pending clear, kept so UnclearTile can stop it before it fires.
        /// </summary>
        private Coroutine clearCoroutine;
        /// <summary>
        /// Move stops the previous coroutine through this handle, so only one move runs at a time.
        /// </summary>
        private Coroutine moveCoroutine;

        /// <summary>
        /// Cached in Start. Methods that may run before Start fetch it themselves while it is still
        /// null.
        /// </summary>
        private Animator anim;

        public bool IsFree { get; set; }
        public bool IsMoving { get; set; }

        public bool IsClearing { get; set; }

        public bool IsPowerUpSpent { get; set; }

        /// <summary>
        /// True for any MatchType other than None, Match3 included.
        /// </summary>
        public bool IsPowerUp => MatchType != MatchType.None;
        /// <summary>
        /// Selection and Board.GetAllClearingCompleted both rest on this: the tile must be at rest
        /// and not mid-clear, and either free or locked.
        /// </summary>
        public bool IsClearable => IsMoving == false && IsClearing == false && (IsFree || IsLocked);
        /// <summary>
        /// A tile is locked exactly while it holds a LockTile, and Unlock clears the reference.
        /// </summary>
        public bool IsLocked => LockTile != null;
        public bool IsNuke => MatchType == MatchType.MatchNuke;

        public LockTile LockTile { get; set; }

        /// <summary>
        /// Animator state hashes are computed once per instance for anim.Play.
        /// </summary>
        readonly int bombV = Animator.StringToHash("bombV");
        readonly int bombH = Animator.StringToHash("bombH");
        readonly int bomb = Animator.StringToHash("bomb");
        readonly int bombAll = Animator.StringToHash("bombAll");
        readonly int nuke = Animator.StringToHash("nuke");

        readonly int clear = Animator.StringToHash("clear");

        [SerializeField]
        private SpriteRenderer baseSpriteRenderer;

        [SerializeField]
        private SpriteRenderer baseArrowsVSpriteRenderer;

        [SerializeField]
        private SpriteRenderer baseArrowsHSpriteRenderer;

        [SerializeField]
        private SpriteRenderer baseArrowsAllSpriteRenderer;

        [SerializeField]
        private SpriteRenderer baseBombSpriteRenderer;

        [SerializeField]
        private SpriteRenderer baseNukeSpriteRenderer;

        public int Row { get; set; }
        public int Col { get; set; }

        /// <summary>
        /// Set by ClearTile. Later requests are ignored while clearing, so the first request's
        /// values stay.
        /// </summary>
        public float ClearingDelay { get; set; }
        public MatchType ClearingMatchType { get; set; }

        /// <summary>
        /// Power-up kind. It selects which sprite renderer carries the hover effect and fades, and
        /// which animation SetPowerUp plays.
        /// </summary>
        public MatchType MatchType { get; set; }

        public void Start()
        {
            anim = GetComponent<Animator>();
        }

        /// <summary>
        /// Compares type only, by GameObject name; position and lock state are ignored.
        /// </summary>
        public bool GetIsMatch(BoardTile other)
        {
            return name.Equals(other.name);
        }

        /// <summary>
        /// The check comes first so repeated hovering never stacks a second effect component.
        /// </summary>
        private void AddReflectFx()
        {
            var go = this.GetGameObjectForFx();
            if (go != null && go.GetComponent<_2dxFX_Shiny_Reflect>() == null)
            {
                go.AddComponent<_2dxFX_Shiny_Reflect>();
            }
        }

        private void RemoveReflectFx()
        {
            var go = this.GetGameObjectForFx();
            if (go != null)
            {
                Destroy(go.GetComponent<_2dxFX_Shiny_Reflect>());
            }
        }

        /// <summary>
        /// Freezes animations by setting the Animator speed to 0 and restores it to 1; coroutines
        /// and tweens are not paused here.
        /// </summary>
        public void OnPause(bool isPaused)
        {
            if (this.anim == null)
            {
                this.anim = this.GetComponent<Animator>();
            }
            this.anim.speed = isPaused ? 0.0f : 1.0f;
        }

        /// <summary>
        /// The hover highlight is desktop-only and is shown only on free tiles.
        /// </summary>
        public void OnMouseEnter()
        {
            if (Application.isMobilePlatform)
            {
                return;
            }

            if (this.IsFree)
            {
                this.AddReflectFx();
            }
        }

        public void OnMouseExit()
        {
            if (Application.isMobilePlatform)
            {
                return;
            }
            // Removed whether or not the tile is free.
            this.RemoveReflectFx();
        }

        private GameObject GetGameObjectForFx()
        {
            return this.GetSpriteRendererWithMatchType().gameObject;
        }

        /// <summary>
        /// None and Match3 share the base renderer; every other power-up has its own.
        /// </summary>
        private SpriteRenderer GetSpriteRendererWithMatchType()
        {
            switch (MatchType)
            {
                case MatchType.None:
                case MatchType.Match3:
                    return baseSpriteRenderer;
                case MatchType.MatchV:
                    return baseArrowsVSpriteRenderer;
                case MatchType.MatchH:
                    return baseArrowsHSpriteRenderer;
                case MatchType.MatchAll:
                    return baseArrowsAllSpriteRenderer;
                case MatchType.MatchBomb:
                    return baseBombSpriteRenderer;
                case MatchType.MatchNuke:
                    return baseNukeSpriteRenderer;
                default:
                    return null;
            }
        }

        public void OnMouseDown()
        {
            if (this.IsClearable)
            {
                this.OnSelectedEvent(true);
            }
        }

        /// <summary>
        /// Deselect is sent unconditionally, so listeners see the release even if the tile stopped
        /// being clearable while held.
        /// </summary>
        public void OnMouseUp()
        {
            this.OnSelectedEvent(false);
        }

        public void OnMouseOver()
        {
            if (this.IsClearable)
            {
                this.OnOverEvent();
            }
        }

        /// <summary>
        /// Cancels a pending clear by resetting the flag and stopping the delayed coroutine; a
        /// clear animation that has already started is not undone.
        /// </summary>
        public void UnclearTile()
        {
            IsClearing = false;

            if (clearCoroutine != null)
            {
                StopCoroutine(this.clearCoroutine);
            }
        }

        /// <summary>
        /// Ignored while already clearing, so the first request's match type and delay stick. The
        /// delay defaults to 0.
        /// </summary>
        public void ClearTile(MatchType clearingMatchType, float delay = 0)
        {
            if (IsClearing)
            {
                return;
            }

            ClearingMatchType = clearingMatchType;
            ClearingDelay = delay;

            this.IsClearing = true;

            this.clearCoroutine = this.StartCoroutine(ClearCoroutine(delay));
        }

        /// <summary>
        /// After the delay, a locked tile that is not free loses its lock instead of being cleared,
        /// and Unlock resets IsClearing so the tile stays on the board. Otherwise the clear
        /// animation plays.
        /// </summary>
        IEnumerator ClearCoroutine(float delay)
        {
            yield return YieldHelpers.Get(delay);

            if (this.IsFree == false && LockTile != null)
            {
                this.Unlock();
            }
            else
            {
                if (this.anim == null)
                {
                    this.anim = this.GetComponent<Animator>();
                }
                this.anim.Play(this.clear);
            }
        }

        /// <summary>
        /// Orthogonal neighbours only: (2,3) and (2,4) are adjacent, (2,3) and (3,4) are not, and a
        /// tile is not adjacent to itself.
        /// </summary>
        public bool GetIsAdjacent(BoardTile other)
        {
            return Row == other.Row && Math.Abs(other.Col - Col) == 1 ||
                   Col == other.Col && Math.Abs(other.Row - Row) == 1;
        }

        /// <summary>
        /// Requires a LockTile. The event fires before the reference is dropped so handlers still
        /// receive the lock; afterwards the tile is free and no longer clearing.
        /// </summary>
        public void Unlock()
        {
            this.OnUnlockedEvent(LockTile);
            LockTile.Unlock();
            IsClearing = false;
            LockTile = null;
            IsFree = true;
        }

        public void OnCleared()
        {
            this.OnClearedEvent();
        }

        /// <summary>
        /// Sets the name used for matching and the sprite for each power-up form, then resets the
        /// tile to free with no power-up. Lock state is left as it is.
        /// </summary>
        public void Init(TileTypeInfo tileTypeInfo)
        {
            name = tileTypeInfo.Name;
            this.baseSpriteRenderer.sprite = tileTypeInfo.BaseSprite;
            this.baseArrowsVSpriteRenderer.sprite = tileTypeInfo.BaseArrowsVSprite;
            this.baseArrowsHSpriteRenderer.sprite = tileTypeInfo.BaseArrowsHSprite;
            this.baseArrowsAllSpriteRenderer.sprite = tileTypeInfo.BaseArrowsAllSprite;
            this.baseBombSpriteRenderer.sprite = tileTypeInfo.BaseBombSprite;

            IsFree = true;
            MatchType = MatchType.None;
        }

        /// <summary>
        /// Animates from transparent to the renderer's current alpha, because From reverses the
        /// tween.
        /// </summary>
        public void FadeIn(float t)
        {
            var spriteRenderer = this.GetSpriteRendererWithMatchType();
            spriteRenderer.DOFade(0.0f, t).From();
        }

        /// <summary>
        /// Returns the tweener so the caller can wait on or chain the fade.
        /// </summary>
        public Tweener FadeOut(float t)
        {
            var spriteRenderer = this.GetSpriteRendererWithMatchType();
            return spriteRenderer.DOFade(0.0f, t);
        }

        /// <summary>
        /// Restarting drops the earlier coroutine, so its onComplete never runs.
        /// </summary>
        public void Move(Vector3 position, float time, Action onComplete, Ease easing)
        {
            if (moveCoroutine != null)
            {
                StopCoroutine(this.moveCoroutine);
            }

            this.moveCoroutine = StartCoroutine(MoveCoroutine(position, time, onComplete, easing));
        }

        IEnumerator MoveCoroutine(Vector3 end, float time, Action onComplete, Ease easing)
        {
            this.IsMoving = true;
            var tweener = this.transform.DOLocalMove(end, time).SetEase(easing);

            yield return tweener.WaitForCompletion();

            // Snaps to the exact target once the tween ends.
            this.transform.localPosition = end;

            // onComplete runs while IsMoving is still true.
            if (onComplete != null)
            {
                onComplete();
            }

            this.IsMoving = false;
        }

        /// <summary>
        /// Plays the animation state for the tile's power-up; None and Match3 play nothing.
        /// </summary>
        public void SetPowerUp()
        {
            if (this.anim == null)
            {
                this.anim = this.GetComponent<Animator>();
            }

            switch (MatchType)
            {
                case MatchType.MatchV:
                    anim.Play(this.bombV);
                    break;

                case MatchType.MatchH:
                    anim.Play(this.bombH);
                    break;

                case MatchType.MatchAll:
                    anim.Play(this.bombAll);
                    break;

                case MatchType.MatchBomb:
                    anim.Play(this.bomb);
                    break;

                case MatchType.MatchNuke:
                    anim.Play(this.nuke);
                    break;
            }
        }

        protected virtual void OnSelectedEvent(bool isSelected)
        {
            // The handler is copied to a local so an unsubscribe between the null check and the
            // call can't leave a null delegate; the other raisers follow the same pattern.
            var handler = SelectedEvent;
            if (handler != null)
            {
                handler(this, isSelected);
            }
        }

        protected virtual void OnOverEvent()
        {
            var handler = OverEvent;
            if (handler != null)
            {
                handler(this);
            }
        }

        public event Action<BoardTile, bool> SelectedEvent;
        public event Action<BoardTile> OverEvent;
        public event Action<BoardTile> ClearedEvent;
        public event Action<BoardTile> ClearingEvent;
        public event Action<BoardTile, LockTile> UnlockedEvent;

        protected virtual void OnClearedEvent()
        {
            var handler = ClearedEvent;
            if (handler != null)
            {
                handler(this);
            }
        }

        protected virtual void OnClearingEvent()
        {
            var handler = ClearingEvent;
            if (handler != null)
            {
                handler(this);
            }
        }

        protected virtual void OnUnlockedEvent(LockTile lockTile)
        {
            var handler = UnlockedEvent;
            if (handler != null)
            {
                handler(this, lockTile);
            }
        }

        public override string ToString()
        {
            return string.Format("{0} r{1} c{2}", this.name, Row, Col);
        }

        /// <summary>
        /// Same cell and same type name. This does not override object.Equals, so == and other
        /// Equals calls are unaffected.
        /// </summary>
        public bool Equals(BoardTile tile)
        {
            return tile != null && Row == tile.Row && Col == tile.Col && name.Equals(tile.name);
        }
    }
}
