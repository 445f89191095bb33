using System.Collections.Generic;
using UnityEngine;

namespace StrataHost
{
	/// <summary>
	/// What the player would see, in words, since nothing is drawn: the screen that comes up, and where on the
	/// screen (in pixels, origin bottom-left) its active controls are.
	/// </summary>
	public static class View
	{
		static ScreenInstance s_Shown;
		static string s_Controls;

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
		}

		static string Name(Control c)
		{
			Transform owner = c.transform.parent;
			return owner != null && (c is LineSwipeButton || c is UndoSwipeButton) ? owner.name + "/" + c.name : c.name;
		}
	}
}
