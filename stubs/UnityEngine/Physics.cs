// Stand-in for the Unity engine (UnityEngine): cameras and colliders, with a plain orthographic mapping from the
// screen to the world so that a tap finds the collider under it.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic = true;
		/// <summary>Half the height of the view, in world units.</summary>
		public float orthographicSize = 1f;
		public float depth;
		public int cullingMask = -1;

		/// <summary>The first active camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.LiveObjects())
				{
					Camera camera = go.GetComponent<Camera>();
					if (camera != null && go.tag == "MainCamera" && go.activeInHierarchy && camera.enabled)
					{
						return camera;
					}
				}
				return null;
			}
		}

		float UnitsPerPixel
		{
			get { return 2f * orthographicSize / Screen.height; }
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 camera = transform.position;
			Vector3 origin = new Vector3(camera.x + (position.x - Screen.width / 2f) * UnitsPerPixel, camera.y + (position.y - Screen.height / 2f) * UnitsPerPixel, camera.z);
			return new Ray(origin, Vector3.forward);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 camera = transform.position;
			return new Vector3((position.x - camera.x) / UnitsPerPixel + Screen.width / 2f, (position.y - camera.y) / UnitsPerPixel + Screen.height / 2f, position.z - camera.z);
		}
	}

	public class Collider : Component
	{
		bool mEnabled = true;

		public bool enabled
		{
			get { return mEnabled; }
			set { mEnabled = value; }
		}

		/// <summary>The collider's extent in world space on the x/y plane, and its depth.</summary>
		internal virtual bool Contains(Vector3 point, out float z)
		{
			z = transform.position.z;
			return false;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override bool Contains(Vector3 point, out float z)
		{
			Vector3 middle = transform.TransformPoint(center);
			Vector3 scale = transform.lossyScale;
			z = middle.z;
			return Mathf.Abs(point.x - middle.x) <= Mathf.Abs(size.x * scale.x) / 2f && Mathf.Abs(point.y - middle.y) <= Mathf.Abs(size.y * scale.y) / 2f;
		}
	}

	public static class Physics
	{
		/// <summary>The nearest enabled collider of an active object under the ray, looking along +z.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			float best = float.MaxValue;
			foreach (GameObject go in Engine.LiveObjects())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				foreach (Collider collider in go.GetComponents<Collider>())
				{
					float z;
					if (collider.enabled && collider.Contains(ray.origin, out z) && z >= ray.origin.z && z < best)
					{
						best = z;
						hitInfo.collider = collider;
						hitInfo.point = new Vector3(ray.origin.x, ray.origin.y, z);
					}
				}
			}
			return hitInfo.collider != null;
		}
	}
}
