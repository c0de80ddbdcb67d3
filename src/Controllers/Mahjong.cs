using System.Linq;
using GameKit.Collections;
using RoadTrip2017.MiniGames.Mahjong;
using UnityEngine;
using Grid = RoadTrip2017.MiniGames.Mahjong.Grid;

namespace RoadTrip2017.Controllers {

    public class Mahjong : MiniGameBase {

        private TilesBase tilesBase;
        private Tile selectedTile;
        private TilePair hintPair;
        private int score;

        [SerializeField]
        private Views.Mahjong mahjongView;

        [SerializeField]
        private DialogReshuffle dialogReshuffle;

        [SerializeField]
        private TileLayout layout;

        [SerializeField]
        private TileSets tileSets;

        [SerializeField]
        private Grid grid;

        [SerializeField]
        private Board board;

        [SerializeField]
        private Tile tilePrefab;

        [SerializeField]
        private int reshuffleAttempts;

        public void Start() {
            // get layout from gameManager
            if (gameManager != null) {
                layout = gameManager.GetLayoutForMahjong() ?? layout;
            }
            layout.CalcMinMax();

            IsPaused = true;

            // Tiles are added in layout order, so a tile's Index is its position in the layout and
            // in PairIndices.
            tilesBase = new TilesBase(layout);
            for (int i = 0; i < layout.Layout.Count; i++) {
                var position = layout.Layout[i];
                var tile = Instantiate(tilePrefab, board.transform);
                tile.Index = i;
                tile.Position = position;
                tile.GridPosition = GetPosition(position);
                tile.transform.localPosition = tile.GridPosition;
                tile.UpdateOrder(grid.CalcSortingOrder(position));
                tile.IsActive = true;
                tile.SelectedEvent += OnTileSelected;
                tilesBase.AddTile(tile);
            }

            Deal();
            tilesBase.UpdateFreeTiles();

            score = 0;
            mahjongView.ShowScore(score);
            ShowMatches(false);

            mahjongView.HintButton.onClick.RemoveAllListeners();
            mahjongView.HintButton.onClick.AddListener(OnHintButtonClicked);

            sceneName = userSettings.CurrentSceneName;
            Setup(mahjongView, OnFadeInComplete, OnPause);

            if (debugCheats != null) {
                debugCheats.RemoveAllListeners();
                debugCheats.AddListener(KeyCode.C, OnComplete);
            }
        }

        /// <summary>
        /// Faces are taken in matching pairs from the layout's tile sets and dealt onto the pairs
        /// of PairIndices, which the layout lists in an order that clears the board, so every deal
        /// can be solved.
        /// </summary>
        private void Deal() {
            // Sorted by set and value, each two neighbours match: values come in even numbers of
            // copies, and any two tiles of a one-copy set match.
            var faces = tileSets.GetAvailable(layout.TileSetTypes)
                .OrderBy(info => info.TileSet.TileSetType)
                .ThenBy(info => info.Value)
                .ToList();
            var pairs = Enumerable.Range(0, faces.Count / 2)
                .Select(i => new[] { faces[i * 2], faces[i * 2 + 1] })
                .Shuffle(random)
                .ToList();
            var tiles = tilesBase.GetAll().ToList();
            for (int i = 0; i + 1 < layout.PairIndices.Count; i += 2) {
                var pair = pairs[i / 2];
                SetFace(tiles[layout.PairIndices[i]], pair[0]);
                SetFace(tiles[layout.PairIndices[i + 1]], pair[1]);
            }
        }

        private static void SetFace(Tile tile, TileSetInfo info) {
            tile.TileSet = info.TileSet;
            tile.Value = info.Value;
            tile.UpdateTileFace();
        }

        /// <summary>
        /// Sub-cells are half a tile plus half the spacing; each layer is shifted by the grid's
        /// offset so the stack shows. Rows go down the screen, and the layout is centred on the
        /// board.
        /// </summary>
        private Vector3 GetPosition(TilePosition position) {
            var col = position.Col - (layout.MinCol + layout.MaxCol) * 0.5f;
            var row = position.Row - (layout.MinRow + layout.MaxRow) * 0.5f;
            var x = col * (grid.HalfTileWidth + grid.Spacing.x * 0.5f) + position.Layer * grid.Offset.x;
            var y = -row * (grid.HalfTileHeight + grid.Spacing.y * 0.5f) + position.Layer * grid.Offset.y;
            return new Vector3(x, y);
        }

        private void OnTileSelected(Tile tile) {
            ClearHint();
            // A second click on the selected tile unselects it.
            if (!tile.IsSelected) {
                selectedTile = null;
                return;
            }
            PlaySfx("tab_click");
            if (selectedTile == null) {
                selectedTile = tile;
                return;
            }
            if (selectedTile.GetIsMatch(tile)) {
                OnMatch(selectedTile, tile);
                return;
            }
            // No match: the selection moves to the new tile.
            selectedTile.SetIsSelected(false);
            selectedTile = tile;
        }

        private void OnMatch(Tile tileA, Tile tileB) {
            selectedTile = null;
            foreach (var tile in new[] { tileA, tileB }) {
                tile.IsActive = false;
                tilesBase.RemoveTile(tile);
                tile.OnMatched();
            }
            PlaySfx("item_found");

            var points = tileA.TileSet.Scoring;
            if (scoreFloatManager != null) {
                scoreFloatManager.ShowScore(points, tileB.transform.position);
            }
            score += points;
            mahjongView.ShowScore(score, true);

            tilesBase.UpdateFreeTiles();
            ShowMatches(true);

            if (tilesBase.Count == 0) {
                OnComplete();
            }
            else if (!tilesBase.GetMatchingPairs().Any()) {
                ShowReshuffleDialog();
            }
        }

        private void ShowMatches(bool showPunch) {
            mahjongView.ShowMatches(tilesBase.GetMatchingPairs().Count(), showPunch);
            mahjongView.ShowTilesRemain(tilesBase.Count, showPunch);
        }

        private void OnHintButtonClicked() {
            ClearHint();
            hintPair = tilesBase.GetMatchingPairs().FirstOrDefault();
            if (hintPair != null) {
                PlaySfx("hint");
                hintPair.First.EnableHint(true);
                hintPair.Second.EnableHint(true);
            }
        }

        private void ClearHint() {
            if (hintPair == null) {
                return;
            }
            // A matched tile may already be gone.
            foreach (var tile in new[] { hintPair.First, hintPair.Second }) {
                if (tile != null) {
                    tile.EnableHint(false);
                }
            }
            hintPair = null;
        }

        /// <summary>
        /// No free pair is left: the dialog tells the player, and closing it reshuffles.
        /// </summary>
        private void ShowReshuffleDialog() {
            OnPause(false);
            mahjongView.IsInteractable = false;

            dialogReshuffle.Load();
            dialogReshuffle.OnClose(dialog => {
                Reshuffle();
                mahjongView.IsInteractable = true;
                OnPause(true);
            });
            dialogReshuffle.Open();
        }

        /// <summary>
        /// Deals the remaining faces again onto the remaining tiles until the board can be solved,
        /// for at most reshuffleAttempts deals; some boards (a last pair stacked on itself) never
        /// can be.
        /// </summary>
        private void Reshuffle() {
            var faces = tilesBase.GetAll()
                .Select(tile => new TileSetInfo { TileSet = tile.TileSet, Value = tile.Value })
                .ToList();
            var attempts = 0;
            do {
                var tiles = tilesBase.GetShuffledTiles(random);
                for (int i = 0; i < tiles.Count; i++) {
                    SetFace(tiles[i], faces[i]);
                }
            } while (!Solver.GetIsSolveable(tilesBase) && ++attempts < reshuffleAttempts);

            Debug.LogFormat("reshuffled {0} tiles in {1} attempts", faces.Count, attempts + 1);
            ShowMatches(true);
        }

        private void OnComplete() {
            IsCompleted = true;
            OnPause(false);
            ClearHint();
            Invoke("ShowPuzzleCompleteDialog", 1.0f);
        }

        private void OnPause(bool isInteractable) {
            IsPaused = !isInteractable;
            tilesBase.SetInteractable(isInteractable && !IsCompleted);
            foreach (var tile in tilesBase.GetAll()) {
                tile.OnPause(!isInteractable);
            }
        }

        protected override void OnFadeInComplete() {
            OnPause(true);
            StartSkipTimer();
        }
    }
}
