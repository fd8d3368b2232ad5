// Stand-in for Unity's engine (UnityEngine): rendering components and assets that keep their state; there is no renderer.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    // Remembers the last state it was asked to play.
    public class Animator : Behaviour
    {
        public string state;

        public void Play(string stateName)
        {
            state = stateName;
        }
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Unity's isPlaying is a read-only property; here it is a field that Play sets and nothing
        /// in this class clears.
        /// </summary>
        public bool isPlaying;
        [SerializeField] private MinMaxGradient startColor = Color.white;

        public void Play()
        {
            isPlaying = true;
        }

        public MainModule main { get { return new MainModule(this); } }

        // Writes through to its particle system, as Unity's module does.
        public struct MainModule
        {
            private readonly ParticleSystem system;

            public MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxGradient startColor
            {
                get { return system.startColor; }
                set { system.startColor = value; }
            }
        }

        public struct MinMaxGradient
        {
            public Color color;

            public MinMaxGradient(Color color)
            {
                this.color = color;
            }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Stores only the size; Unity's constructor also creates the texture's pixel data.
        /// </summary>
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    // Draws nothing: there is no renderer.
    public static class Gizmos
    {
        public static Color color;

        public static void DrawLine(Vector3 from, Vector3 to) { }

        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
