// Stand-in for the Unity engine: the UI parts that the scripts and scenes use. A text prints what it is set to.
using System;

namespace UnityEngine.UI {

	public class Text : Behaviour {
		string value;

		public string text {
			get { return value; }
			set {
				this.value = value;
				Debug.Log(name + ": " + value);
			}
		}
	}

	public class InputField : Behaviour {
		public string text = "";
	}

	public class Image : Behaviour {
	}

	// Clicked by the input script's click command (Host.Click).
	public class Button : Behaviour {
		public Action onClick;
	}
}
