/*
 * Keeps a fixed pool of line objects, created once at start, and draws into one current slot at a
 * time. Callers start a line to set its start point, active flag and width, then call DrawLine
 * with each new end point. SaveLine marks the slot as used and returns it, and the Drop methods
 * free slots again.
 */
using UnityEngine;

public class LineManager : MonoBehaviour {

	/// <summary>
	/// Pool size; every array below is indexed 0..MAX_LINES-1 by slot.
	/// </summary>
	const int MAX_LINES = 30;
	public GameObject linePrefab;

	int currentLine;
	Vector3 currentStartPoint;
	Line[] line = new Line[MAX_LINES];
	bool[] lineUsed = new bool[MAX_LINES];
	
	/// <summary>
	/// Widths chosen by the type argument; type must be 0..5 or the lookup throws.
	/// </summary>
	float[] lineWidth = {0.08f, 0.1f, 0.06f, 0.06f, 0.1f, 0.05f};

	// Use this for initialization
	void Start (){
		for (int i=0; i<MAX_LINES; i++) {
			GameObject tmpGO = Instantiate(linePrefab) as GameObject;
			tmpGO.name = "line"+i;
			tmpGO.transform.parent = transform;
			tmpGO.transform.position = Vector3.zero;
			line[i] = tmpGO.GetComponent<Line>();
			line[i].SetIndex(i);
			lineUsed[i] = false;
		}
	}

	public void StartDrawLine(Vector3 startPoint, bool active, int type){
		// Every method sets z to -0.1 so all segments share one depth.
		startPoint.z = -0.1f;
		currentStartPoint = startPoint;
		line[currentLine].LineIsActive(active);
		line[currentLine].SetLineWidth(lineWidth[type]);
	}

	public void StartDrawLine(Vector3 startPoint, int index, bool active){
		Debug.Log(active);
		// Switches the current slot to index without changing its width.
		currentLine = index;
		startPoint.z = -0.1f;
		currentStartPoint = startPoint;		
		line[currentLine].LineIsActive(active);
	}

	public void DrawLine(Vector3 endPoint, bool forward){
		endPoint.z = -0.1f;
		// When forward is false the ends swap: start (1,0) and end (3,0) give a line from (3,0) to
		// (1,0).
		Vector3 startPoint = forward ? currentStartPoint : endPoint;
		Vector3 endPointEnd = forward ? endPoint : currentStartPoint;
		line[currentLine].SetLine(startPoint, endPointEnd, currentLine);
	}

	public void DrawLineFromTo(Vector3 startPoint, Vector3 endPoint, bool forward, bool active, int type){
		startPoint.z = -0.1f;
		endPoint.z = -0.1f;
		currentStartPoint = startPoint;
		line[currentLine].LineIsActive(active);
		line[currentLine].SetLineWidth(lineWidth[type]);
		Vector3 startPointPut = forward ? currentStartPoint : endPoint;
		Vector3 endPointPut = forward ? endPoint : currentStartPoint;
		line[currentLine].SetLine(startPointPut, endPointPut, currentLine);
	}

	public Line SaveLine(bool active){
		lineUsed[currentLine] = true;
		line[currentLine].LineIsActive(active);
		// Captures the slot that was current before the search for a free slot.
		Line l = line[currentLine];
		bool hasFoundSpot = false;
		for(int i=0; i<MAX_LINES && !hasFoundSpot; i++){
			if(!lineUsed[i]){
				currentLine = i;
				hasFoundSpot = false;
			}
		}
		return l;
	}

	public void DropLine(){
		line[currentLine].Drop();
		lineUsed[currentLine] = false;
	}


	public void DropLine(int index){
		// Frees the given slot; index must be within 0..29.
		line[index].Drop();
		lineUsed[index] = false;
	}

	public void DropAllLines(){
		for(int i=0; i<MAX_LINES; i++){
			line[i].Drop();
			lineUsed[i] = false;
		}
	}

	// Update is called once per frame
	void Update (){

	}

}
