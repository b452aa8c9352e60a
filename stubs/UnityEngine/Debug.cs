// Stand-in for the game engine's Debug, Application, Color, Gizmos and attributes; there is no renderer.
using System;

namespace UnityEngine
{
    /// <summary>
    /// The log.
    /// </summary>
    public static class Debug
    {
        /// <summary>
        /// Writes the message as a line on standard output.
        /// </summary>
        public static void Log(object message) { Console.WriteLine(message); }
    }

    /// <summary>
    /// The running host.
    /// </summary>
    public static class Application
    {
        /// <summary>
        /// True by default: maps are baked in the editor.
        /// </summary>
        public static bool isEditor = true;
    }

    /// <summary>
    /// A colour.
    /// </summary>
    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color cyan { get { return new Color(0, 1, 1, 1); } }
        public static Color red { get { return new Color(1, 0, 0, 1); } }
        public static Color blue { get { return new Color(0, 0, 1, 1); } }
    }

    /// <summary>
    /// Debug drawing: no renderer here, so it draws nothing.
    /// </summary>
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawSphere(Vector3 center, float radius) { }

        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }
}
