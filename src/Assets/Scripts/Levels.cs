/*
 * Holds the currently loaded puzzle level in static fields and moves it between XML text and
 * memory. LoadLevel parses a resource into a start element, an ordered array of grid elements and
 * an end element. SetRandomLevel fills the same fields with generated data when no resource
 * exists. SaveLevel writes those fields back in the order LoadLevel reads them. The getters return
 * the stored data by element index, so they only make sense after one of the loaders has run and
 * for indices below the returned count.
 */
using UnityEngine;
using System.Xml;

public static class Levels {

	private static ComponentData currentStartComponentData;
	private static ComponentData currentEndComponentData;

	public static int MAX_COMPONENTS = 65;

	private static int LEVEL_NUM = 1;

	private static int[] levelRows = {3,3,3,3,3};

	/// <summary>
	/// Allocated once with MAX_COMPONENTS slots and reused by every load, so a level holds at most
	/// 65 elements; slots past currentComponentCount keep data from an earlier level.
	/// </summary>
	private static ComponentData[] currentComponentData = new ComponentData[MAX_COMPONENTS];
	private static int currentComponentCount = 0;
	
	/// <summary>
	/// Reads the TextAsset at Resources/Levels/level{index}, which is where SaveLevel writes,
	/// visiting XML nodes in document order. Returns the number of grid elements, or the random
	/// level's count when the resource is missing.
	/// </summary>
	public static int LoadLevel(int index){

		string src = "Levels/level"+index;
		Debug.Log("Reading "+src);
		TextAsset data = Resources.Load(src) as TextAsset;

		// Points at the element being filled and starts at -1, so the first component, empty,
		// blank or switcher lands in slot 0; three such elements leave it at 2 and give a count of
		// 3.
		int counter = -1;
		// Port counters for the current element. Components keep inputs and outputs together in
		// types at index inCounter+outCounter, so values are stored in the order they appear.
		int inCounter = 0;
		int outCounter = 0;
		// Send later out and in elements to the start or end data until the next grid element
		// clears these flags.
		bool isStart = false;
		bool isEnd = false;

		if(data != null){
			XmlTextReader reader = new XmlTextReader(new System.IO.StringReader(data.text)); 
			// Turns off resolution of external resources that the level text refers to.
			reader.XmlResolver = null;
			while(reader.Read()) {
				if ((reader.NodeType == XmlNodeType.Element)&&(reader.Name == "start")) {
					outCounter = 0;
					isStart = true;
					currentStartComponentData = new ComponentData();
				} else if ((reader.NodeType == XmlNodeType.Element)&&(reader.Name == "end")) {
					inCounter = 0;
					isEnd = true;
					currentEndComponentData = new ComponentData();
				}

				if ((reader.NodeType == XmlNodeType.Element)&&(reader.Name == "component")) {
					counter++;
					inCounter = 0;
					outCounter = 0;
					isStart = false;
					isEnd = false;
					// Matches only the exact text True, which is what SaveLevel produces from a
					// bool; a missing attribute or a lowercase true gives false.
					bool currentSingle = reader.GetAttribute( "single") == "True" ? true : false;
					bool currentCentered = reader.GetAttribute( "centered") == "True" ? true : false;
					currentComponentData[counter] = new ComponentData(currentSingle, false, currentCentered, false, false);

					string componentRotation = reader.GetAttribute( "rotation");

					// Only 90 and 270 are recognised; any other or absent rotation keeps the
					// constructor's default.
					if(componentRotation == "90"){
						currentComponentData[counter].zRotation = 90f;
					}
					if(componentRotation == "270"){
						currentComponentData[counter].zRotation = 270f;
					}

				} else if ((reader.NodeType == XmlNodeType.Element)&&(reader.Name == "empty")){
					counter++;
					inCounter = 0;
					outCounter = 0;
					isStart = false;
					isEnd = false;
					bool currentSingle = reader.GetAttribute( "single") == "True" ? true : false;
					// Empty elements read no centered attribute; only the second constructor flag
					// is set.
					currentComponentData[counter] = new ComponentData(currentSingle, true, false, false, false);
				} else if ((reader.NodeType == XmlNodeType.Element)&&(reader.Name == "blank")){
					counter++;
					inCounter = 0;
					outCounter = 0;
					isStart = false;
					isEnd = false;
					bool currentSingle = reader.GetAttribute( "single") == "True" ? true : false;
					bool currentCentered = reader.GetAttribute( "centered") == "True" ? true : false;
					currentComponentData[counter] = new ComponentData(currentSingle, false, currentCentered, true, false);
				} else if ((reader.NodeType == XmlNodeType.Element)&&(reader.Name == "switcher")){
					counter++;
					inCounter = 0;
					outCounter = 0;
					isStart = false;
					isEnd = false;
					// A switcher ignores any single attribute and is always stored as not single.
					bool currentSingle = false;
					currentComponentData[counter] = new ComponentData(currentSingle, false, false, false, true);
				} else if ((reader.NodeType == XmlNodeType.Element)&&(reader.Name == "in")){
					int value;
					// ReadString consumes the element text; text that cannot be parsed leaves
					// value at 0, because TryParse sets it to zero on failure.
					int.TryParse(reader.ReadString(), out value);
					if(isEnd){
						// The end element only has inputs, so its index is just inCounter.
						currentEndComponentData.types[inCounter] = value;
						inCounter++;
						currentEndComponentData.inputCount = inCounter;
					} else {
						currentComponentData[counter].types[inCounter+outCounter] = value;
						inCounter++;
						currentComponentData[counter].inputCount = inCounter;
					}
				} else if ((reader.NodeType == XmlNodeType.Element)&&(reader.Name == "out")){
					int value;
					int.TryParse(reader.ReadString(), out value);
					if(isStart){
						currentStartComponentData.types[outCounter] = value;
						outCounter++;
						currentStartComponentData.outputCount = outCounter;
					} else {
						currentComponentData[counter].types[inCounter+outCounter] = value;
						outCounter++;
						currentComponentData[counter].outputCount = outCounter;
					}
				} 
			}
			reader.Close();
			currentComponentCount = counter+1;
		} else {
			Debug.Log("File not found. Creating random.");
			SetRandomLevel(99);
		}
		return currentComponentCount;
	}

	/// <summary>
	/// Writes the current fields to the project's Resources/Levels folder under the given number,
	/// so a later LoadLevel with that number finds them. The output order is start outs, then each
	/// grid element, then end ins, which is the order the parser expects.
	/// </summary>
	public static void SaveLevel(int level){

		XmlWriterSettings settings = new XmlWriterSettings();
		settings.Indent = true;
		settings.IndentChars = "  ";
		settings.NewLineChars = "\r\n";
		settings.NewLineHandling = NewLineHandling.Replace;
		Debug.Log("Save level at "+ Application.dataPath);
		XmlWriter writer = XmlWriter.Create(Application.dataPath+"/Resources/Levels/level"+level+".xml", settings);
		writer.WriteStartDocument();
		writer.WriteStartElement("level");
		writer.WriteStartElement("start");
		for(int j=0; j<currentStartComponentData.outputCount; j++){
			// Concatenating with string.Empty formats through ToString, so bools come out as True
			// or False, the exact text LoadLevel compares against.
			writer.WriteElementString("out", string.Empty+currentStartComponentData.types[j]);
		}
		writer.WriteEndElement(); //start
		for(int i=0; i<currentComponentCount; i++){
			if(currentComponentData[i].empty){
				writer.WriteStartElement("empty");
				writer.WriteAttributeString("single", string.Empty+currentComponentData[i].single);
				writer.WriteEndElement();
			} else if(currentComponentData[i].blank){
				writer.WriteStartElement("blank");
				writer.WriteAttributeString("single", string.Empty+currentComponentData[i].single);
				writer.WriteEndElement();
			} else if(!currentComponentData[i].empty){
				if(currentComponentData[i].switcher){
					writer.WriteStartElement("switcher");
				} else {
					writer.WriteStartElement("component");
				}
				writer.WriteAttributeString("single", string.Empty+currentComponentData[i].single);
				// Rotation is written only when it is non-zero; a float 90 prints as 90, which
				// matches the loader's string comparison.
				if(currentComponentData[i].zRotation != 0){
					writer.WriteAttributeString("rotation", string.Empty+currentComponentData[i].zRotation);
				}
				if(currentComponentData[i].centered){
					writer.WriteAttributeString("centered", "True");
				}
				// One running index walks types: inputs use the first inputCount slots and outputs
				// follow.
				int counter = 0;
				for(int j=0; j<currentComponentData[i].inputCount; j++){
					writer.WriteElementString("in", string.Empty+currentComponentData[i].types[counter++]);
				}
				for(int j=0; j<currentComponentData[i].outputCount; j++){
					writer.WriteElementString("out", string.Empty+currentComponentData[i].types[counter++]);
				}
				writer.WriteEndElement();
			}
		}
		writer.WriteStartElement("end");
		for(int j=0; j<currentEndComponentData.inputCount; j++){
			writer.WriteElementString("in", string.Empty+currentEndComponentData.types[j]);
		}
		writer.WriteEndElement(); //end
		writer.WriteEndElement();
		writer.Close();
		Debug.Log("Level saved");
	}

	public static int GetComponentNum(){
		return 0;
	}

	public static bool GetCurrentSingleAt(int index){
		return currentComponentData[index].single;
	}

	public static int GetCurrentInputCountAt(int index){
		return currentComponentData[index].inputCount;
	}

	public static int GetCurrentOutputCountAt(int index){
		return currentComponentData[index].outputCount;
	}

	public static bool GetCurrentCenteredAt(int index){
		return currentComponentData[index].centered;
	}

	public static bool GetCurrentComponentIsEmpty(int index){
		return currentComponentData[index].empty;
	}

	public static bool GetCurrentComponentIsBlank(int index){
		return currentComponentData[index].blank;
	}

	public static bool GetCurrentComponentIsSwitcher(int index){
		return currentComponentData[index].switcher;
	}

	public static int[] GetCurrentComponentTypes(int index){
		return currentComponentData[index].types;
	}

	public static float GetCurrentComponentRotation(int index){
		return currentComponentData[index].zRotation;
	}

	public static int[] GetCurrentStartComponentTypes(){
		return currentStartComponentData.types;
	}
	
	public static int GetCurrentStartComponentOutputCount(){
		return currentStartComponentData.outputCount;
	}

	public static int[] GetCurrentEndComponentTypes(){
		return currentEndComponentData.types;
	}
	
	public static int GetCurrentEndComponentInputCount(){
		return currentEndComponentData.inputCount;
	}

	/// <summary>
	/// Builds grid elements row by row until ten rows are full, sets fixed start and end data,
	/// saves the result only in the macOS editor, and returns the element count.
	/// </summary>
	public static int SetRandomLevel(int level){

		Debug.Log("Create random level.");
		// Measures the width used in the current row: single elements take 0.5 and others take 1,
		// and a row closes once the total passes 1.5. Four singles give 0.5, 1, 1.5, 2, so a row
		// holds two to four elements and ten rows hold 20 to 40, under MAX_COMPONENTS.
		float currentRow = 0f;
		int currentRowCounter = 0;
		int maxRowCounter = 10;
		currentComponentCount = 0;
		currentComponentCount = 0; 
		while(currentRowCounter < maxRowCounter){
			currentComponentData[currentComponentCount] = new ComponentData();
			// The fractional part is 0 only at whole offsets. Switchers (a 20% chance) and
			// non-single elements can only start there, and a half offset forces single.
			float positionInRow = currentRow-Mathf.Floor(currentRow);
			currentComponentData[currentComponentCount].switcher = (Random.value < 0.2f)&&(positionInRow == 0) ? true : false;
			currentComponentData[currentComponentCount].single = (currentComponentData[currentComponentCount].switcher == false)&&(Random.value > 0.3f || (positionInRow != 0)) ? true : false;
			int inCount = 1;
			int outCount = 1;
			// Switchers are never empty or blank. Other elements are empty with a 10% chance and
			// blank with a 30% chance, and either case gets no ports.
			currentComponentData[currentComponentCount].empty = (Random.value > 0.1f || currentComponentData[currentComponentCount].switcher) ? false : true;
			currentComponentData[currentComponentCount].blank = (Random.value > 0.3f || currentComponentData[currentComponentCount].switcher) ? false : true;
			if(currentComponentData[currentComponentCount].empty || currentComponentData[currentComponentCount].blank){
				inCount = 0;
				outCount = 0;
			} else {
				if(!currentComponentData[currentComponentCount].single){
					if(currentComponentData[currentComponentCount].switcher){
						inCount = 1;
						outCount = 1;
					} else {
						// Random.Range with ints excludes the upper bound, so each count is 1 or
						// 2.
						inCount = Random.Range(1,3);
						outCount = Random.Range(1,3);
					}
				}
			}
			currentComponentData[currentComponentCount].inputCount = inCount;
			currentComponentData[currentComponentCount].outputCount = outCount;
			if( (Random.value < 0f)&&(!currentComponentData[currentComponentCount].single)){
				currentComponentData[currentComponentCount].zRotation = Random.value > 0.5f ? 270 : 90;
			}
			for(int i=0; i<inCount+outCount; i++){
				// Each port type is 2 or 3 with equal chance.
				currentComponentData[currentComponentCount].types[i] = Random.value > 0.5f ? 2 : 3;
			}
			currentRow = (currentComponentData[currentComponentCount].single) ? currentRow+0.5f : currentRow+1f;
			if(currentRow>1.5f){
				currentRow = 0;
				currentRowCounter ++;
			}
			currentComponentCount++;
		}

		// Start and end are fixed: two outputs and two inputs, with types taken from literal
		// arrays.
		currentStartComponentData = new ComponentData();
		currentStartComponentData.outputCount = 2;
		currentStartComponentData.types = new int[]{0,0,1,2};

		currentEndComponentData = new ComponentData();
		currentEndComponentData.inputCount = 2;
		currentEndComponentData.types = new int[]{1,1};

		if(Application.platform == RuntimePlatform.OSXEditor){
			SaveLevel(level);
		}
		return currentComponentCount;
	}

}
