/*
 * Acts as the exit of a level or of the hub. Entering it from a level saves the rescued score,
 * marks the level finished, raises the stored progression if `outProgression` is higher, and saves
 * player data. Then it loads the main menu from the hub, the hub from a level, or the next build
 * scene when `GotoNext` is set. The empty `ResetActor` leaves the exit unchanged on resets.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Exit : GameActor
{
    public static Exit Instance = null;
    public static bool GotoNext;
    public GameProgression outProgression = GameProgression.Water;

    public override void ResetActor()
    {
    }

    protected override void Start()
    {
        base.Start();
        Instance = this;
    }

    void OnTriggerEnter(Collider col)
    {
        // Leaving a level saves its result: the rescued score, the level finished, the progression raised.
        if (!Hub.IsLoaded)
        {
            GM.VictimManager.SaveScore();
            GD.SetLevelState(SceneManager.GetActiveScene().name, HubDoorState.Finished);
            // Progression only increases; a lower `outProgression` is ignored.
            if (outProgression > GD.GetGameProgression())
                GD.SetGameProgression(outProgression);
            GD.SavePlayerData();
        }
        if (Hub.IsLoaded)
            MainMenu.Load();
        else if (!GotoNext)
            Hub.Load();
        else
        {
            int buildActive = SceneManager.GetActiveScene().buildIndex;
            Debug.Log(buildActive + "  " + SceneManager.sceneCountInBuildSettings);
            // Wraps to the first scene after the last: with 5 scenes, index 2 loads 3 and index 4
            // loads 0.
            SceneManager.LoadScene(buildActive < SceneManager.sceneCountInBuildSettings - 1
                                       ? buildActive + 1
                                       : 0);
        }
            
    }

    public override void OnGenericTriggerEnter()
    {
        // Passing null is fine because `OnTriggerEnter` never reads its collider.
        OnTriggerEnter(null);
    }
}
