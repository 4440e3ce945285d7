/*
 * Plays the game's music and sound effects. Short effects share the AudioSource on this object, so
 * each new effect replaces the clip and cuts off the one playing. Music and reward loops use their
 * own serialized sources, and main music and gameplay music stop each other. Ins stays null until
 * Initilize runs, and Initilize also adds a separate source for the pack-unlock sound.
 */
using UnityEngine;

[RequireComponent(typeof(AudioListener))]
[RequireComponent(typeof(AudioSource))]
public class SoundManager : MonoBehaviour
{
    private AudioListener listener;
    private AudioSource source;
    [SerializeField]
    private AudioSource mainMusicSource;
    [SerializeField]
    private AudioSource gamePlaySource;
    [SerializeField]
    private AudioSource rewardBackgroundSource;
    [SerializeField]
    private AudioSource rewardBackgroundSource2;
    [SerializeField]
    private AudioSource rewardBackgroundSource3;
    private AudioSource unlockSound;

    [SerializeField]
    private AudioClip[] gameMusic;
    [SerializeField]
    private AudioClip clickClip;
    [SerializeField]
    private AudioClip openHintClip;
    [SerializeField]
    private AudioClip openPopupClip;
    [SerializeField]
    private AudioClip openRecieveHintClip;
    [SerializeField]
    private AudioClip[] removeClip;
    [SerializeField]
    private AudioClip compeletWordClip;
    [SerializeField]
    private AudioClip compeletePackClip;
    [SerializeField]
    private AudioClip openPurchaseMenuClip;
    [SerializeField]
    private AudioClip sendCoinClip;
    [SerializeField]
    private AudioClip coinRewardDoneClip;
    [SerializeField]
    private AudioClip unlockPackClip;
    [SerializeField]
    private AudioClip popupClick;
    [SerializeField]
    private AudioClip[] keyboardSound;

    private static SoundManager refBuffer;
    public static SoundManager Ins { get { return refBuffer; } }

    /// <summary>
    /// The getter reads only the main music volume; the setter applies the value to both the main
    /// and gameplay music sources.
    /// </summary>
    public float MusicActivation
    {
        get { return mainMusicSource.volume; }
        set
        {
            mainMusicSource.volume = value;
            gamePlaySource.volume = value;
        }
    }

    public void Initilize()
    {
        listener = GetComponent<AudioListener>();
        source = GetComponent<AudioSource>();
        unlockSound = gameObject.AddComponent<AudioSource>();
        unlockSound.clip = unlockPackClip;
        listener.enabled = true;
        refBuffer = this;
        // Starting and at once stopping the complete-table music leaves both gameplay music and
        // the third reward loop stopped.
        PlayCompeleteTableMusic();
        StopCompeleteTable();
    }

    /// <summary>
    /// Reassigning the clip and calling Play restarts the shared source, interrupting any effect
    /// still playing.
    /// </summary>
    private void Play(AudioClip clip)
    {
        source.clip = clip;
        source.Play();
    }

    public void PlayClick()
    {
        Play(clickClip);
    }

    public void StopMainMusic()
    {
        mainMusicSource.Stop();
    }

    public void PlayMainMusic()
    {
        StopGamePlayMusic();
        mainMusicSource.Play();
    }

    /// <summary>
    /// Records the index so the parameterless overload can replay the same track, which restarts
    /// from the beginning.
    /// </summary>
    public void PlayGamePlayMusic(int clipIndex)
    {
        StopMainMusic();
        gamePlaySource.clip = gameMusic[clipIndex];
        lastMusicIndex = clipIndex;
        gamePlaySource.Play();
    }

    /// <summary>
    /// lastMusicIndex is 0 until an index is given, so calling this first plays gameMusic[0].
    /// </summary>
    public void PlayGamePlayMusic()
    {
        StopMainMusic();
        gamePlaySource.clip = gameMusic[lastMusicIndex];
        gamePlaySource.Play();
    }

    public void PlayOpenHint()
    {
        Play(openHintClip);
    }

    public void PlayOpenPopUp()
    {
        Play(openPopupClip);
    }

    public void PlayRecieveHint()
    {
        Play(openRecieveHintClip);
    }

    public void PlayClearGuessBar()
    {
        // The integer Random.Range excludes the upper bound, so any clip can be picked; the array
        // must not be empty.
        int index = Random.Range(0, removeClip.Length);
        Play(removeClip[index]);
    }

    public void PlayCompleteWord()
    {
        Play(compeletWordClip);
    }

    public void PlayKeyboardClick()
    {
        int index = Random.Range(0, keyboardSound.Length);
        Play(keyboardSound[index]);
    }

    private void StopGamePlayMusic()
    {
        gamePlaySource.Stop();
    }

    int lastMusicIndex;

    /// <summary>
    /// Stops gameplay music but leaves the main music source alone.
    /// </summary>
    public void PlayCompeleteTableMusic()
    {
        StopGamePlayMusic();
        rewardBackgroundSource3.Play();
    }

    public void StopCompeleteTable()
    {
        rewardBackgroundSource3.Stop();
    }

    public void PlaySendCoin()
    {
        Play(sendCoinClip);
    }

    public void PlayRewardBackSound()
    {
        rewardBackgroundSource.Play();
    }

    public void StopRewardBackSound()
    {
        rewardBackgroundSource.Stop();
    }

    public void PlayCoinRewardDone()
    {
        Play(coinRewardDoneClip);
    }

    /// <summary>
    /// Uses its own source, so effects sent through Play do not cut off the unlock sound.
    /// </summary>
    public void PlayUnlockPack()
    {
        unlockSound.Play();
    }

    internal void PlayStarGift()
    {
        rewardBackgroundSource2.Play();
    }

    public void StopStarGift()
    {
        rewardBackgroundSource2.Stop();
    }

    public void PlayPopupClick()
    {
        Play(popupClick);
    }

    public void PlayCompletePack()
    {
        Play(compeletePackClip);
    }

    public void PlayPurchaseMenu()
    {
        Play(openPurchaseMenuClip);
    }
}
