/*
 * Runs the per-frame input loop for a level. Update reads mouse or touch input, raycasts from the
 * camera on this object, and sends a press to one of four things: connector wiring on layer 8, the
 * stop and revert buttons on layer 9, switches on layer 11, or vertical scrolling. A wire drag is
 * tracked through startConnector and lastSnapConnector. WireDestinationOK runs on every held frame
 * and again on release to draw the line and test for a snap, and SaveConnection then links both
 * connectors to the saved Line. StartLevel must run first because it sets the scroll limits and
 * puts gameState into PLAYING; Win, RevertLevel and CloseGUI change that state from outside.
 */
using UnityEngine;

public class Controller : MonoBehaviour {
	
	public LineManager lineManager;
	public Game game;
	public Sound sound;
	public HelpOverlay helpOverlay;
	public Renderer backgroundRenderer;
	/// <summary>
	/// Read from the background material in StartLevel and used in Update so the texture offset
	/// scales with the tiling.
	/// </summary>
	float backgroundTextureYScale;
	public GUI gui;
	
	bool draggingWire = false;					// true when dragging the wire
	bool draggingScreen = false;				// true when dragging the screen
	bool isDraggingInput;						// true when dragging the input (left side) wire
	bool touchingStopButton = false;			// true when the player has touched the exit level button
	bool touchingRevertButton = false;			// true when the player has touched the revert/start level button
	bool touchingSwitcher = false;
	
	Vector3 touchStartPosition;
	/// <summary>
	/// Camera movement per frame in world units, positive when the finger moves up, which moves the
	/// camera down. It decays each frame by the factor (1 - deltaTime*10).
	/// </summary>
	float draggingScreenSpeed = 0;
	float lastYTouch;
		
	/// <summary>
	/// Vertical scroll limits for the camera; levelBottom holds 5 until StartLevel replaces both.
	/// </summary>
	float levelBottom = 5;
	float levelTop;
		
	Connector startConnector;					// the connector where the drag started from
	Connector lastSnapConnector;				// last snapped (shown snap circles) 
	
	Material lastButtonMaterial;				// the material of the last touched button (for the color animation)
	
	private enum GameState{
		STARTING_LEVEL,
		PLAYING,
		WIN,
		GUI
	}
	
	GameState gameState;
	
	
	float orthographicSize = 4.15f;
	/// <summary>
	/// Grid row spacing. Rest positions are whole multiples of stepSize minus 0.075.
	/// </summary>
	float stepSize = 2.1f;
	
	
	public void StartLevel(float levelHeight){
		// Calculate the bottom and top limits for the dragging
		levelBottom = -levelHeight + orthographicSize - Game.COMPONENT_SIZE;
		levelTop = -orthographicSize + Game.COMPONENT_SIZE;
		
		// round up or down to fit grid at the limits
		levelBottom = Mathf.Round((levelBottom+0.075f)/stepSize)*stepSize-0.075f;
		levelTop = Mathf.Round((levelTop+0.075f)/stepSize)*stepSize-0.075f;
		// The camera starts at the top limit; z -10 keeps it in front of the scene.
		transform.position = new Vector3(0,levelTop,-10);
		
		backgroundTextureYScale = backgroundRenderer.sharedMaterial.GetTextureScale("_MainTex").y;
		
		gameState = GameState.PLAYING;
	}
	
	void Update () {
		
		
		if(gameState == GameState.PLAYING) {
			// check for touch
			if(Input.GetMouseButtonDown(0) && Input.touchCount <= 1){
				touchStartPosition = Input.mousePosition;
				
				Ray ray;
				RaycastHit hit;				
				ray = camera.ScreenPointToRay(Input.mousePosition);
				
				if(Physics.Raycast(ray, out hit, 99)) {
					if(hit.collider.gameObject.layer == 8){ // THE CONNECTORS
						startConnector = hit.collider.GetComponent<Connector>();
				
						// A free connector starts a new line. The line is drawn active only when
						// dragging from an active output.
						if(startConnector.isFree){// new wire
							bool active2 = (!startConnector.isInput && startConnector.isActive) ? true : false;
							lineManager.StartDrawLine(hit.collider.transform.position, active2, startConnector.type);
						}else{	// already toggled wire (drag the destination instead)
							// An already wired connector is unplugged at both ends, and the drag
							// restarts from the other end so the touched end becomes the moving
							// one. The existing wire index is passed so that line is redrawn.
							startConnector.isFree = true;
							startConnector.otherConnector.isFree = true;
					
							bool active1 = startConnector.otherConnector.isActive;
							
							bool active2 = startConnector.isActive;
							
							startConnector.UpdateInputs(false, active1, active1, true);
							startConnector.otherConnector.UpdateInputs(false, active1, active2, true);
							
							startConnector = startConnector.otherConnector;
							
							bool active3 = (!startConnector.isInput && startConnector.isActive) ? true : false;
					
							lineManager.StartDrawLine(startConnector.transform.position, startConnector.wire.GetIndex(), active3);
						}
						
						// Marks the start connector as the last snap so WireDestinationOK does not
						// clear its plugged look.
						lastSnapConnector = startConnector;
						startConnector.SetPluggedMaterial(true);
						
						game.StartDrawWire(startConnector.type, startConnector.isInput, startConnector.parentComponent);
		
						draggingWire = true;
						
						sound.PlaySFXPlugin();
						
					}else if(hit.collider.gameObject.layer == 9){ // THE BUTTONS
						// Buttons are recognised by GameObject name. Their material is darkened
						// while held and reset to black on release.
						if(hit.collider.name == "StopButton"){
							lastButtonMaterial = hit.collider.renderer.material;
							
							lastButtonMaterial.color = new Color(0.5f, 0.5f, 0.4f, 1);
							touchingStopButton = true;
							
							sound.PlaySFXSelect();
							
						}else if(hit.collider.name == "RevertButton"){
							touchingRevertButton = true;
							lastButtonMaterial = hit.collider.renderer.material;
							
							lastButtonMaterial.color = new Color(0.5f, 0.5f, 0.4f, 1);
							
							sound.PlaySFXSelect();
						}
						
					} else if(hit.collider.gameObject.layer == 11){ // THE SWITCHES
						// A switch is not toggled on press. It toggles on release, or becomes a
						// screen drag if the finger moves too far first.
						touchingSwitcher = true;
					} 
					
					
				}else{	// start dragging the screen
					draggingScreen = true;
					lastYTouch = Input.mousePosition.y;
				}
			// dragging
			}else if(Input.GetMouseButton(0)){
				if(draggingScreen){
					// Converts the pixel delta to world units, since orthographicSize*2 is the
					// visible height. With size 4.15 on an 800 px screen, a 40 px move gives
					// 8.3*40/800 = 0.415.
					draggingScreenSpeed = camera.orthographicSize*2*(Input.mousePosition.y - lastYTouch)/Screen.height;
					lastYTouch = Input.mousePosition.y;
				}else if(draggingWire){
					Vector3 snapPosition = Vector3.zero;
					Connector destinationConnector = startConnector;
					WireDestinationOK(ref snapPosition, ref destinationConnector);
				}
				else if(touchingSwitcher && Vector3.Distance(touchStartPosition, Input.mousePosition) > Screen.height*0.02f){
					touchingSwitcher = false;
					draggingScreen = true;
					lastYTouch = Input.mousePosition.y;
				}
				
			// end of drag
			}else if(Input.GetMouseButtonUp(0)){
				
				if(draggingWire){
					Vector3 snapPosition = Vector3.zero;
					Connector destinationConnector = startConnector;
					// The snap test is re-run at the final finger position. When the ray hits
					// nothing, destinationConnector stays startConnector, so the failure path
					// clears the start connector's plugged look.
					if(WireDestinationOK(ref snapPosition, ref destinationConnector)){

						SaveConnection(destinationConnector);
					}else{
						destinationConnector.SetPluggedMaterial(false);
						lineManager.DropLine();
					}
	
					helpOverlay.HideDragPositionMarker();
					game.EndDrawWire(); // notify the game that the drawing has ended (to make components gray again)
				}else if(touchingStopButton || touchingRevertButton){
					RaycastHit hit;
					Ray ray;				
					ray = camera.ScreenPointToRay(Input.mousePosition);
					// This raycast is masked to layer 9, so the dialog opens only if the finger is
					// still over a button when lifted.
					if(Physics.Raycast(ray, out hit, 99, (1<<9))) {
						if(hit.collider.name == "StopButton"){
							gui.ShowExitLevelDialog();
							gameState = GameState.GUI;
						}else if(hit.collider.name == "RevertButton"){
							gameState = GameState.GUI;
							gui.ShowRevertLevelDialog();
						}
					}
					lastButtonMaterial.color = Color.black;
				}else if(touchingSwitcher){
					RaycastHit hit;
					Ray ray;				
					ray = camera.ScreenPointToRay(Input.mousePosition);
					if(Physics.Raycast(ray, out hit, 99, (1<<11))) {
						// Switch returns the new state, which picks the arrow direction shown.
						bool newActive = hit.collider.transform.parent.GetComponent<Comp>().Switch();
						
						
						
						helpOverlay.ShowSnapCircles(hit.collider.transform.position);
						helpOverlay.ShowSwitchArrows(hit.collider.transform.position, newActive);
						sound.PlaySFXSwitch();
						
					}
				}
				
					
				// Every release clears all drag and touch flags, whichever branch ran.
				draggingWire = false;
				draggingScreen = false;
				
				touchingRevertButton = false;
				touchingStopButton = false;
				touchingSwitcher = false;
				
				
			}else{
				// release - jump to the level
				if(Mathf.Abs(draggingScreenSpeed) < 0.01f){
					float closestValue = Mathf.Round((transform.position.y+0.075f)/stepSize)*stepSize-0.075f;
					
					if(closestValue-0.35f*stepSize > transform.position.y && draggingScreenSpeed > 0) {
						Debug.Log("Jump 1 "+Time.time+"    "+draggingScreenSpeed);
						closestValue -= stepSize;
						draggingScreenSpeed = 0;
					}else if(closestValue+0.23f*stepSize < transform.position.y && draggingScreenSpeed < 0) {
						Debug.Log("Jump 2 "+Time.time+"    "+draggingScreenSpeed);
						closestValue += stepSize;
						draggingScreenSpeed = 0;
					}else{
						draggingScreenSpeed = 0;
					}
					// Speed is zeroed here, so the one-row jump can only trigger on the first idle
					// frame that still has a residual speed.
					draggingScreenSpeed = 0;
					closestValue = Mathf.Clamp(closestValue, levelBottom, levelTop);
					int speed = 10;
					// Eases toward the row, closing 10*deltaTime of the remaining gap per frame
					// (about 1/6 at 60 fps).
					transform.position = (1-Time.deltaTime*speed) * transform.position + Time.deltaTime*speed*(new Vector3(transform.position.x, closestValue, transform.position.z));	
				}
				
				
			}

			
		}else if(gameState == GameState.WIN) {
			// After a win, the camera eases toward the win target at rate 6 instead of scrolling.
			transform.position = (1-Time.deltaTime*6) * transform.position + Time.deltaTime*6*(targetWinCameraPosition);	
		}
		
		
		
		
		// Momentum is applied only if the result stays between levelBottom and levelTop. Otherwise
		// the move is skipped for this frame, but the speed still decays.
		if(transform.position.y - draggingScreenSpeed > levelTop || transform.position.y - draggingScreenSpeed < levelBottom){
			
		}else{
			transform.position -= Vector3.up*draggingScreenSpeed;
		}
		
		draggingScreenSpeed *= (1-Time.deltaTime*10);
		
		
		// Shifts the background by 0.09 of the camera height, scaled by the texture tiling.
		backgroundRenderer.sharedMaterial.SetTextureOffset("_MainTex", new Vector2(0,transform.position.y*0.09f*backgroundTextureYScale));
	}
	
	
	
	
	// returns true if the end of the line is over a snap point
	// else false.
	bool WireDestinationOK(ref Vector3 d, ref Connector destinationConnector){
		
		// Clears the highlight on the previous snap target, unless that target is the connector
		// the drag started from.
		if(lastSnapConnector != null && lastSnapConnector != startConnector){
			lastSnapConnector.SetPluggedMaterial(false);
		}
		
		Ray ray;
		RaycastHit hit;				
		ray = camera.ScreenPointToRay(Input.mousePosition);
		// Clamps the ray origin to within 6.5 units above or below the start connector. For
		// example, a start at y 0 and a finger at y -9 gives a distance of 9, so the origin moves
		// to -6.5.
		float distance = (startConnector.transform.position.y - ray.origin.y);
		float maxDistance = 6.5f;
		
		float yRayOrigin = ray.origin.y;
		
		if(distance > maxDistance) {
			yRayOrigin = startConnector.transform.position.y-maxDistance;
			ray.origin = new Vector3(ray.origin.x, yRayOrigin, ray.origin.z);
		
		}else if(distance < -maxDistance){
			yRayOrigin = startConnector.transform.position.y+maxDistance;
			ray.origin = new Vector3(ray.origin.x, yRayOrigin, ray.origin.z);		
		}
		
		if(Physics.Raycast(ray, out hit, 99, (1<<8))) {
			destinationConnector = hit.collider.GetComponent<Connector>();
		
			
			// A valid target must be free, share the start connector's type, be the opposite
			// direction (input against output), and belong to a different component.
			if(destinationConnector.isFree && startConnector.type == destinationConnector.type && startConnector.isInput != destinationConnector.isInput && startConnector.parentComponent != destinationConnector.parentComponent){
				d = hit.collider.transform.position;
				
				// Snap circles and sound fire only when the target changes, not on every held
				// frame.
				if(destinationConnector != lastSnapConnector){
					helpOverlay.ShowSnapCircles(destinationConnector);
					sound.PlaySFXSnap();
					lastSnapConnector = destinationConnector;
				}
				
				helpOverlay.HideDragPositionMarker();
				
				lastSnapConnector = destinationConnector;
				
				destinationConnector.SetPluggedMaterial(true);

				lineManager.DrawLine(d, startConnector.isInput);
				return true;
			}else{
				// With no valid target, the line ends at the finger's world point moved 1 unit
				// forward in z, with y replaced by the clamped ray height.
				d = camera.ScreenToWorldPoint(Input.mousePosition) + Vector3.forward;
				d.y = yRayOrigin;
				
				helpOverlay.NoSnapCircle();
				helpOverlay.ShowDragPositionMarker(d);
				
				lineManager.DrawLine(d, startConnector.isInput);
				
				lastSnapConnector = null;
				return false;
			}
		}else{
			d = camera.ScreenToWorldPoint(Input.mousePosition) + Vector3.forward;
			d.y = yRayOrigin;
			
			helpOverlay.NoSnapCircle();
			helpOverlay.ShowDragPositionMarker(d);
			lineManager.DrawLine(d, startConnector.isInput);
			lastSnapConnector = null;
			return false;
		}
	}
	
	
	
	public void CameraShake(float v){
		// Random offset of up to 0.1*v on each axis. The camera's x is reset to 0 and z to -10,
		// while y is kept.
		Vector3 p = new Vector3(Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f), 0)*v;
		transform.position = new Vector3(0, transform.position.y, -10)+p;
	}

	private Vector3 targetWinCameraPosition;
	
	public void Win(){
		// set the camera to move up when winning
		targetWinCameraPosition = new Vector3(transform.position.x, levelBottom-Game.COMPONENT_SIZE*2.5f, transform.position.z);
		if(game.GetLevel() == 80){
			targetWinCameraPosition.y = -25.09f;
		}
		
		gameState = GameState.WIN;
	}
	
	public void RevertLevel(){
		// toggle all output wires
		Connector[] all = game.GetAllConnectors();
		for(int i = 0; i < all.Length; i++){
			if(!all[i].isInput && !all[i].isFree){
				all[i].isFree = true;
				all[i].otherConnector.isFree = true;

				bool active1 = all[i].otherConnector.isActive;
					
				bool active2 = all[i].isActive;

				all[i].UpdateInputs(false, active1, active1, true);
				all[i].otherConnector.UpdateInputs(false, active2, active2, true);
				helpOverlay.ShowSnapCircles(all[i]);
				helpOverlay.ShowSnapCircles(all[i].otherConnector);
				
			}
		}
		lineManager.DropAllLines();
		
		game.RevertLevel();
		gameState = GameState.PLAYING;
		
	}
	
	
	/// <summary>
	/// Called when a dialog closes, so Update handles input again.
	/// </summary>
	public void CloseGUI(){
		gameState = GameState.PLAYING;
	}
	
	public void ExitLevel(){
		game.ExitLevel();
	}
	
	
	void SaveConnection(Connector destinationConnector){		
		// The saved line's active look comes from the output end, whichever end the drag began at.
		Connector outputConnector = startConnector.isInput ? destinationConnector : startConnector;
		bool active = outputConnector.isActive ? true : false;
		
		Line newLine = lineManager.SaveLine(active);
		
		// Both ends share the Line and point to each other. Setting isFree to false sends a later
		// touch on either end into the unplug branch of Update.
		destinationConnector.wire = newLine;
        startConnector.wire = newLine;
		
		destinationConnector.otherConnector = startConnector;
        startConnector.otherConnector = destinationConnector;
		destinationConnector.isFree = false;
		startConnector.isFree = false;
		
        // Each end refreshes its inputs from the other end's active state, with true as the first
        // argument where unplugging passes false.
        startConnector.UpdateInputs(true, destinationConnector.isActive, destinationConnector.isActive, true);
		destinationConnector.UpdateInputs(true, startConnector.isActive, startConnector.isActive, true);
		
		
		helpOverlay.NoSnapCircle();
		lastSnapConnector = null;
		
		sound.PlaySFXPlugin2();
	}
	
	
}
