/*
 * Acts as the finish line of a timed run. In chrono mode it counts elapsed time while the shared
 * Started flag is set, formats it as mm:ss:cc and shows it on the HUD tinted by which stored best
 * time it still beats. Its NotifyClients override ends the run: it locks inputs, shows the finish
 * display, pushes the time into the gold/silver/bronze best-time ranking, saves, and awards a
 * medal from the level's meta data. Once finished, Update waits for a button to reload the scene
 * or return to the hub.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Chronometer : LockControlTrigger {
    /// <summary>
    /// When false, Start deactivates this object before the base setup runs.
    /// </summary>
    public static bool ChronoModeOn = false;
    /// <summary>
    /// HUD.Start clears this and HUD.Appear sets it; the timer only advances while it is true.
    /// </summary>
    public static bool Started = false;
    /// <summary>
    /// Medal held when the session began; the finish compares the saved medal against it to set
    /// Hub.MedalFrom.
    /// </summary>
    public static Medal InitialSessionMedal;

    int minutes;
    int secondes;
    int centiemes;
    bool _finished = false;
    float elapsedTime = 0;
    string text;
    Animator flag;

    /// <summary>
    /// Converts both mm:ss:cc strings to seconds and compares them strictly, so equal times do not
    /// count as beaten; "--:--:--" means no time, so it never beats and is always beaten. Example:
    /// 01:05:20 is 65.2 s and beats 01:06:00, which is 66 s.
    /// </summary>
    public static bool IsTimeBeaten(string newTime, string bestTime) {
        if (newTime == "--:--:--") {
            return false;
        }
        if (bestTime == "--:--:--") {
            return true;
        }
        string[] newTimes = newTime.Split(new char[] { ':' });
        int newMinutes = int.Parse(newTimes[0]);
        int newSec = int.Parse(newTimes[1]);
        int newCent = int.Parse(newTimes[2]);

        string[] bestTimes = bestTime.Split(new char[] { ':' });
        int bestMinutes = int.Parse(bestTimes[0]);
        int bestSec = int.Parse(bestTimes[1]);
        int bestCent = int.Parse(bestTimes[2]);

        return (newMinutes * 60 + newSec + newCent / 100f) < (bestMinutes * 60 + bestSec + bestCent / 100f);
    }

    public bool Finished {
        get { return _finished; }
        set { _finished = value; }
    }

    /// <summary>
    /// Empty: a reset leaves the timer, text and Finished flag as they are.
    /// </summary>
    public override void ResetActor() {
    }

    protected override void Start() {
        if (!ChronoModeOn) {
            gameObject.SetActive(false);
            return;
        }

        base.Start();
        // flag is the visible finish marker spawned from the checkpoint data prefab.
        flag = Object.Instantiate(GD.CheckpointData.ChronoVisual).GetComponent<Animator>();

        RaycastHit upHit;
        // The distance to a ceiling above sets the trigger box height below.
        Physics.Raycast(transform.position, Vector3.up, out upHit, GD.RaycastMaxDist, GameManager.LM_COLLISIONS);

        RaycastHit hit;
        // Snaps the trigger and the flag to the ground below; with no ground hit the flag takes
        // the trigger's position.
        Physics.Raycast(transform.position, Vector3.down, out hit, GD.RaycastMaxDist, GameManager.LM_COLLISIONS);
        if (hit.collider) {
            transform.position = hit.point;
            flag.transform.position = hit.point;
        } else {
            flag.transform.position = transform.position;
        }

        // Height is the gap from ground to ceiling, or GD.RaycastMaxDist when nothing is above;
        // width follows the collider's bounds and depth is 1.
        Box.size = new Vector3(colliderComponent.bounds.size.x, upHit.collider ? upHit.point.y - hit.point.y : GD.RaycastMaxDist, 1);
        Box.center = new Vector3(1, colliderComponent.bounds.size.y / 2, 0);
        flag.GetComponentInChildren<LineRenderer>().SetPosition(1, Vector3.up * colliderComponent.bounds.size.y);
    }

    public override int GetCollectableCount() {
        return 0;
    }

    protected override void Update() {
        base.Update();
        if (Finished) {
            if (Input.GetButtonDown("X") || Input.GetKeyDown(KeyCode.Backspace)) {
                SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
            } else if (Input.GetButtonDown("B") || Input.GetKeyDown(KeyCode.Escape)) {
                Hub.Load();
            }
        } else {
            if (Started) {
                elapsedTime += Time.deltaTime;
                // Example: elapsedTime 125.437 gives minutes 2, sec 5.437, secondes 5 and
                // centiemes 43, with each field truncated rather than rounded.
                minutes = (int)(elapsedTime / 60);
                var sec = elapsedTime - 60 * minutes;
                secondes = (int)sec;
                centiemes = (int)((sec - secondes) * 100);
            }
            // This runs every frame even before the start, so the HUD shows READY until Started is
            // set.
            UpdateText();
	    }
    }

    void UpdateText() {
        if (Started) {
            string sMinutes = (minutes >= 10 ? string.Empty + minutes : "0" + minutes);
            string sSecondes = (secondes >= 10 ? string.Empty + secondes : "0" + secondes);
            string sCentiemes = (centiemes >= 10 ? string.Empty + centiemes : "0" + centiemes);
            text = sMinutes + ":" + sSecondes + ":" + sCentiemes;
            // The colour is that of the best tier whose stored time the running time still beats,
            // checked from gold down, or white when none is beaten.
            HUD.Instance.SetChronoText(text,
             IsTimeBeaten(text, GD.GetCurrentLevelBestTime_Gold()) ? GD.GetMedalColor(Medal.Gold) :
              IsTimeBeaten(text, GD.GetCurrentLevelBestTime_Silver()) ? GD.GetMedalColor(Medal.Silver) :
               IsTimeBeaten(text, GD.GetCurrentLevelBestTime_Bronze()) ? GD.GetMedalColor(Medal.Bronze) : Color.white);
        } else {
            HUD.Instance.SetChronoText("READY", Color.white);
        }
    }

    protected override void NotifyClients() {
        base.NotifyClients();
        LockValidationInputs();
        flag.Play("Appear");
        HUD.Instance.SetChronoText("FINISH!");
        HUD.Instance.PlayShowUp_ChronoEnd(text);
        GM.AudioManager.PlayFX(GD.SoundData.SoundEffect_End);
        GM.AudioManager.MuteLayers(0.1f);
        // Setting Finished switches Update to the reload or hub prompt; text is the value
        // UpdateText produced on the last frame.
        Finished = true;        
        // The three best times form a ranking. A new gold moves the old gold to silver and the old
        // silver to bronze, and a new silver moves the old silver to bronze. Example: with g
        // 01:00:00, s 01:10:00 and a run of 01:05:00, silver becomes 01:05:00 and bronze 01:10:00.
        // Data is saved only when the ranking changes.
        var g = GD.GetCurrentLevelBestTime_Gold();
        var s = GD.GetCurrentLevelBestTime_Silver();
        var b = GD.GetCurrentLevelBestTime_Bronze();
        if (IsTimeBeaten(text, g)) {
            GD.SetCurrentLevelBestTime_Gold(text);
            GD.SetCurrentLevelBestTime_Silver(g);
            GD.SetCurrentLevelBestTime_Bronze(s);
            GD.SavePlayerData();
        } else if (IsTimeBeaten(text, s)) {
            GD.SetCurrentLevelBestTime_Silver(text);
            GD.SetCurrentLevelBestTime_Bronze(s);
            GD.SavePlayerData();
        } else if (IsTimeBeaten(text, b)) {
            GD.SetCurrentLevelBestTime_Bronze(text);
            GD.SavePlayerData();
        }
        HUD.Instance.SetBestTime_Gold(GD.GetCurrentLevelBestTime_Gold());
        HUD.Instance.SetBestTime_Silver(GD.GetCurrentLevelBestTime_Silver());
        HUD.Instance.SetBestTime_Bronze(GD.GetCurrentLevelBestTime_Bronze());
        // The medal earned is the highest whose time in the level's meta data the run beats; it is
        // saved only when better, and the hub door flips from the medal held on entering.
        Medal medal = Medal.None;
        foreach (LevelMetaData l in GD.LevelsData) {
            if (l.SceneName == SceneManager.GetActiveScene().name) {
                // The loop goes upward, so the last tier beaten, which is the highest, is the one
                // kept.
                for (Medal m = Medal.Bronze; m <= Medal.Gold; m++) {
                    if (IsTimeBeaten(text, l.GetMedalTime(m))) {
                        medal = m;
                    }
                }
            }
        }
        if (medal > GD.GetCurrentLevelMedal()) {
            GD.SetCurrentLevelMedal(medal);
            GD.SavePlayerData();
        }
        // Null unless the saved medal rose above the one held at session start.
        Hub.MedalFrom = GD.GetCurrentLevelMedal() > InitialSessionMedal ? GD.GetMedalSprite(InitialSessionMedal) : null;
    }
}
