/*
 * Builds, once, every template object the game's screens copy or refer to, each under a root that
 * is made inactive before anything is added to it. The constructor's order carries the
 * dependencies: the tutorial warning dialog before the warning that shows it, the warning before
 * the square that holds it, the square, stripe, nav buttons and hint dialog before the lattice,
 * the new-set dialog before the set screen, and the square button, lattice and dialogs before the
 * wave screen. Dialogs share one layout (a dark panel, a view-wide blocker, yes on the left and no
 * on the right), and the set and upsell screens share one three-line path to the next set. Screens
 * that move the camera get transition points, each pair at one spot: one fires on enter and moves
 * on, the other fires on exit and moves back.
 */
using UnityEngine;
using static StrataHost.Build;

namespace StrataHost
{
	/// <summary>
	/// The prefabs, kept under one inactive root as Unity keeps assets out of the scene: screens, dialogs, squares,
	/// stripes and buttons, with the children, components and field values that the game's code reads.
	/// Screens are laid out so that the camera (an orthographic view 13.3 by 10 units) sees one at a time:
	/// the title at its position, the first set 16 units to its right, each next set 16 further, a set's waves
	/// 22 units below it, a lattice where its wave was, and the hint screen up and to the right of its lattice.
	/// </summary>
	public class Prefabs
	{
		/// <summary>
		/// Inactive, so nothing under it is active in the hierarchy; the screens' code is left to
		/// copy these templates.
		/// </summary>
		public readonly Transform root;
		public Warning warning;
		public ColorSquare square;
		public LineController stripe;
		public NavButtonController navButtons;
		public SelectColorButton colorPicker;
		public ColorSquareButton squareButton;
		public QuitDialog quitDialog;
		public GameObject hintDialog, sellSetDialog, fullVersionDialog;
		public FullVersionDialog fullVersionDialogHints;
		public NewSetDialog newSetDialog;
		public LatticeInstance lattice;
		public TitleScreen title;
		public SetInstance set;
		public UpsellSetInstance upsellSet;
		public WaveInstance wave;
		public HintsUI hints;

		/// <summary>
		/// SetSpacing is the x step from one set screen to the next, WaveDrop how far below its set
		/// a wave screen lies.
		/// </summary>
		public const float SetSpacing = 16f, WaveDrop = 22f;
		/// <summary>
		/// The x of each of the four wave lines on a set screen, 2 units apart and centred on the
		/// screen.
		/// </summary>
		public static readonly float[] WaveLineX = { -3f, -1f, 1f, 3f };

		public Prefabs(Content content)
		{
			root = Obj("Prefabs", null).transform;
			// Made inactive before any child is added, so the components added below get no Awake
			// or OnEnable while these templates are built.
			root.gameObject.SetActive(false);

			// Built first, as the warning built next stores it, and the square after that stores
			// the warning.
			TutorialWarning tutorialWarning = TutorialWarningDialog();
			warning = Warning(tutorialWarning);
			square = Square("Color Square", root, 0, 0, 0, warning);
			stripe = Stripe();
			navButtons = NavButtons();
			colorPicker = ColorPicker();
			squareButton = SquareButton();
			quitDialog = QuitDialog();
			hintDialog = HintDialog();
			sellSetDialog = SellSetDialog();
			// The two full-version dialogs differ only in name and in the functions their yes and
			// no buttons send.
			fullVersionDialog = FullVersion("Full Version Dialog", "OnPressedYes", "OnPressedNo").gameObject;
			fullVersionDialogHints = FullVersion("Full Version Dialog (Hints)", "OnPressedYesFromHints", "OnPressedNoFromHints");
			newSetDialog = NewSet();
			// The lattice reads square, stripe, navButtons and hintDialog, so it must come after
			// them; moved earlier, it would store nulls without error.
			lattice = Lattice();
			title = Title(content);
			set = Set();
			upsellSet = UpsellSet();
			wave = Wave();
			hints = Hints(content);
		}

		// Dialogs: a blocker behind their buttons keeps touches from the screen beneath.
		static GameObject Dialog(string name, Transform parent)
		{
			GameObject go = Obj(name, parent);
			// The panel is 6 units square, 0.05 behind the dialog's origin and darker than its
			// contents.
			Mesh("Panel", go.transform, 0, 0, 0.05f, 6, new Color(0.1f, 0.1f, 0.1f));
			// At 14 by 10 the blocker is larger than the 13.3 by 10 view and lies behind the
			// panel; it is left off the gamepad's targets so the cursor never picks it.
			Button("Blocker", go.transform, 0, 0, 0.1f, 14, 10, go, "Block", false);
			return go;
		}

		// A dialog's yes (left) or no (right) button, and the label over it.
		static Button Choice(GameObject dialog, bool yes, string function)
		{
			// Both choices sit 1 unit below the centre, 0.1 in front of the dialog; the label from
			// ChoiceLabel goes 0.05 further forward, over its button.
			return Button(yes ? "Yes" : "No", dialog.transform, yes ? -1.2f : 1.2f, -1, -0.1f, 1.6f, 0.8f, dialog, function);
		}

		static EffectsMesh ChoiceLabel(GameObject dialog, bool yes, string text)
		{
			return Text(yes ? "Yes Label" : "No Label", dialog.transform, yes ? -1.2f : 1.2f, -1, -0.15f, text);
		}

		TutorialWarning TutorialWarningDialog()
		{
			GameObject go = Dialog("Tutorial Warning", root);
			TutorialWarning dialog = Add<TutorialWarning>(go);
			dialog.bodyText = Text("Body", go.transform, 0, 1.5f, -0.1f, "Each square has to show its own color on top.");
			dialog.correctText = Text("Correct", go.transform, -1.5f, 0.3f, -0.1f, "Correct");
			dialog.incorrectText = Text("Incorrect", go.transform, 1.5f, 0.3f, -0.1f, "Incorrect");
			// The OK button sends AnimateOut to the dialog's own object.
			dialog.dismissButton = Button("OK", go.transform, 0, -1.5f, -0.1f, 2, 1, go, "AnimateOut");
			return dialog;
		}

		Warning Warning(TutorialWarning dialog)
		{
			GameObject go = Obj("Warning", root);
			Warning w = Add<Warning>(go);
			w.warningDialog = dialog;
			w.bloopSquare = Mesh("Bloop", go.transform, 0, 0, 0, 1, new Color(1, 0.2f, 0.2f));
			// Tapping the warning sends ShowDialog to the warning itself, which holds the tutorial
			// warning dialog.
			w.button = Button("Button", go.transform, 0, 0, -0.1f, 1, 1, go, "ShowDialog");
			return w;
		}

		LineController Stripe()
		{
			// Length 9.4 with both create and undo buttons; the next line reads both buttons, so
			// neither flag may be turned off here.
			LineController lc = Line("Stripe", root, 0, 0, 0, 0, 9.4f, true, true);
			lc.isGameLine = true;
			// The game stripe's Line goes on the lines layer, apart from the controls layer that
			// the buttons use.
			lc.line.gameObject.layer = LinesLayer;
			lc.line.transform.localPosition = new Vector3(0, -1f, 0);
			// Both buttons share one spot, 1.6 below the stripe's origin and 0.6 below the moved
			// line's start.
			lc.createLineButton.transform.localPosition = lc.undoLineButton.transform.localPosition = new Vector3(0, -1.6f, -0.1f);
			// The hint number and colour sit in a container below the buttons, at -2.4.
			lc.hintContainer = Obj("Hint", lc.transform, 0, -2.4f, -0.1f).transform;
			lc.hintText = Text("Hint Number", lc.hintContainer, 0, 0, 0, string.Empty);
			lc.hintColor = Mesh("Hint Color", lc.hintContainer, 0, -0.5f, 0, 0.4f, Color.white);
			return lc;
		}

		NavButtonController NavButtons()
		{
			GameObject go = Obj("Nav Buttons", root, 0, 0, -0.5f);
			NavButtonController nav = Add<NavButtonController>(go);
			string[] functions = { "Exit", "Restart", "Hint", "ReturnArrow" };
			nav.buttons = new Transform[functions.Length];
			for (int i = 0; i < functions.Length; i++)
				nav.buttons[i] = Button(functions[i], go.transform, i * 0.9f, 0, 0, 0.8f, 0.8f, go, functions[i]).transform;
			// 1.35 is the midpoint of the first and last buttons, 0 and 2.7, so the frame's top
			// and bottom bars are centred over the row.
			nav.frame = Obj("Frame", go.transform, 1.35f, 0, 0.05f).transform;
			Mesh("Top", nav.frame, 0, 0.5f, 0, 0.1f, Color.white);
			Mesh("Bottom", nav.frame, 0, -0.5f, 0, 0.1f, Color.white);
			return nav;
		}

		SelectColorButton ColorPicker()
		{
			GameObject go = Obj("Select Color Button", root);
			go.layer = ControlsLayer;
			Add<MeshRenderer>(go);
			SelectColorButton button = Target(Add<SelectColorButton>(go));
			GameObject mesh = Obj("Picker", go.transform);
			Add<MeshFilter>(mesh);
			Add<MeshRenderer>(mesh);
			// The picker's mesh is on a child of its own, apart from the button's renderer.
			button.pickerMesh = Add<ColorPickerLineMesh>(mesh);
			button.pickerMesh.width = 0.8f;
			button.pickerMesh.selectedLength = 1f;
			button.pickerMesh.unselectedLength = 0.5f;
			return button;
		}

		ColorSquareButton SquareButton()
		{
			GameObject go = Obj("Color Square Button", root);
			go.layer = ControlsLayer;
			Add<MeshRenderer>(go);
			ColorSquareButton button = Target(Add<ColorSquareButton>(go));
			Box(go, 1.2f, 1.2f, 0.2f);
			// The square sits 0.1 behind the button, with no warning, and the button's 1.2 box is
			// larger than the square's own 1 by 1 box.
			button.myColorSquare = Square("Color Square", go.transform, 0, 0, 0.1f);
			return button;
		}

		QuitDialog QuitDialog()
		{
			GameObject go = Dialog("Quit Dialog", root);
			QuitDialog dialog = Add<QuitDialog>(go);
			Text("Text", go.transform, 0, 1, -0.1f, "Quit Strata?");
			dialog.yesButton = Choice(go, true, "OnPressedYes");
			dialog.noButton = Choice(go, false, "OnPressedNo");
			return dialog;
		}

		GameObject HintDialog()
		{
			GameObject go = Dialog("Hint Dialog", root);
			HintDialog dialog = Add<HintDialog>(go);
			dialog.bodyText = Text("Body", go.transform, 0, 1, -0.1f, "Stuck? A hint shows the stripes' colors or their order.");
			Button("Show Me", go.transform, 0, -1, -0.1f, 2, 0.8f, go, "ShowMe");
			dialog.buttonText = Text("Show Me Text", go.transform, 0, -1, -0.15f, "Show Me");
			return go;
		}

		GameObject SellSetDialog()
		{
			GameObject go = Dialog("Sell Set Dialog", root);
			SellSetDialog dialog = Add<SellSetDialog>(go);
			// The dialog keeps the TextMesh itself, not the EffectsMesh that Text returns.
			dialog.text = Text("Text", go.transform, 0, 1, -0.1f, string.Empty).GetComponent<TextMesh>();
			dialog.yesButton = Choice(go, true, "OnPressedYes");
			dialog.noButton = Choice(go, false, "OnPressedNo");
			dialog.yesLabel = ChoiceLabel(go, true, "Buy");
			dialog.noLabel = ChoiceLabel(go, false, "Not Now");
			dialog.restoreLabel = Text("Restore Label", go.transform, 0, -2, -0.15f, "Restore Purchases");
			return go;
		}

		FullVersionDialog FullVersion(string name, string yes, string no)
		{
			GameObject go = Dialog(name, root);
			FullVersionDialog dialog = Add<FullVersionDialog>(go);
			dialog.text = Text("Text", go.transform, 0, 1, -0.1f, "Get the full version to play every set.").GetComponent<TextMesh>();
			dialog.yesButton = Choice(go, true, yes);
			dialog.noButton = Choice(go, false, no);
			dialog.yesLabel = ChoiceLabel(go, true, "Get It");
			dialog.noLabel = ChoiceLabel(go, false, "Not Now");
			return dialog;
		}

		NewSetDialog NewSet()
		{
			GameObject go = Dialog("New Set Dialog", root);
			NewSetDialog dialog = Add<NewSetDialog>(go);
			dialog.bodyText = Text("Body", go.transform, 0, 1, -0.1f, "More sets are waiting for you.");
			Button("More", go.transform, 0, -1, -0.1f, 2, 0.8f, go, "More");
			dialog.buttonText = Text("More Text", go.transform, 0, -1, -0.15f, "More");
			return dialog;
		}

		LatticeInstance Lattice()
		{
			GameObject go = Obj("Lattice", root);
			LatticeInstance lattice = Add<LatticeInstance>(go);
			lattice.colorSquarePrefab = square;
			lattice.colorStripePrefab = stripe;
			lattice.navButtonsPrefab = navButtons;
			lattice.hintDialogPrefab = hintDialog;
			lattice.tutorialText = Text("Tutorial Text", go.transform, 0, 3.6f, -0.5f, string.Empty);

			// The "Next" text's collider is the preview's hit box (its centre at the preview, above the text), which
			// RemoveLines switches off; its Button is for the gamepad only (not on the controls layer: a touch is taken
			// by NextLevelUI's own hit test).
			GameObject next = Obj("Next Level UI", go.transform, 0, 0, -1f);
			NextLevelUI ui = Add<NextLevelUI>(next);
			ui.nextText = Text("Next Text", next.transform, 0, -1.2f, -0.1f, "Next");
			// With the text 1.2 below the UI's origin and the centre raised by 1, the 3 by 3 box
			// is centred at -0.2 in the UI's space.
			BoxCollider hitBox = Box(ui.nextText.gameObject, 3, 3, 0.5f);
			hitBox.center = new Vector3(0, 1f, 0);
			ui.hitBox = hitBox;
			Button nextButton = Add<Button>(ui.nextText.gameObject);
			nextButton.controller = next;
			nextButton.function = "TriggerNextLevel";
			Target(nextButton);
			ui.frameBox = Mesh("Frame Box", next.transform, 0, 0, 0.05f, 2.6f, Color.white);
			ui.perfectCrown = Mesh("Perfect Crown", next.transform, 0, 1.4f, -0.1f, 0.6f, new Color(1, 0.85f, 0.2f));
			ui.perfectText = Text("Perfect Text", next.transform, 0, 1.9f, -0.1f, "Perfect!");
			// The preview square is put under the inactive root rather than the UI, so it stays a
			// template at half scale.
			GameObject preview = Obj("Preview Square", root);
			preview.transform.localScale = new Vector3(0.5f, 0.5f, 1);
			Add<MeshRenderer>(preview);
			ui.previewSquarePrefab = preview;
			lattice.nextLevelUI = ui;
			return lattice;
		}

		TitleScreen Title(Content content)
		{
			GameObject go = Obj("Title Screen", root);
			TitleScreen title = Add<TitleScreen>(go);
			title.titleColorScheme = content.titleColors;
			title.titleSound = content.titleSound;
			// The volume falls linearly from 1 to 0 over the clip's length, which is the length
			// the data gives for the title sound.
			title.titleSoundFalloff = AnimationCurve.Linear(0, 1, content.titleSound.clip.length, 0);
			title.title = Text("Title", go.transform, 0, 3.3f, 0, "STRATA");
			title.begin = Text("Begin", go.transform, -4.7f, -1.7f, 0, "Begin");
			title.colorSquares = new ColorSquare[4];
			for (int i = 0; i < 4; i++)
				title.colorSquares[i] = Square("Title Square " + (i + 1), go.transform, -2.1f + 1.4f * i, 1.3f, 0);
			title.frame = new EffectsMesh[4];
			for (int i = 0; i < 4; i++)
				title.frame[i] = Mesh("Frame " + (i + 1), go.transform, i % 2 == 0 ? -6 : 6, i < 2 ? 4.3f : -4.3f, 0, 0.5f, Color.white);
			// The first shows a line drawn upward from the bottom left, the second, turned 180
			// degrees, downward from the top right; the colour indices match them by position.
			title.autoLines = new[] { ShowLine("Auto Line 1", go.transform, -5.5f, -3.5f, 0, 7), ShowLine("Auto Line 2", go.transform, 5.5f, 3.5f, 180, 7) };
			title.autoLinesColorIndex = new[] { 0, 2 };

			// The nav line the player swipes (its create button at -4.7, -2.5) runs right into two transition
			// lines; the second one's start holds the TransitionPoints: on to the first set, 16 units right, as it
			// is drawn, and back once it is wholly undone.
			title.interactiveLine = Line("Interactive Line", go.transform, -4, -2.5f, 0, -90, 4, true, false);
			// Each transition square sits at the start of its transition line, 0.1 behind it.
			title.transitionSquare1 = Square("Transition Square 1", go.transform, 0, -2.5f, 0.1f);
			title.transitionLine1 = Line("Transition Line 1", go.transform, 0, -2.5f, 0, -90, 6, false, false);
			title.transitionSquare2 = Square("Transition Square 2", go.transform, 6, -2.5f, 0.1f);
			title.transitionLine2 = Line("Transition Line 2", go.transform, 6, -2.5f, 0, -90, 6, false, false);
			Chain(title.interactiveLine, title.transitionLine1, title.transitionLine2);
			// The camera's target for the first set, 16 units right of the title in the title's
			// space.
			Transform setPoint = Obj("Set Point", go.transform, SetSpacing, 0).transform;
			// Both points sit 0.6 along the second transition line: the first goes on to the set
			// as it is entered, the second back to the title's own transform as it is left.
			Point("To Set", go.transform, 6.6f, -2.5f, NavigationManager.ScreenType.Set, false, setPoint);
			Point("Back To Title", go.transform, 6.6f, -2.5f, NavigationManager.ScreenType.Title, true, go.transform);

			GameObject options = Obj("Title Options", go.transform, 4.3f, -4.3f, -0.2f);
			TitleOptionsController controller = Add<TitleOptionsController>(options);
			controller.soundButton = Button("Sound Button", options.transform, 0, 0, 0, 0.9f, 0.9f, options, "SoundTogglePressed").GetComponent<EffectsMesh>();
			controller.achievementButton = Button("Achievement Button", options.transform, 1.1f, 0, 0, 0.9f, 0.9f, options, "AchievementButtonPressed").GetComponent<EffectsMesh>();
			// The sound and service materials differ only in colour; sound off is grey.
			controller.soundOn = Material("Sound On", Color.white);
			controller.soundOff = Material("Sound Off", Color.grey);
			controller.gameCenter = Material("Game Center", Color.white);
			controller.googlePlay = Material("Google Play Games", Color.white);
			title.titleOptionsController = controller;
			return title;
		}

		static void Chain(params LineController[] lines)
		{
			// Links neighbours both ways; the first line gets no previous line and the last no
			// next line here, so with three lines the middle one is linked to both others.
			for (int i = 0; i < lines.Length; i++)
			{
				if (i > 0) lines[i].previousLine = lines[i - 1];
				if (i + 1 < lines.Length) lines[i].nextLine = lines[i + 1];
			}
		}

		// The three lines to the next set, at y 4 from x 4.5 to 15 (its create button at 3.8, 4), the third one's
		// start holding the TransitionPoints: on to the next set, 16 units right, and back.
		static LineController[] NextSetLines(Transform screen, out EffectsMesh text, out ColorSquare[] squares)
		{
			// All three run along +x from their starts, 4.5 to 7.5, 7.5 to 12.5 and 12.5 to 15,
			// only the first with a create button.
			LineController[] lines = {
				Line("Next Set Line", screen, 4.5f, 4, 0, -90, 3, true, false),
				Line("Next Set Line 2", screen, 7.5f, 4, 0, -90, 5, false, false),
				Line("Next Set Line 3", screen, 12.5f, 4, 0, -90, 2.5f, false, false) };
			Chain(lines);
			// The first square sits at the first line's create button, the other two at the starts
			// of the second and third lines.
			squares = new[] { Square("Next Set Square", screen, 3.8f, 4, 0.1f), Square("Next Set Square 2", screen, 7.5f, 4, 0.1f), Square("Next Set Square 3", screen, 12.5f, 4, 0.1f) };
			text = Text("Next Set Text", screen, 3.8f, 4.7f, 0, "Next Set");
			Transform nextPoint = Obj("Next Set Point", screen, SetSpacing, 0).transform;
			// 13.1 is 0.6 along the third line; the back point moves the camera to the screen that
			// holds these lines.
			Point("To Next Set", screen, 13.1f, 4, NavigationManager.ScreenType.Set, false, nextPoint);
			Point("Back To Set", screen, 13.1f, 4, NavigationManager.ScreenType.Set, true, screen);
			return lines;
		}

		SetInstance Set()
		{
			GameObject go = Obj("Set Screen", root);
			SetInstance set = Add<SetInstance>(go);
			set.setTitle = Text("Set Title", go.transform, 0, 4.3f, 0, string.Empty);
			set.setNumber = Text("Set Number", go.transform, 0, 3.6f, 0, string.Empty);
			set.perfectCrown = Mesh("Perfect Crown", go.transform, 1.8f, 4.3f, 0, 0.6f, new Color(1, 0.85f, 0.2f));
			set.waveLines = new LineController[4];
			set.waveText = new EffectsMesh[4];
			set.colorSquares = new ColorSquare[4];
			// Each wave line runs down from its square (create button at x, 2.2) to the wave screen 22 units
			// below, its undo button at x, -18.7 where the wave screen shows its title.
			Transform wavePoint = Obj("Wave Point", go.transform, 0, -WaveDrop).transform;
			for (int i = 0; i < 4; i++)
			{
				float x = WaveLineX[i];
				// Turned 180 degrees, each line runs down from y 1.5 to -18; as undo is at its
				// end, its undo button lies 0.7 past that, at 1.5 - (19.5 + 0.7) = -18.7, and its
				// create button 0.7 above the start, at 2.2.
				set.waveLines[i] = Line("Wave Line " + (i + 1), go.transform, x, 1.5f, 0, 180, 19.5f, true, true, true);
				set.colorSquares[i] = Square("Wave Square " + (i + 1), go.transform, x, 2.2f, 0.1f);
				set.waveText[i] = Text("Wave Text " + (i + 1), go.transform, x, 3f, 0, string.Empty);
				// Both points sit at -17.5, 0.5 before the line's end; the forward one passes the
				// line's index as its wave index, and all four share the one wave point.
				Point("To Wave " + (i + 1), go.transform, x, -17.5f, NavigationManager.ScreenType.Wave, false, wavePoint, i);
				Point("Back From Wave " + (i + 1), go.transform, x, -17.5f, NavigationManager.ScreenType.Set, true, go.transform);
			}
			EffectsMesh text;
			ColorSquare[] squares;
			LineController[] lines = NextSetLines(go.transform, out text, out squares);
			set.nextSetLine = lines[0];
			set.nextSetLine2 = lines[1];
			set.nextSetLine3 = lines[2];
			set.nextSetText = text;
			set.nextSetSquare = squares[0];
			set.nextSetSquare2 = squares[1];
			set.nextSetSquare3 = squares[2];
			// Built in the constructor before this screen, so it is already set here.
			set.newSetDialog = newSetDialog;
			return set;
		}

		UpsellSetInstance UpsellSet()
		{
			GameObject go = Obj("Upsell Set Screen", root);
			UpsellSetInstance upsell = Add<UpsellSetInstance>(go);
			upsell.title = Text("Title", go.transform, 0, 3, 0, string.Empty).GetComponent<TextMesh>();
			upsell.body = Text("Body", go.transform, 0, 1, 0, string.Empty).GetComponent<TextMesh>();
			Button("Get It Now", go.transform, 0, -2, -0.1f, 3, 1, go, "OnPressedUpsell");
			upsell.buttonText = Text("Button Text", go.transform, 0, -2, -0.15f, string.Empty).GetComponent<TextMesh>();
			EffectsMesh text;
			ColorSquare[] squares;
			// Reusing NextSetLines gives the upsell screen the same path and transition points to
			// the next set as a set screen.
			LineController[] lines = NextSetLines(go.transform, out text, out squares);
			upsell.nextSetLine = lines[0];
			upsell.nextSetLine2 = lines[1];
			upsell.nextSetLine3 = lines[2];
			upsell.nextSetText = text;
			upsell.nextSetSquare = squares[0];
			upsell.nextSetSquare2 = squares[1];
			upsell.nextSetSquare3 = squares[2];
			return upsell;
		}

		WaveInstance Wave()
		{
			GameObject go = Obj("Wave Screen", root);
			WaveInstance wave = Add<WaveInstance>(go);
			wave.title = Text("Title", go.transform, 0, 4, -0.1f, string.Empty);
			wave.wave = Text("Wave", go.transform, 0, 3.5f, -0.1f, string.Empty);
			wave.colorSquareButtonPrefab = squareButton;
			// Kept under the root, not the wave screen, as a template for the wave to copy.
			GameObject faded = Obj("Faded Line", root);
			Add<MeshRenderer>(faded);
			Add<EffectsMesh>(faded);
			wave.fadedLinePrefab = faded;
			wave.latticeInstancePrefab = lattice;
			GameObject preview = Obj("Wave Color Preview", go.transform);
			wave.waveColorPreviewUI = Add<WaveColorPreview>(preview);
			wave.waveColorPreviewUI.previewSquarePrefab = Mesh("Preview Square", root, 0, 0, 0, 0.5f, Color.white);
			// Covers the whole view 0.3 in front of the wave screen, starts inactive and is left
			// off the gamepad's targets.
			wave.inputBlocker = Button("Input Blocker", go.transform, 0, 0, -0.3f, 14, 10, go, "Block", false);
			wave.inputBlocker.isActive = false;
			wave.sellSetDialog = sellSetDialog;
			wave.fullVersionDialog = fullVersionDialog;
			return wave;
		}

		HintsUI Hints(Content content)
		{
			// Everything 4 units nearer the camera than the lattice beneath, so that its stripes and trigger
			// boxes never touch the lattice's squares and stripes.
			const float z = -4f;
			GameObject go = Obj("Hint Screen", root);
			HintsUI hints = Add<HintsUI>(go);
			hints.colorScheme = content.hintColors;
			hints.frame = Mesh("Frame", go.transform, 0, 0, z + 0.1f, 9, new Color(0.1f, 0.1f, 0.1f));
			hints.title = Text("Title", go.transform, 0, 4.3f, z, "Hints");
			hints.remaining = Text("Remaining", go.transform, 3.5f, 4.3f, z, string.Empty);
			string[] names = { "Color Hint Stripe", "Number Hint Stripe", "Get More Stripe" };
			string[] titles = { "Show Colors", "Show Order", "Get More" };
			hints.stripes = new LineController[3];
			hints.stripeTitles = new EffectsMesh[3];
			hints.colorSquares = new ColorSquare[3];
			TriggerCollider[] ends = new TriggerCollider[3];
			for (int i = 0; i < 3; i++)
			{
				// The three rows sit at y 3, 1.6 and 0.2.
				float y = 3f - 1.4f * i;
				// Each stripe runs right from x -3 to 2, its create button at -3.7 where its
				// square sits.
				hints.stripes[i] = Line(names[i], go.transform, -3, y, z, -90, 5, true, false);
				hints.colorSquares[i] = Square("Hint Square " + (i + 1), go.transform, -3.7f, y, z + 0.1f);
				// A title at -0.5 is centred over its stripe, midway between -3 and 2, and 0.55
				// above it.
				hints.stripeTitles[i] = Text(titles[i] + " Title", go.transform, -0.5f, y + 0.55f, z, titles[i]);
				// Each end box spans x 1.9 to 2.5, taking in its stripe's end at 2, and lies 0.5
				// behind the stripes.
				GameObject end = Obj(names[i] + " End", go.transform, 2.2f, y, z + 0.5f);
				Box(end, 0.6f, 0.6f);
				ends[i] = Add<TriggerCollider>(end);
			}
			// The ends follow the names' order, so the first is the colour hint, the second the
			// order hint and the third the one for more hints.
			hints.colorsCollider = ends[0];
			hints.numbersCollider = ends[1];
			hints.getMoreCollider = ends[2];
			hints.fullVersionDialogHints = fullVersionDialogHints;
			return hints;
		}
	}
}
