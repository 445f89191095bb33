// Stand-in for Unity's input, set by the host: the mouse (position and button 0), keys, named buttons and
// axes. A key or button pressed by the host is down for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Escape = 27,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public float deltaTime;
		public int tapCount;
		public TouchPhase phase;
	}

	public static class Input
	{
		static bool s_Mouse, s_MouseLastFrame;
		static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
		static readonly HashSet<string> s_Buttons = new HashSet<string>();
		static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

		/// <summary>The mouse in screen pixels, origin bottom-left.</summary>
		public static Vector3 mousePosition { get; set; }

		public static Touch[] touches { get { return new Touch[0]; } }

		public static bool GetMouseButton(int button) { return button == 0 && s_Mouse; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !s_Mouse && s_MouseLastFrame; }

		public static bool GetKey(KeyCode key) { return s_Keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_Keys.Contains(key); }
		public static bool GetButtonDown(string buttonName) { return s_Buttons.Contains(buttonName); }

		public static float GetAxisRaw(string axisName)
		{
			float v;
			return s_Axes.TryGetValue(axisName, out v) ? v : 0f;
		}

		// The host's side.
		public static void SetMouseButton(bool down) { s_Mouse = down; }
		public static void PressKey(KeyCode key) { s_Keys.Add(key); }
		public static void PressButton(string buttonName) { s_Buttons.Add(buttonName); }
		public static void SetAxis(string axisName, float value) { s_Axes[axisName] = value; }

		internal static void EndFrame()
		{
			s_Keys.Clear();
			s_Buttons.Clear();
			s_MouseLastFrame = s_Mouse;
		}

		internal static void Reset()
		{
			EndFrame();
			s_Mouse = s_MouseLastFrame = false;
			s_Axes.Clear();
			mousePosition = Vector3.zero;
		}
	}
}
