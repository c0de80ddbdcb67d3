/*
 * Player selection dialog that exposes its buttons and scrolling content. SetPositions records the
 * content position for each child by stepping the scroll, and GotoPosition jumps back to one of
 * them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace RoadTrip2017.Views
{
  public class DialogSelectPlayer : Dialog
  {
    [SerializeField]
    private RectTransform content;

    [SerializeField]
    private Button createNewPlayerButton;
    public Button CreateNewPlayerButton { get { return createNewPlayerButton; } }

    [SerializeField]
    private Button selectPlayerButton;
    public Button SelectPlayerButton { get { return selectPlayerButton; } }

    public RectTransform Content { get { return content; } }

    [SerializeField]
    private ScrollRect scrollRect;

    private List<Vector3> positions = new List<Vector3>();

    public void SetPositions()
    {
      positions.Clear();
      for (int i = 0; i < content.childCount; i++)
      {
        // Steps the normalized position evenly across the children, so with 3 children it samples
        // 0, 0.5 and 1.
        scrollRect.horizontalNormalizedPosition = i / (float)(content.childCount - 1);
        positions.Add(content.localPosition);
      }
    }

    public void GotoPosition(int index)
    {
      // The index must be below the child count at the last SetPositions call.
      content.localPosition = positions[index];
    }
  }
}
