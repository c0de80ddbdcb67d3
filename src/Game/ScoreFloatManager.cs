/*
 * Spawns floating score labels on a canvas at the screen position of a world point. Each public
 * method creates the label, sets its text and colour, and starts its float or fade. Two of the
 * methods first nudge the label sideways so its whole width stays on the canvas. Start must have
 * run before any Show call, since converting positions needs the canvas RectTransform cached
 * there.
 */
using GameKit;
using I2.Loc;
using RoadTrip2017.Views;
using UnityEngine;
using UnityEngine.UI;

namespace RoadTrip2017.Game
{
	public class ScoreFloatManager : MonoBehaviour
	{
		// Private vars
		private RectTransform canvasRectTransform;

		[SerializeField]
		private Canvas canvas;
		[SerializeField]
		private ScoreFloat scoreFloatPrefab;
		[SerializeField]
		private Vector3 speedBonusOffset;

		public void Start()
		{
			canvasRectTransform = canvas.GetComponent<RectTransform>();
		}

		public void ShowScoreWithColor(int score, Color color, Vector3 position)
		{
			var scoreFloat = InstantiatePrefab(position);
			if (scoreFloat != null)
			{
				scoreFloat.SetBody(string.Format("{0:N0}", score))
					.SetColor(color)
					.Float(false);
			}
		}

		public void ShowScoreWithColorAndFadeOut(int score, Color color, Vector3 position)
		{
			var scoreFloat = InstantiatePrefab(position);
			if (scoreFloat != null)
			{
				scoreFloat.SetBody(string.Format("{0:N0}", score))
					.SetColor(color)
					.SetFontSize(scoreFloat.MinFontSize)
					.FadeOut();
			}
		}

		public void ShowScore(int score, Vector3 position)
		{
			var scoreFloat = InstantiatePrefab(position);
			if (scoreFloat != null)
			{
				// The body text is set before the clamp, so it measures the width of this text.
				scoreFloat.SetBody(string.Format("+{0:N0}", score));
				AdjustPositionToFitOnScreen(scoreFloat.RectTransform, scoreFloat.Body);
				scoreFloat.Float(true);
			}
		}

		public void ShowSpeedBonus(int speedBonus, Vector3 position)
		{
			var scoreFloat = InstantiatePrefab(position + speedBonusOffset);
			if (scoreFloat != null)
			{
				scoreFloat.SetBody(string.Format("{0}\n<color=yellow>+{1:N0}</color>", ScriptLocalization.Get("SPEEDBONUS"), speedBonus));
				AdjustPositionToFitOnScreen(scoreFloat.RectTransform, scoreFloat.Body);
				scoreFloat.Float(false);
			}
		}

		#region Private Methods
		private ScoreFloat InstantiatePrefab(Vector3 position)
		{
			var canvasPosition = GameKit.RectTransformUtility.WorldToCanvasPosition(canvasRectTransform, Camera.main, position);

			// Setup floater GameObject
			var scoreFloat = Instantiate(scoreFloatPrefab, canvasPosition, Quaternion.identity);
			if (scoreFloat != null)
			{
				scoreFloat.transform.SetParent(transform, false);
				// Moving the label to the first sibling draws it behind labels already under this
				// transform.
				scoreFloat.RectTransform.SetAsFirstSibling();
			}

			return scoreFloat;
		}

		private void AdjustPositionToFitOnScreen(RectTransform rectTransform, ILayoutElement layoutElement)
		{
			// Canvas width in canvas units, halved. A 1080 pixel wide canvas at scale factor 2
			// gives 270.
			var halfCanvasWidth = canvas.pixelRect.width / canvas.scaleFactor / 2.0f;
			var halfWidth = layoutElement.preferredWidth * 0.5f;

			var anchoredPosition = rectTransform.anchoredPosition;
			var left = anchoredPosition.x - halfWidth;
			var right = anchoredPosition.x + halfWidth;

			// Only one side is clamped. With halfCanvas 270 and a 100-wide label (halfWidth 50) at
			// x -250, the left edge is -300, so x becomes -220 and the left edge sits exactly on
			// the canvas edge.
			if (left <= -halfCanvasWidth)
			{
				anchoredPosition.x = -halfCanvasWidth + halfWidth;
				rectTransform.anchoredPosition = anchoredPosition;
			}
			else if (right >= halfCanvasWidth)
			{
				anchoredPosition.x = halfCanvasWidth - halfWidth;
				rectTransform.anchoredPosition = anchoredPosition;
			}
		}
		#endregion
	}
}
