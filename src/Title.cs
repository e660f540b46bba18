/*
 * Runs a title screen: Start reads player progression into Hub.ProgressionFrom and hides the skip
 * message and foreuse when the progression is only Initialized. A Start press while content is
 * hidden loads build index 1 at once. After ShowContent reveals the content, a press instead plays
 * an after-start animation chosen by progression.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Title : MonoBehaviour
{
	public GameData gameData;

	public GameObject start;
	public GameObject content;

	public GameObject titleAnim;

	public GameObject startToSkipMsg;

	public GameObject foreuse;

	bool pressed;

	public static void Load()
	{
		SceneManager.LoadScene(0);
	}

	void Awake()
	{
		GameData.Instance = gameData;
	}

	void Start()
	{
		Cursor.visible = false;

		start.GetComponent<Animator>().Play("PressMe");
		content.SetActive(false);

		gameData.InitializePlayerData(false);
		Hub.ProgressionFrom = gameData.GetGameProgression();

		//If not started quest, display basic content
		if (Hub.ProgressionFrom == GameProgression.Initialized)
		{
			foreuse.SetActive(false);
			startToSkipMsg.SetActive(false);
		}
	}

	void Update()
	{
		// GetButton stays true while the button is held, so pressed makes the animation branch run
		// only once.
		if (Input.GetButton("Start") && !pressed)
		{
			if (content.activeSelf)
			{
				pressed = true;
				content.SetActive(false);
				start.SetActive(false);
				foreuse.SetActive(true);

				// Any progression from Water onward picks AfterStart_Hub.
				titleAnim
					.GetComponent<Animator>()
						.Play(gameData.GetGameProgression()>=GameProgression.Water?
								"AfterStart_Hub":"AfterStart");
			}
			else
				StartLevel();
		}
	}

	void ShowContent()
	{
		content.SetActive(true);
		start.transform.parent = null;

		startToSkipMsg.SetActive(false);
	}

	void StartLevel()
	{
		SceneManager.LoadScene(1);
	}
}
