using System.Collections.Generic;
using UnityEngine;

namespace SCTCommon
{
    /// <summary>
    /// Dessin des éléments de SctLayout, dans le thème SCT ou avec les styles simples de Unity.
    /// L'état d'un élément (enfoncé, coché, focus) choisit son style.
    /// </summary>
    internal static class SctGui
    {
        /// <summary>Vrai : thème SCT ; faux : styles simples de Unity, du même nom.</summary>
        public static bool Themed = true;

        /// <summary>Hauteur d'une ligne d'éléments.</summary>
        public const float Row = 24;

        /// <summary>Hauteur d'une ligne de texte du style Label.</summary>
        private const float Line = 18;

        private static readonly Dictionary<string, GUIStyle> ThemeStyles = new Dictionary<string, GUIStyle>();

        /// <summary>Dernier clic pris par une mise en page : son propriétaire et sa position.</summary>
        public static int LastClickOwner;
        public static Vector2 LastClick;

        private static GUIStyle Style(string name)
        {
            if (!Themed) return GUI.skin.GetStyle(name);
            if (!ThemeStyles.TryGetValue(name, out GUIStyle style))
                ThemeStyles[name] = style = new GUIStyle { name = "sct." + name };
            return style;
        }

        public static GUIStyle Label { get { return Style("label"); } }
        public static GUIStyle ScrollThumb { get { return Style("scrollthumb"); } }

        /// <summary>Hauteur des lignes que Label dessine pour ce texte.</summary>
        public static float TextHeight(string text)
        {
            return text.Split('\n').Length * Line;
        }

        public static bool Contains(Rect rect, Vector2 point) { return rect.Contains(point); }

        public static void NoteClick(int owner, Vector2 point)
        {
            LastClickOwner = owner;
            LastClick = point;
        }

        /// <summary>Consomme l'événement ; Unity refuse de consommer Layout et Repaint.</summary>
        public static void Use(Event e)
        {
            if (e.type != EventType.Layout && e.type != EventType.Repaint) e.Use();
        }

        public static void DrawButton(Rect rect, string text, bool pressed)
        {
            GUI.Box(rect, text, Style(pressed ? "button on" : "button"));
        }

        public static void DrawCheck(Rect rect, string text, bool value)
        {
            GUI.Box(rect, text, Style(value ? "toggle on" : "toggle"));
        }

        public static void DrawField(Rect rect, bool focused)
        {
            GUI.Box(rect, "", Style(focused ? "textfield on" : "textfield"));
        }

        public static void DrawSection(Rect rect)
        {
            GUI.Box(rect, "", Style("section"));
        }
    }
}
