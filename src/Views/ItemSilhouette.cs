/*
 * Shows one item as an image drawn with a silhouette shader, and animates its alpha and effect
 * fields with tweens. Update copies those fields into the material each frame, in edit mode too,
 * so tweens and inspector changes show through it. Setup takes the sprite from the item, and
 * ShowNextItem chains a fade out, sprite swap, fade in and effect reveal.
 */
using DG.Tweening;
using RoadTrip2017.Game;
using UnityEngine;
using UnityEngine.UI;

namespace RoadTrip2017.Views
{
    [ExecuteInEditMode]
    public class ItemSilhouette : MonoBehaviour
    {
        [SerializeField] private Image image;
        [SerializeField] [Range(0f, 1f)] private float alpha;
        [SerializeField] [Range(0f, 1f)] private float effectAmount;
        [SerializeField] [Range(0f, 1f)] private float threshold;
        [SerializeField] [Range(0f, 1f)] private float fadeInDuration;
        [SerializeField] [Range(0f, 1f)] private float fadeOutDuration;
        [SerializeField] [Range(0f, 5f)] private float effectInDuration;
        [SerializeField] [Range(0f, 1f)] private float delay;

        private Material material;

        public Set Set { get; set; }

        public void Start()
        {
            // Each slot gets its own material so its shader values don't affect other images.
            image.material = material = new Material(Shader.Find("Custom/Silhouette"));
        }

        /// <summary>
        /// Releases the slot's material; DestroyImmediate, as Destroy does nothing in edit mode.
        /// </summary>
        public void OnDestroy()
        {
            DestroyImmediate(material);
        }

        public void Update()
        {
            image.material.SetFloat("_EffectAmount", effectAmount);
            // The shader receives the inverse, so alpha 1 sends 0 to the material.
            image.material.SetFloat("_Alpha", 1 - alpha);
            image.material.SetFloat("_Threshold", threshold);
        }

        public void Setup(Item item, bool isFirstTime)
        {
            var spriteRenderer = item.GetComponent<SpriteRenderer>();
            // Items without a SpriteRenderer keep the previous sprite.
            if (spriteRenderer  != null)
            {
                image.sprite = spriteRenderer.sprite;
            }

            // The effect restarts from 0 on every setup; only the first call starts its tween
            // here, while ShowNextItem tweens it in later calls.
            effectAmount = 0f;

            if (isFirstTime)
            {
                alpha = 1f;
                DOTween.To(() => effectAmount, value => effectAmount = value, 1f, effectInDuration)
                    .SetDelay(delay);
            }
        }

        public void ShowNextItem(Item item)
        {
            var sequence = DOTween.Sequence();
            // The sprite swap runs once the image is fully faded out, so the change is not seen.
            sequence.Append(DOTween.To(() => alpha, value => alpha = value, 0f, fadeOutDuration)
                .OnComplete(() => Setup(item, false)));
            // The fade back in also uses fadeOutDuration.
            sequence.Append(DOTween.To(() => alpha, value => alpha = value, 1f, fadeOutDuration));
            sequence.Append(DOTween.To(() => effectAmount, value => effectAmount = value, 1f,
                effectInDuration));
        }

        public void ShowSetComplete()
        {
            // Only fades out; the set and sprite stay as they are.
            DOTween.To(() => alpha, value => alpha = value, 0f, fadeOutDuration);
        }
    }
}
