/*
 * Moves a pointer image to follow the mouse every frame while IsUpdated is true; OnShowHint stops
 * the following and pins the pointer at a given world position. Positions are converted through
 * the main camera into coordinates of the parent canvas.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RoadTrip2017.Views
{
  public class Flashlight : MonoBehaviour
  {
    [SerializeField]
    private Image fill;
    public Image Fill { get { return fill; } }

    [SerializeField]
    private RectTransform pointer;
    public RectTransform Pointer { get { return pointer; } }

    private RectTransform canvasRectTransform;

    public bool IsUpdated { get; set; }

    public void Start()
    {
      IsUpdated = true;

      // Only a Canvas on the direct parent is used; otherwise canvasRectTransform stays null.
      Canvas canvas = transform.parent.GetComponent<Canvas>();
      if (canvas != null)
      {
        canvasRectTransform = canvas.GetComponent<RectTransform>();
      }
    }

    public void Update()
    {
      if (IsUpdated)
      {
        // Converts the mouse from screen to world space, then back into anchored coordinates on
        // the canvas.
        Vector3 input = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        pointer.anchoredPosition = GameKit.RectTransformUtility.WorldToCanvasPosition(canvasRectTransform, Camera.main, input);
      }
    }

    public void OnShowHint(Vector3 position)
    {
      // The pointer stays pinned until something sets IsUpdated back to true.
      IsUpdated = false;
      pointer.anchoredPosition = GameKit.RectTransformUtility.WorldToCanvasPosition(canvasRectTransform, Camera.main, position);
    }
  }
}
