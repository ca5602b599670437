/*
 * Drives a contest entry screen: it fills labels with localized text, checks the entered name and
 * email fields, and posts them with the language and device identifier to a web server. A small
 * state machine gates the flow: Submit acts only in Default, Submitting blocks repeat sends, and
 * Success waits four seconds before leaving through the Aux component found on the Loader object.
 * A device already recorded as entered in Settings is shown a message instead of sending again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class SubmitContest : MonoBehaviour {

	private enum State{
		Default,
		Submitting,
		Success
	}

	private State state;
	
	public Transform bokehTransform;
	public InputField firstnameText;
	public InputField lastnameText;
	public InputField emailText;
	public InputField email2Text;
	public Text messageText; 
	public Image messagePanel;

	public Text leadText;
	public Text endText;
	public Text buttonLeftText;
	public Text buttonRightText;
	public Text firstnamePlaceholder;
	public Text lastnamePlaceholder;
	public Text emailPlaceholder;
	public Text email2Placeholder;
	
	public Transform bsides3DTransform;

	private Aux aux;

	// Use this for initialization
	void Start () {
		
		GameObject auxObj = GameObject.Find("Loader");
		if( auxObj != null ){
			aux = auxObj.GetComponent<Aux>();
		}

		leadText.text = Language.GetText( 26 );
		firstnamePlaceholder.text = Language.GetText( 27 );
		lastnamePlaceholder.text = Language.GetText( 28 );
		emailPlaceholder.text = Language.GetText( 29 );
		email2Placeholder.text = Language.GetText( 30 );
		endText.text = Language.GetText( 31 );
		buttonLeftText.text = Language.GetText( 32 );
		buttonRightText.text = Language.GetText( 33 );
	}
	
	// Update is called once per frame
	void Update () {
	
		// Any click while idle dismisses the current message, including validation errors.
		if( state == State.Default ){
			if( Input.GetMouseButtonDown( 0 ) ){
				HideMessage();	
			}

		}else if( state == State.Success ){

		}

		bsides3DTransform.RotateAround( Vector3.up, Time.deltaTime * -0.5f );
	}

	public void Submit(){

		if( state == State.Default ){

			// Checks run in order and stop at the first failure, each showing its own text; the
			// email only has to be non-empty and equal to the confirmation field.
			if( !Settings.GetContestSubmitted() ){
			
				if( firstnameText.text == string.Empty ){
					ShowMessage ( 12 );
				}else if( lastnameText.text == string.Empty ){
					ShowMessage ( 11 );
				}else if( emailText.text == string.Empty ){
					ShowMessage ( 13 );
				}else if( !emailText.text.Equals( email2Text.text ) ){
					ShowMessage ( 14 );
				}else{
					Debug.Log("Connecting to server.");
					// State changes before the coroutine starts, so further Submit calls are
					// ignored until the request ends.
					state = State.Submitting;
					ShowMessage ( 16 );
					StartCoroutine( SubmitWWW() );
				}
			
			}else{
				ShowMessage ( 19 );
				state = State.Default;
			}
		}
	
	}

	public void Abort(){
		Debug.Log("Abort");
		StartCoroutine ( aux.ExitContest( ) );
	}

	public void ExitContest(){
		StartCoroutine ( aux.ExitContest( ) );
	}

	IEnumerator SubmitWWW(){

		WWWForm form = new WWWForm();
		form.AddField( "vorname", firstnameText.text );
		form.AddField( "name", lastnameText.text );
		form.AddField( "email", emailText.text );
		form.AddField( "language", Language.GetLanguage() );
		form.AddField( "id", SystemInfo.deviceUniqueIdentifier );

		//change this on every build
		form.AddField( "code", "CONTEST_CODE_PLACEHOLDER" );
		
		string url = "https://www.contest-host.example/auxb/win.php";

		WWW www = new WWW( url, form );
		yield return www;

		if ( !string.IsNullOrEmpty (www.error) ){
			ShowMessage ( 15 );
			state = State.Default;
		}else{

			// Only the exact body true counts as accepted; any other reply, or a transport error,
			// returns to Default so the user can retry.
			if( www.text == "true" ){
				Debug.Log( SystemInfo.deviceUniqueIdentifier );
				Settings.SetContestSubmitted( true );
				ShowMessage( 17 );
				state = State.Success;
				// Invoke finds the method by name, so renaming ExitContest would silently stop
				// this exit.
				Invoke("ExitContest",4.0f);

			}else{
				ShowMessage ( 15 );
				state = State.Default;
				Debug.Log ( www.text );
			}

		}
	}

	void ShowMessage( int index ){

		messageText.text = Language.GetText( index );
		messageText.enabled = true;
		messagePanel.enabled = true;
	}

	void HideMessage(){
		messageText.enabled = false;
		messagePanel.enabled = false;
	}

}
