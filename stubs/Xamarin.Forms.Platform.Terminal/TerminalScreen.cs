// Part of the terminal stand-in for the phone's Forms platform: the screen and the commands that
// stand for touches. Pages get Appearing and Disappearing as the phone sends them; popups lie over
// the page without hiding it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Rg.Plugins.Popup.Services;

namespace Xamarin.Forms
{
    class TerminalScreen
    {
        const string Help = "Commands: type NAME TEXT | done NAME | tap NAME | row N | tap N NAME | tab TITLE | back | clip TEXT | quit";

        readonly Application app;
        // The rows that the list shows, kept for each item as the phone's renderer keeps them.
        readonly ConditionalWeakTable<object, Cell> cells = new ConditionalWeakTable<object, Cell>();
        Page shown;
        bool quit;

        public TerminalScreen(Application app) => this.app = app;

        public void Run()
        {
            var previous = SynchronizationContext.Current;
            Forms.Loop.Thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(Forms.Loop);
            try
            {
                Console.Out.WriteLine(Help);
                Settle();
                while (!quit)
                {
                    Console.Out.Write("> ");
                    var line = Console.In.ReadLine();
                    if (line == null)
                        break;
                    if (Console.IsInputRedirected)
                        Console.Out.WriteLine(line);
                    Execute(line.Trim().Split(new[] { ' ' }, 3));
                    Settle();
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        void Settle()
        {
            UpdateShownPage();
            Forms.Loop.RunUntilIdle(UpdateShownPage);
            if (!quit)
                Print();
        }

        Page TopPage()
        {
            var page = app.NavigationProxy.ModalStack.LastOrDefault() ?? app.MainPage;
            while (page is NavigationPage || page is TabbedPage)
                page = page is NavigationPage navigation ? navigation.CurrentPage : ((TabbedPage)page).CurrentPage;
            return page;
        }

        void UpdateShownPage()
        {
            Page top;
            while ((top = TopPage()) != shown)
            {
                var old = shown;
                shown = top;
                old?.SendDisappearing();
                top.IsPlatformEnabled = true;
                top.SendAppearing();
            }
        }

        Page ScreenPage => (Page)PopupNavigation.Instance.PopupStack.LastOrDefault() ?? shown;

        IEnumerable<ToolbarItem> ToolbarItems()
        {
            var pages = new List<Page>();
            for (Element e = shown; e is Page page; e = e.Parent)
                pages.Insert(0, page);
            return pages.SelectMany(p => p.ToolbarItems);
        }

        List<Cell> Rows(ListView list) =>
            (list.ItemsSource ?? new object[0]).Cast<object>()
                .Select((item, i) => cells.GetValue(item, _ => list.TemplatedItems.ActivateContent(i, item))).ToList();

        IEnumerable<(Element element, int row)> Visible(Element element, int row = 0)
        {
            if (element is VisualElement visual && (!visual.IsVisible || visual.Opacity == 0))
                yield break;
            yield return (element, row);
            var children = element is ListView list
                ? Rows(list).Select((cell, i) => (cell: (Element)cell, row: i + 1))
                : element.LogicalChildren.Select(child => (cell: child, row));
            foreach (var child in children.ToList())
                foreach (var visible in Visible(child.cell, child.row))
                    yield return visible;
        }

        static string Clean(string text) =>
            new string((text ?? "").Where(c => c < '\uE000' || c > '\uF8FF').ToArray()).Trim();

        static string Field(InputView input, string text, string placeholder, bool password) =>
            (string.IsNullOrEmpty(text) ? $"({placeholder})" : password ? new string('*', text.Length) : text)
            + (input.IsReadOnly ? " (read-only)" : "");

        static string Describe(Element element, int row)
        {
            var name = element.StyleId;
            switch (element)
            {
                case ViewCell _:
                    return $"Row {row}:";
                case Label label:
                    var text = Clean(label.FormattedText?.ToString() ?? label.Text);
                    return text.Length == 0 ? null : name == null ? text : $"{name}: {text}";
                case Entry entry:
                    return $"Entry {name}: {Field(entry, entry.Text, entry.Placeholder, entry.IsPassword)}";
                case Editor editor:
                    return $"Editor {name}: {Field(editor, editor.Text, editor.Placeholder, false)}";
                case Button button:
                    return $"Button {name} {Clean(button.Text)}".TrimEnd() + (button.IsEnabled ? "" : " (disabled)");
                default:
                    return null;
            }
        }

        void Print()
        {
            var page = ScreenPage;
            var output = Console.Out;
            output.WriteLine($"==== {(string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title)} ====");
            if (page == shown)
            {
                if (app.NavigationProxy.ModalStack.Count == 0 && app.MainPage is TabbedPage tabs)
                    output.WriteLine("Tabs: " + string.Join("  ", tabs.Children.Select(c => c == tabs.CurrentPage ? $"[{c.Title}]" : c.Title)));
                var items = ToolbarItems().Select(i => i.Text).ToList();
                if (items.Count > 0)
                    output.WriteLine("Toolbar: " + string.Join("  ", items));
            }
            foreach (var (element, row) in Visible(page))
            {
                var line = Describe(element, row);
                if (line != null)
                    output.WriteLine((row > 0 && !(element is ViewCell) ? "    " : "") + line);
            }
        }

        T Find<T>(string name, int row = 0) where T : Element =>
            Visible(ScreenPage).Where(v => v.row == row && v.element.StyleId == name).Select(v => v.element).OfType<T>().FirstOrDefault();

        void Execute(string[] args)
        {
            string Arg(int i) => args.Length > i ? args[i] : "";
            var rest = string.Join(" ", args.Skip(1));
            switch (args[0])
            {
                case "type":
                    var input = Find<InputView>(Arg(1));
                    var text = Arg(2);
                    if (input == null)
                        Console.Out.WriteLine($"No field {Arg(1)} here.");
                    else if (input.IsReadOnly)
                        Console.Out.WriteLine($"{Arg(1)} is read-only.");
                    else
                        input.SetValue(input is Entry ? Entry.TextProperty : Editor.TextProperty,
                            text.Substring(0, Math.Min(text.Length, input.MaxLength)));
                    break;
                case "done":
                    var field = Find<InputView>(Arg(1));
                    if (field is Entry entry)
                        entry.SendCompleted();
                    else if (field is Editor editor)
                        editor.SendCompleted();
                    else
                        Console.Out.WriteLine($"No field {Arg(1)} here.");
                    break;
                case "tap":
                    var inRow = int.TryParse(Arg(1), out var row) && args.Length == 3;
                    var button = inRow ? Find<Button>(Arg(2), row) : Find<Button>(rest);
                    var item = inRow || ScreenPage != shown ? null : ToolbarItems().FirstOrDefault(i => i.Text == rest);
                    if (button?.IsEnabled == true)
                        button.SendClicked();
                    else if (item?.IsEnabled == true)
                        ((IMenuItemController)item).Activate();
                    else
                        Console.Out.WriteLine(button == null && item == null ? $"No button {rest} here." : $"{rest} is disabled.");
                    break;
                case "row":
                    var list = Visible(ScreenPage).Select(v => v.element).OfType<ListView>().FirstOrDefault();
                    var rows = list == null ? new List<Cell>() : Rows(list);
                    if (int.TryParse(Arg(1), out var n) && n >= 1 && n <= rows.Count)
                        list.NotifyRowTapped(n - 1, rows[n - 1]);
                    else
                        Console.Out.WriteLine($"No row {Arg(1)} here.");
                    break;
                case "tab":
                    var tab = (app.MainPage as TabbedPage)?.Children.FirstOrDefault(c => c.Title == rest);
                    if (tab != null && ScreenPage == shown)
                        ((TabbedPage)app.MainPage).CurrentPage = tab;
                    else
                        Console.Out.WriteLine($"No tab {rest} here.");
                    break;
                case "back":
                    // The popup's OnBackButtonPressed is never asked here, so a popup that would
                    // cancel the back press on a phone still closes.
                    if (PopupNavigation.Instance.PopupStack.Count > 0)
                        PopupNavigation.Instance.PopAsync();
                    else
                        (app.NavigationProxy.ModalStack.LastOrDefault() ?? app.MainPage).SendBackButtonPressed();
                    break;
                case "clip":
                    Xamarin.Essentials.Clipboard.SetTextAsync(rest);
                    break;
                case "quit":
                    quit = true;
                    break;
                default:
                    Console.Out.WriteLine(Help);
                    break;
            }
        }
    }
}
