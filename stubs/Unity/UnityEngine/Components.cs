// Stand-in for Unity's built-in components the game touches: Renderer/MeshRenderer, Collider/BoxCollider, Camera,
// ParticleSystem, the legacy ParticleEmitter/ParticleAnimator and AudioSource. Inert: they keep the values written to
// them (a source plays until it is stopped: clips have no length here).
using System.Linq;
using UnityStub;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material m_material;
		public bool enabled { get; set; } = true;
		public Material material { get { return m_material ??= new Material(); } set { m_material = value; } }
	}

	public class MeshRenderer : Renderer { }

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
		public Vector3 center { get; set; }
	}

	public class Camera : Behaviour
	{
		// the first enabled camera on an active object tagged "MainCamera"
		public static Camera main
		{
			get
			{
				return Engine.objects.Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
					.SelectMany(g => g.comps.OfType<Camera>()).FirstOrDefault(c => c.enabled);
			}
		}
		public RenderTexture targetTexture { get; set; }
		public void Render() { }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
	}

	public class ParticleSystem : Component
	{
		public bool enableEmission { get; set; } = true;
	}

	public class ParticleEmitter : Component
	{
		public bool emit { get; set; } = true;
		public void Emit() { }
	}

	public class ParticleAnimator : Component
	{
		public bool autodestruct { get; set; }
	}
}
