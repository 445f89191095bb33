using System.Collections.Generic;
using UnityEngine;

namespace StrataHost
{
	/// <summary>
	/// What the player would see, in words, since nothing is drawn: the screen that comes up, where on the
	/// screen (in pixels, origin bottom-left) its active controls are, the texts shown, and the squares: a
	/// lattice's wanted and top colours, or the set and wave squares' states.
	/// </summary>
	public static class View
	{
		static ScreenInstance s_Shown;
		static string s_Controls, s_Texts, s_Squares;

		public static void Report()
		{
			NavigationManager nav = Object.FindObjectOfType(typeof(NavigationManager)) as NavigationManager;
			ScreenInstance screen = nav != null ? nav.CurrentScreen() : null;
			Camera camera = Camera.main;
			if (camera == null || camera.GetComponent<CameraMover>().isMoving) return;
			if (screen != s_Shown && screen != null)
			{
				s_Shown = screen;
				string where = NavigationManager.CurrentSet == null ? string.Empty : " " + NavigationManager.CurrentSet.setName + " (set " + (NavigationManager.currentSetIndex + 1) + ")";
				if (screen.screenType == NavigationManager.ScreenType.Wave || screen.screenType == NavigationManager.ScreenType.Lattice || screen.screenType == NavigationManager.ScreenType.Tutorial)
					where += ", wave " + (NavigationManager.currentWaveIndex + 1);
				if (screen.screenType == NavigationManager.ScreenType.Lattice || screen.screenType == NavigationManager.ScreenType.Tutorial)
					where += ", lattice " + (NavigationManager.currentLatticeIndex + 1) + " (" + NavigationManager.CurrentLattice.status + ")";
				Debug.Log("[screen] " + screen.screenType + where);
			}
			List<string> controls = new List<string>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Control)))
			{
				Control c = (Control)o;
				Collider box = c.collider;
				if (!c.isActive || box == null || !box.enabled) continue;
				Vector3 p = camera.WorldToScreenPoint(box.bounds.center);
				if (p.x < 0 || p.y < 0 || p.x > Screen.width || p.y > Screen.height || box.bounds.size.x > 8) continue;
				controls.Add(string.Format("{0} {1:0} {2:0}", Name(c), p.x, p.y));
			}
			string shown = string.Join(" | ", controls);
			if (shown != s_Controls) Debug.Log("[controls] " + shown);
			s_Controls = shown;

			List<string> texts = new List<string>();
			foreach (Object o in Object.FindObjectsOfType(typeof(TextMesh)))
			{
				TextMesh t = (TextMesh)o;
				Vector3 p = camera.WorldToScreenPoint(t.transform.position);
				if (t.text != string.Empty && t.renderer.enabled && t.renderer.material.color.a > 0 && p.x >= 0 && p.y >= 0 && p.x <= Screen.width && p.y <= Screen.height)
					texts.Add(t.text);
			}
			shown = string.Join(" | ", texts);
			if (shown != s_Texts) Debug.Log("[text] " + shown);
			s_Texts = shown;

			// A lattice's squares row by row from the top, each as its wanted colour / the colour on top (the
			// picker's number, or -); the set's wave squares and the wave's lattice squares as they show.
			List<string> squares = new List<string>();
			LatticeInstance lattice = screen as LatticeInstance ?? (LevelEditorManager.Instance != null ? LevelEditorManager.Instance.currentLatticeInstance : null);
			if (lattice != null)
			{
				List<ColorSquare> all = new List<ColorSquare>(lattice.instantiatedColorSquares);
				all.Sort((a, b) => a.transform.localPosition.y != b.transform.localPosition.y ? b.transform.localPosition.y.CompareTo(a.transform.localPosition.y) : a.transform.localPosition.x.CompareTo(b.transform.localPosition.x));
				for (int i = 0; i < all.Count; i++)
				{
					string pair = Number(lattice.colorScheme, all[i].colorToMatch) + "/" + Number(lattice.colorScheme, all[i].Color);
					if (i > 0 && all[i].transform.localPosition.y == all[i - 1].transform.localPosition.y) squares[squares.Count - 1] += " " + pair;
					else squares.Add(pair);
				}
			}
			SetInstance set = screen as SetInstance;
			if (set != null)
			{
				for (int i = 0; i < set.colorSquares.Length; i++) squares.Add(State((i + 1).ToString(), set.colorSquares[i]));
				if (set.perfectCrown.alpha > 0) squares.Add("perfectCrown");
			}
			// Only the squares that show: back from a lattice, the wave is refocused twice and its second squares never animate in.
			if (screen is WaveInstance)
				foreach (Object o in Object.FindObjectsOfType(typeof(ColorSquareButton)))
				{
					ColorSquare s = ((ColorSquareButton)o).myColorSquare;
					if (s.solid.alpha > 0 || s.outline.alpha > 0) squares.Add(State(s.number.Text, s));
				}
			shown = string.Join(" | ", squares);
			if (shown != s_Squares && shown != string.Empty) Debug.Log("[squares] " + shown);
			s_Squares = shown;
		}

		static string Number(ColorScheme scheme, Color color)
		{
			int index = scheme.GetColorSchemeIndex(color);
			return index < 0 ? "-" : (index + 1).ToString();
		}

		static string State(string name, ColorSquare square)
		{
			return name + " " + square.popInState + (square.perfectTagVisible ? " perfect" : string.Empty);
		}

		static string Name(Control c)
		{
			Transform owner = c.transform.parent;
			return owner != null && (c is LineSwipeButton || c is UndoSwipeButton) ? owner.name + "/" + c.name : c.name;
		}
	}
}
