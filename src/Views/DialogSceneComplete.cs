/*
 * Shows the end-of-scene results dialog. Start blanks every label and hides the badges, then
 * UpdateValues builds one DOTween sequence that counts accuracy, bonus, score, high score, time
 * and best time up from zero, one after another. Star particles spawn between steps, and the
 * new-high-score and new-best-time badges appear at their points in the sequence. Each counting
 * tween writes through the matching Value setter, which formats its label. SetupSpecialItems and
 * ShowSpecialItemFound drive the shield icons on their own. Closing kills every running DOTween
 * tween and destroys the rays effect that UpdateValues spawned.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace RoadTrip2017.Views
{
  public class DialogSceneComplete : Dialog
  {
    /// <summary>
    /// Instance of particlePrefab spawned by UpdateValues, kept so OnBeforeClose can destroy it;
    /// each UpdateValues call overwrites it.
    /// </summary>
    private GameObject raysFx;
    [SerializeField]
    private GameObject particlePrefab;
    [SerializeField]
    private GameObject shieldsParticlePrefab;
    [SerializeField]
    private GameObject starsParticlePrefab;


    [SerializeField]
    private List<Image> shields;

    [SerializeField]
    private List<Image> checkmarks;

    [SerializeField]
    private Text accuracy;
    public Text Accuracy { get { return accuracy; } }

    [SerializeField]
    private Text accuracyBonus;
    public Text AccuracyBonus { get { return accuracyBonus; } }

    [SerializeField]
    private Text hintUsed;
    public Text HintUsed { get { return hintUsed; } }

    [SerializeField]
    private Text score;
    public Text Score { get { return score; } }

    [SerializeField]
    private Text highScore;
    public Text HighScore { get { return highScore; } }

    [SerializeField]
    private Text time;
    public Text Time { get { return time; } }

    [SerializeField]
    private Text bestTime;
    public Text BestTime { get { return bestTime; } }

    [SerializeField]
    private Button homeButton;
    public Button HomeButton { get { return homeButton; } }

    [SerializeField]
    private Text newHighScore;
    [SerializeField]
    private Text newBestTime;

    [SerializeField]
    private Text shieldFound;

    public float AccuracyValue
    {
      set
      {
        // The percent format multiplies by 100 and rounds to a whole number, so the value is a
        // fraction: 0.874 shows as "87%".
        accuracy.text = string.Format("{0:0%}", value);
      }
    }

    public int AccuracyBonusValue
    {
      set
      {
        // N0 adds culture thousand separators and drops decimals, e.g. 12345 becomes "12,345" in
        // an English culture.
        accuracyBonus.text = string.Format("{0:N0}", value);
      }
    }

    public int ScoreValue
    {
      set
      {
        score.text = string.Format("{0:N0}", value);
      }
    }

    public int HighScoreValue
    {
      set
      {
        highScore.text = string.Format("{0:N0}", value);
      }
    }

    public float TimeValue
    {
      set
      {
        // Splits seconds into minutes and leftover seconds, both truncated: 125.7 gives 2 and 5,
        // shown as "02:05".
        time.text = string.Format("{0:D2}:{1:D2}", (int)(value / 60), (int)(value % 60));
      }
    }

    public float BestTimeValue
    {
      set
      {
        bestTime.text = string.Format("{0:D2}:{1:D2}", (int)(value / 60), (int)(value % 60));
      }
    }

    /// <summary>
    /// Length of each counting tween, so the whole sequence lasts six times this, or five when the
    /// bonus step is skipped.
    /// </summary>
    [SerializeField, Range(0, 5f)]
    private float updateDuration;

    [SerializeField]
    private Vector3 punchScale;

    [SerializeField]
    private float shieldDuration;

    [SerializeField]
    private Ease easing;

    /// <summary>
    /// Zeroes all labels and hides the badges so the dialog opens blank before UpdateValues
    /// animates it.
    /// </summary>
    public void Start()
    {
      AccuracyValue = 0;
      AccuracyBonusValue = 0;
      ScoreValue = 0;
      HighScoreValue = 0;
      TimeValue = 0;
      BestTimeValue = 0;

      newHighScore.gameObject.SetActive(false);
      newBestTime.gameObject.SetActive(false);

      shieldFound.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows or hides the first specialItemCount shields; a checkmark shows only when both isActive
    /// and showCheckMark are true. The count must not exceed the size of either list, and null
    /// slots are skipped.
    /// </summary>
    public void SetupSpecialItems(int specialItemCount, bool isActive, bool showCheckMark = false)
    {
      for (var index = 0; index < specialItemCount; index++)
      {
        var shield = shields[index];
        if (shield != null)
          shield.gameObject.SetActive(isActive);

        var checkmark = checkmarks[index];
        if (checkmark != null)
          checkmark.gameObject.SetActive(isActive && showCheckMark);
      }
    }

    public void ShowSpecialItemFound(int specialItemCount)
    {
      // The count is 1-based, so a count of 3 reveals shields[2].
      var specialItem = shields[specialItemCount - 1];
      specialItem.gameObject.SetActive(true);

      // Particles and the shield-found animation wait for the punch to finish, while the sound
      // below plays at once.
      specialItem.GetComponent<RectTransform>().DOPunchScale(punchScale, shieldDuration, 1).OnComplete(() =>
      {
        if (shieldsParticlePrefab != null)
          Instantiate(shieldsParticlePrefab, specialItem.transform.position, Quaternion.identity);

        shieldFound.gameObject.SetActive(true);
        shieldFound.GetComponent<Animator>().Play("scene_complete_shield_found");
      });

      PlaySfx("rewards");
    }

    public void UpdateValues(float accuracyValue, int accuracyBonusValue, int scoreValue, int highScoreValue,
      float timeValue, float bestTimeValue, bool isNewHighScore, bool isNewBestTime, bool isHintUsed)
    {
      if (particlePrefab != null)
        raysFx = Instantiate(particlePrefab);

      Sequence seq = DOTween.Sequence();
      // The ease applies to the sequence timeline as a whole, on top of each step's own ease.
      seq.SetEase(easing);

      // ACCURACY
      seq.Append(ShowAccuracy(accuracyValue).OnComplete(() => ShowStars(accuracyBonus.transform.position)));

      // With a hint used, the bonus step is dropped and the hint label replaces the bonus label;
      // the label swap happens immediately, not as a step of the sequence.
      if (!isHintUsed)
        seq.Append(ShowAccuracyBonus(accuracyBonusValue));

      accuracyBonus.gameObject.SetActive(!isHintUsed);
      HintUsed.gameObject.SetActive(isHintUsed);

      // SCORE
      seq.Append(ShowCurrentScore(scoreValue).OnComplete(() => ShowStars(highScore.transform.position)));
      // The high-score badge is revealed only after the high-score count finishes, and only if
      // isNewHighScore.
      seq.Append(ShowHighScore(highScoreValue).OnComplete(() =>
      {
        if (isNewHighScore)
        {
          PlaySfx("rewards");
          newHighScore.gameObject.SetActive(true);
          newHighScore.GetComponent<Animator>().Play("scene_complete_new_high_score");
        }
      }));

      // TIME
      seq.Append(ShowTime(timeValue).OnComplete(() => ShowStars(bestTime.transform.position)));
      seq.Append(ShowBestTime(bestTimeValue));

      // The best-time badge waits for the whole sequence, which ends with the best-time count.
      seq.OnComplete(() =>
      {
        if (isNewBestTime)
        {
          PlaySfx("rewards");
          newBestTime.gameObject.SetActive(true);
          newBestTime.GetComponent<Animator>().Play("scene_complete_new_best_time");
        }
      });

    }

    private void ShowStars(Vector3 position)
    {
      if (starsParticlePrefab != null)
      {
        // Centres the stars at world x = 0 while keeping the label's height.
        position.x = 0f;
        Instantiate(starsParticlePrefab, position, Quaternion.identity);
      }
    }

    /// <summary>
    /// Each Show method tweens a captured local from 0 to the target over updateDuration, and
    /// OnUpdate pushes the current value into the setter every frame.
    /// </summary>
    private Tweener ShowAccuracy(float value)
    {
      float currentValue = 0f;
      return DOTween.To(() => currentValue, (newValue) => currentValue = newValue, value, updateDuration).OnUpdate(() => { AccuracyValue = currentValue; });
    }

    private Tweener ShowAccuracyBonus(int value)
    {
      int currentValue = 0;
      return DOTween.To(() => currentValue, (newValue) => currentValue = newValue, value, updateDuration).OnUpdate(() => { AccuracyBonusValue = currentValue; });
    }

    private Tweener ShowCurrentScore(int value)
    {
      var currentValue = 0;
      return DOTween.To(() => currentValue, (newValue) => currentValue = newValue, value, updateDuration).OnUpdate(() => { ScoreValue = currentValue; });
    }

    private Tweener ShowHighScore(int value)
    {
      var currentValue = 0;
      return DOTween.To(() => currentValue, (newValue) => currentValue = newValue, value, updateDuration).OnUpdate(() => { HighScoreValue = currentValue; });
    }

    private Tweener ShowTime(float value)
    {
      float currentValue = 0f;
      return DOTween.To(() => currentValue, (newValue) => currentValue = newValue, value, updateDuration).OnUpdate(() => { TimeValue = currentValue; });
    }


    private Tweener ShowBestTime(float value)
    {
      float currentValue = 0f;
      return DOTween.To(() => currentValue, (newValue) => currentValue = newValue, value, updateDuration).OnUpdate(() => { BestTimeValue = currentValue; });
    }

    protected override void OnBeforeClose()
    {
      // KillAll stops every DOTween tween in the game, not only this dialog's, so pending
      // OnComplete callbacks never run.
      DOTween.KillAll();
      if (raysFx != null && raysFx.activeInHierarchy)
      {
        Destroy(raysFx);
      }
      base.OnBeforeClose();
    }
  }
}
