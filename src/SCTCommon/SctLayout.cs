using System;
using System.Collections.Generic;
using UnityEngine;

namespace SCTCommon
{
    /// <summary>
    /// Un mini moteur de mise en page en remplacement de GUILayout. Les éléments sont ici posés
    /// un par un, dans le sens de lecture et sans se recouvrir.
    /// </summary>
    internal class SctLayout
    {
        /// <summary>
        /// X and Y are the top-left of the current flow and Width the width it may use. In a row,
        /// RowX is the next free x and RowHeight the tallest element placed so far.
        /// </summary>
        struct Frame { public float X, Y, Width; public bool Horizontal; public float RowX, RowHeight; }
        private Frame _f;
        private int _owner;

        private readonly Stack<Frame> _frames = new Stack<Frame>();
        private readonly Stack<float> _columnTops = new Stack<float>();
        private readonly Stack<(string key, float top)> _boxKeys = new Stack<(string, float)>();
        private readonly Stack<(string key, float height)> _scrollKeys = new Stack<(string, float)>();

        /// <summary>
        /// These maps are static, so they outlive frames and instances. Keys are "owner:counter",
        /// so adding or removing an element shifts the keys of every later element, and stored
        /// heights and offsets land on the wrong element for one frame.
        /// </summary>
        private static readonly Dictionary<string, float> ScrollOffsets = new Dictionary<string, float>();
        private static readonly Dictionary<string, float> ContentHeights = new Dictionary<string, float>();
        private static readonly Dictionary<string, float> BoxHeights = new Dictionary<string, float>();
        private int _counter;
        private static string _activeSlider;
        private static string _focusedField;

        /// <summary>Bas de la zone courante, utile quand la suite dépend du contenu.</summary>
        public float Bottom { get { return _f.Y; } }

        /// <summary>Largeur restante sur la ligne courante.</summary>
        public float Width { get { return _f.Horizontal ? _f.Width - (_f.RowX - _f.X) : _f.Width; } }

        /// <summary>
        /// Resetting the counter makes each frame produce the same keys in the same order. The
        /// owner keeps several layouts apart in the shared maps.
        /// </summary>
        public void Begin(Rect area, int owner = 0)
        {
            _frames.Clear();
            _owner = owner;
            _counter = 0;
            _f = new Frame { X = area.x, Y = area.y, Width = area.width };
        }

        /// <summary>
        /// Only an open row is closed here; every other Begin call must have its matching End from
        /// the caller.
        /// </summary>
        public void End()
        {
            if (_f.Horizontal) EndHorizontal();
        }

        private string NextKey() { return _owner + ":" + _counter++; }

        // ------------------------------------------------------------------ placement

        private Rect Next(float width, float height)
        {
            if (_f.Horizontal)
            {
                // A negative width fills the rest of the row. Example: X = 10, Width = 300, RowX =
                // 110 gives w = 200.
                float w = width < 0 ? _f.Width - (_f.RowX - _f.X) : width;
                Rect r = new Rect(_f.RowX, _f.Y, w, height);
                // Every element is followed by a 4-pixel gap, in rows and in columns alike.
                _f.RowX += w + 4;
                _f.RowHeight = Math.Max(_f.RowHeight, height);
                return r;
            }
            else
            {
                Rect r = new Rect(_f.X, _f.Y, width < 0 ? _f.Width : width, height);
                _f.Y += height + 4;
                return r;
            }
        }

        /// <summary>Espace vertical (ou horizontal à l'intérieur d'une ligne).</summary>
        public void Space(float height = 8)
        {
            if (_f.Horizontal) _f.RowX += height; else _f.Y += height;
        }

        /// <summary>Place les éléments à la suite, sur une même ligne (boutons, cases à cocher).</summary>
        public void BeginHorizontal()
        {
            _frames.Push(_f);
            _f.Horizontal = true;
            _f.RowX = _f.X;
            _f.RowHeight = 0;
        }

        public void EndHorizontal()
        {
            // The parent moves down by the tallest element of the row plus the 4-pixel gap.
            float used = _f.RowHeight;
            _f = _frames.Pop();
            _f.Y += used + 4;
        }

        /// <summary>
        /// Colonne de hauteur variable, empilée sur la colonne parente. La parente avance ensuite
        /// de la largeur de la colonne ; la colonne remonte en haut.
        /// </summary>
        public void BeginColumn(float width = -1)
        {
            // The column starts at the parent's RowX, so it is meant to sit inside a
            // BeginHorizontal row.
            float w = width < 0 ? _f.Width - (_f.RowX - _f.X) : width;
            _frames.Push(_f);
            _columnTops.Push(_f.Y);
            _f = new Frame { X = _f.RowX, Y = _f.Y, Width = w };
        }

        public void EndColumn()
        {
            // The height used includes the trailing 4-pixel gap of the column's last element.
            float used = _f.Y - _columnTops.Pop();
            float w = _f.Width;
            _f = _frames.Pop();
            _f.RowX += w + 4;
            // The row height grows to the tallest column, so EndHorizontal drops below all of
            // them.
            _f.RowHeight = Math.Max(_f.RowHeight, used);
        }

        // ------------------------------------------------------------------ éléments

        /// <summary>
        /// Encadré de hauteur naturelle. Les hauteurs sont mémorisées d'une image à l'autre
        /// (clé positionnelle, comme le reste) : le fond est dessiné avec la hauteur de l'image précédente.
        /// </summary>
        public void BeginBox()
        {
            string key = NextKey();
            BoxHeights.TryGetValue(key, out float last);
            float pad = SctGui.Themed ? 10 : 6;
            float gap = SctGui.Themed ? 8 : 4;
            // The background uses the height from the previous frame, so a box has no background
            // on its first frame.
            if (last > 0)
            {
                if (SctGui.Themed)
                    SctGui.DrawSection(new Rect(_f.X, _f.Y, _f.Width, last));
                else
                    GUI.Box(new Rect(_f.X, _f.Y, _f.Width, last), "");
            }
            _frames.Push(_f);
            _f.X += pad;
            _f.Width -= 2 * pad;
            _f.Y += gap;
            // The stored top is the outer edge, before the gap was added.
            _boxKeys.Push((key, _f.Y - gap));
        }

        public void EndBox()
        {
            var (key, top) = _boxKeys.Pop();
            float bottom = _f.Y + (SctGui.Themed ? 4 : 0);
            _f = _frames.Pop();
            // Example (themed): top 100 and content ending at 180 give bottom 184 and height 86;
            // the parent resumes at 190.
            BoxHeights[key] = (bottom - top) + 2;
            _f.Y = bottom + 2 + 4;
        }

        public void Label(string text, float width = -1)
        {
            // Le multi-lignes a une hauteur propre : le feuilleter dans un défilement exige
            // qu'elle soit celle des lignes dessinées, non celle d'une ligne nominale.
            float height = text.Contains("\n") ? SctGui.TextHeight(text) : SctGui.Row;
            GUI.Label(Next(width, height), text, SctGui.Label);
        }

        public void Header(string text, string hint = null)
        {
            GUI.Label(Next(-1, 28), "<size=17><b>" + text + "</b></size>", SctGui.Label);
            if (hint != null)
                Label($"<color=#{(SctGui.Themed ? "AEB8C8" : "999999")}>{hint}</color>");
        }

        private bool Clicked(Rect rect)
        {
            // While the GUI is disabled, no click is ever reported.
            if (!GUI.enabled) return false;
            Event e = Event.current;
            if (e?.type != EventType.MouseDown || !SctGui.Contains(rect, e.mousePosition))
                return false;
            SctGui.NoteClick(_owner, e.mousePosition);
            // The event is consumed so that a later control under the cursor does not react to the
            // same click.
            SctGui.Use(e);
            return true;
        }

        /// <summary>Zone libre : réservée ici, dessinée ailleurs (carte, pastilles).</summary>
        public Rect Area(float width, float height)
        {
            return Next(width, height);
        }

        /// <summary>
        /// Clic dans une zone libre, si le curseur est dedans : position relative à l'angle de
        /// la zone, bouton utilisé. L'événement est consommé.
        /// </summary>
        public bool AreaClick(Rect rect, out Vector2 local, out int button)
        {
            local = Vector2.zero;
            button = -1;
            Event e = Event.current;
            if (!GUI.enabled || e?.type != EventType.MouseDown || !SctGui.Contains(rect, e.mousePosition))
                return false;
            local = new Vector2(e.mousePosition.x - rect.x, e.mousePosition.y - rect.y);
            // If reading the button throws, the click counts as button 0.
            try { button = e.button; } catch (Exception) { button = 0; }
            SctGui.NoteClick(_owner, e.mousePosition);
            SctGui.Use(e);
            return true;
        }

        public bool Button(string text, float width = -1, float height = 0)
        {
            if (height <= 0) height = SctGui.Row;
            Rect r = Next(width, height);
            bool click = Clicked(r);
            SctGui.DrawButton(r, text, false);
            return click;
        }

        public bool Toggle(bool value, string text, float width = -1)
        {
            Rect r = Next(width, SctGui.Row);
            if (Clicked(r)) value = !value;
            SctGui.DrawCheck(r, text, value);
            return value;
        }

        /// <summary>Bouton dont l'enfoncement traduit l'état.</summary>
        public bool ToggleButton(bool value, string text, float width = -1, float height = 0)
        {
            if (height <= 0) height = SctGui.Row;
            Rect r = Next(width, height);
            if (Clicked(r)) value = !value;
            SctGui.DrawButton(r, text, value);
            return value;
        }

        /// <summary>Onglets : l'un reste enfoncé.</summary>
        public int Toolbar(int selected, string[] labels, float width = -1, float height = 0)
        {
            if (height <= 0) height = SctGui.Row;
            // The space minus the 4-pixel gaps is shared equally. Example: 300 wide with 3 tabs
            // gives (300 - 8) / 3 ≈ 97.3 each.
            float each = ((width < 0 ? Width : width) - 4f * (labels.Length - 1)) / labels.Length;
            bool inline = _f.Horizontal;
            // Inside an existing row the tabs join it; otherwise they get a row of their own.
            if (!inline) BeginHorizontal();
            int result = selected;
            for (int i = 0; i < labels.Length; i++)
            {
                Rect r = Next(each, height);
                if (Clicked(r)) result = i;
                // The tab clicked this frame is drawn pressed at once, because result is tested
                // here.
                SctGui.DrawButton(r, labels[i], i == result);
            }
            if (!inline) EndHorizontal();
            return result;
        }

        /// <summary>Glissière horizontale.</summary>
        public float Slider(float value, float min, float max, float width = -1)
        {
            string key = NextKey();
            Rect r = Next(width, SctGui.Row);
            // Le thème dessine un rail et un curseur en bouton ; sinon deux boîtes simples.
            Rect track = new Rect(r.x, r.y + r.height / 2f - 3, r.width, 6);
            // When min equals max, the thumb stays at the start, avoiding a division by zero.
            float t = max > min ? Mathf.Clamp01((value - min) / (max - min)) : 0;
            // The thumb is 12 wide and travels track.width - 12, so it stays inside the track.
            Rect thumb = new Rect(track.x + t * (track.width - 12), r.y + 2, 12, r.height - 4);
            if (SctGui.Themed)
            {
                SctGui.DrawField(track, false);
                SctGui.DrawButton(thumb, "", _activeSlider == key);
            }
            else
            {
                GUI.Box(track, "");
                GUI.Box(thumb, "");
            }

            Event e = Event.current;
            // A press anywhere in the row grabs the slider, unless the GUI is disabled. A release
            // clears it only if this slider holds the grab.
            if (GUI.enabled && e.type == EventType.MouseDown && SctGui.Contains(r, e.mousePosition)) { _activeSlider = key; SctGui.Use(e); }
            else if (e.type == EventType.MouseUp && _activeSlider == key) { _activeSlider = null; SctGui.Use(e); }
            // Used is accepted as well, so the press that grabbed the slider also moves the value,
            // even after being consumed above.
            if (_activeSlider == key && (e.type == EventType.MouseDrag || e.type == EventType.MouseDown || e.type == EventType.Used))
            {
                // The value follows the cursor's position on the track, clamped to 0..1, not an
                // offset from the thumb.
                float f = Mathf.Clamp01((e.mousePosition.x - track.x) / Math.Max(1, track.width));
                value = min + f * (max - min);
            }
            return value;
        }

        /// <summary>
        /// Champ de texte éditable.
        /// Le focus est conservé d'une image à l'autre par sa clé, comme pour les glissières.
        /// </summary>
        public string TextField(string value, int maxLength, float width = -1)
        {
            string key = NextKey();
            Rect r = Next(width, SctGui.Row);
            bool focused = _focusedField == key;

            Event e = Event.current;
            if (e.type == EventType.MouseDown)
            {
                if (GUI.enabled && SctGui.Contains(r, e.mousePosition)) { _focusedField = key; focused = true; SctGui.Use(e); }
                else if (focused) { _focusedField = null; focused = false; }
            }

            value = value ?? "";
            if (focused && e.type == EventType.KeyDown)
            {
                if (e.keyCode == KeyCode.Backspace)
                {
                    if (value.Length > 0) value = value.Substring(0, value.Length - 1);
                    SctGui.Use(e);
                }
                else if (e.keyCode == KeyCode.Return || e.keyCode == KeyCode.KeypadEnter || e.keyCode == KeyCode.Escape)
                {
                    _focusedField = null;
                    SctGui.Use(e);
                }
                else if (e.character != 0 && !char.IsControl(e.character))
                {
                    if (value.Length < maxLength) value += e.character;
                    SctGui.Use(e);
                }
            }

            // The caret blinks on real time: it shows during the first half of each second.
            bool caret = focused && Time.realtimeSinceStartup % 1f < 0.5f;
            if (SctGui.Themed)
                SctGui.DrawField(r, focused);
            else
                GUI.Box(r, "");
            GUI.Label(new Rect(r.x + 6, r.y, r.width - 12, r.height), value + (caret ? "|" : ""), SctGui.Label);
            return value;
        }

        /// <summary>Vrai tant qu'une zone de saisie a le focus. Les raccourcis clavier doivent s'effacer dans ce cas.</summary>
        public static bool IsTyping { get { return _focusedField != null; } }

        // ------------------------------------------------------------------ défilement

        /// <summary>
        /// Zone défilante de hauteur fixée en paramètre, hauteur naturelle du contenu.
        /// La barre n'est dessinée que lorsque le contenu dépasse la zone.
        /// </summary>
        public void BeginScroll(float height, string id = null)
        {
            // An explicit id gives a key that does not shift with element order and does not
            // advance the counter.
            string key = id ?? NextKey();
            Rect area = Next(-1, height);
            ScrollOffsets.TryGetValue(key, out float offset);
            ContentHeights.TryGetValue(key, out float content);

            // Molette sur la zone : défilement de 20 par cran.
            Event e = Event.current;
            if (e.type == EventType.ScrollWheel && SctGui.Contains(area, e.mousePosition))
            {
                offset += e.delta.y * 20;
                SctGui.Use(e);
            }
            // content is from the previous frame. Example: content 500 and height 200 keep the
            // offset within 0..300.
            offset = Mathf.Clamp(offset, 0, Math.Max(0, content - height));
            ScrollOffsets[key] = offset;

            if (content > height)
            {
                // Example: height 200, content 500 gives a thumb of 80; offset 150 places it 60
                // below the top.
                float thumbH = Math.Max(20f, height * height / content);
                float thumbY = area.y + (height - thumbH) * (offset / (content - height));
                GUI.Box(new Rect(area.x + area.width - 6, thumbY, 6, thumbH), "", SctGui.ScrollThumb);
            }

            // The group is 8 narrower, leaving room for the 6-wide bar. Coordinates inside it are
            // relative, hence X = 0 and Y = -offset.
            GUI.BeginGroup(new Rect(area.x, area.y, area.width - 8, height));
            _frames.Push(_f);
            _scrollKeys.Push((key, height));
            _f = new Frame { X = 0, Y = -offset, Width = area.width - 8 };
        }

        public void EndScroll()
        {
            string key = _scrollKeys.Pop().key;
            ScrollOffsets.TryGetValue(key, out float offset);
            // Adding the offset back gives the content height from its top, including the last
            // gap; it is read on the next frame.
            ContentHeights[key] = _f.Y + offset;
            GUI.EndGroup();
            _f = _frames.Pop();
        }
    }
}
