using DG.Tweening;
using TMPro;
using UnityEngine;

namespace RoadTrip2017.Views
{
    /// <summary>
    /// A score pop-up: shows its text, then floats up or fades out and destroys itself. The setters
    /// return the pop-up so they chain.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScoreFloat : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI body;
        [SerializeField]
        private float minFontSize;
        [SerializeField]
        private float floatDistance;
        [SerializeField]
        private float duration;

        public TextMeshProUGUI Body
        {
            get { return body; }
        }

        public float MinFontSize
        {
            get { return minFontSize; }
        }

        public RectTransform RectTransform
        {
            get { return GetComponent<RectTransform>(); }
        }

        public ScoreFloat SetBody(string text)
        {
            body.text = text;
            return this;
        }

        public ScoreFloat SetColor(Color color)
        {
            body.color = color;
            return this;
        }

        public ScoreFloat SetFontSize(float fontSize)
        {
            body.fontSize = fontSize;
            return this;
        }

        /// <summary>
        /// Rises by floatDistance, fading out on the way when fadeOut is set.
        /// </summary>
        public void Float(bool fadeOut)
        {
            var sequence = DOTween.Sequence();
            sequence.Append(RectTransform.DOAnchorPos(RectTransform.anchoredPosition + new Vector2(0, floatDistance), duration));
            if (fadeOut)
            {
                sequence.Join(body.DOFade(0, duration));
            }
            sequence.OnComplete(() => Destroy(gameObject));
        }

        /// <summary>
        /// Fades out where it stands.
        /// </summary>
        public void FadeOut()
        {
            body.DOFade(0, duration).OnComplete(() => Destroy(gameObject));
        }
    }
}
