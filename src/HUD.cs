/*
 * Acts as the singleton heads-up display for the score, seven splasher icons, the level-name
 * banner, the chrono and best-time texts, the pause menu and a black overlay used for dimming and
 * fades. Start builds the icons, then either runs the intro at once or, in chrono mode outside the
 * hub, holds a one-second READY before Appear sets Chronometer.Started and shows GO!. A
 * ShowMessage call made before Start sets specialMsg, which skips that intro. Fades animate the
 * overlay alpha in a coroutine, and fadeDuration stays non-zero while one runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class HUD : GameActor {
    /// <summary>
    /// Sets the length of the icon arrays; splasherIconSprites must hold at least this many
    /// sprites.
    /// </summary>
    public const int SplasherCount = 7;

    /// <summary>
    /// Set in Awake, so other scripts can use it from their Start.
    /// </summary>
    public static HUD Instance;

    public AnimatedHUDElement dropCoins;
    public TextMesh score;
    [HideInInspector]
    public float levelNameHeight;
    public Animator levelName;
    public TextMesh chronoText;
    public TextMesh bestTimeGold;
    public TextMesh bestTimeSilver;
    public TextMesh bestTimeBronze;
    public GameObject modeTip;
    public GameObject pauseMenu;
    public GameObject pauseMenu_Restart;
    public GameObject pauseMenu_Back;
    public GameObject pauseMenu_ExitGame;
    [HideInInspector]
    public bool showScore = true;
    [HideInInspector]
    public bool autoHudAppear = true;
    public SpriteRenderer shadows;
    public SplasherIcon splasherIcon;
    public AnimatedHUDElement splasherIconsParent;
    public Sprite[] splasherIconSprites;
    private SplasherIcon[] splasherIcons;
    /// <summary>
    /// Each position is computed once, from the point where the icon rests when its parent's first
    /// tween ends.
    /// </summary>
    private Vector3[] splasherIconScreenPositions;
    public SpriteRenderer blackScreen;
    /// <summary>
    /// Zero means no fade is running; each fade coroutine resets it to zero when done.
    /// </summary>
    private float fadeDuration;
    private bool specialMsg;
    private Camera hudCamera;

    public Vector3 GetSplasherIconScreenPos(int index) {
        return splasherIconScreenPositions[index];
    }

    public Camera Camera {
        get { return hudCamera; }
    }

    public bool Fading {
        get { return fadeDuration != 0; }
    }

    /// <summary>
    /// Icons are reset only when the score is shown, because the icon arrays are created only in
    /// that case.
    /// </summary>
    public override void ResetActor() {
        if (showScore) {
            ResetHudElements();
        }
    }

    void Awake() {
        HUD.Instance = this;
        blackScreen.color = new Color(0, 0, 0, 1);
    }

    protected override void Start () {
        base.Start ();
        transform.position = Vector3.left * 50;
        // This must run before InitializeSplasherIcons, which projects the icon positions through
        // this camera.
        hudCamera = GetComponentInChildren<Camera>();
        pauseMenu.SetActive(false);
        levelName.transform.localPosition = new Vector3(0, levelNameHeight, 0);
        if (!showScore) {
            dropCoins.gameObject.SetActive(false);
        } else {
            InitializeSplasherIcons();
        }
        UpdateChronoRender();
        modeTip.SetActive(false);
        if (Chronometer.ChronoModeOn) {
            // Clearing the shared flag keeps the timer stopped until Appear starts it.
            Chronometer.Started = false;
        }
        // A message queued via ShowMessage replaces the intro, and the message coroutine handles
        // input locking.
        if (specialMsg) {
            return;
        }
        if (autoHudAppear) {
            StartCoroutine(CoroutineLockValidationInputs(3));
            if (Chronometer.ChronoModeOn && !Hub.IsLoaded) {
                StartCoroutine(CoroutineStartChronometer());
            } else if (!specialMsg) {
                Appear();                
            }
        } else {
            // Appear is not called on this path; only the READY sound plays.
            StartCoroutine(CoroutineLockValidationInputs(3));
            if (Chronometer.ChronoModeOn && !Hub.IsLoaded) {
                GM.AudioManager.PlayFX(GD.SoundData.SoundEffect_Ready);
            }
        }
    }

    public void SetLevelName(string name) {
        levelName.GetComponentInChildren<TextMesh>().text = name;
    }

    public void SetShadowsColor(Color c) {
        shadows.color = c;
    }

    public void SetChronoText(string txt) {
        chronoText.text = txt;
    }

    public void SetChronoText(string txt, Color c) {
        chronoText.text = txt;
        chronoText.color = c;
    }

    public void SetBestTime_Gold(string txt) {
        bestTimeGold.text = txt;
    }

    public void SetBestTime_Silver(string txt) {
        bestTimeSilver.text = txt;
    }

    public void SetBestTime_Bronze(string txt) {
        bestTimeBronze.text = txt;
    }

    /// <summary>
    /// Reuses the level-name banner to show the final time in the chrono text's current colour and
    /// dims the overlay to a quarter alpha.
    /// </summary>
    public void PlayShowUp_ChronoEnd(string name) {
        SetLevelName(name);
        levelName.GetComponentInChildren<TextMesh>().color = chronoText.color;
        levelName.Play("ShowUp_ChronoEnd");
        blackScreen.color = new Color(0, 0, 0, 0.25f);
    }

    public void PlayShowUp(string name) {
        SetLevelName(name);
        levelName.Play("ShowUp");
    }

    public void PlayShowUpFast(string name) {
        SetLevelName(name);
        levelName.Play("ShowUpFast");
    }

    public void ShowMessage(string anim) {
        StartCoroutine(Coroutine_ShowMessage(anim));
    }

    /// <summary>
    /// Gameplay input stays locked until A_and_Jump is held; then the banner hides and control
    /// returns, while validation inputs stay locked for 2 more scaled seconds.
    /// </summary>
    IEnumerator Coroutine_ShowMessage(string anim) {
        specialMsg = true;
        levelName.Play(anim);
        LockValidationInputs();
        GameManager.LockControl = LockControlType.NoInputsNoCamOffset;
        while (!Input.GetButton("A_and_Jump")) {
            yield return null;
        }
        levelName.Play("Hidden");
        GameManager.LockControl = LockControlType.None;
        yield return new WaitForSeconds(2);
        UnlockValidationInputs();
    }

    public void UpdateChronoRender() {
        chronoText.gameObject.SetActive(Chronometer.ChronoModeOn);
    }

    /// <summary>
    /// Spawns the icons 3 units apart from x = -25, so icon 6 sits at -7. It then records their
    /// screen points through hudCamera at the end offset of the parent's first tween.
    /// </summary>
    public void InitializeSplasherIcons() {
        splasherIcons = new SplasherIcon[HUD.SplasherCount];
        splasherIconScreenPositions = new Vector3[HUD.SplasherCount];
        for (int i = 0; i < SplasherCount; i++) {
            splasherIcons[i] = Object.Instantiate(splasherIcon) as SplasherIcon;
            splasherIcons[i].transform.parent = splasherIconsParent.transform;
            splasherIcons[i].transform.localPosition = new Vector3(-25 + i * 3, -3, 0);
            splasherIcons[i].reskinSprite = splasherIconSprites[i];
            splasherIconScreenPositions[i] = hudCamera.WorldToScreenPoint(splasherIcons[i].transform.position + splasherIconsParent.GetComponent<HOTweenComponent>().tweenDatas[0].propDatas[0].endValVector3);
        }
    }

    /// <summary>
    /// A zero value updates the text without the collect animation, and ShowAndHide is called in
    /// both cases.
    /// </summary>
    public void SetScore(int val) {
        score.text = string.Empty + val;
        if (val != 0) {
            dropCoins.GetComponent<Animator>().Play("Collect");
        }
        dropCoins.ShowAndHide();
    }

    /// <summary>
    /// In chrono mode with the score shown, this is the moment timing begins.
    /// </summary>
    public void Appear() {
        if (showScore) {
            if (Chronometer.ChronoModeOn) {
                Chronometer.Started = true;
                PlayShowUpFast("GO!");
                GM.AudioManager.PlayFX(GD.SoundData.SoundEffect_Go);
            } else {
                PlayShowUp(GD.GetCurrentLevelName());
            }
            // CoroutineStart is skipped without showScore because no icons exist then.
            StartCoroutine(CoroutineStart());
        } else {
            PlayShowUp(GD.GetCurrentLevelName());
        }
    }

    IEnumerator CoroutineStartChronometer() {
        GameManager.LockControl = LockControlType.NoInputsNoCamOffset;
        GM.AudioManager.PlayFX(GD.SoundData.SoundEffect_Ready);
        yield return new WaitForSeconds(1);
        GameManager.LockControl = LockControlType.None;
        Appear();
    }

    /// <summary>
    /// Icon i appears after (i + 1) × 0.1 seconds.
    /// </summary>
    IEnumerator CoroutineStart() {
        splasherIconsParent.ShowAndHide();
        dropCoins.ShowAndHide();
        for (int i = 0; i < SplasherCount; i++) {
            yield return new WaitForSeconds(0.1f);
            splasherIcons[i].Appear();
        }
    }

    /// <summary>
    /// The call is ignored when the score is hidden; splasherID must be from 0 to SplasherCount -
    /// 1.
    /// </summary>
    public void SetSplasherState(int splasherID, SplasherState state, bool transition) {
        if (showScore) {
            splasherIconsParent.ShowAndHide();
            splasherIcons[splasherID].SetState(state, transition);
        }
    }

    public void ResetHudElements() {
        // This also stops any fade, which is why fadeDuration is cleared below.
        StopAllCoroutines();
        splasherIconsParent.ShowAndHide();
        // Each icon's tween is moved to 0.1 × its index.
        for (int i = 0; i < SplasherCount; i++) {
            splasherIcons[i].GetComponent<HOTweenComponent>().generatedTweeners[0].GoTo(0.1f * i);
        }
        fadeDuration = 0;
    }

    public void Pause (bool pause) {
        // Resuming sets the alpha to 0, overriding any fade level reached before the pause.
        blackScreen.color = new Color (0, 0, 0, pause ? 0.5f : 0);
        pauseMenu.SetActive(pause);
        splasherIconsParent.Show(pause);
        dropCoins.Show(pause);
        dropCoins.GetComponent<Animator>().enabled = !pause;
        // The coin animator is frozen and its first child's rotation is reset to identity.
        dropCoins.transform.GetChild(0).transform.localRotation = Quaternion.identity;
    }

    public void FreezeGame() {
        // Scaled-time coroutines stop while frozen, but ScreenFadeIn and ScreenFadeOut use
        // unscaled time and keep running.
        Time.timeScale = 0;
    }

    public void UnFreezeGame() {
        Time.timeScale = 1;
    }

    public void ScreenFadeIn(float duration) {
        fadeDuration = duration;
        // Both fades are stopped first so only one runs. Fades are started by name because
        // StopCoroutine with a string only stops coroutines started that way.
        StopCoroutine("CoroutineFadeIn");
        StopCoroutine("CoroutineFadeOut");
        StartCoroutine("CoroutineFadeIn", false);
    }

    public void ScreenFadeInScaledTime(float duration) {
        fadeDuration = duration;
        StopCoroutine("CoroutineFadeIn");
        StopCoroutine("CoroutineFadeOut");
        StartCoroutine("CoroutineFadeIn", true);
    }

    /// <summary>
    /// Lerps the alpha from its current value to 0. Min clamps elapsedTime to fadeDuration, so the
    /// exact equality test ends the loop, and a duration of 0 exits at once. Example: from alpha 1
    /// over 2 s, 0.5 s elapsed gives alpha 0.75.
    /// </summary>
    IEnumerator CoroutineFadeIn(bool scaled) {
        float elapsedTime = 0;
        float initAlpha = blackScreen.color.a;
        while (elapsedTime != fadeDuration) {
            elapsedTime = Mathf.Min(elapsedTime + (scaled ? Time.deltaTime : Time.unscaledDeltaTime), fadeDuration);
            blackScreen.color = new Color(0, 0, 0, Mathf.Lerp(initAlpha, 0f, elapsedTime / fadeDuration));
            yield return null;
        }
        fadeDuration = 0;
    }

    public void ScreenFadeOut(float duration) {
        fadeDuration = duration;
        StopCoroutine("CoroutineFadeIn");
        StopCoroutine("CoroutineFadeOut");
        StartCoroutine("CoroutineFadeOut");
    }

    /// <summary>
    /// Uses the same scheme toward alpha 1, always in unscaled time.
    /// </summary>
    IEnumerator CoroutineFadeOut() {
        float elapsedTime = 0;
        float initAlpha = blackScreen.color.a;
        while (elapsedTime != fadeDuration) {
            elapsedTime = Mathf.Min(elapsedTime + Time.unscaledDeltaTime, fadeDuration);
            blackScreen.color = new Color(0, 0, 0, Mathf.Lerp(initAlpha, 1f, elapsedTime / fadeDuration));
            yield return null;
        }
        fadeDuration = 0;
    }
}
