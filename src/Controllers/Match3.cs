/*
 * Runs a match-3 mini-game on a grid layout. Start builds the board and subscribes to the goal's
 * events. After the fade-in, either the drop-in fill runs or any ready-made matches are cleared. A
 * drag onto an adjacent tile swaps the two, and ClearMatches then fires any power-ups and marks
 * tiles in tilesToClear with staggered delays. As each marked tile raises its cleared event,
 * ClearTile removes it. When the set empties, the controller waits for effects to finish and
 * starts Fill, which drops and spawns tiles and clears new matches until the board settles. Fill
 * then rebuilds availableMatches, checks the goal, and starts a reshuffle if no swap can match;
 * coroutineRunning keeps these steps from overlapping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using DG.Tweening;
using I2.Loc;
using GameKit;
using GameKit.Misc;
using RoadTrip2017.MiniGames.Match3;
using RoadTrip2017.Views;
using UnityEngine;
using Random = UnityEngine.Random;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

namespace RoadTrip2017.Controllers {
	public class Match3 : MiniGameBase {
		/// <summary>
		/// Tiles marked for clearing whose cleared event has not fired yet; when the last one is
		/// removed, the refill starts. Being a set, a tile hit by several clears in one move counts
		/// once.
		/// </summary>
		private readonly HashSet<BoardTile> tilesToClear = new HashSet<BoardTile>();
		private readonly TilePair.Comparer tilePairComparer = new TilePair.Comparer();
		/// <summary>
		/// Candidate swaps found after each fill, sorted and reversed so the first entry is the one
		/// the comparer ranks highest. An empty list means the board has no match left.
		/// </summary>
		private readonly List<TilePair> availableMatches = new List<TilePair>();
		/// <summary>
		/// Live effects; the refill waits until this set is empty, and each entry removes itself
		/// through its DestroyEvent.
		/// </summary>
		private readonly HashSet<ParticleBase> particles = new HashSet<ParticleBase>();
		/// <summary>
		/// Locks still on the board; each is checked after every cleared match and removed once
		/// unlocked.
		/// </summary>
		private readonly HashSet<LockTile> lockTiles = new HashSet<LockTile>();
		
		/// <summary>
		/// Non-null while the reshuffle runs, so Fill never starts a second one.
		/// </summary>
		private Coroutine noMoreMatchesCoroutine;
		private Coroutine inactiveTimerCoroutine;
		private Coroutine showHintCoroutine;
		private Coroutine fillCoroutine;

		private bool isWaitingForAllCleared;
		/// <summary>
		/// True while Fill runs; it blocks a second fill, the available-match scan and the hint
		/// from showing.
		/// </summary>
		private bool coroutineRunning;
		/// <summary>
		/// Flipped after every fill step that moved something, so blocked tiles alternate between
		/// trying left-down and right-down first.
		/// </summary>
		private bool isInverse;

		private List<TileTypeInfo> selectedTileTypeInfos;
		
		private int score;
		private int numMoves;
		/// <summary>
		/// Number of grid cells still marked filled; lowered in OnTileClearing and passed to the
		/// goal.
		/// </summary>
		private int numFilled;
		/// <summary>
		/// Tile the pointer pressed; set in OnTileSelected and cleared after one drag attempt.
		/// </summary>
		public BoardTile SelectedTile1 { get; set; }
		/// <summary>
		/// Gates selection and dragging; false during pause, reshuffle and after the game ends.
		/// </summary>
		public bool IsInteractable { get; set; }

		/// <summary>
		/// Pair the hint currently points at; null when no hint is shown.
		/// </summary>
		private TilePair hintPair;

		private GoalBase goalBase;

		private GameObject hintGameObject;

		[SerializeField] 
		private Views.Match3 match3View;

		[SerializeField]
		private PopupMatch3 popupMatch3;

		[SerializeField]
		private DialogNoMoreMoves dialogNoMoreMoves;

		/// <summary>
		/// When set, pressing a tile fires ClearPowerUp on it at once instead of starting a drag.
		/// </summary>
		[SerializeField]
		private bool oneClickPowerUps;

		[SerializeField]
		private bool ensureNoMatches;

		/// <summary>
		/// How many extra random draws GetTileType(row, col) may make to avoid a type that would
		/// match.
		/// </summary>
		[SerializeField]
		private int ensureNoMatchesAttempts;

		[Header("Timings")]

		[SerializeField, Range(0.0f, 5.0f)]
		private float fadeIn;

		[SerializeField, Range(0.0f, 5.0f)]
		private float fadeOut;

		[SerializeField, Range(0.0f, 5.0f)]
		private float preFillTime;

		[SerializeField, Range(0.0f, 1.0f)]
		private float fillTime;

		[SerializeField, Range(0.00f, 1.0f)]
		private float swapTime;

		[SerializeField, Range(0.00f, 1.0f)]
		private float swapDelayTime;

		[SerializeField, Range(0.00f, 1.0f)]
		private float clearDelayTime;

		[SerializeField, Range(0.00f, 1.0f)]
		private float scoreUpdateTime;

		[SerializeField, Range(0.0f, 60.0f)]
		private float hintInactiveTimer;

		[SerializeField, Range(0.0f, 60.0f)]
		private float hintTimer;
		
		[SerializeField, Range(0.0f, 5.0f)]
		private float bombDelay;
		
		[SerializeField, Range(0.0f, 1.0f)]
		private float bombLightingDelay;

		[Header("Easing")]

		[SerializeField]
		private Ease fillEasing;

		[SerializeField]
		private Ease swapEasing;

		[Header("Misc")]

		[SerializeField]
		private Scoring scoring;

		[SerializeField]
		private Grid grid;

		[SerializeField]
		private Board board;

		[SerializeField]
		private BarrierLockTile barrierLockPrefab;

		[SerializeField]
		private OilSlickLockTile oldSlickLockPrefab;

		[SerializeField]
		private BoardTile boardTilePrefab;

		[SerializeField]
		private TileTypes tileTypes;

		[Header("Particles")]

		[SerializeField]
		private ParticleBase tileClearingFx;

		[SerializeField]
		private ParticleBase powerupClearingFx;

		[SerializeField]
		private ParticleBase areaClearFx;

		[SerializeField]
		private ParticleFx lineCearFx;
		
		[SerializeField]
		private ParticleBase bombClearFx;
		
		[SerializeField]
		private ParticleBase lightingFx;

		[SerializeField]
		private int bombSize;

		[SerializeField]
		private GameObject hintV;

		[SerializeField]
		private GameObject hintH;

		[SerializeField]
		private bool showDebugInfo;

		/// <summary>
		/// The order matters here. The layout must be set before Setup reads grid.Layout, and
		/// selectedTileTypeInfos must be filled before Prepopulate, because random tile types are
		/// drawn from it.
		/// </summary>
		public void Start() {
			if( this.gameManager != null )
				this.grid.SetLayout( this.gameManager.GetLayoutForMatch3() );

			this.Setup();

			// Get type info
			this.selectedTileTypeInfos = this.tileTypes.GetTypeInfos(this.grid.Layout.TileTypes).ToList();

			// Prepopulate
			if (this.grid.Layout.BoardLayout.Count > 0 || this.grid.Layout.FillEmptyPrePopulate) {
				Prepopulate();
			}

			this.sceneName = this.userSettings.CurrentSceneName;

			// Hands the view and the fade-in and pause callbacks to the base class's Setup
			// overload.
			Setup( this.match3View, OnFadeInComplete, OnPause );

			// Key C completes the game at once through the debug cheats.
			if( this.debugCheats != null ) {
				this.debugCheats.RemoveAllListeners();
				this.debugCheats.AddListener( KeyCode.C, OnCompleted );
			}
		}

		protected override void OnFadeInComplete()
		{
			this.OnFadeInAnimComplete();
		}

		/// <summary>
		/// The flag is true when play resumes; tiles are told they are paused when it is false, and
		/// the goal display is refreshed on resume.
		/// </summary>
		void OnPause( bool isInteractable ) {
			this.IsInteractable = isInteractable;

			this.board.ForEach(
				tile => {
					tile.OnPause( !isInteractable );
				}
			);

			if( isInteractable )
				this.SetTargetAndGoal();
		}

		/// <summary>
		/// Editor drawing of every available match. Gizmos work in this object's local space, so
		/// tile world positions are converted back with InverseTransformPoint, and the color and
		/// matrix are restored afterwards.
		/// </summary>
		public void OnDrawGizmos() {
			var backupColor = UnityEngine.Gizmos.color;
			var backupMatrix = UnityEngine.Gizmos.matrix;
			UnityEngine.Gizmos.matrix = transform.localToWorldMatrix;
			UnityEngine.Gizmos.color = Color.green;

			// Draw out available matches, at the tiles' positions in this object's space
			foreach( var tilePair in this.availableMatches ) {
				if( tilePair.First != null )
					UnityEngine.Gizmos.DrawWireCube( transform.InverseTransformPoint( tilePair.First.transform.position ), this.grid.TileSize );
				if( tilePair.Second != null )
					UnityEngine.Gizmos.DrawWireCube( transform.InverseTransformPoint( tilePair.Second.transform.position ), this.grid.TileSize );
			}

			UnityEngine.Gizmos.color = backupColor;
			UnityEngine.Gizmos.matrix = backupMatrix;
		}

		/// <summary>
		/// Resets score and moves from the layout, then counts filled grid cells. If a goal exists,
		/// it subscribes to the goal's events and lets the goal override the moves shown.
		/// </summary>
		void Setup() {
			this.grid.Setup();
			this.board.Setup();

			this.score = 0;
			this.numMoves = this.grid.Layout.NumMoves;
			this.match3View.ShowMoves( this.numMoves );
			this.match3View.ShowScore( this.score );
			this.numFilled = this.grid.Count( tile => tile.IsFilled );

			this.goalBase = this.grid.Layout.Goal;

			if( this.goalBase != null ) {
				this.goalBase.OutOfMovesEvent += this.OnOutOfMovesEvent;
				this.goalBase.ScoreGoalCompleteEvent += this.OnScoreGoalCompleteEvent;
				this.goalBase.TileGoalCompleteEvent += this.OnTileGoalCompleteEvent;

				this.match3View.ShowMoves( this.goalBase.ShowNumMoves );

				this.SetTargetAndGoal();
			}
		}

		/// <summary>
		/// Shows either the goal's target sprite or a localized label, hiding the other element.
		/// </summary>
		void SetTargetAndGoal() {
			this.match3View.GoalText.text = this.goalBase.GetGoalText();

			var sprite = this.goalBase.GetTargetSprite();

			if( sprite != null ) {
				this.match3View.TargetImage.sprite = sprite;
				this.match3View.TargetLabel.gameObject.SetActive( false );
			}
			else {
				this.match3View.TargetLabel.text = ScriptLocalization.Get( this.goalBase.TargetLabelTerm );
				this.match3View.TargetImage.gameObject.SetActive( false );
			}

			this.match3View.ShowTarget( this.goalBase.GetTargetText( this.board, this.numFilled, this.numMoves ), false );
		}

		/// <summary>
		/// Each goal handler unsubscribes itself, so it runs at most once per subscription; only
		/// running out of moves ends the game.
		/// </summary>
		void OnTileGoalCompleteEvent() {
			this.goalBase.TileGoalCompleteEvent -= this.OnTileGoalCompleteEvent;
		}

		void OnScoreGoalCompleteEvent() {
			this.goalBase.ScoreGoalCompleteEvent -= this.OnScoreGoalCompleteEvent;
		}

		void OnOutOfMovesEvent() {
			this.goalBase.OutOfMovesEvent -= this.OnOutOfMovesEvent;
			this.OnOutOfMoves();
		}

		void OnDestroy() {
			// The goal is a shared asset, so a later play's events must not reach this controller.
			if( this.goalBase != null ) {
				this.goalBase.OutOfMovesEvent -= this.OnOutOfMovesEvent;
				this.goalBase.ScoreGoalCompleteEvent -= this.OnScoreGoalCompleteEvent;
				this.goalBase.TileGoalCompleteEvent -= this.OnTileGoalCompleteEvent;
			}
		}

		/// <summary>
		/// With drop-in animation, the board fills from the drop points using preFillTime and then
		/// starts the hint timer. Otherwise, matches already on the prepopulated board are marked
		/// for clearing now; their cleared events later trigger the refill.
		/// </summary>
		void OnFadeInAnimComplete() {
			if (this.grid.Layout.AnimateDropIn) {
				StartFill( this.grid.Layout.AnimateDropIn, CheckForHint );
			}
			else {
				ClearAllValidMatches();
				FindAllAvailableMatches();
				CheckForHint();
			}

			this.IsInteractable = true;

			this.StartSkipTimer();
		}
		/// <summary>
		/// Restarts the idle timer on every call. No timer is started while there is no available
		/// match.
		/// </summary>
		void CheckForHint() {
			if( this.inactiveTimerCoroutine != null )
				this.StopCoroutine( this.inactiveTimerCoroutine );

			if( !this.availableMatches.Any() )
				return;

			this.inactiveTimerCoroutine = StartCoroutine( CheckHintTimer() );
		}

		/// <summary>
		/// Waits the idle time, then at least one frame, and then until no fill is running, so the
		/// hint never points at tiles that are still falling.
		/// </summary>
		IEnumerator CheckHintTimer() {
			yield return YieldHelpers.Get( this.hintInactiveTimer );

			// Wait til are now interactable
			yield return YieldHelpers.EndOfFrame;
			while( this.coroutineRunning )
				yield return YieldHelpers.EndOfFrame;

			ShowHint();
		}

		void ShowHint() {
			if( !this.availableMatches.Any() )
				return;

			// GetHintPair takes the first entry, so this runs only after the emptiness check
			// above.
			this.hintPair = this.GetHintPair();

			if( this.hintPair != null ) {
				EnableHint( true );
				this.showHintCoroutine = StartCoroutine( ShowHintTimer() );
			}
		}

		void ClearHint() {
			if( this.showHintCoroutine != null )
				this.StopCoroutine( this.showHintCoroutine );

			this.EnableHint( false );
		}

		TilePair GetHintPair() {
			return this.availableMatches.First();
		}

		/// <summary>
		/// Counts down with deltaTime and stops early once the pair is no longer valid, for example
		/// after it was swapped or cleared. It then hides the hint and restarts the idle timer, so
		/// hints keep coming back while the player is idle.
		/// </summary>
		IEnumerator ShowHintTimer() {
			var t = hintTimer;

			while( t > 0 && this.GetIsHintValid() ) {
				t -= Time.deltaTime;
				yield return YieldHelpers.EndOfFrame;
			}

			this.EnableHint( false );

			// Restart check timer
			this.inactiveTimerCoroutine = StartCoroutine( CheckHintTimer() );
		}

		bool GetIsHintValid() {
			if( this.hintPair != null && this.hintPair.GetIsValid() && this.hintPair.First.IsClearable && this.hintPair.Second.IsClearable ) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// The hint is vertical when both tiles share a column; it is placed at their midpoint
		/// under the board's parent. Turning it off also forgets the pair.
		/// </summary>
		void EnableHint( bool isEnabled ) {
			if( isEnabled && this.hintPair != null && this.hintPair.GetIsValid()) {
				var centre = GetCentre( new List<BoardTile> { this.hintPair.First, this.hintPair.Second } );
				var isV = this.hintPair.First.Col == this.hintPair.Second.Col;
				this.hintGameObject = Instantiate( isV ? this.hintV : this.hintH, centre, Quaternion.identity );
				this.hintGameObject.transform.SetParent( this.board.transform.parent );
			}
			else {
				if( this.hintGameObject != null )
					Destroy( this.hintGameObject );

				this.hintGameObject = null;
				this.hintPair = null;
			}
		}

		/// <summary>
		/// Adds the score for the match type. For a power-up it also adds the single-match score
		/// once per tile already in tilesToClear at the moment of the call. For example, with 4
		/// tiles marked and a single-match score of 10, 40 is added on top.
		/// </summary>
		void UpdateScore( Vector3 position, MatchType matchType ) {
			var scoreInfo = this.scoring.GetScoreInfo( matchType );

			if( scoreInfo != null ) {
				this.scoreFloatManager.ShowScoreWithColor( scoreInfo.Score, scoreInfo.Color, position );
				this.score += scoreInfo.Score;
			}
			
			if (matchType.GetIsPowerUp()) {
				scoreInfo = this.scoring.GetScoreInfo( MatchType.MatchSingle );

				if ( scoreInfo != null ) {
					foreach (var tile in this.tilesToClear) {
						this.scoreFloatManager.ShowScoreWithColorAndFadeOut( scoreInfo.Score, scoreInfo.Color, tile.transform.position );
						this.score += scoreInfo.Score;
					}
				}
			}
			

			this.match3View.ShowScore( this.score, true );
		}

		/// <summary>
		/// Places every tile listed in the layout. An empty type name goes through GetTileType(r,
		/// c), which returns null when ensureNoMatches is off, and InstantiateBoardTile then picks
		/// a random type.
		/// </summary>
		void Prepopulate() {
			foreach( var info in this.grid.Layout.BoardLayout ) {
				var r = info.Row;
				var c = info.Col;
				var tileTypeName = info.TileType;

				if (string.IsNullOrEmpty(tileTypeName)) {
					tileTypeName = GetTileType(r, c);
				}

				var boardTile = InstantiateBoardTile(r, c, tileTypeName);
				this.board.SetTile(boardTile, r, c);

				if (info.MatchType != MatchType.None) {
					boardTile.MatchType = info.MatchType;
					boardTile.SetPowerUp();
				}

				if (info.IsLocked) {
					// Locked tiles are not free, so MoveTiles never moves them.
					boardTile.IsFree = false;

					var lockTile = InstantiateLock(info.LockType);

					if (lockTile != null) {
						var x = c * this.grid.TileSize.x;
						var y = r * this.grid.TileSize.y;
						// The lock gets the same local position as its tile, cell times tile size,
						// and is parented without keeping world position so that offset is
						// relative to the board.
						lockTile.transform.localPosition = new Vector3(x, y);
						lockTile.transform.SetParent(this.board.transform, false);
						boardTile.LockTile = lockTile;
						lockTile.BoardTile = boardTile;
						this.lockTiles.Add(lockTile);
					}
				}
			}

			// Fills every playable cell the layout left empty.
			if (this.grid.Layout.FillEmptyPrePopulate) {
				for (var r = 0; r < this.grid.MaxRows; r ++) {
					for (var c = 0; c < this.grid.MaxCols; c ++) {
						if (this.board.GetIsEmpty(r, c) && this.grid.GetIsFree(r, c)) {

							var tileTypeName = GetTileType(r, c);
							var boardTile = InstantiateBoardTile(r, c, tileTypeName);
							this.board.SetTile(boardTile, r, c);
						}
					}
				}
			}
		}

		/// <summary>
		/// Barrier selects the barrier prefab; any other lock type gets oldSlickLockPrefab.
		/// </summary>
		LockTile InstantiateLock(LockType lockType) {
			var prefab = lockType == LockType.Barrier ? (LockTile)this.barrierLockPrefab : this.oldSlickLockPrefab;
			return Instantiate(prefab);
		}

		/// <summary>
		/// Ignores the request while a fill is running; the early return relies on
		/// coroutineRunning, since fillCoroutine is never reset.
		/// </summary>
		void StartFill(bool isPreFill, Action onFillComplete = null) {
			if (this.fillCoroutine != null && this.coroutineRunning)
				// Fill is already running
				return;

			this.fillCoroutine = StartCoroutine(Fill(isPreFill, onFillComplete));
		}

		/// <summary>
		/// Each pass waits, then repeats FillStep until nothing moves or spawns, waiting between
		/// steps. It then clears any matches formed; a pass that clears nothing ends the loop.
		/// </summary>
		IEnumerator Fill( bool isPreFill, Action onFillComplete ) {
			var t = isPreFill ? this.preFillTime : this.fillTime;
			this.coroutineRunning = true;
			var needsRefill = true;

			while( needsRefill ) {
				// Drop tiles
				yield return YieldHelpers.Get( t );

				while( this.FillStep( t ) ) {
					this.isInverse = !this.isInverse;
					yield return YieldHelpers.Get( t );
				}

				needsRefill = this.ClearAllValidMatches();
			}

			// Cleared before FindAllAvailableMatches, which returns early while a fill is marked
			// as running.
			this.coroutineRunning = false;

			this.FindAllAvailableMatches();

			if( onFillComplete != null )
				onFillComplete();

			// Handle out of moves?
			if( !this.IsCompleted && this.noMoreMatchesCoroutine == null ) {
				var isCompleted = this.GetIsCompleted();

				if( isCompleted )
					this.OnCompleted();
				else if( this.availableMatches.Count == 0 ) {
					this.noMoreMatchesCoroutine = StartCoroutine( this.NoMoreMatches() );
				}
			}
		}

		[SuppressMessage( "ReSharper", "CoroutineMethodNamesDoNotEndWithCoroutine" ), SuppressMessage( "ReSharper", "OptionalParameterHierarchyMismatch" )]
		IEnumerator NoMoreMatches() {
			Debug.Log("NO MORE MATCHES!!!");
			this.PlaySfx( "match3_no_more_moves" );

			this.IsInteractable = false;

			PopupMatch3 dialog = null;

			if( this.popupMatch3 != null ) {
				var parent = this.match3View.transform.parent;
				dialog = Instantiate( this.popupMatch3, parent );

				if( dialog != null ) {
					dialog.RectTransform.SetAsFirstSibling();
					yield return dialog.Open( ScriptLocalization.Get( "MATCH3_NO_MORE_MATCHES" ) );
				}
			}

			yield return YieldHelpers.EndOfFrame;

			this.board.ForEach(
				tile => {
					if( !tile.IsLocked ) {
						tile.FadeOut( this.fadeOut ).OnComplete(
							() => {
								this.board.ClearTile( tile.Row, tile.Col );
								Destroy( tile.gameObject );
							}
						);
					}
				}
			);

			yield return YieldHelpers.Get( this.fadeOut + 0.05f );

			if( dialog != null )
				dialog.Close();

			this.StartFill( false );

			this.IsInteractable = true;

			this.noMoreMatchesCoroutine = null;
		}
		
		private void OnExit()
		{
			this.grid.ClearGrid();
			this.board.ClearBoard();
		}

		/// <summary>
		/// Reached through Invoke by name from OnOutOfMoves. Closing the dialog clears the grid and
		/// board, then returns to the map.
		/// </summary>
		public void ShowOutOfMovesDialog() {
			this.dialogNoMoreMoves.Load();
			
			this.dialogNoMoreMoves.OnClose(
				moves => {
					this.OnExit();
					this.ReturnToMap( false );
				}
			);

			this.dialogNoMoreMoves.Open();
		}

		/// <summary>
		/// Skipped while a fill runs because tiles are still moving. Each clearable, unlocked tile
		/// on a playable cell tests its four neighbours, so the same two tiles can appear twice,
		/// once from each side.
		/// </summary>
		void FindAllAvailableMatches() {
			if( this.coroutineRunning )
				return;

			this.availableMatches.Clear();

			for( var r = 0; r < this.grid.MaxRows; r ++ ) {
				for( var c = 0; c < this.grid.MaxCols; c ++ ) {
					if( this.grid.GetIsFree( r, c ) ) {
						var tile = this.board.GetTileAt( r, c );
						
						if (tile == null || !tile.IsClearable || tile.IsLocked)
							continue;

						var matches = this.GetMatches( tile ).ToList();

						foreach( var match in matches ) {
							this.availableMatches.Add( match );
						}
					}
				}
			}

			this.availableMatches.Sort( this.tilePairComparer );
			this.availableMatches.Reverse();
		}

		/// <summary>
		/// Lazy iterator that checks the neighbours above, right, below and left in that order.
		/// Each neighbour that exists and is unlocked is passed by position to board.GetMatches.
		/// Every result with a match type becomes a pair carrying that type and the count of
		/// matched tiles.
		/// </summary>
		IEnumerable<TilePair> GetMatches( BoardTile tile ) {
			{
				var other = this.board.GetTileAtChecked( tile.Row + 1, tile.Col );

				if( other != null && !other.IsLocked) {
					MatchType matchType;
					var matches = this.board.GetMatches( tile, other.Row, other.Col, out matchType );

					if( matchType != MatchType.None ) {
						yield return new TilePair( tile, other ) {
							MatchType = matchType,
							NumMatches = matches.Count
						};
					}
				}
			}
			{
				var other = this.board.GetTileAtChecked( tile.Row, tile.Col + 1 );

				if( other != null && !other.IsLocked ) {
					MatchType matchType;
					var matches = this.board.GetMatches( tile, other.Row, other.Col, out matchType );

					if( matchType != MatchType.None ) {
						yield return new TilePair( tile, other ) {
							MatchType = matchType,
							NumMatches = matches.Count
						};
					}
				}
			}
			{
				var other = this.board.GetTileAtChecked( tile.Row - 1, tile.Col );

				if( other != null && !other.IsLocked ) {
					MatchType matchType;
					var matches = this.board.GetMatches( tile, other.Row, other.Col, out matchType );

					if( matchType != MatchType.None ) {
						yield return new TilePair( tile, other ) {
							MatchType = matchType,
							NumMatches = matches.Count
						};
					}
				}
			}
			{
				var other = this.board.GetTileAtChecked( tile.Row, tile.Col - 1 );

				if( other != null && !other.IsLocked ) {
					MatchType matchType;
					var matches = this.board.GetMatches( tile, other.Row, other.Col, out matchType );

					if( matchType != MatchType.None ) {
						yield return new TilePair( tile, other ) {
							MatchType = matchType,
							NumMatches = matches.Count
						};
					}
				}
			}
		}

		/// <summary>
		/// Row-major scan that marks every match the board reports. A tile caught by two matches is
		/// added to tilesToClear only once. Returns whether anything was marked.
		/// </summary>
		bool ClearAllValidMatches() {
			var clearedMatch = false;

			for( var r = 0; r < this.grid.MaxRows; r ++ ) {
				for( var c = 0; c < this.grid.MaxCols; c ++ ) {
					if( this.grid.GetIsFree( r, c ) ) {
						var tile = this.board.GetTileAt( r, c );

						if( tile != null && tile.IsClearable && !tile.IsLocked ) {
							MatchType matchType;
							var matches = this.board.GetMatches( tile, out matchType );

							if( matchType != MatchType.None ) {
								ClearMatches( tile, matchType, matches );
								clearedMatch = true;
							}
						}
					}
				}
			}

			return clearedMatch;
		}

		/// <summary>
		/// Power-ups inside the match fire first, ordered by their MatchType value. A match bigger
		/// than a plain Match3 keeps matchTile as a new power-up of that type, unless it is locked,
		/// and clears the rest. The new power-up's score is added only if it is unspent.
		/// </summary>
		void ClearMatches( BoardTile matchTile, MatchType matchType, List<BoardTile> matches ) {
			// Process powerups first
			var powerups = GetPowerUps(matches).ToList();
			foreach( var tile in powerups ) {
				this.ClearPowerUp( tile );
			}

			if (matchType != MatchType.Match3) {
				// Powerup
				matches.Remove( matchTile );

				if( !matchTile.IsLocked ) {
					matchTile.MatchType = matchType;
					matchTile.SetPowerUp();

					if (!matchTile.IsPowerUpSpent) {
						UpdateScore( matchTile.transform.position, matchType );
						PlaySfx("match3_powerup");
					}
				}
				else {
					PlaySfx("match3_match_single");
				}

			}
			else {
				// Basic match
				PlaySfx("match3_match_single");
				// A plain match scores at the centre of its tiles.
				UpdateScore( GetCentre( matches ), matchType );
			}

			// Mark all tiles to be cleared 
			foreach (var tile in matches) {
				tile.ClearTile(MatchType.Match3, 0.0f);
				this.tilesToClear.Add(tile);
			}

			// Go through each lock tile and see if it should be unlocked by using adjacent match
			var list = this.lockTiles.ToList();
			foreach (var lockTile in list)
				lockTile.CheckForAdjacentMatchUnlock( matches );
		}

		/// <summary>
		/// Midpoint of the tiles' bounding box in world space. For example, tiles at x 0, 1 and 2
		/// with y 5 give (1, 5).
		/// </summary>
		static Vector2 GetCentre( List<BoardTile> tiles ) {
			var minX = tiles.Min( tile => tile.transform.position.x );
			var maxX = tiles.Max( tile => tile.transform.position.x );
			var minY = tiles.Min( tile => tile.transform.position.y );
			var maxY = tiles.Max( tile => tile.transform.position.y );
			var xExpand = ( maxX - minX ) * 0.5f;
			var yExpand = ( maxY - minY ) * 0.5f;

			var matchedCentre = new Vector2( minX + xExpand, minY + yExpand );
			return matchedCentre;
		}

		/// <summary>
		/// Only unspent, unlocked power-ups fire, lowest MatchType value first.
		/// </summary>
		static IEnumerable<BoardTile> GetPowerUps( IEnumerable<BoardTile> matches ) {
			return matches.Where( tile => tile.IsPowerUp && !tile.IsPowerUpSpent && !tile.IsLocked ).OrderBy( tile => tile.MatchType );
		}

		/// <summary>
		/// Scores first and resets MatchType to None before dispatching. Every real power-up is
		/// marked spent, so GetPowerUps and ClearTile never fire it twice. An unknown type throws.
		/// </summary>
		void ClearPowerUp( BoardTile tile ) {
			var matchType = tile.MatchType;

			this.UpdateScore( tile.transform.position, matchType );
			tile.MatchType = MatchType.None;

			switch( matchType ) {
			case MatchType.None:
				break;
			case MatchType.Match3:
				break;
			case MatchType.MatchV:
				tile.IsPowerUpSpent = true;
				this.ClearTilesV(tile);
				break;
			case MatchType.MatchH:
				tile.IsPowerUpSpent = true;
				this.ClearTilesH(tile);
				break;
			case MatchType.MatchAll:
				tile.IsPowerUpSpent = true;
				this.ClearTilesAll( tile );
				break;
			case MatchType.MatchBomb:
				tile.IsPowerUpSpent = true;
				this.ClearTilesOfSameType( tile );
				break;
			case MatchType.MatchNuke:
				tile.IsPowerUpSpent = true;
				this.ClearTilesInArea( tile );
				break;

			default:
				throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Clears every tile sharing this tile's name. Each other tile waits bombDelay plus its
		/// cell distance times clearDelayTime; with 0.5 and 0.1, a tile 3 cells away clears at 0.8
		/// s. The origin clears last, at the largest delay, or at 0 when no other tile matches.
		/// </summary>
		void ClearTilesOfSameType(BoardTile tile)
		{
			var pos = new Vector2(tile.Col, tile.Row);
			var tilesOfSameType = this.board.GetTilesOfType(tile.name).ToList();
			var maxDelay = 0.0f;

			foreach (var boardTile in tilesOfSameType)
			{
				var boardPos = new Vector2(boardTile.Col, boardTile.Row);
				var dist = Mathf.Abs(Vector2.Distance(boardPos, pos));

				if (boardTile != tile) {
					var delay = bombDelay + dist * clearDelayTime;
					boardTile.ClearTile( MatchType.MatchBomb, delay );
					this.tilesToClear.Add(boardTile);
					maxDelay = Mathf.Max(maxDelay, delay);
				}
			}

			tile.ClearTile( MatchType.MatchBomb, maxDelay );
			this.tilesToClear.Add(tile);

			EmitBombFx( tile, tilesOfSameType.Where( boardTile => boardTile != tile).ToList());
		}

		/// <summary>
		/// Delay grows with straight-line cell distance from the origin, so the area clears outward
		/// from the centre.
		/// </summary>
		void ClearTilesInArea(BoardTile tile)
		{
			var pos = new Vector2(tile.Col, tile.Row);
			var area = this.board.GetTilesInArea(tile.Row, tile.Col, bombSize).ToList();
			
			foreach (var boardTile in area)
			{
				var boardPos = new Vector2(boardTile.Col, boardTile.Row);
				var dist = Mathf.Abs(Vector2.Distance(boardPos, pos));
				boardTile.ClearTile( MatchType.MatchNuke, dist * clearDelayTime );
				this.tilesToClear.Add(boardTile);
			}

			EmitAreaClearFx(tile);
		}

		/// <summary>
		/// The origin tile is marked by both lines; the set keeps it once.
		/// </summary>
		void ClearTilesAll( BoardTile tile ) {
			this.ClearTilesV( tile );
			this.ClearTilesH( tile );
		}

		/// <summary>
		/// Delay is the row distance times clearDelayTime. For example, 3 rows away with 0.05 gives
		/// 0.15 s. The column's row extent is passed to the streak effect.
		/// </summary>
		void ClearTilesV( BoardTile tile ) {
			var tiles = this.board.GetTilesV( tile.Row, tile.Col ).ToList();
			foreach( var boardTile in tiles ) {
				var dist = Mathf.Abs( boardTile.Row - tile.Row );
				boardTile.ClearTile( MatchType.MatchV, dist * this.clearDelayTime );
				this.tilesToClear.Add( boardTile );
			}

			var top = tiles.Max( boardTile => boardTile.Row );
			var bottom = tiles.Min( boardTile => boardTile.Row );
			this.EmitVerticalClearFx(tile, top, bottom );
		}

		/// <summary>
		/// Same as ClearTilesV along the row, with column distance as the delay.
		/// </summary>
		void ClearTilesH( BoardTile tile ) {
			var tiles = this.board.GetTilesH( tile.Row, tile.Col ).ToList();
			foreach( var boardTile in tiles ) {
				var dist = Mathf.Abs( boardTile.Col - tile.Col );
				boardTile.ClearTile( MatchType.MatchH, dist * this.clearDelayTime );
				this.tilesToClear.Add( boardTile );
			}

			var left = tiles.Min( boardTile => boardTile.Col );
			var right = tiles.Max( boardTile => boardTile.Col );
			this.EmitHorizontalClearFx(tile, left, right);
		}
		
		/// <summary>
		/// One burst at the origin plus one bolt per target. Each bolt sits on its target, is
		/// rotated toward the origin and stretched to the distance. It is killed at that tile's
		/// clearing delay plus bombLightingDelay. Every effect is tracked so the refill waits for
		/// it.
		/// </summary>
		void EmitBombFx(BoardTile tile, List<BoardTile> tiles)
		{
			if( this.bombClearFx == null )
				return;

			var p = Instantiate(this.bombClearFx, tile.transform.position, Quaternion.identity );
			p.DestroyEvent += this.OnParticleDestroyEvent;
			this.particles.Add(p);

			foreach( var boardTile in tiles ) {

				Vector3 dir = tile.transform.position - boardTile.transform.position;
				var angle = AngleSigned( dir, Vector3.right, Vector3.back);
				
				var dist = Vector3.Distance(tile.transform.position, boardTile.transform.position);
				Debug.LogFormat("angle {0} dist {1}", angle, dist);
				
				var l = Instantiate(this.lightingFx, boardTile.transform.position, Quaternion.Euler(0, 0, angle));
				l.transform.localScale = new Vector3(dist, 1, 1);
				l.SetKillTime(boardTile.ClearingDelay + this.bombLightingDelay);
				l.DestroyEvent += this.OnParticleDestroyEvent;
				this.particles.Add( l );
				
			}

			this.PlaySfx("match3_match_bomb", bombLightingDelay);
		}
		
		/// <summary>
		/// Signed angle in degrees from v1 to v2 around n, in the range -180 to 180. With n = back
		/// and v2 = right, a v1 pointing up gives 90.
		/// </summary>
		public static float AngleSigned(Vector3 v1, Vector3 v2, Vector3 n) {
			return Mathf.Atan2(Vector3.Dot(n, Vector3.Cross(v1, v2)), Vector3.Dot(v1, v2)) * Mathf.Rad2Deg;
		}
			
			
		void EmitAreaClearFx(BoardTile tile)
		{
			if( this.areaClearFx == null )
				return;

			var p = Instantiate(this.areaClearFx, tile.transform.position, Quaternion.identity );
			p.DestroyEvent += this.OnParticleDestroyEvent;
			this.particles.Add(p);
			
			this.PlaySfx("match3_match_bomb");
		}

		/// <summary>
		/// Sends one streak toward each end of the row that lies beyond the origin. Each streak
		/// travels for distance times clearDelayTime, so it reaches a cell as that cell's delayed
		/// clear fires. The sound plays even without the effect prefab.
		/// </summary>
		void EmitHorizontalClearFx(BoardTile tile, int leftCol, int rightCol) {
			if( this.lineCearFx != null ) {
				if( tile.Col < rightCol ) {
					var p = Instantiate( this.lineCearFx, tile.transform.position, Quaternion.identity );

					if( p != null ) {
						var len = Mathf.Abs( rightCol - tile.Col );
						p.Move( this.grid.GridToWorld( tile.Row, rightCol ), len * this.clearDelayTime );
						p.DestroyEvent += this.OnParticleDestroyEvent;
						this.particles.Add( p );
					}
				}

				if( tile.Col > leftCol ) {
					var p = Instantiate( this.lineCearFx, tile.transform.position, Quaternion.identity );

					if( p != null ) {
						var len = Mathf.Abs( leftCol - tile.Col );
						p.Move( this.grid.GridToWorld( tile.Row, leftCol ), len * this.clearDelayTime );
						p.DestroyEvent += this.OnParticleDestroyEvent;
						this.particles.Add( p );
					}
				}
			}

			this.PlaySfx("match3_match_line");
		}

		/// <summary>
		/// Vertical counterpart of EmitHorizontalClearFx, moving toward the top and bottom rows.
		/// </summary>
		void EmitVerticalClearFx( BoardTile tile, int topRow, int bottomRow ) {
			if( this.lineCearFx != null ) {
				if( tile.Row < topRow ) {
					var p = Instantiate( this.lineCearFx, tile.transform.position, Quaternion.identity );

					if( p != null ) {
						var len = Mathf.Abs(topRow - tile.Row);
						p.Move( this.grid.GridToWorld(topRow, tile.Col), len * this.clearDelayTime );
						p.DestroyEvent += this.OnParticleDestroyEvent;
						this.particles.Add( p );
					}
				}

				if( tile.Row > bottomRow ) {
					var p = Instantiate( this.lineCearFx, tile.transform.position, Quaternion.identity );

					if( p != null ) {
						var len = Mathf.Abs( bottomRow - tile.Row );
						p.Move( this.grid.GridToWorld( bottomRow, tile.Col ), len * this.clearDelayTime );
						p.DestroyEvent += this.OnParticleDestroyEvent;
						this.particles.Add( p );
					}
				}
			}

			this.PlaySfx("match3_match_line");
		}

		/// <summary>
		/// The extra power-up effect is added for tiles cleared by any type other than Match3.
		/// </summary>
		void EmitTileClearFx( BoardTile tile ) {
			if( this.tileClearingFx == null )
				return;

			var p = Instantiate( this.tileClearingFx, tile.transform.position, Quaternion.identity );
			p.name = string.Format( "{0}-{1}", this.tileClearingFx.name, tile.name );
			p.DestroyEvent += this.OnParticleDestroyEvent;
			this.particles.Add( p );

			if( this.powerupClearingFx == null || tile.ClearingMatchType == MatchType.Match3 )
				return;

			var p2 = Instantiate( this.powerupClearingFx, tile.transform.position, Quaternion.identity );
			p2.DestroyEvent += this.OnParticleDestroyEvent;
			this.particles.Add( p2 );
		}

		/// <summary>
		/// Removing the entry is what lets WaitForAllClearedCoroutine finish.
		/// </summary>
		void OnParticleDestroyEvent( ParticleBase particleBase ) {
			particleBase.DestroyEvent -= this.OnParticleDestroyEvent;
			this.particles.Remove( particleBase );
		}

		/// <summary>
		/// Both steps always run; the result is true if either moved or spawned a tile, which keeps
		/// Fill stepping.
		/// </summary>
		public bool FillStep( float t ) {
			var movedTile = false;

			// Move tiles down and diagonally down
			movedTile |= this.MoveTiles( t );

			// Generate tiles
			movedTile |= this.GenerateDropTiles( t );

			return movedTile;
		}

		/// <summary>
		/// Falling goes to row - 1, so row 0 never moves. Scanning upward from row 1 moves a column
		/// down by at most one cell per tile each step. A free tile tries straight down first;
		/// diagonals are tried only when that is blocked, with the side order set by isInverse.
		/// </summary>
		bool MoveTiles( float t ) {
			var moved = false;
			
			for( var r = 1; r < this.grid.MaxRows; r ++ ) {
				for( var c = 0; c < this.grid.MaxCols; c ++ ) {
					var tile = this.board.GetTileAt( r, c );

					if( tile != null && tile.IsFree ) {
						if( this.GetCanMoveDown( r, c ) ) {
							this.board.ClearTile( r, c );
							this.MoveTile( tile, r - 1, c, t, this.fillEasing );
							moved = true;
						}
						else {
							if( this.isInverse ) {
								if( this.GetCanMoveRightAndDown( r, c ) ) {
									this.board.ClearTile( r, c );
									this.MoveTile( tile, r - 1, c + 1, t, this.fillEasing );
									moved = true;
								}
								else if( this.GetCanMoveLeftAndDown( r, c ) ) {
									this.board.ClearTile( r, c );
									this.MoveTile( tile, r - 1, c - 1, t, this.fillEasing );
									moved = true;
								}
							}
							else {
								if( this.GetCanMoveLeftAndDown( r, c ) ) {
									this.board.ClearTile( r, c );
									this.MoveTile( tile, r - 1, c - 1, t, this.fillEasing );
									moved = true;
								}
								else if( this.GetCanMoveRightAndDown( r, c ) ) {
									this.board.ClearTile( r, c );
									this.MoveTile( tile, r - 1, c + 1, t, this.fillEasing );
									moved = true;
								}
							}
						}
					}
				}
			}

			return moved;
		}

		/// <summary>
		/// A side cell counts as an obstacle when it is an unplayable cell with no tile, or a
		/// playable cell holding a locked tile. Tiles slide diagonally only past such obstacles.
		/// </summary>
		bool GetCanMoveDiagonally( int row, int col ) {
			// Not a free tile and no BoardTile
			var boardTile = this.board.GetTileAt( row, col );
			return boardTile == null && !this.grid.GetIsFree( row, col ) ||
			       boardTile != null && (boardTile.IsLocked && this.grid.GetIsFree( row, col ));
		}

		/// <summary>
		/// Each drop point in the layout may spawn one tile per step. The result is true when any
		/// spawn cell below was free.
		/// </summary>
		bool GenerateDropTiles( float t ) {
			var filled = false;

			foreach( var info in this.grid.Layout.DropsLayout )
				filled |= this.GenerateDropTiles( info.Row, info.Col, t );

			return filled;
		}

		bool GenerateDropTiles( int row, int col, float t ) {
			if( !this.GetCanDropTile( row, col ) )
				return false;

			// The type is checked against row - 1 because that is where the new tile lands.
			var tileType = GetTileType( row - 1, col );
			var tile = this.InstantiateBoardTile( row, col, tileType );

			if( tile != null ) {
				// Start off above tile spot and let falling logic drop it
				tile.FadeIn( t );
				this.MoveTile( tile, row - 1, col, t, this.fillEasing );
			}

			return true;
		}

		/// <summary>
		/// Returns null when ensureNoMatches is off. Otherwise it redraws while board.GetCanMatch
		/// reports a match, up to ensureNoMatchesAttempts extra times, then keeps the last draw
		/// either way. With 3 attempts, at most 4 types are drawn.
		/// </summary>
		string GetTileType(int row, int col) {
			if (!this.ensureNoMatches)
				return null;

			var count = this.ensureNoMatchesAttempts;
			var typeInfo = GetTileType();

			while (count-- > 0 && this.board.GetCanMatch(typeInfo.Name, row, col))
				typeInfo = GetTileType();

			return typeInfo.Name;
		}

		bool GetCanDropTile( int row, int col ) {
			return this.GetIsTileFree( row - 1, col );
		}

		bool GetCanMoveDown( int row, int col ) {
			return this.GetIsTileFree( row - 1, col );
		}

		bool GetCanMoveLeftAndDown( int row, int col ) {
			return this.GetIsTileFree( row - 1, col - 1) && this.GetCanMoveDiagonally( row, col - 1 );
		}

		bool GetCanMoveRightAndDown( int row, int col ) {
			return this.GetIsTileFree( row - 1, col + 1) && this.GetCanMoveDiagonally( row, col + 1 );
		}

		/// <summary>
		/// A cell is free only if it is inside the bounds, playable and holds no tile.
		/// </summary>
		bool GetIsTileFree( int row, int col ) {
			if( !this.grid.GetIsInsideGridBounds( row, col ) )
				return false;

			if( !this.grid.GetIsFree( row, col ) )
				return false;

			return this.board.GetIsEmpty( row, col );
		}

		/// <summary>
		/// Updates the board map and the tile's coordinates before the tween starts, so game logic
		/// sees the tile in its new cell while it animates. Callers clear or overwrite the old
		/// cell.
		/// </summary>
		void MoveTile( BoardTile tile, int row, int col, float time, Ease easing, Action onComplete = null ) {
			this.board.SetTile( tile, row, col );
			tile.Row = row;
			tile.Col = col;

			tile.Move( this.grid.GridToLocal( row, col ), time, onComplete, easing );
		}

		/// <summary>
		/// Positions the tile at cell times tile size relative to the board. A null or empty name
		/// draws a random type from the level's selection; a named type is looked up among all
		/// types. Then it wires the tile's input and clearing events to this controller.
		/// </summary>
		BoardTile InstantiateBoardTile( int r, int c, string tileTypeName = null ) {
			if( this.boardTilePrefab == null )
				return null;

			var boardTile = Instantiate( this.boardTilePrefab );

			if( boardTile != null ) {
				var x = c * this.grid.TileSize.x;
				var y = r * this.grid.TileSize.y;
				boardTile.transform.localPosition = new Vector3( x, y );
				boardTile.transform.SetParent( this.board.transform, false );

				var tileType = string.IsNullOrEmpty(tileTypeName) ? this.GetTileType() : this.GetTileType(tileTypeName);
				boardTile.Init( tileType );
				boardTile.Row = r;
				boardTile.Col = c;

				boardTile.SelectedEvent += this.OnTileSelected;
				boardTile.ClearedEvent += this.ClearTile;
				boardTile.UnlockedEvent += this.OnUnlockedTile;
				boardTile.ClearingEvent += this.OnTileClearing;
				boardTile.OverEvent += this.OnTileDrag;
			}

			return boardTile;
		}

		/// <summary>
		/// Polls every fixed update until all effects are gone and the board reports clearing done,
		/// then refills. The flag stops WaitForAllCleared from starting a second copy.
		/// </summary>
		IEnumerator WaitForAllClearedCoroutine() {
			this.isWaitingForAllCleared = true;

			// Wait til all particles done before trying to fill
			while( this.particles.Count > 0 )
				yield return YieldHelpers.FixedUpdate;

			while( !this.board.GetAllClearingCompleted() )
				yield return YieldHelpers.FixedUpdate;

			this.StartFill( false, null );

			this.isWaitingForAllCleared = false;
		}

		/// <summary>
		/// Stops every coroutine, including hint and fill, and shows the completion dialog one
		/// second later; Invoke calls it by name.
		/// </summary>
		void OnCompleted() {
			this.IsCompleted = true;
			this.IsInteractable = false;

			this.StopAllCoroutines();
			
			this.Invoke( "ShowPuzzleCompleteDialog", 1.0f );
		}
		
		void OnOutOfMoves() {
			this.IsCompleted = true;
			this.IsInteractable = false;

			this.StopAllCoroutines();
			
			this.Invoke( "ShowOutOfMovesDialog", 1.0f );
		}

		bool GetIsCompleted() {
			return this.goalBase.GetIsGoalComplete( this.board, this.score, this.numFilled, this.numMoves );
		}

		/// <summary>
		/// In one-click mode a press fires the tile at once. Otherwise a press stores the
		/// selection, a release clears it, and the hint is reset either way.
		/// </summary>
		void OnTileSelected( BoardTile tile, bool isSelected ) {
			if(!this.IsInteractable)
				return;

			if( this.oneClickPowerUps ) {
				if( isSelected )
					this.ClearPowerUp( tile );
			}
			else {
				this.SelectedTile1 = isSelected ? tile : null;
				this.ClearHint();
				this.CheckForHint();
			}
		}

		/// <summary>
		/// Runs when the pointer passes over a tile during a drag. It swaps only with a stored
		/// selection that differs from this tile, with both unlocked and clearable. The selection
		/// is dropped after one attempt even when the tiles are not adjacent.
		/// </summary>
		public void OnTileDrag( BoardTile tile ) {
			if(!this.IsInteractable)
				return;

			if(this.SelectedTile1 == null)
				return;

			if(this.SelectedTile1 == tile)
				return;

			if(this.SelectedTile1.IsLocked || tile.IsLocked)
				return;
			
			if (!this.SelectedTile1.IsClearable || !tile.IsClearable)
				return;

			CheckAndSwapTiles(tile);
			this.SelectedTile1 = null;
		}

		/// <summary>
		/// After the swap animation, both tiles are checked in their new cells. If neither matches,
		/// the swap is undone. A match costs one move unless moves are unlimited, and the count
		/// never goes below 0.
		/// </summary>
		void CheckAndSwapTiles( BoardTile tile ) {
			if (SelectedTile1.GetIsAdjacent(tile)) {
				this.SwapTiles( this.SelectedTile1, tile, ( tileA, tileB ) => {
					var didMatch = false;
					MatchType aMatchType;
					var aMatches = this.board.GetMatches( tileA, out aMatchType );

					if( aMatchType != MatchType.None ) {
						this.ClearMatches( tileA, aMatchType, aMatches );
						didMatch = true;
					}

					MatchType bMatchType;
					var bMatches = this.board.GetMatches( tileB, out bMatchType );

					if( bMatchType != MatchType.None ) {
						this.ClearMatches( tileB, bMatchType, bMatches );
						didMatch = true;
					}

					if( !didMatch ) { 
						this.StartCoroutine( this.SwapTilesBack( tileA, tileB ) );
					}
					else if( !this.grid.Layout.UnlimitedMoves ) {
						this.numMoves = Mathf.Max(0, this.numMoves - 1);
						this.match3View.ShowMoves( this.numMoves );
					}
				} );
			}
		}

		IEnumerator SwapTilesBack( BoardTile tileA, BoardTile tileB ) {
			// Both tiles are marked not free during the pause so MoveTiles leaves them in place.
			tileA.IsFree = tileB.IsFree = false;

			yield return YieldHelpers.Get( this.swapDelayTime );

			tileA.IsFree = tileB.IsFree = true;

			this.SwapTiles( tileA, tileB, ( a, b ) => { } );

			this.PlaySfx( "match3_swap_back" );
		}

		void SwapTiles( BoardTile tileA, BoardTile tileB, Action<BoardTile, BoardTile> onComplete ) {
			Debug.Log( string.Format( "SWAP {0} <-> {1}", tileA, tileB ) );

			// tileA's cell is saved because the first MoveTile overwrites its coordinates. Only
			// tileB's tween reports completion; both use swapTime, so they finish together.
			var r = tileA.Row;
			var c = tileA.Col;

			this.MoveTile( tileA, tileB.Row, tileB.Col, this.swapTime, swapEasing );
			this.MoveTile( tileB, r, c, this.swapTime, swapEasing, () => { onComplete( tileA, tileB ); } );
		}

		/// <summary>
		/// Runs when a tile starts clearing. A filled grid cell under it is emptied and counted
		/// down once, and the goal display updates.
		/// </summary>
		void OnTileClearing( BoardTile tile ) {
			var gridTile = this.grid.GetTileAt( tile.Row, tile.Col );

			if( gridTile != null && gridTile.IsFilled ) {
				gridTile.ClearFilled();
				this.numFilled --;
			}

			this.match3View.ShowTarget( this.goalBase.GetTargetText( this.board, this.numFilled, this.numMoves ), true );
			this.EmitTileClearFx( tile );
		}

		/// <summary>
		/// The lock's sound depends on its type; the tile stays on the board and the lock is
		/// forgotten.
		/// </summary>
		void OnUnlockedTile( BoardTile tile, LockTile lockTile ) {
			this.EmitTileClearFx( tile );

			// Remove so will not be cleared when all are cleared
			this.tilesToClear.Remove( tile );

			if( lockTile is BarrierLockTile )
				PlaySfx("match3_clear_barrier");
			else
				PlaySfx("match3_clear_oilslick");

			this.lockTiles.Remove( lockTile );
		}

		/// <summary>
		/// Handler for a tile's cleared event. An unspent power-up caught by another clear fires
		/// here, which chains blasts. Removing the last marked tile starts the wait before the
		/// refill.
		/// </summary>
		void ClearTile( BoardTile tile ) {
			this.goalBase.OnTileCleared( tile );
			this.match3View.ShowTarget( this.goalBase.GetTargetText( this.board, this.numFilled, this.numMoves ), true );

			if( tile.IsPowerUp && !tile.IsPowerUpSpent )
				this.ClearPowerUp( tile );

			this.board.ClearTile( tile.Row, tile.Col );
			Destroy( tile.gameObject );

			this.tilesToClear.Remove( tile );

			if( this.tilesToClear.Count == 0 )
				this.WaitForAllCleared();
		}

		void WaitForAllCleared() {
			if( this.isWaitingForAllCleared )
				return;

			StartCoroutine( this.WaitForAllClearedCoroutine() );
		}

		/// <summary>
		/// Looks up a type by name, ignoring case, among all types, not just the level's selection.
		/// It returns null when no type matches.
		/// </summary>
		TileTypeInfo GetTileType( string tileTypeName ) {
			return this.tileTypes.TileTypeInfos.SingleOrDefault( info => info.Name.Equals( tileTypeName, StringComparison.OrdinalIgnoreCase ) );
		}

		/// <summary>
		/// The integer Random.Range excludes its maximum, so the index runs from 0 to Count - 1.
		/// </summary>
		TileTypeInfo GetTileType() {
			var index = Random.Range( 0, this.selectedTileTypeInfos.Count );
			return this.selectedTileTypeInfos[index];
		}
	}
}
