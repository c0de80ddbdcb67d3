/*
 * Pause HUD that exposes the resume, options and map buttons and toggles its CanvasGroup's
 * interactable flag. Resume plays the pause_resume animator state; OnResumeAnimCompleteEvent
 * raises ResumeAnimCompleteEvent and then destroys the HUD, though nothing in this class calls it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace RoadTrip2017.Views
{
  public class HudPause : MonoBehaviour
  {
    [SerializeField]
    private Button resumeButton;
    public Button ResumeButton { get { return resumeButton; } }

    [SerializeField]
    private Button optionsButton;
    public Button MapButton { get { return mapButton; } }

    [SerializeField]
    private Button mapButton;
    public Button OptionsButton { get { return optionsButton; } }

    public bool IsInteractable { get { return canvasGroup.interactable; } set { canvasGroup.interactable = value; } }

    [SerializeField]
    private CanvasGroup canvasGroup;

    private Animator anim;
    /// <summary>
    /// The state hash is computed once per instance, so Play can skip the string lookup.
    /// </summary>
    private readonly int resumeAnim = Animator.StringToHash("pause_resume");

    public void Resume()
    {
      // The Animator is fetched lazily on the first Resume and reused after that.
      if (anim == null)
        anim = GetComponent<Animator>();

      anim.Play(resumeAnim);
    }

    public event Action ResumeAnimCompleteEvent;

    protected virtual void OnResumeAnimCompleteEvent()
    {
      if (ResumeAnimCompleteEvent != null)
        ResumeAnimCompleteEvent.Invoke();

      // Destroyed only after the handlers run, so subscribers still see the HUD alive.
      Destroy(gameObject);
    }
  }
}
