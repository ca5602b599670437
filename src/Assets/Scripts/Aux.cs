/*
 * Controls scene loading and the game's main states, and other scripts call it to move between
 * them. If it starts in the startup scene, it keeps itself across loads, loads the main menu,
 * fades in the logo and then hands control to the menu. LoadLevel, LoadContest and
 * ReturnToMainMenu each show the loading canvas, wait one frame, then start a load. Update moves
 * to the next state once Unity reports the load is done. Escape quits from the menu or leaves a
 * running level.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Aux : MonoBehaviour {

	private State state;

	private int level;
	private float startTime;

	private float animationFloat;

	public GameObject selvelinLogo;
	private Canvas loadingCanvas;

	private int showNewSet = -1;

	void Start() {

		startTime = Time.time;

		GameObject menuCamera = GameObject.Find("Menu Camera");
		// With no "Menu Camera" this is the startup scene, so this object persists across loads
		// and loads the menu itself; otherwise the menu is already open.
		if(menuCamera == null) {

			DontDestroyOnLoad(gameObject);
			Application.LoadLevel("mainmenu");
			state = State.LOADING_MAINMENU;

		} else  {

			state = State.MAINMENU;
			camera.enabled = false;

		}

		// Pixels over dpi give inches: 1920x1080 at 400 dpi is 4.8 by 2.7, about 5.5 inches
		// diagonal. The value is only logged.
		float x = Screen.width / Screen.dpi;
		float y = Screen.height / Screen.dpi;
		float d = Mathf.Sqrt(x*x + y*y);
		Debug.Log("Screen dpi: " + Screen.dpi + "  Screen diagonal (inched): " + d);


	}

	void Update() {

		// The fade waits until the menu scene has loaded and at least 2 seconds have passed since
		// Start.
		if(state == State.LOADING_MAINMENU && !Application.isLoadingLevel && Time.time - 2 > startTime) {



			// Brightness reaches 1 after 0.4 s, and the switch happens at 1.3, about 0.52 s in.
			animationFloat += Time.deltaTime * 2.5f;
			selvelinLogo.renderer.material.SetFloat("_Brightness", Mathf.Clamp01(animationFloat));
			if(animationFloat >= 1.3f) {
				state = State.MAINMENU;
				camera.enabled = false;

				// The menu objects exist only after the menu scene loads, so they are found here,
				// and loadingCanvas is cached for the load coroutines.
				GameObject mainMenu = GameObject.Find("MainMenu");
				loadingCanvas = GameObject.Find("LoadingCanvas").GetComponent<Canvas>();
				Text text = GameObject.Find("loadingCanvasText").GetComponent<Text>();
				text.text = Language.GetText(9);

				selvelinLogo.SetActive(false);
				loadingCanvas.enabled = false;

				mainMenu.GetComponent<MainMenu>().LoadFinished();

			}

		} else if(state == State.LOADING_LEVEL && !Application.isLoadingLevel) {

			loadingCanvas.enabled = false;
			state = State.RUNNING_LEVEL;
			camera.enabled = false;

		} else if(state == State.LOADING_CONTEST && !Application.isLoadingLevel) {

			state = State.RUN_CONTEST;
			camera.enabled = false;

		}

		if(Input.GetKeyDown(KeyCode.Escape)) {

			if(state == State.MAINMENU) {

				Application.Quit();

			} else if(state == State.RUNNING_LEVEL) {

				StartCoroutine(ReturnToMainMenu());

			}

		}

	}

	public IEnumerator LoadLevel(int i) {

		level = i;

		loadingCanvas.enabled = true;

		// Waiting one frame lets the newly enabled loading canvas render before the load blocks.
		yield return 0;

		state = State.LOADING_LEVEL;

		// An additive load keeps the current scene's objects.
		Application.LoadLevelAdditive("main");


	}

	public IEnumerator ExitContest() {

		Debug.Log("Exit contest");

		yield return 0;

		Application.LoadLevel("mainmenu");
		state = State.LOADING_MAINMENU;

	}

	public IEnumerator ReturnToMainMenu() {

		Debug.Log("Return to main menu");

		loadingCanvas.enabled = true;


		yield return 0;

		Application.LoadLevel("mainmenu");
		state = State.LOADING_MAINMENU;

	}

	public IEnumerator LoadContest() {

		loadingCanvas.enabled = true;


		yield return 0;

		state = State.LOADING_CONTEST;

		Application.LoadLevel("Contest");


	}

	public void UnlockNewSet(int i) {

		showNewSet = i;

		// Below 4, the set number is kept for the menu to read. From 4 up it is cleared, and the
		// contest loads unless it was already submitted.
		if(i < 4) {
			StartCoroutine(ReturnToMainMenu());
		} else {
			showNewSet = -1;
			if(!Settings.GetContestSubmitted()) {
				StartCoroutine(LoadContest());
			} else {
				StartCoroutine(ReturnToMainMenu());
			}
		}


	}

	public void LastLevelPlayed() {

		StartCoroutine(ReturnToMainMenu());

	}

	/// <summary>
	/// The value can be read once: it is reset to -1, so the new-set notice appears only once.
	/// </summary>
	public int GetShowNewSet() {

		int i = showNewSet;
		showNewSet = -1;
		return i;

	}

	public int GetLevel() {
		return level;
	}

	private enum State {
		IDLE,
		LOADING_MAINMENU,
		FADE_TO_WHITE,
		MAINMENU,
		LOADING_LEVEL,
		RUNNING_LEVEL,
		LOADING_CONTEST,
		RUN_CONTEST,
	};

}
