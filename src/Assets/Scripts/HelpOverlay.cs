/*
 * Shows in-level hints on top of the puzzle. Start builds a ring of six arrows under a marker that
 * is parked away from the play area. When Game finishes the level intro it calls StartLevel, which
 * slides a "LEVEL n" label across the screen. Once the label passes x = 6, Update plays the hints
 * written for levels 1 and 61. The switch arrows, drag marker and snap-circle bursts are triggered
 * from outside and run independently. EndLevel parks everything again.
 */
using UnityEngine;

public class HelpOverlay : MonoBehaviour {

	static int HELP_ARROWS = 6;

	public GameObject helpArrowPrefab;
	Transform[] markerTransform = new Transform[HELP_ARROWS];
	/// <summary>
	/// Resting offsets of the ring arrows around the marker centre.
	/// </summary>
	Vector3[] markerNormalPosition = new Vector3[HELP_ARROWS];
	Transform startMarkerTransform;

	public Renderer level1DragHelp;
	public Material dragArrowMaterial;

	Connector lastSnapConnector;

	int level;
	bool levelRunning;
	float animationFloat;

	public Transform levelNumberTransform;
	public TextMesh levelNumberText;
	bool animatingLevelNumber;

	bool markerEnabled;
	bool showingSwitchArrows;
	float switchArrowAnimation;
	public Transform switchArrowTransform;
	
	public Transform touchArrow1Transform, touchArrow2Transform;
	
	void Start() {
		GameObject g = new GameObject();
		startMarkerTransform = g.transform;
		startMarkerTransform.parent = transform;
		startMarkerTransform.name = "Start Marker Transform";
		// (10,10,10) is the hidden rest position used for the marker.
		startMarkerTransform.position = new Vector3(10f, 10f, 10f);
		
		for(int i=0; i<HELP_ARROWS; i++) {
			GameObject gg = Instantiate(helpArrowPrefab) as GameObject;
			markerTransform[i] = gg.transform;
			// Arrow i sits 60*i degrees around a circle of radius 0.8 and is turned 90 + 60*i
			// degrees so it lines up with that position.
			float ang = Mathf.PI * 2f * i / HELP_ARROWS;
			markerTransform[i].eulerAngles = new Vector3(0,180,90 + 360 * i / HELP_ARROWS);
			markerTransform[i].parent = startMarkerTransform;
			float distance = 0.8f;
			markerNormalPosition[i] = new Vector3(Mathf.Sin(ang) * distance, Mathf.Cos(ang) * distance, 0f);
			markerTransform[i].localPosition = markerNormalPosition[i];
		}
	}
	
	public void StartLevel (int level) {
		this.level = level;
		animatingLevelNumber = true;
		levelRunning = false;
		levelNumberTransform.position = new Vector3(-6f, -2.15f, -1f);
		touchArrow1Transform.position = new Vector3(-10f, -10f, -10f);
		touchArrow2Transform.position = new Vector3(-10f, -10f, -10f);
		
		levelNumberText.text = "LEVEL " + level;
		// The small starting speed is replaced every frame in Update.
		animationFloat = 0.1f;
	}
	
	void Update () {
		
		if(levelRunning) {
			
			switch(level) {
			case 1:
				// Holding the mouse hides the drag hint and restarts its animation; releasing
				// shows it again and advances _Animate at 0.8 per second.
				if(Input.GetMouseButton(0)) {
					level1DragHelp.enabled = false;
					animationFloat = 0f;
				} else {
					level1DragHelp.enabled = true;
					animationFloat += Time.deltaTime * 0.8f;
					dragArrowMaterial.SetFloat("_Animate", animationFloat);
				}
				break;
				
				
			case 61:
				// Two arrows bob between x = -0.918 and -0.718, out of phase because one uses sine
				// and the other cosine.
				float x1 = -Mathf.Abs(Mathf.Sin(Time.time * 5f)) * 0.2f - 0.718f;
				float x2 = -Mathf.Abs(Mathf.Cos(Time.time * 5f)) * 0.2f - 0.718f;
				touchArrow1Transform.position = new Vector3(x1, -3.193f, 0f);
				touchArrow2Transform.position = new Vector3(x2, -1.077f, 0f);
				break;
			}
			
		} else if(animatingLevelNumber) {
			
			// Speed is proportional to |x| + 0.1, so the label is fast near the edges and slows
			// through the centre. It starts at x = -6.
			levelNumberTransform.position += Vector3.right * animationFloat * Time.deltaTime * 4f;
			animationFloat = Mathf.Abs(levelNumberTransform.position.x) + 0.1f;
			// Past x = 6 the label is off to the right and the per-level hints take over.
			if(levelNumberTransform.position.x > 6f) {
				animatingLevelNumber = false;
				levelRunning = true;
				animationFloat = 0f;
			}
			
		}
		
		if(showingSwitchArrows) {
			// It eases toward 1.1 rather than 1, so it crosses 1 in finite time. _Animate rises
			// from 0.45 to 0.7.
			switchArrowAnimation += Time.deltaTime * (1.1f - switchArrowAnimation) * 6f;
			dragArrowMaterial.SetFloat("_Animate", Mathf.Clamp01(0.45f + switchArrowAnimation * 0.25f));
			if(switchArrowAnimation >= 1f) {
				showingSwitchArrows = false;
				switchArrowTransform.transform.position = new Vector3(10f,10f,10f);
			}
		}
		
	}
	
	public void ShowSwitchArrows (Vector3 pos, bool up) {
		switchArrowTransform.position = pos + Vector3.right;
		// A negative x scale mirrors the arrows for the downward direction.
		switchArrowTransform.localScale = up ? new Vector3(1f, 1f, 1f) : new Vector3(-1f, 1f, 1f);
		showingSwitchArrows = true;
		switchArrowAnimation = 0f;
		dragArrowMaterial.SetFloat("_Animate", 0.45f);
	}
	
	public void EndLevel () {
		level1DragHelp.enabled = false;
		levelRunning = false;
		animatingLevelNumber = false;
		startMarkerTransform.position = new Vector3(10f, 10f, 10f);
		
		levelNumberTransform.position = new Vector3(-6f, -2.15f, -1f);
		touchArrow1Transform.position = new Vector3(-10f, -10f, -10f);
		touchArrow2Transform.position = new Vector3(-10f, -10f, -10f);
		
		markerEnabled = false;
		showingSwitchArrows = false;
	}
	
	public void ShowDragPositionMarker (Vector3 pos) {
		
		Vector3 markerPos = new Vector3(pos.x, pos.y, -2f);
		// Ring spin equals the distance moved since the last call, so faster drags spin it more.
		float rotation = Vector3.Distance(markerPos, startMarkerTransform.position);
		
		startMarkerTransform.position = markerPos;
		startMarkerTransform.RotateAround(Vector3.forward, rotation);
		
		markerEnabled = true;
	}
	
	public void HideDragPositionMarker () {
		startMarkerTransform.position = new Vector3(10f, 10f, 10f);
		markerEnabled = false;
	}
	
	public void ShowSnapCircles (Connector c) {
		
		// Bursts only when the nearest connector changes; NoSnapCircle clears the memory so the
		// same connector can trigger again.
		if(c != lastSnapConnector) {
			ShowSnapCircles(c.transform.position);
			lastSnapConnector = c;
		}
		
	}
	
	public void ShowSnapCircles (Vector3 pos) {
		
		int counts = 12;
		
		for(int i=0; i<counts; i++) {
			// Twelve particles start on a unit circle around pos and move outward.
			float x = Mathf.Sin(Mathf.PI * 2f * i / counts);
			float y = Mathf.Cos(Mathf.PI * 2f * i / counts);
			
			Vector3 dir = new Vector3(x, y, 0f);
			
			particleSystem.Emit(pos + dir * 1f, dir, 0.2f, 0.5f, Color.white);
		}
		
	}

	public void NoSnapCircle () {
		lastSnapConnector = null;
	}
	
}
