// The spot-the-difference puzzle scene: two cameras side by side, each showing a copy of the map scene's Game.Scene
// (the "Scenes/<scene>" prefab) in its half of the screen, the view over them, and the region that takes the clicks.
// The UI camera sees both halves as the two cameras show them, so a scene object's screen point is where it shows.
using RoadTrip2017.Views;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Controllers = RoadTrip2017.Controllers;

namespace Host
{
    public static partial class Scenes
    {
        static partial void RegisterSpotTheDifference()
        {
            SceneManager.Register("Assets/Scenes/Puzzles/spotTheDifference", scene => SpotTheDifferenceScene());
        }

        private static void SpotTheDifferenceScene()
        {
            // each camera shows half the screen at the level's camera size (5): 8.89 x 10 units
            const float size = 5, left = 100, width = 2 * size * 960 / 1080f;
            var ui = Root<Camera>("Main Camera");
            ui.tag = "MainCamera";
            ui.orthographicSize = size;
            ui.transform.position = new Vector3(left + width / 2, 0, -10);

            // the two pictures, and the region over them, on a canvas that the UI camera shows
            var canvas = new GameObject("Canvas").AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = ui;
            canvas.FitToScreen();
            var leftSide = Picture(canvas.transform, "leftSide", -480);
            var rightSide = Picture(canvas.transform, "rightSide", 480);

            var controller = PuzzleScene<Controllers.SpotTheDifference>("SpotTheDifference", "foundFx", "hintEffect");
            // the margins of a picture's clipped view: the items must lie inside it (left = 48/960, bottom = 54/1080)
            controller.Set("foundFx", Effect("foundFx", 0.5f)).Set("hintEffect", Effect("hintEffect", 3f))
                .Set("leftSide", leftSide).Set("rightSide", rightSide).Set("clip", new Vector2(48, 54)).Set("hintInactiveTimer", 10f);
            foreach (var (camera, x, rect) in new[] { ("leftCamera", left, new Rect(0, 0, 0.5f, 1)), ("rightCamera", left + width, new Rect(0.5f, 0, 0.5f, 1)) })
            {
                var c = (Camera)controller.Get(camera);
                c.rect = rect;
                c.transform.position = new Vector3(x, 0, -10);
            }
            var region = (SpotTheDifferenceCursorRegion)controller.Get("spotTheDifferenceCursorRegion");
            region.transform.SetParent(canvas.transform, false);
            region.Set("leftSide", leftSide).Set("rightSide", rightSide)
                .Set("leftCursor", Picture(region.transform, "leftCursor", 0, 64)).Set("rightCursor", Picture(region.transform, "rightCursor", 0, 64));
        }

        /// <summary>A picture in the canvas, centred at x: half the screen, or a square of the given size.</summary>
        private static RectTransform Picture(Transform parent, string name, float x, float size = 0)
        {
            var rt = new GameObject(name, typeof(RawImage)).GetComponent<RectTransform>();
            rt.SetParent(parent, false);
            rt.sizeDelta = size > 0 ? new Vector2(size, size) : new Vector2(960, 1080);
            rt.anchoredPosition = new Vector2(x, 0);
            return rt;
        }
    }
}
