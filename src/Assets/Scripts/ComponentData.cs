/*
 * Holds one component's input and output counts, a type array and several flags, and each
 * constructor fills a different set of them.
 */
using UnityEngine;

public class ComponentData {
	
	public int inputCount = 0;
	public int outputCount = 0;
	public int[] types = new int[4];
	public bool single = false;
	public bool empty;
	public float zRotation;
	public bool centered;
	public bool blank;
	public bool switcher;

	public ComponentData() {

	}

	public ComponentData(bool single, bool empty, bool centered, bool blank, bool switcher) {

		this.single = single;
		this.empty = empty;
		this.centered = centered;
		this.blank = blank;
		this.switcher = switcher;

		// An empty component keeps zero inputs and outputs.
		if(empty) {
			inputCount = 0;
			outputCount = 0;
		}

	}
	
	public ComponentData(int inputCount, int outputCount, int[] types, bool single, bool empty, bool switcher) {
		
		this.inputCount = inputCount;
		this.outputCount = outputCount;
		// Stores the caller's array itself in place of the default four-slot array, so both share
		// it.
		this.types = types;
		this.single = single;
		this.empty = empty;
		this.switcher = switcher;
		
	}
	
	
}
