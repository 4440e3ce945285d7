/*
 * Plays the reward screen. ShowReward resets the star, fades the CanvasGroup in and slides the
 * smile up, then runs the star clip and a coin countdown side by side. The countdown takes one
 * coin from the shown reward every 0.2 s, emits one particle and pushes the growing total to
 * GameManager, while DisableStar calls onStarSeek after the clip's length. Initialize must run
 * first to cache the group and the star's start position and size.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class RewardSection : MonoBehaviour
{
    public ParticleSystem coinRain;
    /// <summary>
    /// Clicking this button runs ShowReward with 10 coins and the current coin count.
    /// </summary>
    public Button test;
    [SerializeField]
    GameObject coin;

    [SerializeField]
    Text coinText;

    [SerializeField]
    GameObject star;

    [SerializeField]
    GameObject smile;

    public float smileDelay = 2;
    public float fadeSpeed = 5;

    Vector3 smileShowPos = new Vector3(0, -460, 0);
    Vector3 smileHidePos = new Vector3(0, -1150, 0);

    Vector3 starPos;
    Vector2 starSize;

    CanvasGroup group;

    /// <summary>
    /// The setter stops every running coroutine, restores full alpha and puts the smile at its
    /// shown position, so a new sequence never overlaps an old one.
    /// </summary>
    public bool Activation
    {
        get
        {
            return gameObject.activeSelf;
        }
        set
        {
            StopAllCoroutines();
            gameObject.SetActive(value);
            group.alpha = 1;
            smile.transform.localPosition = smileShowPos;
            smile.SetActive(value);
        }
    }


    public string SetCoinText
    {
        set
        {
            coinText.text = value;
        }
    }

    public void Initialize()
    {
        group = GetComponent<CanvasGroup>();
        test.onClick.AddListener(() => ShowReward(3, 10, MainData.GetCoinCount, 
            GameManager.Ins.RefreshStar));
        // group must be cached before this line, because the Activation setter writes its alpha.
        Activation = false;
        RectTransform rect = star.GetComponent<RectTransform>();
        // Stored as a world position, and ShowReward restores it the same way, along with the
        // cached size.
        starPos = rect.position;
        starSize = new Vector2(rect.rect.width, rect.rect.height);
    }

    public void SetState(bool coinState,bool starState)
    {
        coin.SetActive(coinState);
        star.SetActive(starState);
    }

    public void ShowJustSmile()
    {
        Activation = true;
        smile.transform.localPosition = smileShowPos;
        coin.SetActive(false);
        star.SetActive(false);
    }


    public void ShowSmileByFade()
    {
        Activation = true;
        StartCoroutine(SmileMoveIn(fadeSpeed));
    }

    public void ShowReward(float time, int coinCount,int pastCount,System.Action onStarSeek)
    {
        SoundManager.Ins.PlayCompeleteTableMusic();
        SetCoinText = Convert.ToString(coinCount);
        Activation = true;
        RectTransform rect = star.GetComponent<RectTransform>();
        rect.position = starPos;
        rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, starSize.x);
        rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, starSize.y);
        rect.rotation = Quaternion.identity;
        star.SetActive(true);

        coin.SetActive(true);
        coinRain.gameObject.SetActive(true);
        StartCoroutine(RewardSequence(time, coinCount, pastCount,onStarSeek));
    }

    IEnumerator RewardSequence(float time, int coinCount, int pastCount, System.Action onStarSeek)
    {
        SoundManager.Ins.PlayStarGift();
        // The fade is not awaited, so it runs while the smile slides in.
        StartCoroutine(FadeIn(fadeSpeed, group));

        yield return StartCoroutine(SmileMoveIn(fadeSpeed));

        Animation starAnimation = star.GetComponent<Animation>();

        starAnimation.CrossFade("StarMovement");

        // The star is hidden and onStarSeek called once the clip's full length has passed.
        StartCoroutine(DisableStar(starAnimation["StarMovement"].length, onStarSeek));
        StartCoroutine(RewardAnimate(time, coinCount,pastCount));
    }

    IEnumerator FadeIn(float speed,CanvasGroup group)
    {
        // Alpha rises by speed per second; with fadeSpeed 5 it passes 0.95 after about 0.19 s and
        // is then snapped to 1.
        group.alpha = 0;
        while (group.alpha<0.95f)
        {
            yield return null;
            group.alpha += Time.deltaTime*speed;
        }

        group.alpha = 1;
    }

    IEnumerator RewardAnimate(float time,int count,int pastCount)
    {
        SoundManager.Ins.PlayRewardBackSound();
        int remainCount = count;
        // With count 10 and pastCount 50, the label counts down from 9 to 0 while GameManager
        // receives 51 up to 60, one step each 0.2 s.
        while (remainCount > 0)
        {
            pastCount++;
            remainCount--;
            SetCoinText = Convert.ToString(remainCount);
            coinRain.Emit(1);
            yield return new WaitForSeconds(0.2f);
            SoundManager.Ins.PlaySendCoin();
            GameManager.Ins.SetCoinText(pastCount);
        }
        coin.SetActive(false);
        yield return new WaitForSeconds(0.5f);
        SoundManager.Ins.StopRewardBackSound();
        SoundManager.Ins.PlayCoinRewardDone();
    }

    IEnumerator DisableStar(float delay, System.Action onStarSeek)
    {
        yield return new WaitForSeconds(delay);

        // onStarSeek is called without a null check, so callers must pass one.
        onStarSeek();
        star.SetActive(false);
    }

    /// <summary>
    /// Starts the smile at y -1150 and moves it toward -460 at speed*2000 units per second,
    /// stopping within 10 units and then snapping. With fadeSpeed 5, the 690-unit trip takes about
    /// 0.07 s.
    /// </summary>
    IEnumerator SmileMoveIn(float speed)
    {
        Transform smileTransform = smile.transform;
        smileTransform.localPosition = smileHidePos;
        Debug.Log(smileTransform.localPosition.y + " "+(smileShowPos.y-10));
        while (smileTransform.localPosition.y<smileShowPos.y-10)
        {
            smileTransform.localPosition = Vector3.MoveTowards(smileTransform.localPosition,smileShowPos,Time.deltaTime*speed*2000);
            yield return null;
        }
        smileTransform.localPosition = smileShowPos;
    }

    /// <summary>
    /// Halts all sequences, hides the effects and stops the sounds, but leaves Activation and alpha
    /// unchanged.
    /// </summary>
    public void Stop()
    {
        StopAllCoroutines();
        coinRain.gameObject.SetActive(false);
        star.SetActive(false);
        coin.SetActive(false);

        SoundManager.Ins.StopStarGift();
        SoundManager.Ins.StopRewardBackSound();
        SoundManager.Ins.StopCompeleteTable();
    }
}
