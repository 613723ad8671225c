// A stand-in for the Unity engine: the members that src/ calls, and the state that example/ drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class SerializeField : Attribute { }

    public record struct Vector3(float x, float y, float z);
    public record struct Rect(float x, float y, float width, float height);

    public record struct Color(float r, float g, float b, float a)
    {
        public static Color white => new(1, 1, 1, 1);
        public static Color cyan => new(0, 1, 1, 1);
    }

    public class Object { public string name; }
    public class Sprite : Object { }
    public class AudioClip : Object { }
    public class Transform { public Vector3 position; }

    public class GameObject : Object
    {
        public static List<GameObject> scene = new();
        public Transform transform = new();
        public List<Component> components = new();

        public GameObject(string name) { this.name = name; scene.Add(this); }

        public T AddComponent<T>() where T : Component, new()
        {
            // Unlike Unity, which runs Awake on a component as soon as it is added, this stub runs
            // nothing here.
            T component = new() { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public static GameObject Find(string name) => scene.Find(o => o.name == name);

        public void SendMessage(string method)
        {
            // A method that no component has is silently skipped here, whereas Unity's SendMessage
            // by default logs an error when nothing receives it.
            foreach (Component c in components)
                c.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?.Invoke(c, null);
        }
    }

    public class Component
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public static T Instantiate<T>(T original) where T : Component
        {
            GameObject from = original.gameObject, copy = new(from.name + "(Clone)");
            copy.transform.position = from.transform.position;
            foreach (Component c in from.components)
            {
                // MemberwiseClone copies every field, private non-serialized ones too, whereas
                // Unity's Instantiate copies only serialized data.
                Component clone = (Component)c.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            return (T)copy.components[from.components.IndexOf(original)];
        }
    }

    public class MonoBehaviour : Component
    {
        // Coroutines past their first yield, resumed by the host.
        public static List<IEnumerator> routines = new();

        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext()) routines.Add(routine);
        }
    }

    public class WaitForSeconds(float seconds) { public float seconds = seconds; }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class BoxCollider : Component { public Vector3 size; }

    public class AudioSource : Component
    {
        public static List<string> played = new();
        public void PlayOneShot(AudioClip clip) => played.Add(clip.name);
    }

    public class Camera : Component
    {
        public static Camera main;
        public float nearClipPlane = 0.3f;

        // Orthographic, size 5: the screen's height spans 10 units.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            float unit = Screen.height / 10f;
            return new Vector3(c.x + (p.x - Screen.width / 2f) / unit, c.y + (p.y - Screen.height / 2f) / unit, c.z + p.z);
        }
    }

    public static class Input { public static Vector3 mousePosition; }
    public static class Screen { public static int width = 1920, height = 1080; }
    public static class Cursor { public static bool visible = true; }
    public static class Time { public static float deltaTime = 0.02f; }
    public static class Mathf { public static float Round(float f) => MathF.Round(f); }

    public static class Random { public static int Range(int min, int max) => System.Random.Shared.Next(min, max); }

    public static class GUI
    {
        public static List<string> drawn = new();
        public static Vector3? click;

        public static bool Button(Rect r, string text)
        {
            drawn.Add(text);
            // GUI y runs down, mouse y up.
            return click is Vector3 c && c.x >= r.x && c.x <= r.x + r.width
                && Screen.height - c.y >= r.y && Screen.height - c.y <= r.y + r.height;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static Action<string> builder;

        public static void LoadScene(string name)
        {
            // The stub replaces the scene at once, inside the call; Unity loads the new scene on
            // the next frame.
            GameObject.scene.Clear();
            MonoBehaviour.routines.Clear();
            builder(name);
        }
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Component { public string text; }
}
