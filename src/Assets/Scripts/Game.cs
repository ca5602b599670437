/*
 * Runs each puzzle level from setup to clearing. Start reads the starting level from a "Loader"
 * object's Aux. StartLevel builds the grid of components from Levels data and applies one of
 * several colour styles. Update then drives a small state machine. STARTING_LEVEL slides the
 * borders and components in. PLAYING waits until Win is called. WIN plays the explosion, wave and
 * music. EraseLevel then records the win and either hands control back to Aux or destroys the
 * level and calls StartLevel again. Connectors are cached one frame after building, so
 * StartDrawWire and EndDrawWire can highlight every connector.
 */
using UnityEngine;
using System.Collections;

public class Game : MonoBehaviour {

	/// <summary>
	/// PLAYING and ERASING_LEVEL have no per-frame work in Update; leaving PLAYING depends on an
	/// outside call to Win.
	/// </summary>
	enum GameState { STARTING_LEVEL, PLAYING, WIN, ERASING_LEVEL };
	GameState gameState;

	public Controller controller;
	public LineManager lineManager;
	public HelpOverlay helpOverlay;
	public Sound sound;
	public GUI gui;

	public GameObject componentPrefab;
	public Material componentMaterial, componentMaterialActive, componentMaterialBlank, componentMaterialBlankActive;
	public Comp startInput, endInput;
	public Transform borderLeft, borderRight, waveTransform;
	public ParticleSystem winExplositionParticleSystem;

	public Material[] styleBackgroundMaterial, styleBorderMaterial;
	public Color[] styleBlankColor, styleInputColor, styleOutputColor, waveColors, styleBorderHorizontalColors, styleEndComponentColors;

	public Renderer backgroundRenderer;
	public Material borderHorizontalMaterial;

	public Material startUVMeterMaterial, endComponentMaterial;

	public Renderer winBsidesRenderer;

	public Canvas winExitCanvas;

	/// <summary>
	/// Only slots 0 to usedComponents-1 belong to the current level; later slots may still
	/// reference destroyed objects from earlier levels.
	/// </summary>
	Comp[] component = new Comp[Levels.MAX_COMPONENTS];

	// Component templates.
	static int templateNum = 5;
	static int[,] componentTemplates = new int[,]{{1,1,0,2,0,0}, {1,1,2,0,0,0}, {2,2,0,0,1,1}, {2,2,0,1,1,1}, {2,2,1,1,0,0}};
	
	public static float COMPONENT_BORDER = 0.1f;
	public static int COMPONENT_SIZE = 2;


	int usedComponents;

	Connector[] allConnectors;

	int level = 24;

	/// <summary>
	/// Per grid row, the number of components currently reported active through UpdateComponents.
	/// </summary>
	int[] activeComponentsInRow = new int[Levels.MAX_COMPONENTS/2];

	/// <summary>
	/// Shared timer with two meanings: it falls from 1 to 0 during STARTING_LEVEL and counts up in
	/// seconds from 0 during WIN.
	/// </summary>
	float animationFloat;

	float visualVolume;

	Aux aux;

	bool winExplosion;

	bool lastLevel;

	void Start () {

		// Find the loader object and get the start level.
		GameObject loader = GameObject.Find("Loader");
		if(loader!=null) {
			aux = loader.GetComponent<Aux>();
			// One is subtracted because StartLevel increments level before loading it.
			level = aux.GetLevel()-1;
		}

		// Enable the audiolistener at the beginning of the game in the editor.
		if(Application.platform==RuntimePlatform.OSXEditor) {
			AudioListener[] audioListeners = FindObjectsOfType<AudioListener>();
			// If there is only one, enable it.
			if(audioListeners.Length==1) {
				GetComponent<AudioListener>().enabled = true;
				Settings.Init();
			}
		}

		StartLevel();

	}

	void StartLevel () {

		level++;
		float height = CreateObjects();
		
		// Set colors.
		int style = Mathf.FloorToInt((level-1) / 20f);

		winBsidesRenderer.enabled = false;
		// Style picks a palette by blocks of twenty levels: level 20 gives floor(19/20)=0, level
		// 21 gives 1, and level 80 gives 3, indexing every style array below.
		componentMaterial.SetColor("_InputColor", styleInputColor[style]);
		componentMaterial.SetColor("_OutputColor", styleOutputColor[style]);
		componentMaterialActive.SetColor("_InputColor", styleInputColor[style]);
		componentMaterialActive.SetColor("_OutputColor", styleOutputColor[style]);
		componentMaterialBlank.SetColor("_Color", styleBlankColor[style]);
		componentMaterialBlankActive.SetColor("_Color", styleBlankColor[style]);

		endComponentMaterial.SetColor("_Color", styleEndComponentColors[style]);

		borderHorizontalMaterial.SetColor("_Color", styleBorderHorizontalColors[style]);

		borderLeft.GetComponent<Renderer>().material = styleBorderMaterial[style];
		borderRight.GetComponent<Renderer>().material = styleBorderMaterial[style];
	
		backgroundRenderer.material = styleBackgroundMaterial[style];



		// Start controller
		controller.StartLevel(height);

		// Set the game state.
		gameState = GameState.STARTING_LEVEL;

		// Move borders.
		borderLeft.localPosition = new Vector3(-1f,0f,0f);
		borderRight.localPosition = new Vector3(1f,0f,0f);
		
		// Reset animation floats.
		animationFloat = 1f;
		
		// Level 80 is treated as the final level; it changes the music style and the whole WIN
		// sequence.
		lastLevel = level == 80 ? true : false;

		sound.SetStyle(style, lastLevel);

		// Screen size in inches. For example, 1920x1080 at 440 dpi gives about 4.36 by 2.45, a
		// diagonal near 5.0, which is under 8 and so uses the closer 4.15 camera.
		float width = Screen.width / Screen.dpi;
		float hight = Screen.height / Screen.dpi;
		float dgl = Mathf.Sqrt(width * width + hight * hight);
		
		GetComponent<Camera>().orthographicSize = (dgl < 8.0f) ? 4.15f : 5.0f;


	}

	void Update () {


		switch(gameState) {
		case GameState.STARTING_LEVEL: // Starting a level.
			// animationFloat is exactly 1 only on the first frame after StartLevel, so the start
			// sound plays once.
			if(animationFloat==1.0f) sound.PlaySFXLevelStart();
			// The rate 1 + 4*animationFloat makes the slide fast at first (5 per second) and slow
			// near the end (1 per second).
			animationFloat -= Time.deltaTime * (1f + animationFloat * 4f);
			if(animationFloat<=0f) {
				helpOverlay.StartLevel(level);
				gameState = GameState.PLAYING;
				animationFloat = 0f;
				if(!Settings.GetRated()) {
					// The rating prompt appears only at levels 22, 42 and 62, and only until
					// rating has been recorded in Settings.
					if(level == 22 || level == 42 || level == 62) gui.ShowRateDialog();
				}
			}
			// Move borders.
			borderLeft.localPosition = animationFloat * new Vector3(-1f,0f,0f);
			borderRight.localPosition = animationFloat * new Vector3(1f,0f,0f);
			// Animate Components.
			for(int i=0; i<usedComponents; i++) {
				// Each component gets the same 1-to-0 progress value the borders use.
				component[i].Startup(animationFloat);
			}
			break;

		case GameState.WIN:
			// A new random wave colour is chosen every frame and scaled by 0.5 to 1.5, producing
			// flicker.
			Color waveColor = waveColors[Random.Range(0, waveColors.Length)] * Random.Range(0.5f, 1.5f);
			// Alpha is clamp01(t-1): invisible for the first second, fading in between 1 and 2
			// seconds.
			waveColor = new Color(waveColor.r, waveColor.g, waveColor.b, Mathf.Clamp01(animationFloat-1f));
			waveTransform.GetComponent<Renderer>().material.SetColor("_Color", waveColor);
			animationFloat += Time.deltaTime;
			// The winExplosion flag keeps this branch to the first frame at or past 1 second.
			if(animationFloat>=1f && !winExplosion) {
				winExplosion = true;
				// Twelve particles leave 30 degrees apart, starting 0.3 units out from the wave
				// centre.
				for(int p=0; p<12; p++) {
					float ang = Mathf.PI * 2f * p / 12f;
					Vector3 dir = new Vector3(Mathf.Sin(ang), Mathf.Cos(ang), 0);
					winExplositionParticleSystem.Emit(waveTransform.position + dir * 0.3f, dir * Random.Range(6f,10f), Random.Range(0.5f, 1.2f), 3f, Color.white);
				}
				winExplositionParticleSystem.Play();
				if(lastLevel) {
					sound.PlayLastLevelMusic();
				} else {
					sound.PlaySFXSnippet(true);
				}
				sound.PlaySFXAmpExplosion();
			} else if(animationFloat>=3f && !lastLevel) {
				// EraseLevel switches the state to ERASING_LEVEL before its first yield, so this
				// runs on a single frame at 3 seconds.
				sound.FadeOutSnippet();
				StartCoroutine(EraseLevel());
			} else if(animationFloat >= 20f && lastLevel) {
				// On the last level WIN never erases; after 20 seconds the exit canvas appears
				// while the spin continues.
				winExitCanvas.enabled = true;
			}
			Debug.Log(animationFloat + "    " + lastLevel);
			if(lastLevel) {
				// Spin speed grows with the square of time past 3 seconds: at 13 seconds it is
				// 10*10*0.1 = 10 times deltaTime per frame.
				float lastWinFloat = Mathf.Max(animationFloat - 3f, 0f);
				lastWinFloat = lastWinFloat * lastWinFloat * 0.1f;
				transform.RotateAround(Vector3.forward, Time.deltaTime * lastWinFloat);
				winBsidesRenderer.material.SetColor("_Color", waveColor);
				// The overlay's alpha grows linearly, reaching 0.7 at 20 seconds.
				winBsidesRenderer.material.SetFloat("_Alpha", animationFloat * 0.035f);
			}
			// Shake stays light (0.2) until the explosion, then stays at 1.0.
			float winShake = winExplosion ? 1.0f : 0.2f;
			controller.CameraShake(winShake);

			break;
		case GameState.ERASING_LEVEL:
			break;
		}


		// Take a screenshot:
		if(Input.GetKeyDown(KeyCode.S) && Application.platform==RuntimePlatform.OSXEditor) {
			Application.CaptureScreenshot("screenshot" + System.DateTime.Now.ToFileTimeUtc() + ".png", 4);
		}


		// Make the amplifier light shine a bit.
		float fadeSpeed = 5f;
		// The sum of two rectified sines plus noise stays between 0 and 1.3.
		visualVolume = Mathf.Abs(Mathf.Sin(Time.time * 10.4f)) * 0.6f + Mathf.Abs(Mathf.Sin(Time.time * 2.2f)) * 0.5f + 0.2f - Random.value * 0.2f;
		// Exponential smoothing: each frame moves the meter angle a fraction deltaTime*5 toward
		// -0.6*visualVolume + 0.4.
		float uvAngle = (1f - Time.deltaTime * fadeSpeed) * startUVMeterMaterial.GetFloat("_Angle") + Time.deltaTime * fadeSpeed * (-visualVolume * 0.6f + 0.4f);
		startUVMeterMaterial.SetFloat("_Angle", uvAngle);
		// Rounding to tenths makes the blank meter step. For example, 0.74 becomes 0.7, giving
		// _Meter = 0.8 - 0.497 = 0.303.
		float blankMeterVolume = Mathf.Round(visualVolume * 10) / 10;
		componentMaterialBlankActive.SetFloat("_Meter", 0.8f - blankMeterVolume * 0.71f);
	}
	
	float CreateObjects() {
		// Column cursor in half-slot steps: full components take 1 and single components take 0.5.
		float nextX = 0;
		
		// Y-pos of the components.
		int nextY = 0;
		
		// How many components are in the current level?
		usedComponents = 0;
		
		int totalComponents = Levels.LoadLevel(level);
		// Instantiate them, and place it next to or below the previous one.
		for (int i = 0; i < totalComponents; i++)
		{
			bool single = Levels.GetCurrentSingleAt(i);
			bool centered = Levels.GetCurrentCenteredAt(i);
			bool isBlank = Levels.GetCurrentComponentIsBlank(i);
			// Empty slots create nothing but still advance the cursor below, leaving a gap in the
			// grid.
			if(!Levels.GetCurrentComponentIsEmpty(i)) {

				GameObject componentObj = Instantiate(componentPrefab, new Vector3(0f, 0f, 0f), Quaternion.Euler(0f,180f,0f)) as GameObject;
				componentObj.name = "Component_" + usedComponents;
				
				// X is (nextX - 0.5) * 2.1, so column 0 sits at -1.05 and column 1 at +1.05. Y
				// drops 2.1 per row, starting at -1.11.
				componentObj.transform.position = new Vector3((nextX-0.5f) * (COMPONENT_BORDER + COMPONENT_SIZE) , -nextY * (COMPONENT_BORDER + COMPONENT_SIZE) - 1.11f, 0.0f);
				
				if(single) {
					componentObj.transform.position -= new Vector3(0.5f, 0f, 0f);
				}
				
				if(centered) {
					componentObj.transform.position -= new Vector3(0f, 1.075f, 0f);
				}
				
				component[usedComponents] = componentObj.GetComponent<Comp>();
				
				int inputs = Levels.GetCurrentInputCountAt(i);
				int outputs = Levels.GetCurrentOutputCountAt(i);
				int[] allComponents = Levels.GetCurrentComponentTypes(i);
				bool switcher = Levels.GetCurrentComponentIsSwitcher(i);
				float rotation = Levels.GetCurrentComponentRotation(i);

				component[usedComponents].Init(single, allComponents, inputs, outputs, false, false, rotation, this, isBlank, nextY, switcher);

				usedComponents++;
			} else {
				Debug.Log("Is empty");
			}
			
			// The cursor wraps past 1.5, so a row holds two full or four single components.
			// Wrapping clears the counter of the row just filled.
			nextX = single ? nextX + 0.5f : nextX + 1f;
			
			if(nextX > 1.5f) {
				nextX = 0;
				nextY++;
				activeComponentsInRow[nextY-1] = 0;
			}
		}
		
		// This is the height of the white wall in the back.
		float height = COMPONENT_BORDER + (COMPONENT_SIZE + COMPONENT_BORDER) * nextY;
		
		//Set Position of Goal
		endInput.transform.position = new Vector3(0, -(height), 0);
		
		// Generate the starting component.
		int[] allStartComponents = Levels.GetCurrentStartComponentTypes();
		int numberOfStartOutputs = Levels.GetCurrentStartComponentOutputCount();
		// The start component has outputs only and row value -1. The end component has inputs only
		// and row value 999, keeping both off the grid's row numbers.
		startInput.Init(false, allStartComponents, 0, numberOfStartOutputs, true, false, 0f, this, false, -1, false);
		
		// Generate the end component.
		int[] allEndComponents = Levels.GetCurrentEndComponentTypes();
		int numberOfEndInputs = Levels.GetCurrentEndComponentInputCount();
		endInput.Init(false, allEndComponents, numberOfEndInputs, 0, false, true, 0f, this, false, 999, false);
		
		// The scan runs one frame later; until then allConnectors still holds the previous result.
		StartCoroutine(FindAllConnectors());
		
		// The returned height is 0.1 plus 2.1 per completed row, for example 3 rows give 6.4. The
		// end component was placed at minus this height, and the controller receives it too.
		return height;
	}
	
	IEnumerator FindAllConnectors () {
		// Yield skips one frame before scanning the scene for connectors.
		yield return 0;
		allConnectors = FindObjectsOfType<Connector>();
	}
	
	public Connector[] GetAllConnectors () {
		return allConnectors;
	}
	
	public void Win () {
		Debug.Log("All end connectors plugged in.");
		controller.Win();
		gameState = GameState.WIN;
		waveTransform.GetComponent<Renderer>().material.SetColor("_Color", new Color(0.5f, 0.5f, 0.5f, 0f));
		// Resetting animationFloat and winExplosion restarts the WIN timeline in Update from zero.
		animationFloat = 0f;
		winExplosion = false;
		helpOverlay.EndLevel();
		if(lastLevel) {
			winBsidesRenderer.enabled = true;
			winBsidesRenderer.material.SetFloat("_Alpha", 0f);
		}
		waveTransform.GetComponent<Renderer>().enabled = true;
		sound.PlaySFXStartAmp();
	}

	public void ExitLevel () {
		StartCoroutine(aux.ReturnToMainMenu());
	}

	public void StartDrawWire (int type, bool isInput, Comp parent) {
		// Every connector decides its own highlight from the wire type, direction and source
		// component.
		for(int i=0; i<allConnectors.Length; i++) {
			allConnectors[i].HighlightOn(type, isInput, parent);
		}
	}

	public void EndDrawWire () {
		for(int i=0; i<allConnectors.Length; i++) {
			allConnectors[i].HighlightOff();
		}
	}

	public void PlaySoundSnippet () {
		sound.PlaySFXSnippet(false);
	}

	public void UpdateComponents (int index, bool active) {
		// Counts up on activation and down on deactivation. The row counts as active while the
		// total is nonzero, and every component is told the row's status.
		activeComponentsInRow[index] = active ? activeComponentsInRow[index] +1 : activeComponentsInRow[index] -1;
		bool status = activeComponentsInRow[index] == 0 ? false : true;
		for(int i=0; i<usedComponents; i++) {
			component[i].RowActive(index, status);
		}
	}

	public void RevertLevel () {
		// Clears all row counters without the per-row broadcast and resets every component through
		// the single-argument RowActive.
		for(int i=0; i<activeComponentsInRow.Length; i++) {
			activeComponentsInRow[i] = 0;
		}
		for(int i=0; i<usedComponents; i++) {
			component[i].RowActive(false);
		}
	}

	public void ExitWinLevel () {
		sound.FadeOutSnippet();
		StartCoroutine(EraseLevel());
	}

	public int GetLevel () {
		return level;
	}

	IEnumerator EraseLevel () {
		// The state is set before any yield, so the WIN branch in Update stops calling this on the
		// same frame.
		gameState = GameState.ERASING_LEVEL;
		
		winExplositionParticleSystem.Stop();
		winExplositionParticleSystem.Clear();

		// Unlock new Level and get confirmation if a new set should be unlocked.
		bool firstTimeWin = Settings.WinLevel(level);
		Debug.Log("New level unlocked: " + firstTimeWin);
		// A first win on a multiple of 20 hands control to Aux to unlock set level/20; level 40
		// gives set 2. A first win on level 80 also goes here, not to LastLevelPlayed.
		if(firstTimeWin && level % 20 == 0) {
			aux.UnlockNewSet((int)(level/20f));
		} else if(level == 80) {
			// Reached only when level 80 was already won before.
			aux.LastLevelPlayed();
		} else {
			Debug.Log("Erasing level.");
			waveTransform.GetComponent<Renderer>().enabled = false;

			for(int i=0; i<usedComponents; i++) {
				Destroy(component[i].gameObject);
			}
			lineManager.DropAllLines();
			startInput.Reset();
			endInput.Reset();

			usedComponents = 0;
			// Destroy takes effect at the end of the frame, so the next level is built one frame
			// later.
			yield return 0;
			StartLevel();
		}
	}
}
