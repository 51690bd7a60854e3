// Stand-in for the Unity engine (not Unity's code): renderers, materials, meshes, particles, sprites, fonts and
// the immediate-mode GUI. Nothing is drawn; they hold the values the game sets and reads.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object { }
    public class Font : Object { }
    public class Texture : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Material() { }
        public Material(Material source) { if (source != null) foreach (var p in source.props) props[p.Key] = p.Value; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public void SetFloat(string name, float value) { props[name] = value; }
        public float GetFloat(string name) { object v; return props.TryGetValue(name, out v) ? (float)v : 0f; }
        public void SetColor(string name, Color value) { props[name] = value; }
        public Color GetColor(string name) { object v; return props.TryGetValue(name, out v) ? (Color)v : Color.white; }
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public void SetFloat(string name, float value) { props[name] = value; }
        public void SetColor(string name, Color value) { props[name] = value; }
        public float GetFloat(string name) { object v; return props.TryGetValue(name, out v) ? (float)v : 0f; }
    }

    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }

    public class Renderer : Component
    {
        readonly MaterialPropertyBlock block = new MaterialPropertyBlock();
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingLayerID;
        public int sortingOrder;
        Material[] mats = { new Material() };
        /// <summary>
        /// Unlike Unity, where reading material gives this renderer its own copy of the material
        /// the first time, this stub hands back the same shared instance, so a change made through
        /// it also shows through sharedMaterial.
        /// </summary>
        public Material material { get { return mats[0]; } set { mats[0] = value; } }
        public Material sharedMaterial { get { return mats[0]; } set { mats[0] = value; } }
        /// <summary>
        /// Unity's materials getter returns a new array, but this stub returns the renderer's own
        /// array, so storing into an element swaps the renderer's material directly.
        /// </summary>
        public Material[] materials { get { return mats; } set { mats = value; } }
        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.props.Clear();
            foreach (var p in block.props) dest.props[p.Key] = p.Value;
        }
        public void SetPropertyBlock(MaterialPropertyBlock source)
        {
            block.props.Clear();
            foreach (var p in source.props) block.props[p.Key] = p.Value;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public SpriteMaskInteraction maskInteraction;
    }
    public class MeshRenderer : Renderer { }

    public class Mesh : Object
    {
        public List<Vector3> vertices = new List<Vector3>();
        public List<Vector2> uv = new List<Vector2>();
        public int[] triangles = new int[0];
        public void SetVertices(List<Vector3> inVertices) { vertices = new List<Vector3>(inVertices); }
        /// <summary>
        /// The channel argument is ignored: every call replaces the single uv list, where Unity
        /// keeps a separate UV set for each channel.
        /// </summary>
        public void SetUVs(int channel, List<Vector2> uvs) { uv = new List<Vector2>(uvs); }
        /// <summary>
        /// The submesh argument is ignored and the whole triangle list is replaced, where Unity
        /// sets the indices of that submesh only.
        /// </summary>
        public void SetTriangles(List<int> tris, int submesh) { triangles = tris.ToArray(); }
        public void SetTriangles(int[] tris, int submesh) { triangles = (int[])tris.Clone(); }
    }
    public class MeshFilter : Component { public Mesh mesh; }

    public enum ParticleSystemSimulationSpace { Local, World, Custom }

    public class ParticleSystem : Component
    {
        /// <summary>Particles emitted so far (nothing is simulated or drawn).</summary>
        public int emitted;
        public bool isPlaying;
        readonly MainModule mainModule = new MainModule();
        readonly VelocityOverLifetimeModule velocity = new VelocityOverLifetimeModule();
        public MainModule main { get { return mainModule; } }
        public VelocityOverLifetimeModule velocityOverLifetime { get { return velocity; } }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Clear() { emitted = 0; }
        public void Emit(int count) { emitted += count; }
        /// <summary>
        /// The body is empty, unlike Unity, which advances the particles by t seconds.
        /// </summary>
        public void Simulate(float t) { }

        public class MainModule
        {
            public ParticleSystemSimulationSpace simulationSpace;
            public float startLifetime;
        }
        public class VelocityOverLifetimeModule
        {
            public bool enabled;
        }
    }

    public class GUIStyle
    {
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
    }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    /// <summary>The immediate-mode GUI: nothing is drawn; the buttons of the last OnGUI pass are listed with their
    /// colour, and the host presses one by its label's first line.</summary>
    public static class GUI
    {
        public static Color color = Color.white;
        public static string press;
        public static readonly List<KeyValuePair<string, Color>> buttons = new List<KeyValuePair<string, Color>>();
        public static bool Button(Rect position, string text)
        {
            buttons.Add(new KeyValuePair<string, Color>(text, color));
            if (press == null || text.Split('\n')[0] != press) return false;
            press = null;
            return true;
        }
        public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, text); }
    }
}
