/*
 * Drives one shared two-button dialog: each Show method fills the message and both button labels
 * from Language, activates the dialog canvas and records which dialog is open in guiState. The
 * left button acts on that recorded state, while the right button just hides the dialog, calls
 * controller.CloseGUI and plays the select sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUI : MonoBehaviour {
	
	/// <summary>
	/// Set by each Show method and read by LeftButtonHandler; in IDLE the left button only hides
	/// the dialog.
	/// </summary>
	GUIState guiState = GUIState.IDLE;
	public Controller controller;
	public Canvas dialogCanvas;
	public Text buttonLeftText;
	public Text buttonRightText;
	public Text dialogText;
	
	public Sound sound;
	
	// Use this for initialization
	void Start () {
	
	}
	
	public void ShowExitLevelDialog(){
		dialogText.text = Language.GetText(2);
		buttonLeftText.text = Language.GetText(3);
		buttonRightText.text = Language.GetText(4);
		
		dialogCanvas.gameObject.SetActive(true);
		guiState = GUIState.EXIT_LEVEL_DIALOG;
	}
	
	public void ShowRevertLevelDialog(){
		dialogText.text = Language.GetText(5);
		buttonLeftText.text = Language.GetText(6);
		buttonRightText.text = Language.GetText(7);
		
		dialogCanvas.gameObject.SetActive(true);
		guiState = GUIState.REVERT_LEVEL_DIALOG;
	}
	
	
	public void ShowRateDialog(){
		dialogText.text = Language.GetText(34);
		buttonLeftText.text = Language.GetText(35);
		buttonRightText.text = Language.GetText(36);
		
		dialogCanvas.gameObject.SetActive(true);
		guiState = GUIState.RATE_DIALOG;
	}
	
	
	public void LeftButtonHandler(){
		Debug.Log("RightButton");
		
		// Only the rate branch skips the select sound; it marks the game as rated in Settings
		// before opening the store page.
		switch(guiState){
		case GUIState.EXIT_LEVEL_DIALOG:
			controller.ExitLevel();
			sound.PlaySFXSelect();
			break;
		case GUIState.REVERT_LEVEL_DIALOG:
			controller.RevertLevel();
			sound.PlaySFXSelect();
			break;
		case GUIState.RATE_DIALOG:
			Debug.Log("Rate game");
			Settings.SetRated(true);
			Application.OpenURL("market://details?id=com.talnotia.aux");
			break;
		}
		dialogCanvas.gameObject.SetActive(false);
	}
	
	public void RightButtonHandler(){
		dialogCanvas.gameObject.SetActive(false);
		
		controller.CloseGUI();
		sound.PlaySFXSelect();
	}
	
	
	enum GUIState{
		IDLE,
		REVERT_LEVEL_DIALOG,
		EXIT_LEVEL_DIALOG,
		RATE_DIALOG
	}
	

}
