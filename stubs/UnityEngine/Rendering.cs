// Stand-in for Unity's rendering, which is not rebuilt: renderers, materials, meshes, text meshes, textures,
// fonts, shaders and gizmos hold their values and draw nothing. The orthographic camera maps screen and world.
namespace UnityEngine
{
	public class Shader : Object
	{
		/// <summary>
		/// Always returns a new shader with the given name, unlike Unity, which returns null when
		/// no shader of that name exists.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class Font : Object { }

	public class Material : Object
	{
		public Color color = Color.white;
		public Shader shader;
		public Texture mainTexture;
		public Vector2 mainTextureScale = new Vector2(1, 1);
		public Vector2 mainTextureOffset = Vector2.zero;

		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : string.Empty; }
		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			shader = source.shader;
			mainTexture = source.mainTexture;
			mainTextureScale = source.mainTextureScale;
			mainTextureOffset = source.mainTextureOffset;
		}
	}

	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] Material m_Material;
		bool m_Owned;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		/// <summary>This renderer's own material: the shared one is copied the first time it is asked for, as in Unity.</summary>
		public Material material
		{
			get
			{
				if (!m_Owned || m_Material == null)
				{
					m_Material = m_Material != null ? new Material(m_Material) { name = m_Material.name + " (Instance)" } : new Material((Shader)null);
					m_Owned = true;
				}
				return m_Material;
			}
			set { m_Material = value; m_Owned = false; }
		}

		/// <summary>The world box of the (unit) mesh under the transform.</summary>
		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				// Assumes a unit mesh centred on the transform, unlike Unity, which takes the box
				// from the actual mesh's vertices.
				return new Bounds(transform.position, new Vector3(System.Math.Abs(s.x), System.Math.Abs(s.y), System.Math.Abs(s.z)));
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
		public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; }
	}

	public class MeshFilter : Component
	{
		[SerializeField] Mesh m_Mesh;
		public Mesh mesh
		{
			get { return m_Mesh ?? (m_Mesh = new Mesh()); }
			set { m_Mesh = value; }
		}
		internal override void OnCloned(Component original) { m_Mesh = null; }
	}

	public class TextMesh : Component
	{
		[SerializeField] string m_Text = string.Empty;
		[SerializeField] float m_CharacterSize = 1f;
		[SerializeField] Font m_Font;
		public string text { get { return m_Text; } set { m_Text = value; } }
		public float characterSize { get { return m_CharacterSize; } set { m_CharacterSize = value; } }
		public Font font { get { return m_Font; } set { m_Font = value; } }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		/// <summary>
		/// Draws nothing, unlike Unity, which draws the cube in the Scene view.
		/// </summary>
		public static void DrawCube(Vector3 center, Vector3 size) { }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1024 by 768, unlike Unity, which reports the actual window size.
		/// </summary>
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
	}

	/// <summary>An orthographic camera looking along its forward axis.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;

		public static Camera main
		{
			get
			{
				foreach (Object o in Scene.FindActive(typeof(Camera)))
					if (((Camera)o).tag == "MainCamera") return (Camera)o;
				return null;
			}
		}

		public static Camera mainCamera { get { return main; } }

		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		public float aspect { get { return (float)pixelWidth / pixelHeight; } }

		Vector3 Offset(Vector3 screen)
		{
			return new Vector3((screen.x / pixelWidth - 0.5f) * 2f * orthographicSize * aspect, (screen.y / pixelHeight - 0.5f) * 2f * orthographicSize, 0);
		}

		/// <summary>Screen pixels (origin bottom-left) and z as distance from the camera, to the world.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 o = Offset(position);
			return transform.position + transform.rotation * new Vector3(o.x, o.y, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3((local.x / (2f * orthographicSize * aspect) + 0.5f) * pixelWidth, (local.y / (2f * orthographicSize) + 0.5f) * pixelHeight, local.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 o = Offset(position);
			return new Ray(transform.position + transform.rotation * new Vector3(o.x, o.y, nearClipPlane), transform.forward);
		}
	}

	public static class GeometryUtility
	{
		/// <summary>The six planes of the camera's box of view, normals pointing inwards.</summary>
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			Transform t = camera.transform;
			float h = camera.orthographicSize, w = h * camera.aspect;
			Vector3 p = t.position;
			return new Plane[] {
				new Plane(t.right, p - t.right * w), new Plane(-t.right, p + t.right * w),
				new Plane(t.up, p - t.up * h), new Plane(-t.up, p + t.up * h),
				new Plane(t.forward, p + t.forward * camera.nearClipPlane), new Plane(-t.forward, p + t.forward * camera.farClipPlane)
			};
		}

		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			foreach (Plane plane in planes)
			{
				Vector3 e = bounds.extents, n = plane.normal;
				float r = e.x * System.Math.Abs(n.x) + e.y * System.Math.Abs(n.y) + e.z * System.Math.Abs(n.z);
				if (plane.GetDistanceToPoint(bounds.center) + r < 0) return false;
			}
			return true;
		}
	}

	/// <summary>Immediate-mode GUI: a button is clicked when the mouse button is released inside its rect this frame.</summary>
	public static class GUI
	{
		/// <summary>
		/// Draws nothing and ignores text; it only checks the mouse release position, flipped to
		/// GUI's top-left origin, unlike Unity, which draws the button.
		/// </summary>
		public static bool Button(Rect position, string text)
		{
			if (!Input.GetMouseButtonUp(0)) return false;
			Vector3 m = Input.mousePosition;
			return position.Contains(new Vector2(m.x, Screen.height - m.y));
		}
	}
}
