// Stand-in for the Unity engine and TextMeshPro: only what the mod and the game's stand-in call.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public static class Mathf
    {
        public static float Round(float f) => (float)System.Math.Round(f);
        public static int RoundToInt(float f) => (int)System.Math.Round(f);
        public static int CeilToInt(float f) => (int)System.Math.Ceiling(f);
    }

    public class Component
    {
        public Transform transform;
        public T GetComponent<T>() where T : Component => (T)transform.components.Find(c => c is T);
    }

    public class MonoBehaviour : Component { }

    /// <summary>A game object: its name, its components and its children.</summary>
    public class Transform : Component
    {
        public string name;
        public readonly List<Component> components = new();
        private readonly List<Transform> children = new();

        public Transform() => transform = this;
        public Transform Find(string n) => children.Find(c => c.name == n);
        public Transform AddChild(string n)
        {
            var child = new Transform { name = n };
            children.Add(child);
            return child;
        }
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { transform = this };
            components.Add(component);
            return component;
        }
    }
}

namespace UnityEngine.UI
{
    public class Slider : MonoBehaviour
    {
        public float maxValue;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.MonoBehaviour
    {
        public string text;

        /// <summary>In the format, {0} is the number as a whole number, {0.0} with one decimal, {0.00} with two.</summary>
        public void SetText(string format, float arg0) =>
            text = Regex.Replace(format, @"\{0(?:\.(0+))?\}", m => arg0.ToString("F" + m.Groups[1].Length));
    }
}
