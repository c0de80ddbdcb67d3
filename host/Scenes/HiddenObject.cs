// The hidden-object scenes, one per map scene: its items (a Game.Scene whose sets list item ids, a few shields
// sc_<scene>_interstate1..5 and one hidden item), its camera, and the scene controller with its HUD, item lists, pause
// menu, flashlight, effects and scoring. The same Game.Scene is the "Scenes/<scene>" prefab that spot the difference
// loads.
using System.Collections.Generic;
using RoadTrip2017;
using RoadTrip2017.Game;
using RoadTrip2017.UI;
using RoadTrip2017.Views;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GameScene = RoadTrip2017.Game.Scene;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>Each map scene's items, one set each (their words are in StreamingAssets/&lt;lang&gt;.&lt;scene&gt;.json), and its hidden item.</summary>
        private static readonly (string scene, string[] items, string hidden)[] HiddenObjectScenes =
        {
            ("diner", new[] { "Jukebox", "Burger", "Napkin", "Ketchup" }, "Cat"),
            ("motel", new[] { "Suitcase", "Towel", "Lamp", "Pillow" }, "Owl"),
            ("museum", new[] { "Statue", "Painting", "Vase", "Helmet" }, "Mouse")
        };

        // world places (the camera shows 25.6 x 14.4 units around the origin; nothing sits on the origin)
        private static readonly Vector2[] ItemPlaces = { new Vector2(-2.5f, 2f), new Vector2(2.5f, 2f), new Vector2(-2.5f, -2f), new Vector2(2.5f, -2f) };
        /// <summary>
        /// Five shield places give each scene five shields, numbered 1 to 5 in this order. The
        /// scene-complete dialog builds five shield slots to match.
        /// </summary>
        private static readonly Vector2[] ShieldPlaces = { new Vector2(-6, 3), new Vector2(6, 3), new Vector2(-6, -3), new Vector2(6, -3), new Vector2(0, -3.5f) };
        private static readonly Vector2 HiddenPlace = new Vector2(0, 3);

        /// <summary>
        /// Each map scene is registered in two ways. One is the Resources prefab
        /// "Scenes/&lt;scene&gt;", built once here. The other is a loadable scene whose builder
        /// makes a fresh copy of the same items each time it loads.
        /// </summary>
        static partial void RegisterHiddenObject()
        {
            foreach (var d in HiddenObjectScenes)
            {
                var prefab = Prefabs.Create(d.scene);
                SceneItems(prefab, d.items, d.hidden);
                Resources.Register("Scenes/" + d.scene, prefab);
                // The lambda captures the foreach variable, which is a new variable on each pass,
                // so each registered scene keeps its own name, items and hidden item.
                SceneManager.Register(d.scene, scene => HiddenObjectScene(d.scene, d.items, d.hidden));
            }
        }

        /// <summary>A map scene's Game.Scene on go: a background, its items and sets, the shields and the hidden item.</summary>
        private static GameScene SceneItems(GameObject go, string[] items, string hidden)
        {
            var scene = go.AddComponent<GameScene>();
            var background = new GameObject("background", typeof(SpriteRenderer));
            background.transform.SetParent(go.transform, false);
            background.GetComponent<SpriteRenderer>().size = new Vector2(25.6f, 16f);
            // Items take their places from ItemPlaces by index, so a scene can list at most four
            // items.
            for (var i = 0; i < items.Length; i++)
            {
                SceneItem<Item>(go, items[i], ItemPlaces[i]);
                // Each item is a set of its own, whose only id is the item's name.
                scene.Sets.Add(new Set(items[i], new List<string> { items[i] }));
            }
            for (var i = 0; i < ShieldPlaces.Length; i++)
            {
                // Shield names use go's name. In HiddenObjectScene the object is named after the
                // scene, so the diner's shields are sc_diner_interstate1 to sc_diner_interstate5.
                // Set returns the item, so the tuning values chain.
                SceneItem<SpecialItem>(go, string.Format("sc_{0}_interstate{1}", go.name, i + 1), ShieldPlaces[i])
                    .Set("moveInDuration", 0.5f).Set("moveOutDuration", 0.5f).Set("rotationDuration", 0.3f).Set("scaleDuration", 0.3f)
                    .Set("fadeDuration", 0.3f).Set("fadeOutDuration", 0.3f).Set("punchScale", new Vector3(0.2f, 0.2f, 0)).Set("punchDuration", 0.3f);
            }
            // One hidden item per scene, at (0, 3), midway between the two upper shields.
            SceneItem<HiddenItem>(go, hidden, HiddenPlace);
            return scene;
        }

        private static T SceneItem<T>(GameObject scene, string name, Vector2 place) where T : Item
        {
            // no collider yet: an item gets its BoxCollider2D when it becomes one to find (Item.SetSelectable)
            var go = new GameObject(name, typeof(SpriteRenderer));
            go.transform.SetParent(scene.transform, false);
            go.transform.localPosition = place;
            go.GetComponent<SpriteRenderer>().size = new Vector2(1.2f, 1.2f);
            // ItemBase and the Animator are added before the item component itself, so both are
            // already there when T is added.
            go.AddComponent<ItemBase>().Set("colorSaturation", 0.5f).Set("brightness", 0.5f).Set("sortingOrder", 10);
            // The found clip lasts 0.5 s and calls OnFoundComplete when it ends.
            go.AddComponent<Animator>().AddClip("item_found", 0.5f, "OnFoundComplete");
            return go.AddComponent<T>();
        }

        /// <summary>An effect prefab: particles that play once, then the object destroys itself.</summary>
        private static GameObject Effect(string name, float duration)
        {
            var go = Prefabs.Create(name, typeof(ParticleSystem));
            // MainModule is a view onto the particle system, so setting duration on this local
            // changes the system itself.
            var main = go.GetComponent<ParticleSystem>().main;
            main.duration = duration;
            go.AddComponent<ParticleHelper>().Set("isKilled", true);
            return go;
        }

        private static void Place(Component c, float x, float y, float width = 100, float height = 100)
        {
            // Position and size are relative to the parent's anchors. Without a width and height,
            // the element is 100 by 100.
            var rt = c.gameObject.AddComponent<RectTransform>();
            rt.anchoredPosition = new Vector2(x, y);
            rt.sizeDelta = new Vector2(width, height);
        }

        private static void HiddenObjectScene(string name, string[] items, string hidden)
        {
            // Passing true keeps the score pop-ups in this scene's user interface.
            SceneViews(true);
            var camera = Root<Camera>("Main Camera");
            // The tag makes this camera Camera.main, which the host uses to turn world positions
            // into screen points.
            camera.tag = "MainCamera";
            // An orthographic size of 8 shows 16 world units from top to bottom. The camera sits
            // at z -10, looking toward the items at z 0.
            camera.orthographicSize = 8;
            camera.transform.position = new Vector3(0, 0, -10);
            camera.gameObject.AddComponent<PinchZoom>();

            SceneItems(new GameObject(name), items, hidden);

            var canvas = new GameObject("Canvas").AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = camera;
            canvas.FitToScreen();

            var hud = Add<HudScene>(canvas.transform, "HudScene").Set("punchScale", new Vector3(0.2f, 0.2f, 0))
                .Set("punchDuration", 0.3f).Set("scoreDuration", 0.5f);
            // Anchors from 0 to 1 with a zero sizeDelta make the HUD fill the canvas exactly.
            var stretched = hud.gameObject.AddComponent<RectTransform>();
            stretched.anchorMin = Vector2.zero;
            stretched.anchorMax = Vector2.one;
            stretched.sizeDelta = Vector2.zero;
            hud.gameObject.AddComponent<CanvasGroup>().interactable = false;
            var anim = hud.gameObject.AddComponent<Animator>();
            // Both enter clips last 1 s and call OnEnterAnimCompleteEvent when they end; the stars
            // clip calls nothing.
            anim.AddClip("scene_enter_word", 1f, "OnEnterAnimCompleteEvent");
            anim.AddClip("scene_enter_silhouette", 1f, "OnEnterAnimCompleteEvent");
            anim.AddClip("scene_stars", 0.5f);
            // the play area: above the item list
            foreach (var field in new[] { "clipRect", "clipRectSilhouette" })
            {
                var clip = new GameObject(field).AddComponent<RectTransform>();
                clip.SetParent(hud.transform, false);
                clip.anchorMin = Vector2.zero;
                clip.anchorMax = Vector2.one;
                // Full-size anchors, made 200 units shorter and raised by 100, leave a 200-unit
                // strip free at the bottom of the HUD, where the item lists sit.
                clip.sizeDelta = new Vector2(0, -200);
                clip.anchoredPosition = new Vector2(0, 100);
                hud.Set(field, clip);
            }
            // the top bar: score, time, items left and shields on the left, hint and pause on the right
            Place(hud.HintButton, 860, 480);
            Place(hud.HintImage, 860, 480);
            hud.HintImage.type = Image.Type.Filled;
            Place(hud.PauseButton, 740, 480);
            foreach (var image in new[] { hud.ShieldImage, hud.CheckmarkImage, hud.DisabledShieldImage }) Place(image, -860, 480);
            Place(hud.ShieldLabel, -760, 480);
            var i = 0;
            foreach (var label in new[] { "scoreLabel", "timerLabel", "silhouetteTimerLabel", "itemsLeftCountLabel", "itemsLeftLabel" })
            {
                // The five labels step right by 200 units from x -600. Score sits at -600, timer
                // at -400, silhouette timer at -200, items-left count at 0 and items-left label at
                // 200, all on the row at y 480.
                Place((Component)hud.Get(label), -600 + 200 * i++, 480);
            }
            // the item lists along the bottom, hidden until the enter animation ends
            Place(hud.ItemListWord, 0, -470, 1920, 140);
            Place(hud.ItemListSilhouette, 0, -470, 1920, 140);
            var labels = new List<ItemLabel>();
            var silhouettes = new List<ItemSilhouette>();
            // Each list gets three slots, at x -500, 0 and 500. Each is 400 wide, so neighbouring
            // slots leave 100 units between them.
            for (var slot = 0; slot < 3; slot++)
            {
                var label = Add<ItemLabel>(hud.ItemListWord.transform, "item" + (slot + 1)).Set("fadeIn", 0.3f).Set("fadeOut", 0.3f)
                    .Set("strokeOut", 0.3f).Set("strokeAlpha", 0.5f).Set("replacement", '_');
                Place(label, -500 + 500 * slot, 0, 400, 100);
                labels.Add(label);
                var silhouette = Add<ItemSilhouette>(hud.ItemListSilhouette.transform, "item" + (slot + 1)).Set("alpha", 1f)
                    .Set("effectAmount", 1f).Set("threshold", 0.5f).Set("fadeInDuration", 0.3f).Set("fadeOutDuration", 0.3f)
                    .Set("effectInDuration", 0.5f);
                Place(silhouette, -500 + 500 * slot, 0, 400, 100);
                silhouettes.Add(silhouette);
            }
            // Set returns the list, so one chain stores the slots and then deactivates the list's
            // object.
            hud.ItemListWord.Set("itemLabels", labels).gameObject.SetActive(false);
            hud.ItemListSilhouette.Set("itemSilhouettes", silhouettes).gameObject.SetActive(false);

            // The effect and trail prefabs are set before Prefabs.Fill runs; the tuning values are
            // set after it.
            var controller = new GameObject("Scene").AddComponent<RoadTrip2017.Controllers.Scene>().Set("sceneView", hud)
                .Set("hintEffect", Effect("hintEffect", 2f)).Set("itemFoundEffect", Effect("itemFoundEffect", 0.5f))
                .Set("specialTtemFoundEffect", Effect("specialTtemFoundEffect", 0.5f)).Set("missClickEffect", Effect("missClickEffect", 0.5f))
                .Set("trailPrefab", Prefabs.Create("trail", typeof(TrailRenderer)));
            Prefabs.Fill(controller);
            controller.Set("minSize", 0.5f).Set("hintTimer", 10f).Set("missClickTimer", 1f)
                .Set("itemScore", 100).Set("specialItemScore", 500).Set("hiddenItemScore", 1000).Set("accuracyBonus", 1000)
                .Set("speedBonusTime", 5f).Set("speedBonusInc", 50).Set("speedBonusMax", 250);

            var pause = Prefabs.Create("HudPause", typeof(CanvasGroup)).AddComponent<HudPause>();
            pause.Set("canvasGroup", pause.GetComponent<CanvasGroup>());
            Prefabs.Fill(pause);
            // The resume clip lasts 0.5 s and calls OnResumeAnimCompleteEvent when it ends.
            pause.gameObject.AddComponent<Animator>().AddClip("pause_resume", 0.5f, "OnResumeAnimCompleteEvent");
            controller.Set("pausePrefab", pause);

            // The flashlight and the scene-complete dialog are read back from the controller after
            // Prefabs.Fill. The flashlight gets a RectTransform and a "pointer" child that it
            // keeps as its pointer.
            var flashlight = (Flashlight)controller.Get("flashlightPrefab");
            flashlight.gameObject.AddComponent<RectTransform>();
            var pointer = new GameObject("pointer").AddComponent<RectTransform>();
            pointer.SetParent(flashlight.transform, false);
            flashlight.Set("pointer", pointer);

            DialogSceneComplete((RoadTrip2017.Controllers.DialogSceneComplete)controller.Get("dialogSceneComplete"));
            SettingsDialog(controller.transform);
        }

        /// <summary>The scene-complete dialog's prefab: the values counting up, a shield and checkmark per shield to find, Home.</summary>
        private static void DialogSceneComplete(RoadTrip2017.Controllers.DialogSceneComplete controller)
        {
            // The three particle prefabs are named to Prefab and then set as effects lasting 3 s,
            // 1 s and 1 s.
            var view = Prefab<DialogSceneComplete>("DialogSceneComplete", "particlePrefab", "shieldsParticlePrefab", "starsParticlePrefab")
                .Set("duration", 0.3f).Set("updateDuration", 0.3f).Set("punchScale", new Vector3(0.2f, 0.2f, 0)).Set("shieldDuration", 0.3f)
                .Set("particlePrefab", Effect("rays", 3f)).Set("shieldsParticlePrefab", Effect("shields", 1f)).Set("starsParticlePrefab", Effect("stars", 1f));
            view.HomeButton.gameObject.AddComponent<UIButton>().Set("isClose", true);
            foreach (var banner in new[] { "newHighScore", "newBestTime", "shieldFound" })
            {
                ((Component)view.Get(banner)).gameObject.AddComponent<Animator>();
            }
            var shields = new List<Image>();
            var checkmarks = new List<Image>();
            // Five shields, one per shield place, each image holding its checkmark as a child.
            // Shield i sits at index i-1 in both lists.
            for (var i = 1; i <= 5; i++)
            {
                var shield = new GameObject("shield" + i, typeof(Image));
                shield.transform.SetParent(view.transform, false);
                shields.Add(shield.GetComponent<Image>());
                var checkmark = new GameObject("checkmark" + i, typeof(Image));
                checkmark.transform.SetParent(shield.transform, false);
                checkmarks.Add(checkmark.GetComponent<Image>());
            }
            view.Set("shields", shields).Set("checkmarks", checkmarks);
            // The controller gets the view's own object as its dialog prefab.
            controller.Set("dialogPrefab", view.gameObject);
        }
    }
}
