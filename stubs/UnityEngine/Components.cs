// Stand-in for the game engine's (Unity's) built-in components and assets: an orthographic Camera
// with world/screen conversion, Renderers whose bounds are a unit quad under their transform,
// Material, blank Texture, Animator (no animation is played: triggers are ignored), colliders, and
// the Social API (handing on to the games sign-in stand-in, stubs/GamesSignIn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; } = true;
        /// <summary>Half the visible height in world units; 10 is what the game sets for a 16:9 screen.</summary>
        public float orthographicSize { get; set; } = 10f;
        float UnitsPerPixel => 2 * orthographicSize / Screen.height;

        /// <summary>
        /// The orthographic flag and the camera's rotation are ignored here: points are always
        /// mapped as by an unrotated orthographic camera, unlike Unity, which projects in
        /// perspective when orthographic is false.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(Screen.width / 2f + (p.x - c.x) / UnitsPerPixel, Screen.height / 2f + (p.y - c.y) / UnitsPerPixel, p.z - c.z);
        }
    }

    public class Texture : Object
    {
        /// <summary>
        /// Every texture is 1 by 1 unless set, unlike Unity, where the size comes from the image.
        /// </summary>
        public int width { get; set; } = 1;
        public int height { get; set; } = 1;
    }

    public class Sprite : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        public Color color { get; set; } = Color.white;

        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public void SetTexture(string name, Texture value) => textures[name] = value;
        public Texture GetTexture(string name) => textures.TryGetValue(name, out var t) ? t : null;
        public void SetTextureOffset(string name, Vector2 value) => offsets[name] = value;
        public Vector2 GetTextureOffset(string name) => offsets.TryGetValue(name, out var v) ? v : Vector2.zero;
    }

    public class Renderer : Component
    {
        Material mat;
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        /// <summary>
        /// Here material and sharedMaterial give the same object, unlike Unity, whose material
        /// getter makes this renderer its own copy of the shared material.
        /// </summary>
        public Material material { get => mat ??= new Material { name = name }; set => mat = value; }
        public Material sharedMaterial { get => material; set => mat = value; }

        /// <summary>World bounds of a unit quad centred on the object, under its transform.</summary>
        public Bounds bounds
        {
            get
            {
                var m = transform.localToWorldMatrix;
                var b = new Bounds(m.MultiplyPoint3x4(new Vector3(-0.5f, -0.5f)), Vector3.zero);
                b.Encapsulate(m.MultiplyPoint3x4(new Vector3(0.5f, -0.5f)));
                b.Encapsulate(m.MultiplyPoint3x4(new Vector3(-0.5f, 0.5f)));
                b.Encapsulate(m.MultiplyPoint3x4(new Vector3(0.5f, 0.5f)));
                return b;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public struct AnimatorStateInfo
    {
        public float length { get; set; }
    }

    /// <summary>Plays nothing: triggers are ignored, and every state is of length 0.</summary>
    public class Animator : Behaviour
    {
        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; } = new RuntimeAnimatorController();
        public void SetTrigger(string name) { }
        public void ResetTrigger(string name) { }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo();
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    /// <summary>The games sign-in, as the active platform (stubs/GamesSignIn) answers it.</summary>
    public static class Social
    {
        class LocalUser : ILocalUser
        {
            public bool authenticated => GamesSignIn.PlayGames.SignedIn;
            public void Authenticate(Action<bool> callback) => GamesSignIn.PlayGames.SignIn(callback);
        }

        static readonly LocalUser user = new LocalUser();
        public static ILocalUser localUser => user;

        public static void ReportScore(long score, string board, Action<bool> callback) =>
            GamesSignIn.PlayGames.ReportScore(score, board, callback);

        public static void ReportProgress(string achievementId, double progress, Action<bool> callback) =>
            GamesSignIn.PlayGames.ReportProgress(achievementId, progress, callback);
    }
}
