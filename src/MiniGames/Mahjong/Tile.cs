/*
 * Drives one Mahjong tile's sprite layers, click handling and DOTween animations. A click on a
 * free, active, interactable tile toggles its highlight and raises SelectedEvent, while a click on
 * a blocked tile shakes it. SetIsFree fades a dark shade in or out, and EnableHint adds a looping
 * shine. OnMatched plays particles, a punch and a fade, then destroys the tile. The face sprite
 * comes from the TileSet's entry for Value.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace RoadTrip2017.MiniGames.Mahjong {

	[ExecuteInEditMode]
	public class Tile : MonoBehaviour {

		private static readonly ILogger log = Debug.unityLogger;
	
		/// <summary>
		/// White with zero alpha: the starting color for highlight and shade fade-ins.
		/// </summary>
		private static readonly Color transparent = new Color(1f, 1f, 1f, 0f);
		
		/// <summary>
		/// Kept so a new shake starts only when the last one has stopped.
		/// </summary>
		private Tweener doShakePosition;

		[SerializeField]
		private SpriteRenderer blank;
		[SerializeField]
		private SpriteRenderer face;
		[SerializeField]
		private SpriteRenderer highlight;
		[SerializeField]
		private SpriteRenderer shade;
		[SerializeField]
		private SpriteRenderer shadow;
		[SerializeField, HideInInspector]
		private TileSet tileSet;
		[SerializeField, HideInInspector]
		private string value;
		[SerializeField]
		private float shadeDurationIn;
		[SerializeField]
		private float shadeDurationOut;
		[SerializeField, Range(0.05f, 1.0f)]
		private float lightSize;
		[SerializeField]
		private float lightMin;
		[SerializeField]
		private float lightMax;
		[SerializeField]
		private float lightDuration;
		[SerializeField, Range(0f, 1f)]
		private float matchFadeOutDuration;
		[SerializeField, Range(0f, 1f)]
		private float punchScaleDuration;
		[SerializeField]
		private Vector3 punchScale;
		[SerializeField]
		private GameObject particlePrefab;

		public event Action<Tile> SelectedEvent;

		public int Order { get; set; }

		public string Value {
			get { return value; }
			set {
				this.value = value;
			}
		}

		public TileSet TileSet {
			get { return tileSet; }
			set { tileSet = value; }
		}
	
		public TilePosition Position { get; set; }
	
		public Vector3 GridPosition { get; set; }

		/// <summary>
		/// Row, Col and Layer read 0 while Position is unset.
		/// </summary>
		public int Row {
			get { return Position != null ? Position.Row : 0; }
		}

		public int Col {
			get { return Position != null ? Position.Col : 0; }
		}

		public int Layer {
			get { return Position != null ? Position.Layer : 0; }
		}
	
		public bool IsFree { get; set; }

		public bool IsActive { get; set; }

		public bool IsInteractable { get; set; }

		public bool IsSelected { get; set; }

		public int Index { get; set; }
		
		/// <summary>
		/// The effect goes on both the face child and this object; a null face only skips the
		/// child.
		/// </summary>
		public void EnableHint(bool isEnabled) {
			if (isEnabled) {
				if (face != null) {
					AddHintEffect(face.gameObject);
				}
				AddHintEffect(gameObject);
			}
			else {
				if (face != null) {
					RemoveHintEffect(face.gameObject);
				}
				RemoveHintEffect(gameObject);
			}
		}

		private void AddHintEffect(GameObject go) {
			var fxShinyReflect = go.GetComponent<_2dxFX_Shiny_Reflect>() ?? go.AddComponent<_2dxFX_Shiny_Reflect>();
			fxShinyReflect.UseShinyCurve = false;
			// Exceptions from CallUpdate are ignored so that the light settings below are still
			// applied.
			try {
				fxShinyReflect.CallUpdate();
			}
			catch (Exception) {
			}
			fxShinyReflect.Light = lightMin;
			fxShinyReflect.LightSize = lightSize;
			// Yoyo loop that never ends. Its target is this Tile, so OnPause pauses it and
			// RemoveHintEffect kills it.
			DOTween.To(() => fxShinyReflect.Light, (newValue) => fxShinyReflect.Light = newValue, lightMax, lightDuration).SetLoops(-1, LoopType.Yoyo).SetTarget(this);
		}

		private void RemoveHintEffect(GameObject go) {
			DOTween.Kill(this);
			// Removed at once, so a hint shown again in the same frame gets a new effect.
			DestroyImmediate(go.GetComponent<_2dxFX_Shiny_Reflect>());
		}
		
		public void OnPause(bool isPaused) {
			// Pauses or resumes the tweens whose target is this Tile: the hint's light loops.
			if (isPaused) {
				DOTween.Pause(this);
			}
			else {
				DOTween.Play(this);
			}
		}
	
		/// <summary>
		/// Hides the face when there is no TileSet or no Value. If the set has no entry for the
		/// value, the face stays visible with its current sprite. The GameObject is renamed to
		/// index:set-value.
		/// </summary>
		public void UpdateTileFace() {
			if (tileSet == null || string.IsNullOrEmpty(value)) {
				face.gameObject.SetActive(false);
				return;
			}
			face.gameObject.SetActive(true);
			var tileInfo = tileSet.GetTileInfoForValue(value);
			if (tileInfo != null) {
				face.sprite = tileInfo.Sprite;
			}
			name = string.Format("{0}:{1}-{2}", Index, tileSet.name, value);
		}
	
		/// <summary>
		/// A free tile toggles its selection before SelectedEvent fires, so handlers see the new
		/// IsSelected.
		/// </summary>
		public void OnMouseDown() {
			if (!IsActive || !IsInteractable) {
				return;
			}
			if (IsFree) {
				SetIsSelected(!IsSelected);
				OnSelectedEvent(this);
				return;
			}
			else if (doShakePosition == null || (doShakePosition != null && !doShakePosition.IsPlaying())) {
				doShakePosition = transform.DOShakePosition(1f, new Vector3(0.25f, 0.0f, 0.0f), 5, 90, false);
			}
		}

		public void ClearHighlight() {
			highlight.gameObject.SetActive(false);
		}
	
		public void SetIsSelected(bool isSelected) {
			IsSelected = isSelected;
			if (isSelected) {
				// A fade-out still running would hide the highlight again when it completes.
				highlight.DOKill();
				highlight.gameObject.SetActive(true);
				highlight.color = transparent;
				highlight.DOFade(1f, 0.2f);
				return;
			}
			// Deselecting a hidden highlight does nothing; otherwise the highlight fades to 0 over
			// 0.2 seconds and is hidden when the fade completes.
			if (highlight.gameObject.activeInHierarchy) {
				highlight.DOFade(0f, 0.2f)
					.OnComplete(() => {
						highlight.gameObject.SetActive(false);
					});
			}
		}
	
		/// <summary>
		/// Layers from back to front: shadow at tileOrder, blank at +1, face at +2, shade and
		/// highlight at +3. Tiles whose orders are less than 4 apart let their layers interleave.
		/// </summary>
		public void UpdateOrder(int tileOrder) {
			Order = tileOrder;
			blank.sortingOrder = tileOrder + 1;
			shadow.sortingOrder = tileOrder;
			face.sortingOrder = tileOrder + 2;
			shade.sortingOrder = tileOrder + 3;
			highlight.sortingOrder = tileOrder + 3;
		}

		public void ShowShadow(bool isShown) {
			shadow.gameObject.SetActive(isShown);
		}
	
		public bool GetIsMatch(Tile other) {
			return TileSet.GetIsMatch(this, other);
		}


		/// <summary>
		/// Not free: fades a hidden shade in from transparent. Free: fades a visible shade out and
		/// hides it afterwards. A call that matches the current visibility does nothing.
		/// </summary>
		public void SetIsFree(bool isFree) {
			IsFree = isFree;
			if (!isFree) {
				if (!shade.gameObject.activeInHierarchy) {
					shade.gameObject.SetActive(true);
					shade.color = transparent;
					shade.DOFade(1f, shadeDurationIn);
				}
				return;
			}
			if (shade.gameObject.activeInHierarchy) {
				shade.DOFade(0f, shadeDurationOut)
					.OnComplete(() => {
						shade.gameObject.SetActive(false);
					});
			}
		}

		/// <summary>
		/// The copy to a local means a handler removed between the null check and the call doesn't
		/// cause a call on null.
		/// </summary>
		protected virtual void OnSelectedEvent(Tile tile) {
			var handler = SelectedEvent;
			if (handler != null) {
				handler(tile);
			}
		}

		public override string ToString() {
			return string.Format("{0}:{1} r{2} c{3} l{4}", TileSet, Value, Row, Col, Layer);
		}

		/// <summary>
		/// Runs in order: spawn particles at the tile with sorting order 90000, punch the scale,
		/// fade out, then destroy the GameObject.
		/// </summary>
		public void OnMatched() {
			var sequence = DOTween.Sequence();
			sequence.AppendCallback(() => {
				if (particlePrefab != null) {
					var instance = Instantiate(particlePrefab, transform.position, Quaternion.identity);
					var instancePS = instance.GetComponent<ParticleSystem>();
					var instanceRender = instancePS.GetComponent<Renderer>();
					instanceRender.sortingOrder = 90000;
				}
			});
			sequence.Append(transform.DOPunchScale(punchScale, punchScaleDuration));
			sequence.Append(FadeOut(matchFadeOutDuration));
			sequence.OnComplete(() => Destroy(gameObject));
		}

		/// <summary>
		/// Hides the shade at once and fades shadow, blank and face together. Only the face tween
		/// is returned, so a sequence waits on that one.
		/// </summary>
		public Tweener FadeOut(float duration) {
			shade.gameObject.SetActive(false);
			shadow.DOFade(0f, duration);
			blank.DOFade(0f, duration);
			return face.DOFade(0f, duration);
		}
	}
}
