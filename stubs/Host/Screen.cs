// The screen as text (part of the phone stand-in, see Phone.cs): the page in front, or the open
// alert, with its title, toolbar items and the visible text of its views in order. What can be
// tapped or typed into is numbered [n] ([-] when disabled); Tap and Type act on those numbers as a
// finger and the keyboard or a picker dialog do. Views whose handler the app registers itself get
// it, and what that handler shows (Android views) is drawn and tapped instead.
using System.Collections;
using System.Globalization;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using BarcodeScanning;
using Microsoft.Maui.Platform;
using NativeView = Android.Views.View;

namespace Host;

public sealed partial class Phone
{
    static readonly MethodInfo SendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.NonPublic | BindingFlags.Instance)!;
    readonly List<string> _lines = [];
    readonly List<(Action? Tap, Action<string>? Type)> _targets = [];
    readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> _items = [];

    /// <summary>The screen as text; its numbers are those that Tap and Type take.</summary>
    public string Screen()
    {
        Run(Draw);
        return string.Join("\n", _lines);
    }

    public void Tap(int number) => Act(Target(number).Tap ?? throw new InvalidOperationException($"{number} is typed into: type {number} TEXT"));

    /// <summary>Types into an entry, editor or search bar (then leaves it), or picks a choice (its text or number) or a date or time.</summary>
    public void Type(int number, string text)
    {
        var type = Target(number).Type ?? throw new InvalidOperationException($"{number} is tapped: tap {number}");
        Act(() => type(text));
    }

    (Action? Tap, Action<string>? Type) Target(int number) =>
        Free() && number > 0 && number <= _targets.Count ? _targets[number - 1] : throw new InvalidOperationException($"No {number} on this screen.");

    void Draw()
    {
        _lines.Clear();
        _targets.Clear();
        var page = Page;
        var menu = Window.Page is FlyoutPage { IsPresented: false } && Window.Navigation.ModalStack.Count == 0 ? "  (menu)" : "";
        _lines.Add($"== {(string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title)} =={menu}");
        if (_dialogs.Count > 0)
        {
            Put("", _dialogs[^1].Text);
            return;
        }
        var toolbar = new List<string>();
        for (Element? element = page; element is not null; element = element.Parent)
        {
            if (element is Page owner)
                toolbar.AddRange(owner.ToolbarItems.Select(item => Number(item.IsEnabled, ((IMenuItemController)item).Activate) + (Readable(item.Text) ?? Name(item.IconImageSource) ?? item.AutomationId ?? "icon")));
        }
        if (toolbar.Count > 0) _lines.Add("toolbar: " + string.Join("  ", toolbar));
        if (NavigationPage.GetTitleView(page) is { } title) Walk(title, "");
        foreach (var child in Children(page)) Walk(child, "");
    }

    void Walk(Element element, string pad)
    {
        if (element is VisualElement { IsVisible: false } or VisualElement { Opacity: <= 0 }) return;
        var view = element as View;
        // A tap reaches every tap recognizer of the view, as on the phone.
        var taps = view?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() ?? [];
        Wrap(taps.Count == 0 ? null : Number(view!.IsEnabled, () => taps.ForEach(tap => SendTapped.Invoke(tap, [view, null]))), pad, inner => Draw(element, inner),
            () => SemanticProperties.GetDescription(element) ?? element.AutomationId ?? Describe(element) ?? element.GetType().Name);
    }

    /// <summary>Draws what <paramref name="draw"/> puts under a number (or "- " for a list item), or the fallback when it puts nothing.</summary>
    void Wrap(string? number, string pad, Action<string> draw, Func<string?>? fallback = null)
    {
        var start = _lines.Count;
        draw(number is null ? pad : pad + "  ");
        if (number is null) return;
        if (_lines.Count == start && fallback?.Invoke() is { } text) _lines.Add($"{pad}({text})");
        if (_lines.Count > start) _lines[start] = pad + number + _lines[start].TrimStart();
    }

    void Draw(Element element, string pad)
    {
        if (element is View view && Native(view) is { } native)
        {
            DrawNative(native, pad);
            return;
        }
        switch (element)
        {
            case Label label:
                Put(pad, Text(label));
                break;
            case Button button:
                Put(pad, Number(button.IsEnabled, Press(button)) + $"({Readable(button.Text) ?? Name(button.ImageSource) ?? button.AutomationId ?? "icon"})");
                break;
            case ImageButton button:
                Put(pad, Number(button.IsEnabled, Press(button)) + $"({Name(button.Source) ?? button.AutomationId ?? "icon"})");
                break;
            case InputView input:
                var shown = input is Entry { IsPassword: true } ? new string('*', input.Text?.Length ?? 0) : input.Text;
                Put(pad, Number(input.IsEnabled, null, text => Type(input, text)) + (input switch { Editor => "editor", SearchBar => "search", _ => "entry" })
                    + $": \"{shown}\"" + (string.IsNullOrEmpty(input.Text) && !string.IsNullOrEmpty(input.Placeholder) ? $" ({input.Placeholder})" : ""));
                break;
            case Picker picker:
                Put(pad, Number(picker.IsEnabled, null, choice => Pick(picker, choice)) + $"picker {picker.Title}: {(picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : "-")}"
                    + $"  [{string.Join(" | ", picker.Items.Take(30))}{(picker.Items.Count > 30 ? " | ..." : "")}]");
                break;
            case DatePicker date:
                Put(pad, Number(date.IsEnabled, null, text => Focus(date, () => date.Date = DateTime.Parse(text, CultureInfo.InvariantCulture))) + $"date: {date.Date:yyyy-MM-dd}");
                break;
            case TimePicker time:
                Put(pad, Number(time.IsEnabled, null, text => Focus(time, () => time.Time = TimeSpan.Parse(text, CultureInfo.InvariantCulture))) + $"time: {time.Time:hh\\:mm}");
                break;
            case Switch toggle:
                Put(pad, Number(toggle.IsEnabled, () => toggle.IsToggled = !toggle.IsToggled) + $"switch: {(toggle.IsToggled ? "on" : "off")}");
                break;
            case CheckBox box:
                Put(pad, Number(box.IsEnabled, () => box.IsChecked = !box.IsChecked) + $"checkbox: {(box.IsChecked ? "on" : "off")}");
                break;
            case RadioButton radio:
                Put(pad, Number(radio.IsEnabled, () => radio.IsChecked = true) + $"radio {(radio.IsChecked ? "(o)" : "( )")} {radio.Content as string}");
                break;
            case ActivityIndicator { IsRunning: true }:
                Put(pad, "(busy)");
                break;
            case WebView web:
                Put(pad, web.Source is HtmlWebViewSource html ? Html(html.Html) : $"(web page {(web.Source as UrlWebViewSource)?.Url})");
                break;
            case CameraView { CameraEnabled: true }:
                Put(pad, "(camera: scan TEXT)");
                break;
            case ListView list:
                DrawList(list, pad);
                break;
            case ItemsView items:
                DrawItems(items, pad);
                break;
            default:
                foreach (var child in Children(element)) Walk(child, pad);
                break;
        }
    }

    /// <summary>A ListView's rows, through the cells it makes itself; a tap raises its ItemTapped (and ItemSelected).</summary>
    void DrawList(ListView list, string pad)
    {
        Extra(list, list.Header, pad);
        var rows = list.TemplatedItems;
        for (var i = 0; i < rows.Count; i++)
        {
            if (!list.IsGroupingEnabled)
            {
                var (row, cell) = (i, rows[i]);
                DrawCell(cell, () => list.NotifyRowTapped(row, cell), pad);
                continue;
            }
            var (groupIndex, group) = (i, ((ITemplatedItemsList<Cell>)rows).GetGroup(i));
            if (group.HeaderContent is { } header) DrawCell(header, null, pad);
            for (var j = 0; j < group.Count; j++)
            {
                var (row, cell) = (j, group[j]);
                DrawCell(cell, () => list.NotifyRowTapped(groupIndex, row, cell), pad);
            }
        }
        Extra(list, list.Footer, pad);
    }

    void DrawCell(Cell cell, Action? tap, string pad) => Wrap(tap is null ? null : Number(cell.IsEnabled, tap), pad, inner =>
    {
        if (cell is ViewCell { View: { } view }) Walk(view, inner);
        else if (cell is TextCell text) Put(inner, $"{text.Text}\n{text.Detail}");
        else if (cell is SwitchCell toggle) Put(inner, Number(cell.IsEnabled, () => toggle.On = !toggle.On) + $"{toggle.Text}: {(toggle.On ? "on" : "off")}");
    });

    /// <summary>A CollectionView's items, made from its templates; a tap selects the item as its selection mode allows.</summary>
    void DrawItems(ItemsView items, string pad)
    {
        var structured = items as StructuredItemsView;
        Extra(items, structured?.Header, pad);
        var source = items.ItemsSource?.Cast<object>().ToList() ?? [];
        if (source.Count == 0) Extra(items, items.EmptyView, pad);
        foreach (var item in source)
        {
            if (items is not GroupableItemsView { IsGrouped: true } grouped)
            {
                DrawItem(items, item, items.ItemTemplate, pad);
                continue;
            }
            Walk(Make(items, item, grouped.GroupHeaderTemplate), pad);
            foreach (var child in (IEnumerable)item) DrawItem(items, child, items.ItemTemplate, pad);
        }
        Extra(items, structured?.Footer, pad);
    }

    void DrawItem(ItemsView items, object item, DataTemplate? template, string pad) =>
        Wrap(items is SelectableItemsView { SelectionMode: not SelectionMode.None } selectable ? Number(items.IsEnabled, () => Select(selectable, item)) : "- ",
            pad, inner => Walk(Make(items, item, template), inner));

    /// <summary>The item's view, made once from the template (or the selector's) with the item as its binding context.</summary>
    View Make(ItemsView items, object item, DataTemplate? template)
    {
        var made = _items.GetOrCreateValue(items);
        if (made.TryGetValue(item, out var view)) return view;
        view = (template is DataTemplateSelector selector ? selector.SelectTemplate(item, items) : template)?.CreateContent() as View ?? new Label { Text = item.ToString() };
        items.AddLogicalChild(view);
        view.BindingContext = item;
        return made[item] = view;
    }

    static void Select(SelectableItemsView items, object item)
    {
        if (items.SelectionMode == SelectionMode.Single) items.SelectedItem = item;
        else if (!items.SelectedItems.Remove(item)) items.SelectedItems.Add(item);
    }

    void Extra(Element owner, object? extra, string pad)
    {
        if (extra is View view)
        {
            if (view.Parent is null) owner.AddLogicalChild(view);
            Walk(view, pad);
        }
        else if (extra is string text) Put(pad, text);
    }

    /// <summary>The Android view of a view whose handler the app registers itself (made on first sight), if it has one.</summary>
    NativeView? Native(View view)
    {
        try
        {
            if (view.Handler is null && _context.Handlers.GetHandlerType(view.GetType()) is { } type && !type.Assembly.FullName!.StartsWith("Microsoft.Maui"))
                view.ToHandler(_context);
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine($"! {view.GetType().Name}'s handler: {ex.Message}");
        }
        return view.Handler?.PlatformView as NativeView;
    }

    void DrawNative(NativeView view, string pad)
    {
        switch (view)
        {
            case Android.Widget.CompoundButton button:
                var radio = button is Android.Widget.RadioButton;
                Put(pad, Number(true, () =>
                {
                    // As Android's performClick: the button toggles (a radio button only turns on), then its click listeners run.
                    button.Checked = radio || !button.Checked;
                    button.PerformClick();
                }) + (radio ? $"radio {(button.Checked ? "(o)" : "( )")} {button.Text}" : $"{(button is Android.Widget.CheckBox ? "checkbox" : "switch")}: {(button.Checked ? "on" : "off")} {button.Text}"));
                break;
            case Android.Widget.TextView text:
                Put(pad, text.Text);
                break;
            case Android.Widget.ImageView image:
                var resource = typeof(_Microsoft.Android.Resource.Designer.ResourceConstant.Drawable).GetFields().FirstOrDefault(field => Equals(field.GetValue(null), image.ImageResource));
                Put(pad, Number(true, () => image.PerformClick()) + $"({resource?.Name ?? "image"})");
                break;
            case Android.Views.ViewGroup group:
                for (var i = 0; i < group.ChildCount; i++) DrawNative(group.GetChildAt(i)!, pad);
                break;
        }
    }

    string Number(bool enabled, Action? tap, Action<string>? type = null)
    {
        if (!enabled) return "[-] ";
        _targets.Add((tap, type));
        return $"[{_targets.Count}] ";
    }

    void Put(string pad, string? text)
    {
        if (Readable(text) is { } shown) _lines.AddRange(shown.Split('\n').Select(line => pad + line.Trim()));
    }

    /// <summary>A finger on a button: it is pressed, released, then clicked.</summary>
    static Action Press(IButtonController button) => () =>
    {
        button.SendPressed();
        button.SendReleased();
        button.SendClicked();
    };

    /// <summary>The text without icon-font glyphs (private-use characters), which show no letters.</summary>
    static string? Readable(string? text) => Regex.Replace(text ?? "", "[\uE000-\uF8FF]", "").Trim() is { Length: > 0 } shown ? shown : null;

    static string? Text(Label label)
    {
        var text = label.FormattedText is { } formatted ? string.Concat(formatted.Spans.Select(span => span.Text)) : label.Text;
        return label.TextType == TextType.Html ? Html(text) : text;
    }

    static string? Html(string? html) => html is null ? null : WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(html, @"<br\s*/?>|</p>", "\n"), "<[^>]+>", ""));

    static string? Name(ImageSource? source) => source switch
    {
        FileImageSource file => Path.GetFileNameWithoutExtension(file.File),
        UriImageSource => "image",
        _ => null,
    };

    static string? Describe(Element element) => element is Image image ? Name(image.Source) ?? "image" : Children(element).Select(Describe).FirstOrDefault(text => text is not null);

    static IEnumerable<Element> Children(Element element) => ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>();

    /// <summary>Types as the keyboard does: the view gets the focus, takes the text, the keyboard's done key completes it, and it loses the focus.</summary>
    static void Type(InputView input, string text) => Focus(input, () =>
    {
        input.Text = text.Length > input.MaxLength ? text[..input.MaxLength] : text;
        (input as Entry)?.SendCompleted();
        (input as Editor)?.SendCompleted();
        (input as SearchBar)?.OnSearchButtonPressed();
    });

    static void Pick(Picker picker, string choice)
    {
        var index = picker.Items.ToList().FindIndex(item => string.Equals(item, choice, StringComparison.OrdinalIgnoreCase));
        if (index < 0 && int.TryParse(choice, out var number) && number > 0 && number <= picker.Items.Count) index = number - 1;
        if (index < 0) throw new InvalidOperationException($"No choice \"{choice}\".");
        Focus(picker, () => picker.SelectedIndex = index);
    }

    /// <summary>The view has the focus while it changes, as while a keyboard or a picker dialog is open.</summary>
    static void Focus(View view, Action change)
    {
        ((IView)view).IsFocused = true;
        change();
        ((IView)view).IsFocused = false;
    }
}
