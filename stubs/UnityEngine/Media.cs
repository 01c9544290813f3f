// Stand-in for the Unity engine: what is seen and heard (audio, animation, camera, light,
// renderers, meshes, materials, textures, particles) and Resources. Sounds and animations are
// printed through Host.Print; nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1;
		public bool loop, playOnAwake = true;
		/// <summary>
		/// Only prints the object's name, whereas Unity plays the clip; playOnAwake is never read
		/// here, while Unity starts such a source by itself.
		/// </summary>
		public void Play() => Host.Print("[sound] " + name);
	}

	public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

	public class AnimationState
	{
		public bool enabled;
		public float weight;
		public int layer;
		public WrapMode wrapMode;
	}

	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public WrapMode wrapMode;
		public AnimationState this[string clip] => states.TryGetValue(clip, out AnimationState s) ? s : states[clip] = new AnimationState { wrapMode = wrapMode };
		/// <summary>
		/// Enables the state at once and prints, whereas Unity fades it in over time and fades out
		/// the other clips.
		/// </summary>
		public void CrossFade(string clip) { this[clip].enabled = true; Host.Print("[anim] " + name + " " + clip); }
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public static Camera main
		{
			get
			{
				Camera[] all = Object.FindObjectsOfType<Camera>();
				// Falls back to any camera when no enabled one is tagged MainCamera, whereas Unity
				// returns null.
				return all.FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera") ?? all.FirstOrDefault();
			}
		}
	}

	public class Light : Behaviour
	{
		public float intensity = 1;
	}

	public class Texture2D : Object
	{
		public Texture2D(int width, int height) { }
		public void SetPixel(int x, int y, Color color) { }
		public void Apply() { }
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture2D mainTexture;
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		public void SetTextureOffset(string propertyName, Vector2 offset) => offsets[propertyName] = offset;
		public Vector2 GetTextureOffset(string propertyName) => offsets.TryGetValue(propertyName, out Vector2 v) ? v : Vector2.zero;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material mat;
		public Material material { get => mat ??= new Material { name = name }; set => mat = value; }
	}

	public class MeshRenderer : Renderer { }

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0], normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public int[] triangles = new int[0];
		public void Clear() { vertices = normals = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; }
	}

	public class MeshFilter : Component
	{
		Mesh m;
		public Mesh mesh { get => m ??= new Mesh(); set => m = value; }
	}

	public struct Particle
	{
		public Vector3 position;
	}

	public class ParticleEmitter : Component
	{
		public float minEmission, maxEmission;
		public Particle[] particles = new Particle[0];
		public int particleCount => particles.Length;
		public void ClearParticles() => particles = new Particle[0];
		public void Emit()
		{
			int n = (int)Math.Round(Random.Range(minEmission, maxEmission));
			particles = particles.Concat(Enumerable.Repeat(new Particle { position = transform.position }, n)).ToArray();
		}
	}

	public static class Resources
	{
		public static Object Load(string path) => Load(path, typeof(Object));

		public static Object Load(string path, Type type)
		{
			string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			string file = Directory.GetFiles(dir, Path.GetFileName(full) + ".*").FirstOrDefault();
			Object o = Path.GetExtension(file ?? "").ToLowerInvariant() switch
			{
				".wav" => new AudioClip(),
				".png" => new Texture2D(1, 1),
				_ => null
			};
			if (o == null || !type.IsInstanceOfType(o)) return null;
			o.name = Path.GetFileNameWithoutExtension(file);
			return o;
		}
	}
}
