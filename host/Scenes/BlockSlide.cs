// The block-slide puzzle scene: the controller and its view, a 6x6 grid of 100-unit cells bounded by an edge collider
// with a gap beside the key's row, where the "exit" trigger sits; the block prefabs that the layouts name by Resources
// path, the hint block and the "solving" popup.
using RoadTrip2017.MiniGames.BlockSlide;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Controllers = RoadTrip2017.Controllers;

namespace Host
{
    public static partial class Scenes
    {
        private const int BlockSlideExitRow = 3;
        private const float BlockSlideCell = 100;

        static partial void RegisterBlockSlide()
        {
            BlockPrefab<Key>("Key", Direction.Horizontal, 2, 1);
            BlockPrefab<Block>("BlockH2", Direction.Horizontal, 2, 1);
            BlockPrefab<Block>("BlockH3", Direction.Horizontal, 3, 1);
            BlockPrefab<Block>("BlockV2", Direction.Vertical, 1, 2);
            BlockPrefab<Block>("BlockV3", Direction.Vertical, 1, 3);
            SceneManager.Register("Assets/Scenes/Puzzles/blockSlide", BlockSlide);
        }

        /// <summary>A block prefab under Resources "Puzzles/BlockSlide/Blocks/name", its images and collider its size.</summary>
        private static void BlockPrefab<T>(string name, Direction direction, int width, int height) where T : Block
        {
            var block = Prefab<T>(name);
            var size = new Vector2(width * BlockSlideCell, height * BlockSlideCell);
            block.gameObject.AddComponent<RectTransform>().sizeDelta = size;
            block.Set("direction", direction).Set("width", width).Set("height", height);
            block.gameObject.AddComponent<BoxCollider2D>().size = size;
            foreach (var image in new[] { "shadow", "normal", "over" })
            {
                ((Image)block.Get(image)).rectTransform.sizeDelta = size;
            }
            ((Image)block.Get("shadow")).transform.localPosition = new Vector3(4, -4, 0);
            Resources.Register("Puzzles/BlockSlide/Blocks/" + name, block.gameObject);
        }

        private static void BlockSlide(UnityEngine.SceneManagement.Scene scene)
        {
            var controller = PuzzleScene<Controllers.BlockSlide>("BlockSlide", "popupMatch3");
            controller.Set("layout", Resources.Load<BlockSlideLayout>("Puzzles/BlockSlide/blockslide_1"))
                .Set("blockSize", new Vector2(BlockSlideCell, BlockSlideCell))
                .Set("duration", 0.1f).Set("easing", DG.Tweening.Ease.OutQuad);

            var view = (RoadTrip2017.Views.BlockSlide)controller.Get("blockSlideView");
            view.Set("fadeDuration", 0.3f);
            ((TMPro.TextMeshProUGUI)view.Get("movesCount")).text = "0";
            view.LightImage.gameObject.SetActive(false);

            var grid = new GameObject("grid", typeof(RectTransform)).GetComponent<RectTransform>();
            grid.SetParent(view.transform, false);
            grid.sizeDelta = new Vector2(6 * BlockSlideCell, 6 * BlockSlideCell);
            controller.Set("grid", grid);
            // the grid's edge, open beside the key's row on the right
            var edge = new GameObject("edge", typeof(EdgeCollider2D)).GetComponent<EdgeCollider2D>();
            edge.transform.SetParent(grid, false);
            float size = 6 * BlockSlideCell, below = BlockSlideExitRow * BlockSlideCell, above = below + BlockSlideCell;
            edge.points = new[]
            {
                new Vector2(size, above), new Vector2(size, size), new Vector2(0, size), new Vector2(0, 0),
                new Vector2(size, 0), new Vector2(size, below)
            };
            // the exit: a trigger beyond the gap, where the key slides to (column 7)
            var exit = new GameObject("exit", typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
            exit.transform.SetParent(grid, false);
            exit.transform.localPosition = new Vector3(size + 1.5f * BlockSlideCell, below + 0.5f * BlockSlideCell, 0);
            exit.size = new Vector2(3 * BlockSlideCell, BlockSlideCell);
            exit.isTrigger = true;

            var hint = (HintBlock)controller.Get("hintBlockPrefab");
            hint.Set("fadeDuration", 0.2f).Set("moveDuration", 0.5f).Set("alpha", 0.6f);
            var popup = (RoadTrip2017.Views.PopupMatch3)controller.Get("popupMatch3");
            popup.gameObject.AddComponent<RectTransform>();
            popup.Set("from", new Vector2(0, 600)).Set("centre", new Vector2(0, 0)).Set("to", new Vector2(0, -600))
                .Set("inDuration", 0.3f).Set("stayDuration", 0.5f).Set("outDelay", 0.2f).Set("outDuration", 0.3f);
        }
    }
}
