/*
 * Plays the found animation for a special item using DOTween sequences. The override punches the
 * item, moves it to the world origin, and then raises ShowShieldEvent. The overload with a shield
 * image fades the sprite into a copy of that image. It then flies the copy to the image's place,
 * matching its rotation and scale, fades it out, and finally reports completion to itemBase.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace RoadTrip2017.Game
{
	public class SpecialItem : Item
	{
		[SerializeField]
		[Range(0, 2)]
		private float moveInDuration;
		[SerializeField]
		[Range(0, 2)]
		private float moveOutDuration;
		[SerializeField]
		[Range(0, 2)]
		private float rotationDuration;
		[SerializeField]
		[Range(0, 2)]
		private float scaleDuration;
		[SerializeField]
		[Range(0, 2)]
		private float fadeDuration;
		[SerializeField]
		[Range(0, 1)]
		private float fadeOutDuration;
		[SerializeField]
		private Vector3 punchScale;
		[SerializeField]
		[Range(0, 1)]
		private float punchDuration;

		public event Action<SpecialItem> ShowShieldEvent;

		public override void ShowFound()
		{
			itemBase.MoveToFrontLayer();
			// The Animator is switched off before the tweens start, so it does not keep driving
			// the item while they run.
			GetComponent<Animator>().enabled = false;

			var sequence = DOTween.Sequence();
			sequence.Append(transform.DOPunchScale(punchScale, punchDuration));
			sequence.Append(transform.DOMove(Vector3.zero, moveInDuration));
			sequence.OnComplete(OnShowShieldEvent);
		}

		public void ShowFound(Image shieldImage, GameObject trailPrefab) 
		{
			var rectTransform = shieldImage.GetComponent<RectTransform>();
			var position = rectTransform.position;
			var rotation = rectTransform.localRotation;
			var scale = rectTransform.localScale;

			var clone = Instantiate(shieldImage, Vector3.zero, Quaternion.identity);
			// The copy starts fully transparent so it can fade in while the sprite fades out over
			// the same time.
			clone.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			clone.transform.SetParent(rectTransform.parent, false);
			var cloneRectTransform = clone.GetComponent<RectTransform>();
			cloneRectTransform.anchorMax = cloneRectTransform.anchorMin = new Vector2(0.5f, 0.5f);
			cloneRectTransform.localScale = Vector3.one;

			if (trailPrefab != null)
			{
				var trail = Instantiate(trailPrefab);
				if (trail != null)
				{
					trail.transform.SetParent(clone.transform, false);
					trail.GetComponent<TrailRenderer>().GetComponent<Renderer>().sortingOrder = 99;
				}
			}

			var sequence = DOTween.Sequence();
			var spriteRenderer = GetComponent<SpriteRenderer>();
			sequence
				.Append(spriteRenderer.DOFade(0.0f, fadeDuration))
				.Insert(0.0f, clone.DOFade(1.0f, fadeDuration));

			sequence.Append(cloneRectTransform.DOPunchScale(punchScale, punchDuration));
			// totalTime is when the move out starts, after the fade and the punch; the rotate and
			// scale inserts start from this time.
			var totalTime = fadeDuration + punchDuration;
			sequence.Append(clone.gameObject.transform.DOMove(position, moveOutDuration));
			// Rotation and scale are inserted so they end together with the move out. With fade
			// 0.5, punch 0.3, move 1 and rotation 0.4, the rotation runs from 1.4 to 1.8.
			sequence.Insert(totalTime + (moveOutDuration - rotationDuration), clone.gameObject.transform.DOLocalRotateQuaternion(rotation, rotationDuration));
			sequence.Insert(totalTime + (moveOutDuration - scaleDuration), clone.transform.DOScale(scale, scaleDuration));
			sequence.Append(clone.DOFade(0.0f, fadeOutDuration));
			// The copy is destroyed and completion reported only after the final fade, when the
			// whole sequence is done.
			sequence.OnComplete(() =>
			{
				Destroy(clone.gameObject);
				itemBase.OnFoundComplete();
			});
		}

		protected virtual void OnShowShieldEvent()
		{
			var handler = ShowShieldEvent;
			if (handler != null) handler(this);
		}
	}
}
