/*
 * Shared base for a puzzle mini-game's controller. Setup wires the view's options and skip
 * buttons, fades the view in with input locked, then unlocks input and runs the caller's callback.
 * StartSkipTimer runs a countdown on the view that enables the skip button when it finishes, and
 * the options dialog pauses and resumes that countdown. A confirmed skip and the closing of the
 * puzzle-complete dialog both lead to ReturnToMap, which records progress, fades out and reloads
 * the map.
 */
using DG.Tweening;
using RoadTrip2017.Audio;
using RoadTrip2017.Game;
using RoadTrip2017.User;
using RoadTrip2017.Views;
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

#pragma warning disable 0649

namespace RoadTrip2017.Controllers
{
	public abstract class MiniGameBase : MonoBehaviour
	{
		public bool IsPaused { get; set; }
		public bool IsCompleted { get; set; }

		[InjectOptional] protected DebugCheats debugCheats;
		[Inject] protected GameManager gameManager;
		[Inject] protected CacheSceneLevels cachedSceneLevels;
		[Inject] protected UserSettings userSettings;
		[Inject] protected PlayerProfiles playerProfiles;
		[Inject] protected ViewManager viewManager;
		[Inject] BonusPuzzles bonusPuzzles;
		[Inject] protected SfxPlayer sfxPlayer;

		[InjectOptional] protected ScoreFloatManager scoreFloatManager;

		[SerializeField] protected DialogPuzzleComplete dialogPuzzleComplete;
		[SerializeField] DialogOptions dialogOptions;
		[SerializeField] DialogSettings dialogSettings;
		[SerializeField] DialogConfirmation dialogConfirmation;

		[SerializeField, Range(0, 300)] float skipDuration;

		[SerializeField, Range(0,1)] float fadeInDuration;
		[SerializeField, Range(0,1)] float fadeOutDuration;

		protected readonly System.Random random = new System.Random();

		Views.MiniGameBase viewBase;
		/// <summary>
		/// Stored by Setup, so Setup must run before any button handler or dialog method. It is
		/// called with false when a dialog takes over and with true when play resumes.
		/// </summary>
		Action<bool> onPauseAction;

		protected string sceneName;
		/// <summary>
		/// Cleared in its own completion callback, so PauseSkipTimer does nothing before
		/// StartSkipTimer runs or once the skip button is enabled.
		/// </summary>
		Tweener skipTimer;

		public void Setup( Views.MiniGameBase miniGameView, Action onFadeInComplete, Action<bool> onPause )
		{
			viewBase = miniGameView;
			onPauseAction = onPause;

			// Clear variable in case it was set during editor with 'Load Last Scene' flag turned on
            if ( gameManager != null )
            {
                gameManager.IsPuzzleSkipped = false;
            }

            // Listeners are cleared first so that a repeated Setup does not add duplicate
            // handlers, which would open a dialog twice per click.
            miniGameView.OptionsButton.onClick.RemoveAllListeners();
			miniGameView.OptionsButton.onClick.AddListener( OnOptionsButtonClicked );
			miniGameView.SkipButton.onClick.RemoveAllListeners();
			miniGameView.SkipButton.onClick.AddListener( OnSkipButtonClicked );

			// Input stays locked for the whole fade. The fade callback re-enables only the options
			// button; the skip button waits for the skip timer.
			miniGameView.OptionsButton.interactable = false;
			miniGameView.SkipButton.interactable = false;
			miniGameView.IsInteractable = false;

			miniGameView.FadeIn( fadeInDuration ).OnComplete( () =>
			{
				miniGameView.Overlay.gameObject.SetActive( false );
				miniGameView.IsInteractable = true;
				miniGameView.OptionsButton.interactable = true;

				onFadeInComplete();
			} );
		}

		public void StartSkipTimer()
		{
			skipTimer = viewBase.StartSkipTimer( skipDuration ).OnComplete( () => 
			{
				viewBase.SkipButton.interactable = true;
				skipTimer = null;
			} );
		}

		void PauseSkipTimer( bool isPaused )
		{
			if ( skipTimer == null )
				return;

			// A killed tween is no longer active, so Pause and Play are only called on a live
			// timer.
			if ( skipTimer.IsActive() )
			{
				if ( isPaused )
					skipTimer.Pause();
				else
					skipTimer.Play();
			}
		}

        void OnSkipButtonClicked()
        {
			PlaySfx( "click" );

			viewBase.IsInteractable = false;
			onPauseAction( false );

			dialogConfirmation.Load().SetTitle( viewBase.TitleText.text )
				.SetBody( I2.Loc.ScriptLocalization.Get( "SKIP_PUZZLE" ) )
				.OnClose( dialog =>
				{
					// Yes returns to the map as skipped. Any other result restores input and
					// resumes the game.
					if ( dialog.Result == DialogResult.Yes )
					{
						ReturnToMap( true );
					}
					else
					{
						viewBase.IsInteractable = true;
						onPauseAction( true );
					}
				} );

			dialogConfirmation.Open();
        }

        void OnOptionsButtonClicked()
        {
			PauseSkipTimer( true );
			onPauseAction( false );
			viewBase.IsInteractable = false;

			dialogSettings.Load();
			dialogSettings.OnClose( options =>
			{
				viewBase.IsInteractable = true;
				onPauseAction( true );

				PauseSkipTimer( false );
			} );

			dialogSettings.Open();
        }

        protected void ReturnToMap( bool wasSkipped = false )
        {
            gameManager.IsPuzzleSkipped = wasSkipped;

			// On the bonus map a puzzle is marked played only when it was finished, not skipped.
			// On other maps, completion is reported to the scene cache only if a scene name is set
			// and the cache was injected.
			if ( gameManager.Map.Equals( "bonusMap" ) )
			{
				if ( !wasSkipped )
					bonusPuzzles.SetPlayed( gameManager.ResourcePath );
			}
			else if ( !string.IsNullOrEmpty( sceneName ) && cachedSceneLevels != null )
			{
				cachedSceneLevels.OnGameModeComplete( sceneName, playerProfiles.GetPlayerProfileDataPath() );
			}

			// stop all coroutines to prevent further logic running while transitioning
			StopAllCoroutines();
			viewBase.FadeOut( fadeOutDuration ).OnComplete( () =>
			{
				if ( gameManager != null )
				{
					// The map is loaded first, and the puzzle scene is unloaded only in the load
					// callback.
					gameManager.LoadMap( gameManager.Map, () =>
					{
						gameManager.UnloadPuzzleGame();
					} );
				}
			} );
        }

		public void ShowPuzzleCompleteDialog()
		{
			PauseSkipTimer( true );

			onPauseAction( false );
			viewBase.IsInteractable = false;

			dialogPuzzleComplete.Load();
			// Any close result returns to the map as not skipped.
			dialogPuzzleComplete.OnClose( dialog => 
			{
				ReturnToMap();
			} );

			dialogPuzzleComplete.Open();
		}

		/// <summary>
		/// This and both PlaySfx overloads do nothing when no SfxPlayer was injected.
		/// </summary>
		public void PlayOnly( string sfxId )
		{
			if ( sfxPlayer != null )
			{
				sfxPlayer.PlayOnly( sfxId );
			}
		}

		public void PlaySfx( string sfxId )
		{
			if ( sfxPlayer != null )
			{
				sfxPlayer.Play( sfxId );
			}
		}

		public void PlaySfx( string sfxId, float delay )
		{
			if ( sfxPlayer != null )
			{
				sfxPlayer.PlayDelayed( sfxId, delay );
			}
		}

		protected abstract void OnFadeInComplete();
	}
}
