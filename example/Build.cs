using UnityEngine;

namespace StrataHost
{
	/// <summary>Makes the GameObjects that Unity's scene and prefab files would hold.</summary>
	public static class Build
	{
		public const int LinesLayer = 8, ControlsLayer = 9;

		public static GameObject Obj(string name, Transform parent, float x = 0, float y = 0, float z = 0)
		{
			GameObject go = new GameObject(name);
			if (parent != null) go.transform.parent = parent;
			go.transform.localPosition = new Vector3(x, y, z);
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;
			return go;
		}

		public static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

		public static Material Material(string name, Color color)
		{
			Material m = new Material(Shader.Find("Unlit/Transparent Colored")) { name = name };
			m.color = color;
			return m;
		}

		/// <summary>A visible piece: a mesh whose colour and alpha an EffectsMesh drives.</summary>
		public static EffectsMesh Mesh(string name, Transform parent, float x, float y, float z, float size, Color color)
		{
			GameObject go = Obj(name, parent, x, y, z);
			go.transform.localScale = new Vector3(size, size, 1);
			Add<MeshFilter>(go);
			Add<MeshRenderer>(go).material.color = color;
			return Add<EffectsMesh>(go);
		}

		public static EffectsMesh Text(string name, Transform parent, float x, float y, float z, string text)
		{
			EffectsMesh mesh = Mesh(name, parent, x, y, z, 1, Color.white);
			Add<TextMesh>(mesh.gameObject).text = text;
			return mesh;
		}

		public static BoxCollider Box(GameObject go, float w, float h, float d = 2f)
		{
			BoxCollider box = go.GetComponent<BoxCollider>() ?? Add<BoxCollider>(go);
			box.size = new Vector3(w, h, d);
			return box;
		}

		/// <summary>A Button that sends function to controller when tapped (or clicked on with the gamepad, if targeted).</summary>
		public static Button Button(string name, Transform parent, float x, float y, float z, float w, float h, GameObject controller, string function, bool targeted = true)
		{
			GameObject go = Obj(name, parent, x, y, z);
			go.layer = ControlsLayer;
			Add<MeshFilter>(go);
			Add<MeshRenderer>(go);
			Add<EffectsMesh>(go);
			Button button = Add<Button>(go);
			Box(go, w, h, 0.2f);
			button.controller = controller;
			button.function = function;
			if (targeted) Target(button);
			return button;
		}

		/// <summary>A colour square: solid, outline, effect, number and perfect tag, and a ray caster in front.</summary>
		public static ColorSquare Square(string name, Transform parent, float x, float y, float z, Warning warningPrefab = null)
		{
			GameObject go = Obj(name, parent, x, y, z);
			Add<MeshFilter>(go);
			Add<MeshRenderer>(go);
			ColorSquare square = Add<ColorSquare>(go);
			Box(go, 1, 1);
			square.effectSquare = Mesh("Effect", go.transform, 0, 0, -0.02f, 1, Color.white);
			square.solid = Mesh("Solid", go.transform, 0, 0, 0, 1, Color.white);
			square.outline = Mesh("Outline", go.transform, 0, 0, -0.01f, 1, Color.white);
			square.number = Text("Number", go.transform, 0, 0, -0.03f, string.Empty);
			square.perfect = Mesh("Perfect", go.transform, 0.35f, 0.35f, -0.04f, 0.3f, Color.white);
			square.rayCaster = Obj("Ray Caster", go.transform, 0, 0, -5).transform;
			square.warningPrefab = warningPrefab;
			return square;
		}

		/// <summary>
		/// A stripe that is drawn along its local up: a LineController with its Line (a box collider and a rigidbody
		/// for the triggers) and the buttons that swipe it: create at its start, undo at its start or its end.
		/// </summary>
		public static LineController Line(string name, Transform parent, float x, float y, float z, float angle, float length, bool swipeToCreate, bool swipeToUndo, bool undoAtEnd = false)
		{
			GameObject go = Obj(name, parent, x, y, z);
			go.transform.localRotation = Quaternion.Euler(0, 0, angle);
			LineController lc = Add<LineController>(go);
			GameObject lineObject = Obj("Line", go.transform);
			Box(lineObject, 0.8f, 0);
			Add<Rigidbody>(lineObject);
			lc.line = Add<Line>(lineObject);
			lc.line.length = length;
			lc.line.width = 0.8f;
			lc.swipeToCreate = swipeToCreate;
			lc.swipeToUndo = swipeToUndo;
			if (swipeToCreate)
			{
				lc.createLineButton = SwipeButton<LineSwipeButton>("Create", go.transform, -0.7f, lc);
				lc.createArrow = Mesh("Arrow", lc.createLineButton.transform, 0, 0.3f, -0.01f, 0.4f, Color.white);
			}
			if (swipeToUndo)
			{
				lc.undoLineButton = SwipeButton<UndoSwipeButton>("Undo", go.transform, undoAtEnd ? length + 0.7f : -0.7f, lc);
				lc.undoArrow = Mesh("Arrow", lc.undoLineButton.transform, 0, -0.3f, -0.01f, 0.4f, Color.white);
			}
			return lc;
		}

		/// <summary>A line drawn for show only: no buttons, no collider.</summary>
		public static LineController ShowLine(string name, Transform parent, float x, float y, float angle, float length)
		{
			GameObject go = Obj(name, parent, x, y);
			go.transform.localRotation = Quaternion.Euler(0, 0, angle);
			LineController lc = Add<LineController>(go);
			GameObject lineObject = Obj("Line", go.transform);
			lc.line = Add<Line>(lineObject);
			lc.line.length = length;
			return lc;
		}

		static T SwipeButton<T>(string name, Transform parent, float y, LineController lc) where T : Control
		{
			GameObject go = Obj(name, parent, 0, y, -0.1f);
			go.layer = ControlsLayer;
			Add<MeshFilter>(go);
			Add<MeshRenderer>(go);
			T control = Add<T>(go);
			Box(go, 1f, 1f, 0.2f);
			if (control is LineSwipeButton) ((LineSwipeButton)(object)control).lineController = lc;
			else ((UndoSwipeButton)(object)control).lineController = lc;
			return Target(control);
		}

		/// <summary>What the gamepad's cursor can pick: the control it triggers.</summary>
		public static T Target<T>(T control) where T : Control
		{
			Add<ControllerTarget>(control.gameObject).linkedControl = control;
			return control;
		}

		/// <summary>A TransitionPoint: forward to a screen on enter, or back on exit.</summary>
		public static TransitionPoint Point(string name, Transform parent, float x, float y, NavigationManager.ScreenType next, bool onExit, Transform to, int waveIndex = 0)
		{
			GameObject go = Obj(name, parent, x, y);
			Box(go, 0.6f, 0.6f);
			TransitionPoint point = Add<TransitionPoint>(go);
			point.nextScreenType = next;
			point.fireOnTriggerExit = onExit;
			point.waveIndex = waveIndex;
			point.transitionMovement = new Transition { transformTo = to, velocity = 30f, animateInDelay = 0.4f };
			return point;
		}
	}
}
