/*
 * Represents one plug on a component: it holds the plug's type, direction, plugged and active
 * flags, and the wire and partner connector it is joined to. State changes from the partner reach
 * the owning component only through input plugs, and end-component inputs also show an overlay
 * that lights while they are fed. During a drag, highlighting sizes or disables each plug's sphere
 * collider so that only compatible free plugs can be hit.
 */
using UnityEngine;

public class Connector : MonoBehaviour {
	
	public bool isInput = true;
	public bool isFree = true;
	public Material freeMaterial;
	public Material pluggedMaterial;
	public GameObject plugBackgroundPrefab;



	public Material plugEndActiveMaterial;
	public Material plugEndInactiveMaterial;

	public int type;
	public int preciseType;
	public Comp parentComponent;

	public bool isActive;

	private SphereCollider sphereCollider;
	private Renderer plugBackgroundRenderer;
	private bool startComponent;
	private bool endComponent;
	
	private int index;

	public Line wire;
	public Connector otherConnector;



	public void Init(int index, bool startComponent, bool endComponent) {
		
		sphereCollider = collider as SphereCollider;
		this.index = index;
		this.startComponent = startComponent;
		this.endComponent = endComponent;

		if(endComponent) {

			// End plugs get an overlay placed slightly in front, which shows whether they are fed.
			GameObject plugOverlay = Instantiate(plugBackgroundPrefab, transform.position + Vector3.forward * 0.005f, Quaternion.Euler(0,180,0)) as GameObject;
			plugOverlay.transform.parent = transform;

			plugBackgroundRenderer = plugOverlay.renderer;
			plugBackgroundRenderer.material = plugEndInactiveMaterial;

		}
		
	}

	public void BecomesInactive() {

	}
	
	
	/// <summary>
	/// Only input plugs pass the change on to their component and may become active. This method
	/// sets isActive but never clears it; UpdateAllConnectors on the owner resets it. Every plug
	/// updates its material.
	/// </summary>
	public void UpdateInputs(bool pluggedIn, bool otherConnectorIsActive, bool otherConnectorWasActive, bool changeInPlugState) {

		if(isInput) {

			parentComponent.UpdateInputs(pluggedIn, otherConnectorIsActive, otherConnectorWasActive, changeInPlugState);

			if(endComponent) {
			
				plugBackgroundRenderer.material = (otherConnectorIsActive && pluggedIn) ? plugEndActiveMaterial : plugEndInactiveMaterial;

			}

			 if(otherConnectorIsActive && pluggedIn) {

				isActive = true;

			}

		}
		
		renderer.material = pluggedIn ? pluggedMaterial : freeMaterial;
		
	}

	public void SetPluggedMaterial(bool b) {
		
		renderer.material = b ? pluggedMaterial : freeMaterial;
		
	}

	/// <summary>
	/// A plug can join one of the same type, of the opposite direction, that is free and on a
	/// different component. Matching plugs get a larger collider, and all others have their
	/// collider turned off until HighlightOff.
	/// </summary>
	public bool HighlightOn(int type, bool isInput, Comp parent) {
		
		if(type == this.type && isInput != this.isInput && isFree && parent != parentComponent) {
						
			sphereCollider.radius = 0.6f;			
			return true;
			
		} else {
			
			sphereCollider.enabled = false;
			return false;

		}

	}

	public void HighlightOff() {
		
		sphereCollider.radius = 0.35f;
		sphereCollider.enabled = true;
				
	}
	
	
}
