/*
 * Finale screen that fades its canvas in over duration, waits for delay, then fades its text in
 * over fadeIn, and only then becomes interactable. The continue button closes it, and canvasGroup,
 * duration, IsInteractable and Close come from UIManager.
 */
using DG.Tweening;
using RoadTrip2017.UI;
using UnityEngine;
using UnityEngine.UI;

namespace RoadTrip2017.Views
{
  public class Finale : UIManager
  {
    [SerializeField]
    private Button continueButton;

    [SerializeField]
    private CanvasGroup textCanvasGroup;

    [SerializeField, Range(0f, 1f)]
    private float fadeIn;

    [SerializeField, Range(0f, 1f)]
    private float delay;

    public void Start()
    {
      canvasGroup.alpha = 0f;
      textCanvasGroup.alpha = 0f;

      IsInteractable = false;

      Sequence sequence = DOTween.Sequence();

      sequence.Append(canvasGroup.DOFade(1f, duration));
      sequence.AppendInterval(delay);
      sequence.Append(textCanvasGroup.DOFade(1f, fadeIn));
      sequence.OnComplete(() => { IsInteractable = true; });

      // Clearing first means repeated Start calls never stack duplicate Close handlers.
      continueButton.onClick.RemoveAllListeners();
      continueButton.onClick.AddListener(Close);
    }
  }
}
