using UnityEngine;
using static StrataHost.Build;

namespace StrataHost
{
	/// <summary>The scenes as Unity would load them: the managers, then their Awake and OnEnable.</summary>
	public static class Scenes
	{
		/// <summary>The settings of the scene's PlatformSettings that a start may choose.</summary>
		public class Settings
		{
			public bool trialVersion;
		}

		/// <summary>
		/// Each static field of the game and of the plug-ins, with the value it held before the
		/// first scene ran.
		/// </summary>
		static System.Collections.Generic.Dictionary<System.Reflection.FieldInfo, object> s_Statics;

		/// <summary>
		/// Clears the objects, time and input of a previous scene, the game's statics and the plug-ins' session
		/// (as a new launch of the game would); PlayerPrefs and what the plug-ins keep on file stay.
		/// </summary>
		public static void Unload()
		{
			// Objects are destroyed before the statics are put back, so whatever their OnDisable
			// and OnDestroy store in statics is undone as well.
			PlayerLoop.Reset();
			// Only Editor turns this back on, after this call.
			Application.isEditor = false;
			if (s_Statics == null)
			{
				// The statics' first values, taken before any scene runs: each unload puts them back.
				s_Statics = new System.Collections.Generic.Dictionary<System.Reflection.FieldInfo, object>();
				// From the plug-ins' assembly only types in no namespace are taken; a namespaced
				// type there keeps its statics from one scene to the next.
				foreach (System.Type type in typeof(NavigationManager).Assembly.GetTypes())
					Remember(type);
				foreach (System.Type type in typeof(PlayGameServices).Assembly.GetTypes())
					if (type.Namespace == null) Remember(type);
				Remember(typeof(View));
			}
			foreach (System.Collections.Generic.KeyValuePair<System.Reflection.FieldInfo, object> first in s_Statics)
			{
				// A collection is emptied in place: a readonly field cannot be pointed elsewhere,
				// and putting back the first reference would still leave the filled object. One
				// that held items at the first look comes back empty. Strings are left alone, and
				// arrays have no public Clear to call.
				if (first.Value is System.Collections.IEnumerable && !(first.Value is string) && !(first.Value is System.Array))
					first.Value.GetType().GetMethod("Clear").Invoke(first.Value, null);
				// Readonly statics cannot be set by reflection, so they keep their object.
				if (!first.Key.IsInitOnly) first.Key.SetValue(null, first.Value);
			}
		}

		static void Remember(System.Type type)
		{
			// The statics of an open generic type cannot be read without type arguments.
			if (type.IsGenericTypeDefinition) return;
			foreach (System.Reflection.FieldInfo f in type.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
				if (!f.IsLiteral) s_Statics[f] = f.GetValue(null);
		}

		/// <summary>The game scene; the title screen comes up on its first frame.</summary>
		public static Prefabs Game(Settings settings = null)
		{
			// No settings gives the full version, with trialVersion false.
			settings = settings ?? new Settings();
			Unload();
			Content content = Content.Load();
			Prefabs prefabs = new Prefabs(content);
			Transform scene = Obj("Scene", null).transform;
			// Inactive while it is built, so no manager is woken as it is added. They all wake in
			// Load, with their fields already set.
			scene.gameObject.SetActive(false);

			PlatformSettings platform = Add<PlatformSettings>(Obj("PlatformSettings", scene));
			platform.trialVersion = settings.trialVersion;
			Camera(scene);
			Add<SetManager>(Obj("SetManager", scene)).sets = content.sets;
			Sound(scene, content);
			Console(scene, prefabs);
			Add<ControlManager>(Obj("ControlManager", scene));
			Add<TouchRecorder>(Obj("TouchRecorder", scene));
			Add<CheatInput>(Obj("CheatInput", scene));
			Add<Analytics>(Obj("Analytics", scene)).APIKey = "STJRYP39EOIYMI44FCP3";
			AdManager ads = Add<AdManager>(Obj("AdManager", scene));
			ads.androidAppID = "strata-android";
			ads.androidAppSignature = "strata-signature";
			Add<CloudManager>(Obj("CloudManager", scene));
			Add<AchievementManager>(Obj("AchievementManager", scene)).gameCenterToGoogleAchievementList = content.achievements;
			Add<AchievementChecker>(Obj("AchievementChecker", scene));

			GameObject quit = Obj("Quit Button", scene);
			Add<Quit>(quit).quitDialog = prefabs.quitDialog;
			// Kept at the camera, where the gamepad's cursor would always find it first: no target.
			Button button = Button("Button", quit.transform, 0, 0, 0, 0.8f, 0.8f, quit, "OpenQuitDialog", false);
			Box(button.gameObject, 0.8f, 0.8f, 0.1f);

			NavigationManager nav = Add<NavigationManager>(Obj("NavigationManager", scene));
			nav.titleScreenPrefab = prefabs.title;
			nav.setScreenPrefab = prefabs.set;
			nav.waveScreenPrefab = prefabs.wave;
			nav.latticeScreenPrefab = prefabs.lattice;
			nav.hintScreenPrefab = prefabs.hints;
			nav.upsellSetScreenPrefab = prefabs.upsellSet;

			Load(scene);
			return prefabs;
		}

		/// <summary>The level-editor scene: its waves of lattices, the console, the arrows; Application.isEditor set.</summary>
		public static Prefabs Editor()
		{
			Unload();
			// Set after Unload, which turns it off.
			Application.isEditor = true;
			Content content = Content.Load();
			Prefabs prefabs = new Prefabs(content);
			Transform scene = Obj("Scene", null).transform;
			scene.gameObject.SetActive(false);

			Add<PlatformSettings>(Obj("PlatformSettings", scene));
			Camera(scene);
			Sound(scene, content);
			Console(scene, prefabs);
			Add<ControlManager>(Obj("ControlManager", scene));
			Add<TouchRecorder>(Obj("TouchRecorder", scene));

			LevelEditorManager editor = Add<LevelEditorManager>(Obj("LevelEditorManager", scene));
			editor.latticeInstancePrefab = prefabs.lattice;
			System.Collections.Generic.List<LevelEditorManager.Wave> waves = new System.Collections.Generic.List<LevelEditorManager.Wave>();
			foreach (Set set in content.sets)
				for (int i = 0; i < set.waves.Length; i++)
					waves.Add(new LevelEditorManager.Wave { name = set.setName + " " + (i + 1), lattices = set.waves[i].lattices });
			editor.waves = waves.ToArray();

			GameObject arrows = Obj("Arrows", scene);
			Add<LevelEditorArrowsPublisher>(arrows);
			Button("Previous Arrow", arrows.transform, -5.8f, 0, -0.5f, 0.8f, 0.8f, arrows, "PreviousArrowPressed");
			Button("Next Arrow", arrows.transform, 5.8f, 0, -0.5f, 0.8f, 0.8f, arrows, "NextArrowPressed");

			Load(scene);
			return prefabs;
		}

		static void Camera(Transform scene)
		{
			GameObject go = Obj("Main Camera", scene, 0, 0, -10);
			go.tag = "MainCamera";
			Add<CameraMover>(go);
		}

		static void Sound(Transform scene, Content content)
		{
			StrataSoundManager sound = Add<StrataSoundManager>(Obj("StrataSoundManager", scene));
			sound.titleSoundScheme = content.titleSounds;
			// 1 at 0, falling evenly to 0 at 1.5, so 0.75 gives 0.5.
			sound.lineFalloffCurve = AnimationCurve.Linear(0, 1, 1.5f, 0);
		}

		// The colour pickers sit below and to the right of the lattice, clear of its stripes' buttons.
		static void Console(Transform scene, Prefabs prefabs)
		{
			Add<ConsoleController>(Obj("ConsoleController", scene, 3.6f, -3.6f, -0.5f)).colorPickerButtonPrefab = prefabs.colorPicker;
		}

		// The scene's objects are loaded at its root, each woken in turn.
		static void Load(Transform scene)
		{
			foreach (Transform t in scene)
				t.parent = null;
			// Only the empty holder is destroyed. Its children were moved to the root just above,
			// so they stay.
			Object.Destroy(scene.gameObject);
		}
	}
}
