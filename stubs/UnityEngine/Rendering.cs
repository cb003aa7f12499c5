// Stand-in for Unity's renderer side (Sprite, Texture2D, SpriteRenderer, Camera, TextMesh, TextAsset).
// Nothing is drawn: PlayerLoop.Listing prints what would be on screen.
using System;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; private set; }
	}

	public class Sprite : Object
	{
		public Sprite() { }
		public Rect textureRect { get; private set; }
		public Texture2D texture { get; private set; }

		// A sprite cut out of a texture keeps the texture's name (the resource name the listing prints)
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsToUnits)
		{
			Sprite spr = new Sprite();
			spr.texture = texture;
			spr.textureRect = rect;
			spr.name = texture != null ? texture.name : "";
			return spr;
		}
	}

	public class Renderer : Component
	{
		public string sortingLayerName = "Default";
		public int sortingOrder;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	// A text drawn by the game's font library: the listing prints it as one string
	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}

	public enum CameraClearFlags
	{
		SolidColor = 2,
		Depth = 3,
	}

	public class Camera : Behaviour
	{
		public Color backgroundColor;
		public CameraClearFlags clearFlags;
		public int cullingMask = -1;
		public float depth;
		public bool orthographic = true;
		public float orthographicSize = 3.2f;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		// The first camera of an object tagged MainCamera
		public static Camera main
		{
			get
			{
				foreach (GameObject obj in PlayerLoop.Objects())
				{
					Camera cam = obj.GetComponent<Camera>();
					if (cam != null && obj.tag == "MainCamera" && obj.activeInHierarchy) return cam;
				}
				return null;
			}
		}

		// Orthographic camera: screen pixels (origin bottom left) to world units
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float unit = orthographicSize * 2f / (Screen.height * rect.height);
			Vector3 camPos = transform.position;
			float x = camPos.x + (position.x - Screen.width * (rect.x + rect.width * 0.5f)) * unit;
			float y = camPos.y + (position.y - Screen.height * (rect.y + rect.height * 0.5f)) * unit;
			return new Vector3(x, y, position.z + camPos.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			float unit = orthographicSize * 2f / (Screen.height * rect.height);
			Vector3 camPos = transform.position;
			return new Vector3((position.x - camPos.x) / unit + Screen.width * (rect.x + rect.width * 0.5f),
				(position.y - camPos.y) / unit + Screen.height * (rect.y + rect.height * 0.5f), 0f);
		}
	}
}
