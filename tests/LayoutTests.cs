/*
 * Builds SctLayout against the GUI stub and reads the results back: positions come from GUI.Drawn,
 * and input comes from events set as Event.current before each build. Most tests make a new layout
 * each frame, so any state that lasts between frames lives outside the instance. The scroll test
 * keeps one layout, and tests that turn GUI.enabled off turn it back on.
 */
using System;
using SCTCommon;
using UnityEngine;
using Xunit;

public class LayoutTests
{
    static Event Send(EventType type, float x = 0, float y = 0)
    {
        return Event.current = new Event { type = type, mousePosition = new Vector2(x, y) };
    }

    static (float, float, float, float) At(string text)
    {
        Rect r = GUI.Drawn.FindLast(d => d.text == text).rect;
        // X and width are rounded to two places because toolbar widths are thirds.
        return ((float)Math.Round(r.x, 2), r.y, (float)Math.Round(r.width, 2), r.height);
    }

    [Fact]
    public void The_flow_places_rows_columns_and_boxes_without_overlap()
    {
        var layout = new SctLayout();
        // Drawn is cleared at the start of each pass, so the asserts read the second pass, which
        // is laid out after a complete first one.
        for (int frame = 0; frame < 2; frame++)
        {
            Send(EventType.Repaint);
            GUI.Drawn.Clear();
            layout.Begin(new Rect(10, 100, 300, 500), 1);
            layout.BeginBox();
            layout.BeginHorizontal();
            layout.Button("a", 100);
            layout.Button("b");
            layout.EndHorizontal();
            layout.Space(44);
            layout.EndBox();
            layout.BeginHorizontal();
            layout.BeginColumn(100);
            layout.Label("c");
            layout.Label("d");
            layout.EndColumn();
            layout.BeginColumn();
            layout.Label("e");
            layout.EndColumn();
            layout.EndHorizontal();
            layout.Toolbar(0, new[] { "x", "y", "z" });
            layout.End();
        }
        // Themed box: top 100, content ending at 180, height 86; the parent resumes at 190.
        Assert.Equal((10f, 100f, 300f, 86f), At(""));
        // A box insets its content by 10 at the sides and 8 at the top, and b fills the rest of
        // the row after a 4-unit gap: inner right edge 300 minus 124 gives 176.
        Assert.Equal((20f, 108f, 100f, 24f), At("a"));
        Assert.Equal((124f, 108f, 176f, 24f), At("b"));
        Assert.Equal((10f, 190f, 100f, 24f), At("c"));
        Assert.Equal((10f, 218f, 100f, 24f), At("d"));
        // The second column starts 4 after the first, at 10 + 100 + 4 = 114, and takes what is
        // left, 310 - 114 = 196.
        Assert.Equal((114f, 190f, 196f, 24f), At("e"));
        // Three toolbar buttons share 300 less two gaps of 4, so each is 292 / 3 = 97.33 wide, and
        // z starts at 10 + 2 × 101.33 = 212.67.
        Assert.Equal((10f, 250f, 97.33f, 24f), At("x"));
        Assert.Equal((212.67f, 250f, 97.33f, 24f), At("z"));
    }

    [Fact]
    public void Each_clickable_element_reports_a_click_once_and_none_while_disabled()
    {
        foreach (Func<SctLayout, bool> element in new Func<SctLayout, bool>[] {
            l => l.Button("b"), l => l.Toggle(false, "t"), l => l.ToggleButton(false, "tb"),
            l => l.Toolbar(0, new[] { "p", "q" }) == 1 })
            foreach (bool enabled in new[] { true, false })
            {
                GUI.enabled = enabled;
                // The click at x 200 lands in the toolbar's second button, which starts at (300 -
                // 4) / 2 + 4 = 152, hence the comparison with 1.
                Event click = Send(EventType.MouseDown, 200, 12);
                var first = new SctLayout();
                first.Begin(new Rect(0, 0, 300, 100), 2);
                var second = new SctLayout();
                second.Begin(new Rect(0, 0, 300, 100), 2);
                Assert.Equal(enabled, element(first));
                // The second layout sees the same event after the first has used it, so it must
                // report nothing.
                Assert.False(element(second));
                // A disabled element leaves the event unused for whatever reads it next.
                Assert.Equal(enabled ? EventType.Used : EventType.MouseDown, click.type);
            }
        GUI.enabled = true;
    }

    [Fact]
    public void AreaClick_gives_the_local_point_and_the_button()
    {
        Event click = Send(EventType.MouseDown, 30, 45);
        click.button = 1;
        var layout = new SctLayout();
        layout.Begin(new Rect(0, 0, 300, 300), 3);
        layout.Space(20);
        // The area starts 20 down, so the click at (30, 45) is (30, 25) inside it.
        Rect area = layout.Area(100, 50);
        Assert.True(layout.AreaClick(area, out Vector2 local, out int button));
        Assert.Equal((30f, 25f, 1), (local.x, local.y, button));
        Assert.Equal(EventType.Used, click.type);
        // The event is now used, so a second check reports nothing.
        Assert.False(layout.AreaClick(area, out _, out _));
    }

    [Fact]
    public void A_slider_follows_a_drag_until_released()
    {
        float value = 0;
        // Each frame builds a new layout with the same id, so the drag outlives the instance. The
        // slider spans the full width of 200, which maps x 50 to 2.5 and x 150 to 7.5.
        float Frame(EventType type, float x)
        {
            Send(type, x, 10);
            var layout = new SctLayout();
            layout.Begin(new Rect(0, 0, 200, 100), 4);
            return value = layout.Slider(value, 0, 10);
        }
        Assert.Equal(2.5f, Frame(EventType.MouseDown, 50));
        Assert.Equal(7.5f, Frame(EventType.MouseDrag, 150));
        Assert.Equal(7.5f, Frame(EventType.MouseUp, 150));
        // After the release, a drag no longer moves the value.
        Assert.Equal(7.5f, Frame(EventType.MouseDrag, 20));
        GUI.enabled = false;
        Assert.Equal(7.5f, Frame(EventType.MouseDown, 50));
        Assert.Equal(7.5f, Frame(EventType.MouseDrag, 100));
        GUI.enabled = true;
    }

    [Fact]
    public void A_text_field_takes_focus_typing_and_backspace_and_enter_ends_it()
    {
        string text = "";
        void Frame(Event e)
        {
            Event.current = e;
            var layout = new SctLayout();
            layout.Begin(new Rect(0, 0, 200, 100), 5);
            // The limit is 2 characters, so typing abc keeps only ab.
            text = layout.TextField(text, 2);
        }
        GUI.enabled = false;
        // While the layout is disabled, neither the click nor the key takes focus or edits the
        // text.
        Frame(Send(EventType.MouseDown, 50, 10));
        Frame(new Event { type = EventType.KeyDown, character = 'x' });
        GUI.enabled = true;
        Assert.False(SctLayout.IsTyping);
        Assert.Equal("", text);
        Frame(Send(EventType.MouseDown, 50, 10));
        Assert.True(SctLayout.IsTyping);
        foreach (char c in "abc")
            Frame(new Event { type = EventType.KeyDown, character = c });
        Assert.Equal("ab", text);
        Frame(new Event { type = EventType.KeyDown, keyCode = KeyCode.Backspace });
        Assert.Equal("a", text);
        Frame(new Event { type = EventType.KeyDown, keyCode = KeyCode.Return });
        Assert.False(SctLayout.IsTyping);
    }

    [Fact]
    public void A_scroll_area_moves_with_the_wheel_within_its_content()
    {
        var layout = new SctLayout();
        bool Frame(Event e)
        {
            Event.current = e;
            GUI.Drawn.Clear();
            layout.Begin(new Rect(0, 0, 300, 400), 6);
            layout.BeginScroll(200);
            layout.Label("1\n2\n3");
            layout.Space(414);
            bool clicked = layout.Button("end");
            layout.EndScroll();
            layout.End();
            return clicked;
        }
        // A Layout event lets the scroll area measure its content first. The three-line label is
        // 54 high, so 54 + 4 + 414 puts end at 472, and width 292 leaves room for the 6-wide bar
        // at x 294.
        Frame(Send(EventType.Layout));
        Assert.Equal((0f, 0f, 292f, 54f), At("1\n2\n3"));
        Assert.Equal((0f, 472f, 292f, 24f), At("end"));

        Event wheel = Send(EventType.ScrollWheel, 10, 10);
        wheel.delta = new Vector2(0, 7.5f);
        // A wheel delta of 7.5 scrolls by 150, so end moves from 472 to 322.
        Frame(wheel);
        Assert.Equal((0f, 322f, 292f, 24f), At("end"));
        // Height 200 and content 500: a thumb of 80, 60 below the top at offset 150.
        Assert.Equal(new Rect(294, 60, 6, 80), GUI.Drawn.Find(d => d.kind == "sct.scrollthumb").rect);

        wheel = Send(EventType.ScrollWheel, 10, 10);
        wheel.delta = new Vector2(0, 100);
        // A delta of 100 is held at the largest offset, 500 - 200 = 300, which puts end at 172, so
        // the click at y 180 hits it.
        Frame(wheel);
        Assert.Equal((0f, 172f, 292f, 24f), At("end"));
        Assert.True(Frame(Send(EventType.MouseDown, 100, 180)));
    }
}
