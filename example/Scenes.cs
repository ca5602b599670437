// The game's four scenes, built in code with only the objects, components and field values that the scripts
// look up, are handed or use. Art is left blank: plain materials, meshes, textures and clips.
// The menu lies around y = 100, far from the level, so that no ray of the one meets a collider of the other.
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builders for the scenes, one static method each, which Host calls by name from Host.scenes when
/// a run starts and when a scene load is pending at the end of a frame. Each object they create
/// joins Host.objects in its constructor and so takes part in frames, Find and Raycast, unless
/// Host.Prefab takes it out.
/// </summary>
public static class Scenes {

	/// <summary>
	/// Must run before Host.Run, because Host.Start and a pending scene load index Host.scenes
	/// directly. An unregistered or differently cased name throws KeyNotFoundException, and the
	/// contest key is "Contest".
	/// </summary>
	public static void Register() {
		Host.scenes["loader"] = Loader;
		Host.scenes["mainmenu"] = MainMenuScene;
		Host.scenes["main"] = MainScene;
		Host.scenes["Contest"] = ContestScene;
	}

	/// <summary>
	/// The parent is set while the new object still sits at the origin, and only then the local
	/// position, so x, y and z are relative to the parent. For example, TextPlay at (0, 1, 0) under
	/// Background at (0, 100, 0) ends at world y 101; with a null parent they are world
	/// coordinates.
	/// </summary>
	static GameObject Obj(string name, Transform parent, float x, float y, float z, params Type[] components) {
		GameObject go = new GameObject(name, components);
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	// An object that shows blank art.
	static Renderer Art(string name, Transform parent, float x = 0, float y = 0, float z = 0) {
		// Each call creates its own Material, so a change to one object's material reaches others
		// only where the same instance is handed on, as DragHelp's is to dragArrowMaterial.
		Renderer r = Obj(name, parent, x, y, z, typeof(MeshFilter), typeof(Renderer)).renderer;
		r.material = new Material();
		return r;
	}

	static Text NewText(string name, Transform parent) {
		return Obj(name, parent, 0, 0, 0, typeof(Text)).GetComponent<Text>();
	}

	static Canvas NewCanvas(string name, Transform parent, float x, float y, RenderMode mode) {
		Canvas canvas = Obj(name, parent, x, y, 0, typeof(Canvas)).GetComponent<Canvas>();
		canvas.renderMode = mode;
		return canvas;
	}

	/// <summary>
	/// Returns the button's transform rather than the Button, so that a label Text can be made its
	/// child in one expression; Host.Click later calls the stored onClick.
	/// </summary>
	static Transform NewButton(string name, Transform parent, Action onClick) {
		GameObject go = Obj(name, parent, 0, 0, 0, typeof(Button));
		go.GetComponent<Button>().onClick = onClick;
		return go.transform;
	}

	/// <summary>
	/// Only the name is set; AudioSource logs that name when it plays the clip, so distinct names
	/// tell the sounds apart in the output.
	/// </summary>
	static AudioClip Clip(string name) {
		return new AudioClip { name = name };
	}

	static void Loader() {
		// The camera sits at y 200, and the logo at local z 10 lands at world (0, 200, 0), apart
		// from the menu around y 100 and the level around y 0.
		GameObject loader = Obj("Loader", null, 0, 200, -10, typeof(Camera), typeof(Aux));
		loader.GetComponent<Aux>().selvelinLogo = Art("Logo", loader.transform, 0, 0, 10).gameObject;
	}

	// Screens 6 apart on x: 0 the title, 1 to 4 the level sets, -1 and -2 the info screens, -3 the contest screen.
	static void MainMenuScene() {
		// The camera, the audio and MainMenu share one object. orthographicSize 4 is the half
		// height of the view that Host.Click tests world-space buttons against.
		GameObject camera = Obj("MainMenu", null, 0, 100, -10, typeof(Camera), typeof(AudioSource), typeof(AudioListener), typeof(MainMenu));
		camera.GetComponent<Camera>().orthographicSize = 4;
		MainMenu menu = camera.GetComponent<MainMenu>();
		Transform back = Obj("Background", null, 0, 100, 0).transform;
		menu.textPlay = Obj("TextPlay", back, 0, 1, 0, typeof(TextMesh)).GetComponent<TextMesh>();
		menu.textInfo = Obj("TextInfo", back, 0, -1, 0, typeof(TextMesh)).GetComponent<TextMesh>();
		menu.backgroundSetTransform = new Transform[4];
		for(int i = 0; i < 4; i++) {
			// Set1 to Set4 land at x 6, 12, 18 and 24, each turned 180 degrees about y.
			menu.backgroundSetTransform[i] = Obj("Set" + (i + 1), back, 6 * (i + 1), 0, 0).transform;
			menu.backgroundSetTransform[i].localEulerAngles = new Vector3(0, 180, 0);
		}
		menu.backgroundShadowTransform = new[] { Art("Shadow", back, 0, 0, 1).transform };
		GameObject play = Obj("Play", null, 0, 0, 0, typeof(TextMesh), typeof(BoxCollider));
		play.layer = 12;
		Art("PlayBackground", play.transform);
		// Play and its child PlayBackground leave Host.objects here, so only copies made with
		// Instantiate are found, hit by Raycast or run; the copies keep layer 12 and the
		// BoxCollider.
		menu.playPrefab = Host.Prefab(play);
		menu.playInactivePrefab = Host.Prefab(Art("PlayInactive", null).gameObject);
		menu.sfxSelect = Clip("select");
		menu.sfxSwipe = Clip("swipe");
		menu.standardLevelButtonMaterial = new Material();
		menu.loudspeakerTextures = new[] { new Texture2D(), new Texture2D() };
		// As a child of the camera at local (0, 3.4, 10), it sits at world (0, 103.4, 0). The
		// added BoxCollider is what lets Physics.Raycast hit it, on layer 0.
		menu.loudspeakerButtonRenderer = Art("Loudspeaker", camera.transform, 0, 3.4f, 10);
		menu.loudspeakerButtonRenderer.gameObject.AddComponent<BoxCollider>();
		menu.uiText = new Text[6];
		// For i = 1 to 3 this makes Screen-1, Screen-2 and Screen-3 at x -6, -12 and -18. Each
		// gets labels uiText[2i-2] and uiText[2i-1] and one button at the canvas's own position.
		// These canvases are world-space, so Host.Click refuses their buttons unless an enabled
		// camera's view covers them.
		for(int i = 1; i <= 3; i++) {
			Transform screen = NewCanvas("Screen" + -i, back, -6 * i, 0, RenderMode.WorldSpace).transform;
			menu.uiText[2 * i - 2] = NewText("Label" + (2 * i - 2), screen);
			menu.uiText[2 * i - 1] = NewText("Label" + (2 * i - 1), screen);
			NewButton(new[] { "WebpageButton", "DesignerButton", "ContestButton" }[i - 1], screen,
				new Action[] { menu.OpenWebpage, menu.OpenWebpageTalnotia, menu.OpenContest }[i - 1]);
		}
		menu.lastArrowRenderer = Art("ContestArrow", back, -14, 0, 0);
		menu.messageCanvas = NewCanvas("MessageCanvas", null, 0, 0, RenderMode.ScreenSpaceOverlay);
		// Only the Canvas component is disabled, not its object, so MessageText stays active and
		// findable, while Host.Click would refuse any button placed under this canvas.
		menu.messageCanvas.enabled = false;
		menu.messageText = NewText("MessageText", menu.messageCanvas.transform);
		// No field keeps this canvas or its text, so a script can reach the text only through
		// GameObject.Find on this exact name.
		NewText("loadingCanvasText", NewCanvas("LoadingCanvas", null, 0, 0, RenderMode.ScreenSpaceOverlay).transform);
	}

	static void MainScene() {
		GameObject camera = Obj("Main Camera", null, 0, 0, -10, typeof(Camera), typeof(AudioListener), typeof(Game), typeof(Controller));
		Game game = camera.GetComponent<Game>();
		Controller controller = camera.GetComponent<Controller>();
		foreach(string name in new[] { "StopButton", "RevertButton" }) {
			// StopButton goes to local x -1.9 and RevertButton to 1.9, both at local y -3.7 and z
			// 9 under the camera, so at world z -1. Layer 9 with a BoxCollider makes them raycast
			// targets only for masks that include bit 9.
			GameObject button = Art(name, camera.transform, name == "StopButton" ? -1.9f : 1.9f, -3.7f, 9).gameObject;
			button.AddComponent<BoxCollider>();
			button.layer = 9;
		}

		Sound sound = Obj("Sound", null, 0, 0, 0, typeof(AudioSource), typeof(AudioSource), typeof(Sound)).GetComponent<Sound>();
		sound.sfxPlugIn = Clip("plugIn");
		sound.sfxPlugin2 = Clip("plugIn2");
		sound.sfxStartAmp = Clip("startAmp");
		sound.sfxSnap = Clip("snap");
		sound.sfxSelect = Clip("select");
		sound.sfxSwitch = Clip("switch");
		sound.sfxAmpExplosion = Clip("ampExplosion");
		sound.sfxLevelStart = Clip("levelStart");

		LineManager lineManager = Obj("LineManager", null, 0, 0, 0, typeof(LineManager)).GetComponent<LineManager>();
		Line line = Obj("Line", null, 0, 0, 0, typeof(MeshFilter), typeof(Renderer), typeof(Line)).GetComponent<Line>();
		line.capStart = Art("CapStart", line.transform).transform;
		line.capEnd = Art("CapEnd", line.transform).transform;
		line.activeMaterial = new Material();
		line.inactiveMaterial = new Material();
		// The prefab is taken after the caps are attached, so CapStart and CapEnd leave
		// Host.objects along with Line. Instantiate then points each copy's capStart and capEnd at
		// that copy's own caps, while the materials lie outside the tree and stay shared.
		lineManager.linePrefab = Host.Prefab(line.gameObject);

		HelpOverlay help = Obj("HelpOverlay", null, 0, 0, 0, typeof(ParticleSystem), typeof(HelpOverlay)).GetComponent<HelpOverlay>();
		help.helpArrowPrefab = Host.Prefab(Art("HelpArrow", null).gameObject);
		help.level1DragHelp = Art("DragHelp", null, 0, -2, -1);
		help.dragArrowMaterial = help.level1DragHelp.material;
		GameObject number = Obj("LevelNumber", null, -6, -2.15f, -1, typeof(TextMesh));
		help.levelNumberTransform = number.transform;
		help.levelNumberText = number.GetComponent<TextMesh>();
		help.switchArrowTransform = Art("SwitchArrows", null, 10, 10, 10).transform;
		help.touchArrow1Transform = Art("TouchArrow1", null, -10, -10, -10).transform;
		help.touchArrow2Transform = Art("TouchArrow2", null, -10, -10, -10).transform;

		GUI gui = Obj("GUI", null, 0, 0, 0, typeof(GUI)).GetComponent<GUI>();
		gui.controller = controller;
		gui.sound = sound;
		gui.dialogCanvas = NewCanvas("DialogCanvas", null, 0, 0, RenderMode.ScreenSpaceOverlay);
		// SetActive(false) deactivates the whole dialog subtree: GameObject.Find skips it, and
		// Host.Click reports no active button for its buttons until the canvas object is
		// activated.
		gui.dialogCanvas.gameObject.SetActive(false);
		gui.dialogText = NewText("DialogText", gui.dialogCanvas.transform);
		gui.buttonLeftText = NewText("LeftButtonText", NewButton("LeftButton", gui.dialogCanvas.transform, gui.LeftButtonHandler));
		gui.buttonRightText = NewText("RightButtonText", NewButton("RightButton", gui.dialogCanvas.transform, gui.RightButtonHandler));

		Material free = new Material(), plugged = new Material(), endActive = new Material(), endInactive = new Material();
		GameObject plugBackground = Host.Prefab(Art("PlugBackground", null).gameObject);
		GameObject[] plugs = new GameObject[4];
		// Each plug is handed to Host.Prefab first and fitted afterwards. This works because
		// Prefab only removes the object from Host.objects, and Instantiate still copies the
		// components added later. Each plug gets layer 8, its own Mesh in place of the
		// MeshFilter's null one, and a SphereCollider of radius 0.35.
		for(int i = 0; i < 4; i++) {
			plugs[i] = Host.Prefab(Art("Plug" + i, null).gameObject);
			plugs[i].layer = 8;
			plugs[i].GetComponent<MeshFilter>().mesh = new Mesh();
			plugs[i].AddComponent<SphereCollider>().radius = 0.35f;
			Connector connector = plugs[i].AddComponent<Connector>();
			connector.freeMaterial = free;
			connector.pluggedMaterial = plugged;
			connector.plugBackgroundPrefab = plugBackground;
			connector.plugEndActiveMaterial = endActive;
			connector.plugEndInactiveMaterial = endInactive;
		}
		GameObject switcher = Host.Prefab(Art("Switcher", null).gameObject);
		switcher.layer = 11;
		switcher.AddComponent<SphereCollider>().radius = 0.35f;

		game.componentMaterial = new Material();
		game.componentMaterialActive = new Material();
		game.componentMaterialBlank = new Material();
		game.componentMaterialBlankActive = new Material();
		game.startUVMeterMaterial = new Material();
		game.endComponentMaterial = new Material();
		Material plugMaterial = new Material();
		Mesh mesh = new Mesh();
		// Fits a Comp onto an existing object with the shared prefabs, materials and mesh. It is
		// used for the component prefab and for Start and End, which, unlike the prefab, stay in
		// the scene and run.
		Func<GameObject, Comp> newComp = go => {
			Comp c = go.AddComponent<Comp>();
			c.plugPrefabs = plugs;
			c.switcherPrefab = switcher;
			c.componentMaterial = game.componentMaterial;
			c.componentMaterialActive = game.componentMaterialActive;
			c.componentMaterialBlank = game.componentMaterialBlank;
			c.componentMaterialBlankActive = game.componentMaterialBlankActive;
			c.plugMaterial = c.plugConnectedMaterial = plugMaterial;
			// All eight mesh fields point at one Mesh, so a change made through any of them shows
			// through all.
			c.mesh1x1 = c.mesh1x2 = c.mesh2x1 = c.mesh2x2 = c.meshSingle = c.mesh1x1Blank = c.mesh2x2Blank = c.meshSwitcher = mesh;
			c.startUVMeterMaterial = game.startUVMeterMaterial;
			return c;
		};
		game.componentPrefab = Host.Prefab(newComp(Art("Component", null).gameObject).gameObject);
		game.startInput = newComp(Art("Start", null, 0, 0.4f).gameObject);
		game.endInput = newComp(Art("End", null).gameObject);
		game.endInput.renderer.material = game.endComponentMaterial;

		game.controller = controller;
		game.lineManager = lineManager;
		game.helpOverlay = help;
		game.sound = sound;
		game.gui = gui;
		game.borderLeft = Art("BorderLeft", null).transform;
		game.borderRight = Art("BorderRight", null).transform;
		game.waveTransform = Art("Wave", null).transform;
		game.waveTransform.renderer.enabled = false;
		game.winExplositionParticleSystem = Obj("Explosion", null, 0, 0, 0, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		game.styleBackgroundMaterial = new[] { new Material(), new Material(), new Material(), new Material() };
		game.styleBorderMaterial = new[] { new Material(), new Material(), new Material(), new Material() };
		// In this chained assignment all five fields hold the same four-entry array, the same
		// count as the two style material arrays, so writing an element through one changes it for
		// all.
		game.styleBlankColor = game.styleInputColor = game.styleOutputColor = game.styleBorderHorizontalColors = game.styleEndComponentColors
			= new[] { Color.white, Color.cyan, new Color(1, 0.5f, 0), new Color(1, 0, 0.5f) };
		game.waveColors = new[] { Color.white, Color.cyan };
		game.backgroundRenderer = controller.backgroundRenderer = Art("Background", null, 0, 0, 5);
		game.borderHorizontalMaterial = new Material();
		game.winBsidesRenderer = Art("WinBsides", null);
		game.winExitCanvas = NewCanvas("WinExitCanvas", null, 0, 0, RenderMode.ScreenSpaceOverlay);
		// The canvas starts disabled, so Host.Click refuses ExitButton because its canvas is
		// disabled, until something enables the canvas.
		game.winExitCanvas.enabled = false;
		NewButton("ExitButton", game.winExitCanvas.transform, game.ExitWinLevel);

		controller.lineManager = lineManager;
		controller.game = game;
		controller.sound = sound;
		controller.helpOverlay = help;
		controller.gui = gui;
	}

	static void ContestScene() {
		SubmitContest form = Obj("Contest", null, 0, 0, 0, typeof(SubmitContest)).GetComponent<SubmitContest>();
		Transform canvas = NewCanvas("ContestCanvas", null, 0, 0, RenderMode.ScreenSpaceOverlay).transform;
		InputField[] fields = new InputField[4];
		Text[] placeholders = new Text[4];
		string[] names = { "Firstname", "Lastname", "Email", "Email2" };
		for(int i = 0; i < 4; i++) {
			// The object names are what the input script's type command looks up with
			// GameObject.Find. Each field gets a Text child named after it plus Placeholder, for
			// example EmailPlaceholder.
			fields[i] = Obj(names[i], canvas, 0, 0, 0, typeof(InputField)).GetComponent<InputField>();
			placeholders[i] = NewText(names[i] + "Placeholder", fields[i].transform);
		}
		form.firstnameText = fields[0];
		form.lastnameText = fields[1];
		form.emailText = fields[2];
		form.email2Text = fields[3];
		form.firstnamePlaceholder = placeholders[0];
		form.lastnamePlaceholder = placeholders[1];
		form.emailPlaceholder = placeholders[2];
		form.email2Placeholder = placeholders[3];
		form.messagePanel = Obj("MessagePanel", canvas, 0, 0, 0, typeof(Image)).GetComponent<Image>();
		// The panel's Image and the message Text start disabled as components, while their objects
		// stay active and findable.
		form.messagePanel.enabled = false;
		form.messageText = NewText("MessageText", form.messagePanel.transform);
		form.messageText.enabled = false;
		form.leadText = NewText("LeadText", canvas);
		form.endText = NewText("EndText", canvas);
		form.buttonLeftText = NewText("SubmitButtonText", NewButton("SubmitButton", canvas, form.Submit));
		form.buttonRightText = NewText("AbortButtonText", NewButton("AbortButton", canvas, form.Abort));
		form.bsides3DTransform = Art("Bsides3D", null).transform;
	}
}
