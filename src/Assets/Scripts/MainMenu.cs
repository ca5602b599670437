/*
 * Runs the level select screen, which slides its own transform, carrying the camera, sideways
 * between sets of level buttons and snaps to screens 6 units apart. Start builds numbered buttons
 * for every set, unlocks those up to the saved maximum level, and applies texts and the sound
 * setting. Update handles input only in the STANDARD state and tells drags from taps. A tap on a
 * level loads it through Aux, and a tap elsewhere toggles sound. When a Loader exists the state
 * stays WAIT_FOR_LOAD until LoadFinished is called, and messages from OpenContest block input
 * until HideMessage runs.
 */
using UnityEngine;
using System;

public class MainMenu : MonoBehaviour {

	private enum State {WAIT_FOR_LOAD, STANDARD, RUNNING_LEVEL, MESSAGE};
	private State state = State.STANDARD;

	public TextMesh textPlay;
	public TextMesh textInfo;

	public Transform backgroundTransform;
	public Transform[] backgroundSetTransform;
	public Transform[] backgroundShadowTransform;

	public GameObject playPrefab;
	public GameObject playInactivePrefab;

	public AudioClip sfxSelect;
	public AudioClip sfxSwipe;

	private float screenXDistance = 6f;
	private int screenNum = 4;

	private int currentScreen = 1;
	private bool draggingScreen;
	private float startXPosition;
	private float lastXTouch;
	private float draggingScreenSpeed;
	private float targetXScreen;
	private bool draggingLeft;
	private bool buttonTouched;
	private bool loudspeakerTouched;
	private Vector3 backgroundTargetScale = Vector3.one;
	private Quaternion backgroundTargetRotation = Quaternion.Euler(0f, 180f, 0f);

	private Aux aux;

	public Material standardLevelButtonMaterial;

	public Canvas infoCanvas;

	public Texture2D[] loudspeakerTextures;

	private Renderer lastLevelButtonRenderer;

	private bool contestDateOK;

	private bool sfxOn = true;

	public Renderer lastArrowRenderer;
	public Renderer loudspeakerButtonRenderer;

	public Canvas messageCanvas;


	public UnityEngine.UI.Text messageText;

	public UnityEngine.UI.Text[] uiText;

	void Start () {

		GameObject loader = GameObject.Find("Loader");
		if(loader != null){
			aux = loader.GetComponent<Aux>();
			state = State.WAIT_FOR_LOAD;

			// Any value other than -1 starts the view sliding toward that set's screen; n=0
			// targets x 6.
			int n = aux.GetShowNewSet();
			if(n != -1){
				targetXScreen = (n+1)*screenXDistance;
			}
		}

		Settings.Init();

		int maxLevel = Settings.GetMaxLevel();

		GameObject go;
		int levelCounter = 1;

		float mod = 0.948f;

		// Each set gets 5 rows of 4 buttons, numbered across sets, so set i holds levels 20i+1 to
		// 20i+20. The object name carries the number that is read back when a button is tapped.
		for(int i=0; i<backgroundSetTransform.Length; i++){
			for(int j=0; j<5; j++){
				for(int k=0; k<4; k++){
					if(levelCounter <= maxLevel){
						go = Instantiate(playPrefab) as GameObject;
						go.GetComponent<TextMesh>().text = levelCounter+"";
					} else {
						go = Instantiate(playInactivePrefab) as GameObject;
					}
					go.transform.parent = backgroundSetTransform[i];
					// This simplifies to x = 0.948(1.5-k) and y = 0.948(1.5-j), giving columns
					// from 1.42 to -1.42 and rows from 1.42 down to -2.37.
					go.transform.localPosition = new Vector3(4f*mod-k*mod-2.5f*mod, 5f*mod-j*mod-3.5f*mod, 0.1f);
					go.name = levelCounter+"";
					levelCounter++;
				}
			}
		}

		textPlay.text = Language.GetText(0);
		textInfo.text = Language.GetText(1);

		// True only before a fixed cutoff. After it, the last arrow is hidden and the view can
		// scroll only two screens toward negative x instead of three.
		int dateComparison = System.DateTime.Compare(System.DateTime.Now, new System.DateTime(2015, 5, 16));
		contestDateOK = (dateComparison < 0) ? true : false;
		if(!contestDateOK){
			lastArrowRenderer.enabled = false;
		}

		uiText[0].text = Language.GetText(20);
		uiText[1].text = Language.GetText(21);
		uiText[2].text = Language.GetText(22);
		uiText[3].text = Language.GetText(23);
		uiText[4].text = Language.GetText(24);
		uiText[5].text = Language.GetText(25);
		
		sfxOn = Settings.GetSFXOn();
		if(sfxOn){
			loudspeakerButtonRenderer.material.SetTexture("_MainTex", loudspeakerTextures[0]);
		} else {
			loudspeakerButtonRenderer.material.SetTexture("_MainTex", loudspeakerTextures[1]);
		}

		// The button's x grows by 4 units for each unit of aspect ratio.
		float buttonOffset = -0.45f+camera.aspect*4f;
		loudspeakerButtonRenderer.transform.position = new Vector3(buttonOffset, loudspeakerButtonRenderer.transform.position.y, loudspeakerButtonRenderer.transform.position.z);

		// In the macOS editor, this object's listener is turned on only when exactly one
		// AudioListener exists.
		if(Application.platform == RuntimePlatform.OSXEditor){
			AudioListener[] aList = UnityEngine.Object.FindObjectsOfType<AudioListener>();
			if(aList.Length == 1){
				GetComponent<AudioListener>().enabled = true;
			}
		}
	}

	public void LoadFinished(){
		state = State.STANDARD;
	}

	void Update () {

		if(state == State.STANDARD){

			if(Input.GetMouseButtonDown(0)){

				buttonTouched = false;
				loudspeakerTouched = false;
				Ray ray = camera.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
				if (Physics.Raycast(ray, out hit, 99)) {
					// Layer 12 marks level buttons; a hit on any other collider is treated as the
					// loudspeaker button.
					if(hit.collider.gameObject.layer == 12){
						lastLevelButtonRenderer = hit.collider.transform.GetChild(0).renderer;
						lastLevelButtonRenderer.material.SetColor("_Color", Color.cyan);
						buttonTouched = true;
					} else {
						loudspeakerButtonRenderer.material.SetColor("_Color", new Color(.8f,.8f,0,0));
						loudspeakerTouched = true;
					}
				}

				lastXTouch = Input.mousePosition.x;
				startXPosition = lastXTouch;
				
			} else if(Input.GetMouseButton(0)){
				
				// Dragging starts once the pointer has moved more than 2% of the screen width, and
				// then continues on every frame while the button is held.
				if(Mathf.Abs(startXPosition - Input.mousePosition.x) > Screen.width*.02f || draggingScreen){
					// Turns the pixel delta into world units using the view width. With
					// orthographic size 4 and aspect 1.5 the view is 12 units wide, so 100 pixels
					// on a 1200-pixel screen move it 1 unit.
					draggingScreenSpeed = 2*camera.orthographicSize*camera.aspect*(Input.mousePosition.x-lastXTouch)/Screen.width;
					if(draggingScreenSpeed < 0){
						draggingLeft = true;
					} else if(draggingScreenSpeed > 0){
						draggingLeft = false;
					}

					lastXTouch = Input.mousePosition.x;

					float minimumSpeed = contestDateOK ? -(screenXDistance*3) : -(screenXDistance*2);

					// A step that would go past 24.6 or below the negative limit is dropped rather
					// than clamped.
					if(transform.position.x - draggingScreenSpeed > screenXDistance*(screenNum+0.1f) || transform.position.x - draggingScreenSpeed < minimumSpeed){
						draggingScreenSpeed = 0;
					} else {
						transform.position -= draggingScreenSpeed*Vector3.right;
					}
				
					// Once dragging, the press highlight is removed; draggingScreen then makes the
					// release snap instead of acting as a tap.
					if(buttonTouched){
						lastLevelButtonRenderer.material = standardLevelButtonMaterial;
					} else if(loudspeakerTouched){
						loudspeakerButtonRenderer.material.SetColor("_Color", new Color(0,0,0,0));
					}

					if(!draggingScreen){
						draggingScreen = true;
					}
				}

			} else if (Input.GetMouseButtonUp(0)){
				if(draggingScreen){
					//set new target xScreen
					targetXScreen = Mathf.Round(transform.position.x/screenXDistance)*screenXDistance;
					if( (targetXScreen < transform.position.x)&&(draggingLeft) ){
						targetXScreen += screenXDistance;
					} else if( (targetXScreen > transform.position.x)&&(!draggingLeft) ){
						targetXScreen -= screenXDistance;
					}

					float minimum = contestDateOK ? -screenXDistance*3 : -screenXDistance*2;

					// Keeps the target between the negative limit and 24.
					targetXScreen = Mathf.Clamp(targetXScreen, minimum, screenXDistance*screenNum);
					draggingScreenSpeed = 0;
					draggingScreen = false;
					if(sfxOn){
						GetComponent<AudioSource>().PlayOneShot(sfxSwipe);
					}
				} else if (buttonTouched || loudspeakerTouched){
					// Raycasts again at the release point, so a tap acts on whatever is under the
					// pointer on release.
					Ray ray = camera.ScreenPointToRay(Input.mousePosition);
					RaycastHit hit;
					if (Physics.Raycast(ray, out hit, 99)) {
						if(hit.collider.gameObject.layer == 12){
							int levelNum = 0;
							// The number comes from the object name set in Start; a name that
							// cannot be parsed gives 0.
							int.TryParse(hit.collider.name, out levelNum);

							state = State.RUNNING_LEVEL;

							if(sfxOn){
								GetComponent<AudioSource>().PlayOneShot(sfxSelect);
							}
							
							StartCoroutine(aux.LoadLevel(levelNum));
						} else {
							//release on loudspeaker
							if(sfxOn){
								loudspeakerButtonRenderer.material.SetTexture("_MainTex", loudspeakerTextures[1]);
								sfxOn = false;
								Settings.SetSFXOn(false);
							} else {
								loudspeakerButtonRenderer.material.SetTexture("_MainTex", loudspeakerTextures[0]);
								Settings.SetSFXOn(true);
								sfxOn = true;
								if(sfxOn){
									GetComponent<AudioSource>().PlayOneShot(sfxSelect);
								}
							}
						}
					}
					if(buttonTouched){
						lastLevelButtonRenderer.material = standardLevelButtonMaterial;
					}
					if(loudspeakerTouched){
						loudspeakerButtonRenderer.material.SetColor("_Color", new Color(0,0,0,0));
					}
				}
			} else {
				// Each frame covers deltaTime*10 of the remaining distance, about a sixth at 60
				// frames per second, and snaps to the target once within 0.02.
				int speed = 10;

				//if current position away from target screen => let it slowly roll into target
				if(Mathf.Abs(targetXScreen-transform.position.x) > 0.02f){
					transform.position = (1f-Time.deltaTime*speed)*transform.position + Time.deltaTime*speed*new Vector3(targetXScreen, transform.position.y, transform.position.z);
				} else {
					transform.position = new Vector3(targetXScreen, transform.position.y, transform.position.z);
				}
			}

			for(int i=0; i<backgroundShadowTransform.Length; i++){
				// One screen of travel (x 6) gives a sine of 1, which means a 90 degree turn and a
				// scale of 1.35 by 1.05.
				float sinval = Mathf.Sin((Mathf.PI*0.5f*transform.position.x)/screenXDistance);
				backgroundShadowTransform[i].localEulerAngles = new Vector3(0f, 0f, 90*sinval);
				backgroundShadowTransform[i].localScale = new Vector3(1.2f+0.15f*sinval, 1.2f-0.15f*sinval, 1f);    
			}

			// Fires with probability 5*deltaTime per frame, about five times a second, and picks a
			// new random scale between 1 and 2.
			if(UnityEngine.Random.value<Time.deltaTime*5f){
				backgroundTargetScale = Vector3.one*UnityEngine.Random.Range(1f, 2f);
			}
		}

		if(Input.GetKeyDown(KeyCode.S)){
			if(Application.platform == RuntimePlatform.OSXEditor){
				// Editor-only screenshot at four times the resolution, named by a timestamp.
				Application.CaptureScreenshot("screenshot"+DateTime.Now.ToFileTimeUtc()+".png", 4);

			}
		}
	}

	public void OpenWebpage(){
		Application.OpenURL("http://www.studio.example");
	}

	public void OpenWebpageTalnotia(){
		Application.OpenURL("http://www.designer.example");
	}

	/// <summary>
	/// Shows a three-second message when the contest was already submitted or the saved max level
	/// is not 81; otherwise loads the contest through Aux.
	/// </summary>
	public void OpenContest(){
		Debug.Log(Settings.GetContestSubmitted());
		if(Settings.GetContestSubmitted()){
			messageCanvas.enabled = true;
			messageText.text = Language.GetText(19);
			state = State.MESSAGE;
			Invoke("HideMessage", 3f);
		} else if(Settings.GetMaxLevel() != 81){
			messageCanvas.enabled = true;
			messageText.text = Language.GetText(18);
			state = State.MESSAGE;
			Invoke("HideMessage", 3f);
		} else {
			StartCoroutine(aux.LoadContest());
		}
	}

	/// <summary>
	/// Called by name after the message delay; returning to STANDARD turns input handling back on.
	/// </summary>
	private void HideMessage(){
		messageCanvas.enabled = false;
		state = State.STANDARD;
	}
}
