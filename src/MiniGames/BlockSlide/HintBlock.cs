/*
 * Shows an animated hint for which block to slide, which way and how far. Setup places the hint on
 * the source block, turns on the arrow for the direction, copies the block's highlighted sprite
 * and size, and creates a faint copy at the target cell whose position comes from the caller's
 * getPosition. It then builds a looping DOTween sequence that fades the block and arrow in, slides
 * to the target and fades out. Clear kills the loop, fades everything out and destroys both the
 * hint and the copy. Setup must run before Clear, because Clear uses the sequence and the copy.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace RoadTrip2017.MiniGames.BlockSlide
{
    public class HintBlock : MonoBehaviour
    {
        /// <summary>
        /// Copy of the source block's over image, placed at the target cell.
        /// </summary>
        GameObject destinationBlock;
        Sequence sequence;

        #region Implementation
        #region Attributes

        /// <summary>
        /// Chosen in SetDirection from the four serialized arrows.
        /// </summary>
        private Image arrow;

        [SerializeField]
        private Image arrowDown;
        [SerializeField]
        private Image arrowLeft;
        [SerializeField]
        private Image arrowRight;
        [SerializeField]
        private Image arrowUp;
        [SerializeField]
        private Image block;
        /// <summary>
        /// Durations are in seconds.
        /// </summary>
        [SerializeField,Range(0,1)]
        private float fadeDuration;
        [SerializeField, Range(0, 1)]
        private float moveDuration;
        /// <summary>
        /// Opacity reached when fading in.
        /// </summary>
        [SerializeField, Range(0, 1)]
        private float alpha;

        #endregion Attributes

        #region Methods

        public void Setup(Block sourceBlock, Solver.Block.Direction direction, int distance, System.Func<Block, int,int,Vector3> getPosition)
        {
            transform.localPosition = sourceBlock.transform.localPosition;

            SetDirection(direction);
            SetBlock(sourceBlock.Over);
            CreateDestinationBlock(sourceBlock, direction, distance, getPosition);

            // With fade 0.2 and move 0.5, the block and arrow fade in together from 0 to 0.2, the
            // block slides from 0.2 to 0.7, and both fade out from 0.7 to 0.9. The arrow's
            // fade-out is inserted at fadeDuration + moveDuration, so it lines up with the
            // block's.
            sequence = DOTween.Sequence();
            sequence.Append(block.DOFade(alpha, fadeDuration));
            sequence.Insert(0, arrow.DOFade(alpha, fadeDuration));
            sequence.Append(transform.DOLocalMove(destinationBlock.transform.localPosition, moveDuration, false));
            sequence.Append(block.DOFade(0f, fadeDuration));
            sequence.Insert(fadeDuration + moveDuration, arrow.DOFade(0, fadeDuration));
            // A loop count of -1 repeats forever, so the tween keeps running until Clear kills it.
            sequence.SetLoops(-1);
        }

        public void Clear()
        {
            // Killing the loop leaves the tweens wherever they were, and the fades start from
            // those current values.
            sequence.Kill();
            var destinationBlockImage = destinationBlock.GetComponent<Image>();

            destinationBlockImage.DOFade(0f, fadeDuration);
            arrow.DOFade(0f, fadeDuration);
            // Both objects are destroyed only when the block's fade ends. The other fades use the
            // same duration, so they finish together.
            block.DOFade(0f, fadeDuration).OnComplete(() => {
                Destroy(gameObject);
                Destroy(destinationBlock);
            });
        }

        private void CreateDestinationBlock(Block sourceBlock, Solver.Block.Direction direction, int distance, System.Func<Block, int, int, Vector3> getPosition)
        {
            // Sharing the source's parent puts getPosition's local positions in the same
            // coordinate space as the blocks.
            destinationBlock = Instantiate(sourceBlock.Over.gameObject, sourceBlock.transform.parent);

            if (destinationBlock != null)
            {
                destinationBlock.SetActive(true);
                var destinationBlockImage = destinationBlock.GetComponent<Image>();
                var color = destinationBlockImage.color;
                color.a = 0;
                destinationBlockImage.color = color;
                // Drawn behind its siblings, starting fully transparent.
                destinationBlockImage.rectTransform.SetAsFirstSibling();

                // Up adds to Row, matching Solver.Block.Move. A block at Row 2 moving Up by 3
                // targets row 5; Left by 1 from Col 4 targets column 3.
                switch (direction)
                {
                    case Solver.Block.Direction.Up:
                        destinationBlock.transform.localPosition = getPosition(sourceBlock, sourceBlock.Row + distance, sourceBlock.Col);
                        break;
                    case Solver.Block.Direction.Down:
                        destinationBlock.transform.localPosition = getPosition(sourceBlock, sourceBlock.Row - distance, sourceBlock.Col);
                        break;
                    case Solver.Block.Direction.Left:
                        destinationBlock.transform.localPosition = getPosition(sourceBlock, sourceBlock.Row , sourceBlock.Col - distance);
                        break;
                    case Solver.Block.Direction.Right:
                        destinationBlock.transform.localPosition = getPosition(sourceBlock, sourceBlock.Row, sourceBlock.Col + distance);
                        break;
                }

                destinationBlockImage.DOFade(alpha, fadeDuration);
            }
        }

        private void SetDirection(Solver.Block.Direction direction)
        {
            // Only the arrow for the given direction stays active.
            arrowLeft.gameObject.SetActive(direction == Solver.Block.Direction.Left);
            arrowRight.gameObject.SetActive(direction == Solver.Block.Direction.Right);
            arrowUp.gameObject.SetActive(direction == Solver.Block.Direction.Up);
            arrowDown.gameObject.SetActive(direction == Solver.Block.Direction.Down);

            switch (direction)
            {
                case Solver.Block.Direction.Up:
                    arrow = arrowUp;
                    break;
                case Solver.Block.Direction.Down:
                    arrow = arrowDown;
                    break;
                case Solver.Block.Direction.Left:
                    arrow = arrowLeft;
                    break;
                case Solver.Block.Direction.Right:
                    arrow = arrowRight;
                    break;
            }

            // The arrow starts transparent so the sequence can fade it in.
            var color = arrow.color;
            color.a = 0;
            arrow.color = color;
        }

        private void SetBlock(Image source)
        {
            // Copies sprite, position and size from the over image, so the hint looks like the
            // highlighted block.
            block.sprite = source.sprite;
            block.rectTransform.anchoredPosition = source.rectTransform.anchoredPosition;
            block.rectTransform.sizeDelta = source.rectTransform.sizeDelta;
        }
        #endregion Methods
        #endregion Implementation
    }
}
