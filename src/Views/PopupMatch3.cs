/*
 * Shows a text popup that slides from its from position to the centre and holds there. Open
 * returns a yield instruction, so a coroutine waits for the slide and hold. A separate Close call
 * slides it to the to position after outDelay and then destroys the popup's object. Open is meant
 * to precede Close.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;


namespace RoadTrip2017.Views
{
    public class PopupMatch3 : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI label;

        [SerializeField]
        private Vector2 from;

        [SerializeField]
        private Vector2 centre;

        [SerializeField]
        private Vector2 to;

        [SerializeField, Range(0, 5)]
        private float inDuration;

        [SerializeField, Range(0, 5)]
        private float stayDuration;

        [SerializeField, Range(0, 5)]
        private float outDelay;

        [SerializeField, Range(0, 5)]
        private float outDuration;


        private RectTransform rectTransform;


        /// <summary>
        /// The RectTransform is fetched once on first access and then cached.
        /// </summary>
        public RectTransform RectTransform { get { return rectTransform ?? (rectTransform = GetComponent<RectTransform>()); } }

        public TextMeshProUGUI Label { get { return label; } }


        /// <summary>
        /// The returned instruction completes after inDuration plus stayDuration, for example 0.5 +
        /// 2 = 2.5 s. The popup stays at centre until Close is called.
        /// </summary>
        public YieldInstruction Open(string text)
        {
            label.text = text;

            // Start at the from position.
            RectTransform.anchoredPosition = from;

            // Slide in to the center.
            var sequence = DOTween.Sequence();
            // The position was set to from just before, so the slide always starts from there.
            sequence.Append(RectTransform.DOAnchorPos(centre, inDuration));

            // Keep it open for a few seconds.
            sequence.AppendInterval(stayDuration);

            // Wait until the tween is done to continue.
            return sequence.WaitForCompletion();
        }


        public void Close()
        {
            // Wait a small delay before closing.
            RectTransform.DOAnchorPos(to, outDuration).SetDelay(outDelay).OnComplete(() =>
            {
                // The popup's whole object is removed, so it can't be opened again after closing.
                Destroy(gameObject);
            });
        }
    }
}
