/*
 * Runs one circuit component: it builds its plug connectors and an optional switcher, picks its
 * mesh and material, and counts how many of its inputs are fed by active outputs. Init must run
 * first, since it sizes the connector arrays every other method indexes. When the active-input
 * count reaches the input total, the component turns active and pushes that state to whatever its
 * outputs are plugged into, so activation travels down the chain one component at a time. An end
 * component calls Game.Win instead, and Update drives the wobble while active and the plug regrow
 * after a switch.
 */
using UnityEngine;

public class Comp : MonoBehaviour {

	public GameObject[] plugPrefabs;
	public GameObject switcherPrefab;

	public Material componentMaterial;
	public Material componentMaterialActive;
	public Material componentMaterialBlank;
	public Material componentMaterialBlankActive;
	public Material plugMaterial;
	public Material plugConnectedMaterial;

	public Mesh mesh1x1;
	public Mesh mesh1x2;
	public Mesh mesh2x1;
	public Mesh mesh2x2;
	public Mesh meshSingle;
	public Mesh mesh1x1Blank;
	public Mesh mesh2x2Blank;
	public Mesh meshSwitcher;

	public Material startUVMeterMaterial;

	private Game game;

	/// <summary>
	/// Inputs and outputs are kept apart here, but CreatePlug is handed one shared index in which
	/// the inputs come first.
	/// </summary>
	private Connector[] input;
	private Connector[] output;

	private Transform switcherTransform;

	private int inputCount;
	private int outputCount;

	/// <summary>
	/// Counts inputs currently fed by an active output; the component activates when this equals
	/// inputCount.
	/// </summary>
	private int activeInputs;
	private bool startComponent;
	private bool endComponent;
	private bool active;
	private bool blank;
	private bool switcher;
	private float zRotation;

	private bool singleRow;	
	private int rowIndex;

	private Vector3 origin;

	private float uvMeterTargetAngle;

	private bool switchUp;
	/// <summary>
	/// Stays at 1 when idle; Switch sets it to 0 and Update raises it back to 1.
	/// </summary>
	private float switcherAnimation = 1.0f;


	/// <summary>
	/// connectorTypes needs inputCount + outputCount entries, inputs first. For example, with
	/// inputCount 2, entries 0 and 1 become inputs and entry 2 becomes output[0].
	/// </summary>
	public void Init(bool singleRow, int[] connectorTypes, int inputCount, int outputCount, bool startComponent, bool endComponent, float zRotation, Game game, bool blank, int rowIndex, bool switcher) {

		this.singleRow = singleRow;
		this.inputCount = inputCount;
		this.endComponent = endComponent;
		this.startComponent = startComponent;
		this.outputCount = outputCount;
		this.zRotation = zRotation;
		this.blank = blank;
		this.rowIndex = rowIndex;
		this.switcher = switcher;

		origin = transform.position;

		input = new Connector[inputCount];
		this.game = game;

		output = new Connector[outputCount];

		// Created before the plugs because CreatePlug reads the switcher flag to place them.
		if(switcher) {

			CreateSwitcher();

		}
		
		for(int i=0; i<inputCount+outputCount; i++) {

			if(i < inputCount) {

				CreatePlug(connectorTypes[i], true, i);

			} else {

				CreatePlug(connectorTypes[i], false, i);
			}

		}

		// A start component has no inputs to wait for, so it switches on at once and feeds its
		// outputs.
		if(startComponent) {

			Activate(true);
			UpdateAllConnectors();

		}

		// Start and end components keep the mesh and material they were created with; only middle
		// components get one picked here.
		if(!startComponent && !endComponent) {

			renderer.material = componentMaterial;

			if(switcher) {

				GetComponent<MeshFilter>().mesh = meshSwitcher;

			} else if(blank) {

				if(singleRow) {
					GetComponent<MeshFilter>().mesh = mesh1x1Blank;
				} else {
					GetComponent<MeshFilter>().mesh = mesh2x2Blank;
				}

				renderer.material = componentMaterialBlank;

			} else if(singleRow) {

				GetComponent<MeshFilter>().mesh = meshSingle;

			} else if(inputCount == 1 && outputCount == 1) {

				GetComponent<MeshFilter>().mesh = mesh1x1;

			} else if(inputCount == 1 && outputCount == 2) {

				GetComponent<MeshFilter>().mesh = mesh1x2;

			} else if(inputCount == 2 & outputCount == 1) {

				GetComponent<MeshFilter>().mesh = mesh2x1;

			} else {

				GetComponent<MeshFilter>().mesh = mesh2x2;

			}
			
		}
		
		// Update and Activate(false) rebuild this same rotation, so zRotation is the resting
		// angle.
		transform.eulerAngles = new Vector3(0, 180, zRotation);

	}

	private void CreatePlug(int type, bool isInput, int index) {

		// The type doubles as an index into plugPrefabs, so it must be a valid prefab index.
		GameObject plugObject = Instantiate(plugPrefabs[type]) as GameObject;
		Connector connectorScript = plugObject.GetComponent<Connector>();
		connectorScript.preciseType = type;
		// Type 3 matches type 2 plugs for connection purposes, while preciseType keeps 3 so the
		// matching mesh can still be found.
		if(type != 3) {
			connectorScript.type = type;
		} else {
			connectorScript.type = 2;
		}
		connectorScript.isInput = isInput;

		connectorScript.parentComponent = this;
		plugObject.transform.parent = transform;		
		plugObject.transform.localEulerAngles = Vector3.zero;
		plugObject.renderer.material = plugMaterial;

		float yOffset = 0;

		if(startComponent) {

			yOffset = 0.47f;

		} else if(endComponent) {

			yOffset = -0.75f;

		} else if(isInput) {

			yOffset = 0.49f;

		} else {

			yOffset = -0.49f;

		}
		
		if(isInput) {

			float x = 0;
			if(switcher) {

				x = -0.5f;

			} else {
							
				// Spreads inputs around the centre: two inputs sit at x -0.5 and 0.5, three at -1,
				// 0 and 1, and a single input stays at 0.
				if(inputCount == 2) {

					x = -0.5f + index;

				} else if(inputCount == 3) {

					x = -1 + index;

				}

			}

			plugObject.transform.localPosition = new Vector3(x, yOffset, 0.01f);
			input[index] = connectorScript;

		} else {

			float x = 0;

			if(switcher) {

				plugObject.transform.localPosition = new Vector3(-0.5f, yOffset, 0.01f);

			} else {

				if(outputCount == 1) {

					plugObject.transform.localPosition = new Vector3(x, yOffset, 0.01f);

				} else if(outputCount == 2) {

					// Uses the shared index, so the order depends on inputCount. With one input,
					// outputs 1 and 2 land at 0.5 and -0.5; with two inputs, outputs 2 and 3 land
					// at -0.5 and 0.5.
					if(index % 2 == 0) {
						x = -0.5f;
					} else {
						x = 0.5f;
					}
					plugObject.transform.localPosition = new Vector3(x, yOffset, 0.01f);
					
				} else if(outputCount == 3) {

					x = -1 + index;
					plugObject.transform.localPosition = new Vector3(x, yOffset, 0.01f);
					
				}

			}
			
			// Converts the shared index back to an output slot; with two inputs, index 2 becomes
			// output[0].
			output[index-inputCount] = connectorScript;
			
		}
		
		connectorScript.Init(index, startComponent, endComponent);

	}

	private void CreateSwitcher() {
		
		GameObject switcherObject = Instantiate(switcherPrefab) as GameObject;
		switcherTransform = switcherObject.transform;
		
		switcherTransform.parent = transform;		
		switcherTransform.localEulerAngles = new Vector3(0,0,90);
		switcherObject.renderer.material = plugMaterial;

		switcherObject.transform.localPosition = new Vector3(0.5f, 0, 0.01f);

	}

	/// <summary>
	/// Mirrors the lever by flipping its x scale and frees any wires on input[0] and output[0]. It
	/// then swaps the plug meshes and both type fields between the two connectors, which reverses
	/// the direction the component accepts. The plugs are shrunk to zero here and regrown by
	/// Update. It returns the new lever state.
	/// </summary>
	public bool Switch() {

		if(switchUp) {

			switcherTransform.localScale = new Vector3(1,1,1);
			switchUp = false;

		} else {

			switcherTransform.localScale = new Vector3(-1,1,1);
			switchUp = true;

		}

		if(!input[0].isFree) {
			Unplug(input[0]);
		}

		if(!output[0].isFree) {
			Unplug(output[0]);
		}

		// The meshes swap through the prefab meshes for the other connector's preciseType, read
		// before the type fields are swapped below.
		input[0].renderer.GetComponent<MeshFilter>().mesh = plugPrefabs[output[0].preciseType].renderer.GetComponent<MeshFilter>().sharedMesh;
		output[0].renderer.GetComponent<MeshFilter>().mesh = plugPrefabs[input[0].preciseType].renderer.GetComponent<MeshFilter>().sharedMesh;

		input[0].transform.localScale = Vector3.zero;
		output[0].transform.localScale = Vector3.zero;

		switcherAnimation = 0;

		int temp = input[0].type;
		int temp2 = input[0].preciseType;
		input[0].type = output[0].type;
		input[0].preciseType = output[0].preciseType;
		output[0].type = temp;
		output[0].preciseType = temp2;

		return switchUp;

	}

	/// <summary>
	/// Frees both ends of the wire. The connector is told it was unplugged, with its own prior
	/// active flag passed as the other side's earlier state. The wire's line is then dropped
	/// through the line manager by its index.
	/// </summary>
	private void Unplug(Connector c) {

		c.isFree = true;
		c.SetPluggedMaterial(false);

		c.otherConnector.isFree = true;
		c.otherConnector.SetPluggedMaterial(false);


		bool otherActive = c.otherConnector.isActive;
		bool cActive = c.isActive;

		c.UpdateInputs(false, otherActive, cActive, true);
		game.lineManager.DropLine(c.wire.GetIndex());

	}

	/// <summary>
	/// The first branch counts a new live feed when the plug was just connected to an active output
	/// or the upstream output just became active. The second branch removes a feed when an active
	/// plug is pulled, or when the plug stays in but its upstream output goes inactive. Either case
	/// deactivates the component if it was active.
	/// </summary>
	public void UpdateInputs(bool pluggedIn, bool otherConnectorIsActive, bool otherConnectorWasActive, bool changeInPlugState) {
		
		Debug.Log(name + "     " + pluggedIn + "   other active:" + otherConnectorIsActive + "    other was active:" + otherConnectorWasActive + "   " + changeInPlugState);

		if(pluggedIn && otherConnectorIsActive) {
			
			if(!otherConnectorWasActive || changeInPlugState) {
				
				activeInputs++;		
				Debug.Log(name + "   " + activeInputs);
				if(activeInputs == inputCount) {
					
					if(endComponent) {
						
						game.Win();
						
					} else {
						
						game.PlaySoundSnippet();
						Activate(true);
						UpdateAllConnectors();					
						
					}					

				} 
				
				
				
			}

		} else if((!pluggedIn && changeInPlugState && otherConnectorWasActive) || (pluggedIn && !changeInPlugState && otherConnectorWasActive && !otherConnectorIsActive)) {

			activeInputs--;
			Debug.Log("Unplug " + activeInputs);

			if(active) {
				Activate(false);
				UpdateAllConnectors();
			}
			
		} 
		
	}

	/// <summary>
	/// Deactivating restores the resting rotation, because Update tilts the component only while
	/// active.
	/// </summary>
	private void Activate(bool b) {
		
		if(b) {			
			active = true;		
			
			if(!endComponent && !startComponent) {
				renderer.material = componentMaterialActive;
			}
			
		} else {
			
			active = false;
			transform.eulerAngles = new Vector3(0, 180, zRotation);
			
			if(!endComponent && !startComponent) {
				renderer.material = componentMaterial;
			}
			
		}
		
		// Only middle components report to Game, keyed by their row, so row-linked blank
		// components can be tinted.
		if(!endComponent && !startComponent) {			
			game.UpdateComponents(rowIndex, b);		
		} 	
		
	}
	
	/// <summary>
	/// Only blank components change colour, and only when the row matches their own.
	/// </summary>
	public void RowActive(int row, bool b) {
		
		if(row == rowIndex) {
			
			if(b) {
				
				if(blank) {
					renderer.material = componentMaterialBlankActive;
				}
				
			} else {
				
				if(blank) {
					renderer.material = componentMaterialBlank;
				}
				
			}
			
		} 
		
	}
	
	/// <summary>
	/// Puts a blank component back to its inactive material whatever b is.
	/// </summary>
	public void RowActive(bool b) {
		
		if(blank) {
			renderer.material = componentMaterialBlank;
		}
		
	}
	
	/// <summary>
	/// Each plugged output tells its partner input of the new state. The earlier state is given as
	/// the opposite of the current one, so the partner counts one more live feed on activation and
	/// one fewer on deactivation. This can cascade through later components before the loop ends.
	/// </summary>
	private void UpdateAllConnectors() {
		
		for(int i=0; i<outputCount; i++) {
			output[i].isActive = active;
			if(!output[i].isFree) {
				Debug.Log("Update: " + active + "   " + output[i].otherConnector.parentComponent.name);
				output[i].otherConnector.UpdateInputs(true, active, !active, false);
				output[i].wire.LineIsActive(active);
			}
		}
		
		for(int i=0; i<inputCount; i++) {
			input[i].isActive = active;
		}
		
		
	}
	
	/// <summary>
	/// Destroys every plug object and clears the live-input count; the connector arrays still hold
	/// the destroyed references.
	/// </summary>
	public void Reset() {
		
		for(int i=0; i<inputCount; i++) {
			
			Destroy(input[i].gameObject);
			
		}
		
		for(int i=0; i<outputCount; i++) {
			
			Destroy(output[i].gameObject);
			
		}

		activeInputs = 0;
		
	}
	
	/// <summary>
	/// Returns inputs then outputs, in the same order as the connectorTypes passed to Init.
	/// </summary>
	public Connector[] GetAllConnectors() {
		
		Connector[] allConnectors = new Connector[inputCount + outputCount];
		
		for(int i=0; i<inputCount+outputCount; i++) {
			
			if(i < inputCount) {
				allConnectors[i] = input[i];
			} else {					
				allConnectors[i] = output[i - inputCount];
			}			
			
		}
		
		return allConnectors;
		
	}
	
	private void Update() {
		
		// Wobbles an active component by up to half a degree around its resting angle.
		if(active && !startComponent) {
			transform.eulerAngles = new Vector3(0, 180, (Mathf.Sin(Time.time * 100) * 0.5f) + zRotation);
		}

		if(switcherAnimation != 1.0f) {

			// Growth speeds up as the value rises: starting from 0 it moves at 0.5 per second,
			// then faster. It snaps to 1 once it reaches 0.9.
			switcherAnimation += Time.deltaTime * (0.1f + switcherAnimation) * 5.0f;

			if(switcherAnimation >= 0.9) {
				switcherAnimation = 1;
			}

			// Keeps the plugs invisible for the first half of the animation, then scales them from
			// 0 to 1. For example, at 0.75 they are half size.
			float t = Mathf.Clamp01((switcherAnimation * 2) - 1);

			input[0].transform.localScale = Vector3.one * t;
			output[0].transform.localScale = Vector3.one * t;

		}

	}

	/// <summary>
	/// Each call blends the current position toward origin by 1 - animationFloat. A value of 0
	/// snaps to origin, and 1 leaves the position unchanged.
	/// </summary>
	public void Startup(float animationFloat) {

		if(!startComponent && !endComponent) {
			transform.position = animationFloat * transform.position + (1 - animationFloat) * origin;
		}

	}
	
}
