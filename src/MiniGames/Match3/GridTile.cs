/*
 * Component on each grid cell that holds the cell's GridTileType and shows the matching sprite. It
 * runs in edit mode too, so Start and OnDrawGizmos also act in the editor. Empty cells lose their
 * sprite and their GameObject is deactivated, and the Scene view marks them with a black box.
 * ClearFilled turns a cell back to Normal.
 */
namespace RoadTrip2017.MiniGames.Match3
{
    using DG.Tweening;
    using System;
    using UnityEngine;
    using UnityEngine.UI;
    using Random = UnityEngine.Random;
    #region Enums
    #endregion
    
    [ExecuteInEditMode]
    public class GridTile : MonoBehaviour
    {
        /// <summary>
        /// Fetched in Start, or on demand by SetSprite if that runs first.
        /// </summary>
        private SpriteRenderer spriteRenderer;

        [SerializeField] private Sprite normalSprite;
        [SerializeField] private Sprite blockSprite;
        [SerializeField] private Sprite filledSprite;

        /////////////////////////////////////////////
        #region Public Properties

        public GridTileType TileType { get; set; }
        public bool IsNormal { get { return this.TileType == GridTileType.Normal; } }
        public bool IsBlock { get { return this.TileType == GridTileType.Block; } }
        public bool IsFilled { get { return this.TileType == GridTileType.Filled; } }
        public bool IsEmpty { get { return this.TileType == GridTileType.Empty; } }

        /// <summary>
        /// Normal and Filled cells count as free; Block and Empty don't.
        /// </summary>
        public bool IsFree { get { return this.IsFilled || this.IsNormal; } }
        #endregion
        /////////////////////////////////////////////

        /////////////////////////////////////////////
        #region LifeCycle

        public void Start()
        {
            this.spriteRenderer = GetComponent<SpriteRenderer>();
            // Start comes after BuildGrid has set TileType on the new clone, so the sprite
            // reflects the layout.
            this.SetSprite(this.TileType);
        }

        public void OnDrawGizmos()
        {
            // Only Empty cells get a gizmo.
            if (this.TileType != GridTileType.Empty)
            {
                return;
            }

            // The global Gizmos color and matrix are saved and restored so later gizmo drawing
            // isn't affected.
            Color oldColor = Gizmos.color;
            Matrix4x4 oldmatrix = Gizmos.matrix;

            Gizmos.color = Color.black;
            Gizmos.matrix = this.transform.localToWorldMatrix;
            
            // A fixed size in the tile's local space, scaled by its transform.
            Gizmos.DrawCube(Vector3.zero, new Vector3(1.65f, 1.6f, 0f));
            
            Gizmos.color = oldColor;
            Gizmos.matrix = oldmatrix;
        }
        #endregion
        /////////////////////////////////////////////

        /////////////////////////////////////////////
        #region Private Methods

        public void SetSprite(GridTileType gridTileType)
        {
            // SetSprite can be called before Start, so the renderer is fetched here if needed.
            if (this.spriteRenderer == null)
            {
                this.spriteRenderer = GetComponent<SpriteRenderer>();
            }
            switch (gridTileType)
            {
                case GridTileType.Normal:
                    this.spriteRenderer.sprite = this.normalSprite;
                    break;
                case GridTileType.Filled:
                    this.spriteRenderer.sprite = this.filledSprite;
                    break;
                case GridTileType.Empty:
                    this.spriteRenderer.sprite = null;
                    // A deactivated cell stays a child. Grid.ClearGrid still finds it because it
                    // includes inactive children.
                    this.gameObject.SetActive(false);
                    break;
                case GridTileType.Block:
                    this.spriteRenderer.sprite = this.blockSprite;
                    break;
                default:
                    // Any GridTileType value outside the four cases throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        public void ClearFilled()
        {
            this.TileType = GridTileType.Normal;
            this.SetSprite(this.TileType);
        }
        #endregion
        /////////////////////////////////////////////
    }
}
