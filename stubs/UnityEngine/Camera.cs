// Stand-in for Unity's Camera: a plain perspective (or orthographic) model over Screen.width/height and the camera's transform; nothing is drawn.
namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		// The whole screen; a perspective camera sees 60 degrees vertically (the Tan(30) below).
		public Rect pixelRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } }
		public float pixelWidth { get { return pixelRect.width; } }
		public float pixelHeight { get { return pixelRect.height; } }
		public float aspect { get { return pixelHeight > 0f ? pixelWidth / pixelHeight : 1f; } }

		// The first enabled camera tagged MainCamera on an active object.
		public static Camera main
		{
			get
			{
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
				{
					var c = (Camera)o;
					if (c.enabled && c.gameObject.CompareTag("MainCamera")) return c;
				}
				return null;
			}
		}

		// Camera space: x right, y up, z forward (distance along the view), as in Unity's screen points.
		Vector3 ScreenToCamera(Vector3 p, float z)
		{
			var r = pixelRect;
			float nx = (p.x - r.x) / r.width * 2f - 1f, ny = (p.y - r.y) / r.height * 2f - 1f;
			if (orthographic) return new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, z);
			float t = Mathf.Tan(30f * Mathf.Deg2Rad);
			return new Vector3(nx * t * aspect * z, ny * t * z, z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			var near = transform.position + transform.rotation * ScreenToCamera(position, nearClipPlane);
			var dir = orthographic ? transform.rotation * new Vector3(0f, 0f, 1f) : near - transform.position;
			return new Ray(near, dir);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return transform.position + transform.rotation * ScreenToCamera(position, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			var c = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			var r = pixelRect;
			float nx, ny;
			if (orthographic) { nx = c.x / (orthographicSize * aspect); ny = c.y / orthographicSize; }
			else
			{
				float t = Mathf.Tan(30f * Mathf.Deg2Rad), z = c.z != 0f ? c.z : 1e-6f;
				nx = c.x / (z * t * aspect); ny = c.y / (z * t);
			}
			return new Vector3(r.x + (nx + 1f) * 0.5f * r.width, r.y + (ny + 1f) * 0.5f * r.height, c.z);
		}
	}
}
