/*
 * Runs a sliding-block puzzle. It builds blocks from a layout, works out how far a dragged block
 * slides before it meets another block, an edge or the exit, and animates that slide. The hint
 * button runs a solver on a worker thread from a coroutine, then shows the next move of the
 * solution as an overlay. Solver move indices look up entries in blocks, and restart pairs
 * blocks[i] with GridLayout[i], so list order must follow the layout. IsMoving rejects new drags
 * until the running tween's callback records the block's new row and column.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using GameKit.Misc;
using RoadTrip2017.MiniGames.BlockSlide;
using RoadTrip2017.MiniGames.BlockSlide.Solver;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Block = RoadTrip2017.MiniGames.BlockSlide.Block;
using Board = RoadTrip2017.MiniGames.BlockSlide.Solver.Board;
using Direction = RoadTrip2017.MiniGames.BlockSlide.Solver.Block.Direction;

namespace RoadTrip2017.Controllers {

    public class BlockSlide : MiniGameBase {

        private int numMoves;
        private int solutionIndex;
        private float time;
        /// <summary>
        /// Set only by GetSolution. It starts after the first board and is advanced by
        /// GetSolutionStep.
        /// </summary>
        private IEnumerator<Board> solutionMovesEnumerator;
        /// <summary>
        /// Written from the solver thread and read on the main thread only after the done flag is
        /// seen or the thread is stopped.
        /// </summary>
        private BoardSolution solution;
        /// <summary>
        /// The hint overlay on screen, or null when no hint is shown.
        /// </summary>
        private HintBlock hintBlock;

        [SerializeField]
        private Views.BlockSlide blockSlideView;
        [SerializeField]
        private RectTransform grid;

        [SerializeField]
        private BlockSlideLayout layout;
        [SerializeField]
        private Views.PopupMatch3 popupMatch3;

        [SerializeField]
        private HintBlock hintBlockPrefab;

        [SerializeField]
        private Vector2 blockSize;
        /// <summary>
        /// Seconds per cell moved, so with 0.1 a three-cell slide lasts 0.3 s.
        /// </summary>
        [SerializeField, Range(0, 1)]
        private float duration;
        [SerializeField]
        private Ease easing;

        private readonly List<Block> blocks = new List<Block>();

        public bool IsExitOpen { get; set; }
        public bool IsMoving { get; set; }

        public BlockSlideLayout Layout {
            get {
                return layout;
            }
        }

        public void Start() {
            // get layout from gameManager
            if (gameManager != null) {
                // A layout from the game manager replaces the serialized one. When it returns
                // null, the serialized layout is kept.
                layout = gameManager.GetLayoutForBlockSlide() ?? layout;
            }

            // Stays paused until OnFadeInComplete calls OnPause(true).
            IsPaused = true;

            foreach (var layoutInfo in layout.GridLayout) {
                var block = Instantiate(layoutInfo.Prefab, grid.transform);
                if (block != null) {
                    // GetPosition needs the instance's Width and Height, so the position is
                    // computed after instantiating.
                    block.Setup(GetPosition(block, layoutInfo.Row, layoutInfo.Col));
                    block.ReparentShadow(grid);
                    block.Row = layoutInfo.Row;
                    block.Col = layoutInfo.Col;
                    block.DragEvent += OnDragEvent;
                    var key = block as Key;
                    if (key != null) {
                        key.ExitEvent += KeyOnExitEvent;
                        key.ExitOpenEvent += KeyOnExitOpenEvent;
                    }
                    blocks.Add(block);
                }
            }

            // Clearing first leaves exactly one handler on each button.
            blockSlideView.HintButton.onClick.RemoveAllListeners();
            blockSlideView.HintButton.onClick.AddListener(OnHintButtonClicked);
            blockSlideView.RestartButton.onClick.RemoveAllListeners();
            blockSlideView.RestartButton.onClick.AddListener(OnRestartButtonClicked);

            sceneName = userSettings.CurrentSceneName;
            Setup(blockSlideView, OnFadeInComplete, OnPause);

            if (debugCheats != null) {
                debugCheats.RemoveAllListeners();
                debugCheats.AddListener(KeyCode.C, OnComplete);
            }
        }

        private void OnHintButtonClicked() {
            if (solution == null) {
                StartCoroutine(GetSolution());
            }
            else {
                var board = new Board();
                board.Populate(blocks);
                bool found = false;
                using (var moves = solution.Moves.GetEnumerator()) {
                    // MoveNext runs before !found is tested, so after a match the enumerator moves
                    // one step further. Current is then the board after the current position,
                    // which holds the next move to show.
                    while (moves.MoveNext() && !found) {
                        if (moves.Current != null) {
                            found = moves.Current.Equals(board);
                        }
                    }
                    if (found) {
                        ShowSolutionStep(moves.Current);
                    }
                }
                // The player's board is not on the solved path, so the puzzle is solved again from
                // where it now stands.
                if (!found) {
                    StartCoroutine(GetSolution());
                }
            }
        }

        private void SolutionStep() {
            var index = 0;
            var distance = 0;
            var direction = Direction.Left;

            if (GetSolutionStep(ref index, ref distance, ref direction)) {
                var block = blocks[index];
                switch (direction) {
                    case Direction.Up:
                        // Up raises Row, matching GetPosition, where a higher row has a larger y.
                        MoveBlock(block, block.Row + distance, block.Col, distance);
                        break;
                    case Direction.Down:
                        MoveBlock(block, block.Row - distance, block.Col, distance);
                        break;
                    case Direction.Left:
                        MoveBlock(block, block.Row, block.Col - distance, distance);
                        break;
                    case Direction.Right:
                        MoveBlock(block, block.Row, block.Col + distance, distance);
                        break;
                }
            }
        }

        /// <summary>
        /// Returns false and leaves the outputs unchanged when the moves are used up or the next
        /// board is null.
        /// </summary>
        private bool GetSolutionStep(ref int index, ref int distance, ref Direction direction) {
            if (solutionMovesEnumerator.MoveNext()) {
                Board b = solutionMovesEnumerator.Current;
                if (b != null) {
                    index = b.BlockIndex;
                    distance = b.BlockDistance;
                    direction = b.BlockDirection;
                    return true;
                }
            }
            return false;
        }

        public IEnumerator GetSolution() {
            // Input stays off until solving ends, so the board cannot change under the snapshot.
            blockSlideView.IsInteractable = false;
            SetIsInteractable(false);

            var popup = Instantiate(popupMatch3, blockSlideView.transform);
            if (popup != null) {
                var rectTransform = blockSlideView.LightImage.GetComponent<RectTransform>();
                var siblingIndex = rectTransform.GetSiblingIndex();
                // The popup goes right after LightImage among its siblings, so it draws above it.
                popup.RectTransform.SetSiblingIndex(siblingIndex + 1);
                yield return popup.Open(I2.Loc.ScriptLocalization.Get("BLOCKSLIDE_SOLVING"));
            }

            // Lets the popup render before the board is captured and the solver starts.
            yield return YieldHelpers.EndOfFrame;

            // dump the board
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            // The board is captured on the main thread, so the worker reads only this plain Board
            // and never the Unity blocks.
            var board = new Board();
            board.Populate(blocks);
            board.DebugDump();

            // Guards the done flag that the worker sets and the coroutine polls.
            var lockHandle = new object();
            var done = false;

            yield return null;

            var thread = new UnityThread(() => {
                var solver = new RoadTrip2017.MiniGames.BlockSlide.Solver.Solver();
                solution = solver.Solve(board);
                lock (lockHandle) {
                    done = true;
                }
            });
            thread.Start();

            // Gives the solver 60 seconds of frame time, checked once per frame. If it has not
            // finished by then, the thread is aborted below.
            var t = 60.0f;
            while (t > 0.0f) {
                t -= Time.deltaTime;
                yield return null;
                lock (lockHandle) {
                    if (done) {
                        break;
                    }
                }
            }

            if (thread.IsAlive) {
                thread.Abort();
            }

            stopwatch.Stop();
            if (solution != null) {
                foreach (var move in solution.Moves) {
                    move.DebugDump();
                }
                // Milliseconds / 10 gives hundredths, so 1 s 234 ms prints as 00:01.23.
                Debug.LogFormat("solution in {0} steps, elapsed {1:00}:{2:00}.{3:00}", solution.MoveCount, stopwatch.Elapsed.Minutes, stopwatch.Elapsed.Seconds, stopwatch.Elapsed.Milliseconds / 10);
                // Index 0 is skipped. The first hint is the move stored on the board at index 1.
                solutionMovesEnumerator = solution.Moves.Skip(1).GetEnumerator();
                // ElementAtOrDefault gives null when there are fewer than two boards, and
                // ShowSolutionStep ignores null.
                ShowSolutionStep(solution.Moves.ElementAtOrDefault(1));
            }

            if (popup != null) {
                popup.Close();
            }

            blockSlideView.IsInteractable = true;
            SetIsInteractable(true);
        }

        private void ShowSolutionStep(Board step) {
            if (step == null) {
                return;
            }

            // disable hint button
            blockSlideView.HintButton.interactable = false;

            var index = step.BlockIndex;
            var distance = step.BlockDistance;
            var direction = step.BlockDirection;

            var block = blocks[index];
            if (block != null) {
                hintBlock = Instantiate(hintBlockPrefab, grid.transform);
                if (hintBlock != null) {
                    // Passes GetPosition in, so the overlay uses the same cell-to-pixel math as
                    // real blocks.
                    hintBlock.Setup(block, direction, distance, (sourceBlock, row, col) => GetPosition(sourceBlock, row, col));
                }
            }
        }

        private void ClearSolutionStep() {
            if (hintBlock == null) {
                return;
            }
            hintBlock.Clear();
            hintBlock = null;

            blockSlideView.HintButton.interactable = true;
        }

        private void OnRestartButtonClicked() {
            for (int i = 0; i < blocks.Count; i++) {
                var block = blocks[i];
                var layoutInfo = layout.GridLayout[i];
                // Restores each block to its starting cell by list position.
                block.Reset(GetPosition(block, layoutInfo.Row, layoutInfo.Col));
                block.ReparentShadow(grid);
                block.Row = layoutInfo.Row;
                block.Col = layoutInfo.Col;
            }
            numMoves = 0;
            blockSlideView.ShowMoves(numMoves);
        }

        private void KeyOnExitOpenEvent(bool isOpen) {
            IsExitOpen = isOpen;
            blockSlideView.ShowExitOpen(isOpen);
            // Once the exit is open no hint is offered.
            blockSlideView.HintButton.interactable = !isOpen;
        }

        private void KeyOnExitEvent(Key key) {
            // Unsubscribing means the exit finishes the puzzle only once.
            key.ExitEvent -= KeyOnExitEvent;
            // play audio cue
            PlaySfx("unlock");
            OnComplete();
        }

        private void OnComplete() {
            IsCompleted = true;
            ShowPuzzleCompleteDialog();
        }

        private void OnPause(bool isInteractable) {
            IsPaused = !isInteractable;
            SetIsInteractable(isInteractable);
        }

        protected override void OnFadeInComplete() {
            OnPause(true);
            StartSkipTimer();
        }

        private void SetIsInteractable(bool isInteractable) {
            foreach (Block block in blocks) {
                block.IsInteractable = isInteractable;
            }
        }

        /// <summary>
        /// The raycast hit decides the slide. Against another block, the block stops next to it.
        /// Against an edge collider, it goes to the grid boundary. A key that hits the collider
        /// named "exit" moves to column 7. Each branch passes MoveBlock the target cell and the
        /// number of cells moved.
        /// </summary>
        private void OnDragEvent(Block block, Vector2 direction, RaycastHit2D raycast) {
            if (IsMoving) {
                return;
            }
            if (raycast.collider == null) {
                return;
            }

            var row = block.Row;
            var col = block.Col;

            Debug.LogFormat("drag {0} collider {1} row {2} col {3} row2 {4} col2 {5}", block, raycast.collider, row, col, block.Row2, block.Col2);

            var otherBlock = raycast.collider.GetComponent<Block>();
            if (otherBlock != null) {
                Debug.LogFormat("other {0} row {1} col {2} row2 {3} col2 {4}", otherBlock, otherBlock.Row, otherBlock.Col, otherBlock.Row2, otherBlock.Col2);
                if (direction == Vector2.left) {
                    // For example, if the other block's Col2 is 1 and this block is at Col 4, the
                    // target is column 2 and the distance is 2.
                    MoveBlock(block, row, otherBlock.Col2 + 1, block.Col - (otherBlock.Col2 + 1));
                }
                if (direction == Vector2.right) {
                    // For example, if the other block starts at Col 5 and this block, Width 2, is
                    // at Col 0, the target is column 3 and the distance is 3.
                    MoveBlock(block, row, otherBlock.Col - block.Width, otherBlock.Col - block.Width - block.Col); 
                }
                if (direction == Vector2.up) {
                    MoveBlock(block, otherBlock.Row - block.Height, col, otherBlock.Row - block.Height - block.Row);
                }
                if (direction == Vector2.down) {
                    MoveBlock(block, otherBlock.Row2 + 1, col, block.Row - (otherBlock.Row2 + 1));
                }
            }
            else {
                var edgeCollider2D = raycast.collider.GetComponent<EdgeCollider2D>();
                if (edgeCollider2D != null) {
                    Debug.LogFormat("edge {0}", edgeCollider2D);
                    // move to edge
                    if (direction == Vector2.left) {
                        MoveBlock(block, row, 0, block.Col);
                    }
                    if (direction == Vector2.right) {
                        // With MaxCols 6 and Width 2, the rightmost legal column is 4.
                        var c = layout.MaxCols - block.Width;
                        MoveBlock(block, row, c, c - block.Col); 
                    }
                    if (direction == Vector2.up) {
                        var r = layout.MaxRows - block.Height;
                        MoveBlock(block, r, col,  r - block.Row);
                    }
                    if (direction == Vector2.down) {
                        MoveBlock(block, 0, col, block.Row);
                    }
                }
                else {
                    var key = block as Key;
                    if (key != null) {
                        if (raycast.collider.name.Equals("exit")) {
                            Debug.LogFormat("EXIT");
                            const int c = 7;
                            MoveBlock(block, row, c, c - block.Col);
                        }
                    }
                }
            }

            // clear hints
            ClearSolutionStep();
        }

        private void MoveBlock(Block block, int row, int col, int distance) {
            // A zero-cell slide does nothing and is not counted as a move.
            if (distance == 0) {
                return;
            }
            IsMoving = true;
            Debug.LogFormat("moving {0} to row {1} col {2} distance {3}", block, row, col, distance);
            // Time grows with distance, so every slide moves at the same speed.
            var moveDuration = duration * distance;
            block.Move(GetPosition(block, row, col), moveDuration, easing, () => {
                // Row and Col change only when the tween ends, so until then they hold the old
                // cell and IsMoving blocks further drags.
                block.Row = row;
                block.Col = col;
                IsMoving = false;
            });
            // play audio cue
            PlaySfx("tab_click");
            // update moves
            blockSlideView.ShowMoves(++numMoves);
        }

        /// <summary>
        /// Returns the block's centre in grid pixels, measured from the grid origin. With blockSize
        /// (100,100), a block of Width 2 at col 1 gets x = 100 + 100 = 200, the middle of its span
        /// from 100 to 300. With Height 1 at row 0, y is 50.
        /// </summary>
        public Vector2 GetPosition(Block block, int row, int col) {
            var x = col * blockSize.x + (block.Width * 0.5f) * blockSize.x;
            var y = row * blockSize.y + (block.Height * 0.5f) * blockSize.y;
            return new Vector2(x, y);
        }
    }
}
