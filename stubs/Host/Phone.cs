// Stand-in for the phone (the Android device and Xamarin's renderers are not rebuilt here). It points
// Common_Datas.connStr at the database of the setting, loads `new App()` as MainActivity does, pumps the UI thread,
// shows the top page, popups, toasts and alerts as text, and takes the person's commands:
//   type NAME TEXT | done NAME (Completed) | click NAME-or-TEXT | tap NAME | select LIST ROW | refresh LIST
//   check TEXT (radio) | answer yes/no | back | camera FILE.pgm | wait SECONDS | show
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using MiroLor;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace MiroLor.Host
{
    public sealed class Phone
    {
        public const string LocalDatabase = "Server=127.0.0.1;Port=3307;User ID=mirolor;Password=mirolor;Database=TeldalorWeb;ConnectionTimeout=5";
        public readonly UiThread Ui = new UiThread();
        public readonly List<string> Opened = new List<string>();
        readonly List<string> notes = new List<string>();
        int errorsShown;

        public Phone(string connection)
        {
            Common_Datas.connStr = connection;
            Launcher.Opened += uri => { if (UiThread.Main == Ui) Opened.Add(uri); };
        }

        public string Start()
        {
            Ui.Run(() => new App());
            return Screen();
        }

        public string Do(string command)
        {
            var parts = command.Trim().Split(' ', 2);
            var argument = parts.Length > 1 ? parts[1].Trim() : "";
            var first = argument.Split(' ', 2);
            switch (parts[0])
            {
                case "type":
                    var input = Find<InputView>(first[0]);
                    Ui.Run(() => { input.Focus(); input.Text = first.Length > 1 ? new string(first[1].Take(input.MaxLength).ToArray()) : ""; });
                    break;
                case "done": var done = Find<InputView>(argument); Ui.Run(done.SendCompleted); break;
                case "click": var button = Find<Button>(argument); Ui.Run(button.SendClicked); break;
                case "tap":
                    var view = Find<View>(argument);
                    Ui.Run(() => { foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) tap.SendTapped(view); });
                    break;
                case "select":
                    var list = Find<ListView>(first[0]);
                    Ui.Run(() => list.SelectedItem = list.Cells[int.Parse(first[1])].BindingContext);
                    break;
                case "refresh": var refreshed = Find<ListView>(argument); Ui.Run(refreshed.BeginRefresh); break;
                case "check": var radio = Find<RadioButton>(argument); Ui.Run(() => radio.IsChecked = true); break;
                case "answer": var alert = Application.Current.Alerts.First(); Ui.Run(() => alert.Answer(argument == "yes" || argument == "ok")); break;
                case "back": Ui.Run(Back); break;
                case "camera": var scanner = Walk(Top()).OfType<ZXingScannerView>().First(); Ui.Run(() => Camera(scanner, argument)); break;
                case "wait": Ui.Run(null, double.Parse(argument, System.Globalization.CultureInfo.InvariantCulture)); break;
                case "show": break;
                default: throw new ArgumentException("알 수 없는 명령: " + parts[0]);
            }
            return Screen();
        }

        // The hardware back key, as Android hands it on: a popup that light dismiss allows closes, then the pages.
        void Back()
        {
            var app = Application.Current;
            if (Popups.LastOrDefault() is Popup<object> popup) { if (popup.IsLightDismissEnabled) popup.LightDismiss(); return; }
            var modal = app.ModalStack.LastOrDefault();
            if (modal != null) { if (!modal.SendBackButtonPressed()) app.Navigation.PopModalAsync(); }
            else if (!app.MainPage.SendBackButtonPressed()) notes.Add("(뒤로: 앱이 닫힙니다)");
        }

        // A binary PGM (P5) picture held before the camera: two frames of it, handed to the scanner that is shown.
        void Camera(ZXingScannerView scanner, string file)
        {
            var bytes = File.ReadAllBytes(file);
            var header = new List<string>();
            var at = 0;
            while (header.Count < 4)
            {
                var start = at;
                while (!char.IsWhiteSpace((char)bytes[at])) at++;
                header.Add(Encoding.ASCII.GetString(bytes, start, at - start));
                while (header.Count < 4 && char.IsWhiteSpace((char)bytes[at])) at++;
            }
            int width = int.Parse(header[1]), height = int.Parse(header[2]);
            var frame = bytes.Skip(at + 1).Take(width * height).ToArray();
            var read = scanner.SendFrame(frame, width, height);
            read |= scanner.SendFrame(frame, width, height);
            if (!read) notes.Add("(바코드를 읽지 못했습니다)");
        }

        static List<VisualElement> Popups => Application.Current.Popups.Where(p => !(p is Pop_ToastString)).ToList();
        static VisualElement Top() => Popups.LastOrDefault() ?? Application.Current.TopPage;

        // A control of the top page or popup, by its name, or an unnamed one by its text.
        public T Find<T>(string name) where T : Element
        {
            var top = Top();
            var named = Names(top).FirstOrDefault(n => n.Value == name).Key as T;
            return named ?? Walk(top).OfType<T>().FirstOrDefault(e => Text(e) == name || (e as RadioButton)?.Content as string == name)
                ?? throw new ArgumentException($"{top.GetType().Name} 에 {name} 이(가) 없습니다.");
        }

        static Dictionary<Element, string> Names(object owner)
        {
            var names = new Dictionary<Element, string>();
            for (var type = owner.GetType(); type != null && type.Assembly == typeof(App).Assembly; type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (field.GetValue(owner) is Element e && !names.ContainsKey(e)) names[e] = field.Name;
            return names;
        }

        static IEnumerable<Element> Walk(Element element)
        {
            if (element == null || element is VisualElement v && !v.IsVisible) yield break;
            yield return element;
            IEnumerable<Element> children;
            switch (element)
            {
                case Layout<View> layout: children = layout.Children; break;
                case ContentPage page: children = new[] { page.Content }; break;
                case ContentView view: children = new[] { view.Content }; break;
                case Popup<object> popup: children = new[] { popup.Content }; break;
                case ListView list: children = new[] { list.Header as Element }; break;
                default: children = new Element[0]; break;
            }
            foreach (var child in children) foreach (var e in Walk(child)) yield return e;
        }

        static string Text(Element e)
        {
            switch (e)
            {
                case Label l: return l.Text;
                case Button b: return b.Text;
                case InputView i: return i.Text;
                default: return null;
            }
        }

        static string Line(Element e)
        {
            switch (e)
            {
                case Label l when !string.IsNullOrEmpty(l.Text): return l.Text + (l.TextColor.Equals(Color.Default) ? "" : " {" + l.TextColor + "}");
                case Button b: return "[" + b.Text + "]";
                case InputView i: return "<" + i.Text + ">";
                case Image i: return "(그림 " + i.Source + ")";
                case RadioButton r: return (r.IsChecked ? "(x) " : "( ) ") + r.Content;
                case ZXingScannerView s: return "(카메라" + (s.IsScanning ? " 스캔중)" : ")");
                case ListView list: return "목록" + (list.IsRefreshing ? " (새로고침중)" : "") + string.Concat(list.Cells.Select((c, i) => "\n    #" + i + " " + Row((ViewCell)c)));
                default: return null;
            }
        }

        // A list row: its labels' texts, and the first label's colour when the cell sets one.
        static string Row(ViewCell cell)
        {
            var labels = Walk(cell.View).OfType<Label>().ToList();
            var color = labels.First().TextColor;
            return string.Join(" | ", labels.Select(l => l.Text)) + (color.Equals(Color.Default) ? "" : " {" + color + "}");
        }

        static void Render(StringBuilder screen, VisualElement owner, string title)
        {
            screen.AppendLine(title + " " + owner.GetType().Name);
            var names = Names(owner);
            foreach (var e in Walk(owner))
            {
                var line = Line(e);
                if (line != null) screen.AppendLine("  " + (names.TryGetValue(e, out var name) ? name + ": " : "") + line);
            }
        }

        public string Screen()
        {
            var app = Application.Current;
            var screen = new StringBuilder();
            Render(screen, app.TopPage, "==");
            foreach (var popup in Popups) Render(screen, popup, "-- 팝업");
            foreach (var toast in app.Popups.OfType<Pop_ToastString>()) screen.AppendLine("** 알림: " + Walk(toast).OfType<Label>().First().Text);
            foreach (var alert in app.Alerts) screen.AppendLine($"?? {alert.Title}: {alert.Message} [{alert.Accept ?? ""}/{alert.Cancel}]");
            foreach (var uri in Opened) screen.AppendLine("=> 열린 주소: " + uri);
            foreach (var error in Ui.Errors.Skip(errorsShown)) screen.AppendLine("!! 앱 오류: " + error.GetType().Name + ": " + error.Message);
            errorsShown = Ui.Errors.Count;
            foreach (var note in notes) screen.AppendLine(note);
            notes.Clear();
            return screen.ToString();
        }
    }
}
