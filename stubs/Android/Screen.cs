// Stand-in for the phone's touch screen: what a person does (tap, type, choose, go back) and what they see,
// used by the device console (stubs/Device) and the tests.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;

namespace AndroidHost
{
    public static class Screen
    {
        /// <summary>The dialog shown over the activity in front.</summary>
        public static Dialog OpenDialog => Device.Dialogs.LastOrDefault(d => d.Owner == Device.Top);

        /// <summary>The view with that id on the open dialog if there is one, else on the screen.</summary>
        public static T Find<T>(string id) where T : View => Find<T>(id, OpenDialog?.View ?? Device.Top?.ContentView);

        static T Find<T>(string id, View root) where T : View
        {
            int resId = Resources.IdOf(id);
            return resId == 0 ? null : root?.FindViewById<T>(resId);
        }

        /// <summary>What a finger can reach: an open dialog covers the screen.</summary>
        static T Need<T>(string id) where T : View
        {
            var dialog = OpenDialog;
            return Find<T>(id, dialog != null ? dialog.View : Device.Top?.ContentView) ?? throw new ArgumentException("no " + typeof(T).Name + " " + id + " here");
        }

        static void Do(Action action) => Device.Ui.Invoke(action);

        /// <summary>Finds on the UI thread what a person points at; a wrong pointer is the person's error, not the app's.</summary>
        static T Look<T>(Func<T> find)
        {
            T found = default;
            Exception error = null;
            Device.Ui.Invoke(() => { try { found = find(); } catch (ArgumentException e) { error = e; } });
            if (error != null) throw error;
            return found;
        }

        public static void Tap(string id) { var view = Look(() => Need<View>(id)); Do(() => view.PerformClick()); }
        public static void Type(string id, string text) { var view = Look(() => Need<TextView>(id)); Do(() => view.Text = text); }
        public static void Check(string id) { var view = Look(() => Need<CompoundButton>(id)); Do(() => view.PerformClick()); }
        public static void Date(string id, DateTime date) { var view = Look(() => Need<CalendarView>(id)); Do(() => view.Pick(date)); }
        public static void Row(string list, int row, string id)
        {
            var view = Look(() =>
            {
                var rows = Need<ListView>(list).Children.ToList();
                if (row >= rows.Count) throw new ArgumentException(list + " has no row " + row);
                return rows[row].FindViewById<View>(Resources.IdOf(id)) ?? throw new ArgumentException("no " + id + " in that row");
            });
            Do(() => view.PerformClick());
        }
        public static void Button(string text)
        {
            var dialog = Look(() => OpenDialog is Dialog open && open.Buttons.Any(b => b.Text == text) ? open : throw new ArgumentException("no button " + text + " here"));
            Do(() => dialog.Press(text));
        }
        public static void Up() => Do(() => Device.Top.OnOptionsItemSelected(new MenuItem(Android.Resource.Id.Home, "Home")));
        public static void Menu(string title)
        {
            NavigationView navigation = null;
            var item = Look(() =>
            {
                var drawer = Device.Top?.ContentView?.Descendants().OfType<DrawerLayout>().FirstOrDefault(d => d.IsOpen) ?? throw new ArgumentException("no drawer open (up opens it)");
                navigation = drawer.Descendants().OfType<NavigationView>().First();
                return navigation.Menu.Items.FirstOrDefault(i => i.Title == title) ?? throw new ArgumentException("no menu item " + title);
            });
            Do(() => navigation.Select(item));
        }

        /// <summary>Back: cancels the open dialog, else goes to the top activity.</summary>
        public static void Back() => Do(() =>
        {
            // Back dismisses the open dialog without checking whether it can be cancelled, unlike
            // Android, where back closes only a cancelable dialog and cancels it rather than just
            // dismissing it.
            if (OpenDialog != null) OpenDialog.Dismiss();
            else Device.Top?.OnBackPressed();
        });

        /// <summary>As `am start`: the app's activity of that class comes to the front, in a new process if the app's has ended.</summary>
        public static void Start(string activityClass)
        {
            var type = Device.App.GetTypes().FirstOrDefault(t => t.Name == activityClass && typeof(Activity).IsAssignableFrom(t))
                ?? throw new ArgumentException("no activity " + activityClass);
            if (Device.ProcessEnded) Device.StartApp(Device.App, type);
            else Do(() => Device.Application.StartActivity(new Intent(Device.Application, type)));
        }

        /// <summary>What a person sees now, and what was shown since the last look.</summary>
        public static string Render()
        {
            var text = new StringBuilder();
            if (Device.Crash != null) text.AppendLine("*** the app crashed: " + Device.Crash.GetType().FullName + ": " + Device.Crash.Message);
            if (Device.ProcessEnded) text.AppendLine("*** the app's process has ended");
            else Do(() => RenderScreen(text));
            foreach (var toast in Device.Toasts) text.AppendLine("toast: " + toast);
            foreach (var notification in Device.Notifications) text.AppendLine("notification: " + notification);
            foreach (var intent in Device.HandedOn) text.AppendLine("handed to another app: " + intent);
            Device.Toasts.Clear(); Device.Notifications.Clear(); Device.HandedOn.Clear();
            return text.ToString();
        }

        static void RenderScreen(StringBuilder text)
        {
            var top = Device.Top;
            if (top == null) { text.AppendLine("(no app screen)"); return; }
            text.AppendLine("== " + top.GetType().Name + ": " + top.Title);
            if (top.ContentView != null) RenderViews(top.ContentView, "  ", text);
            var dialog = OpenDialog;
            if (dialog != null)
            {
                text.AppendLine("-- dialog: " + dialog.TitleText);
                if (dialog.MessageText != null) text.AppendLine("  " + dialog.MessageText);
                if (dialog.View != null) RenderViews(dialog.View, "  ", text);
                var buttons = dialog.Buttons.Where(b => b.Text != null).Select(b => "[" + b.Text + "]").ToList();
                if (buttons.Count > 0) text.AppendLine("  " + string.Join(" ", buttons));
            }
        }

        static void RenderViews(View view, string indent, StringBuilder text)
        {
            if (view.Visibility != ViewStates.Visible) return;
            if (view is DrawerLayout drawer && !drawer.IsOpen)
            {
                foreach (var child in drawer.Children.Where(c => !(c is NavigationView))) RenderViews(child, indent, text);
                return;
            }
            if (view.IdName != null) text.AppendLine(indent + Describe(view));
            if (view is NavigationView navigation)
                foreach (var item in navigation.Menu.Items) text.AppendLine(indent + "  menu: " + item.Title);
            else if (view is FragmentView { Fragment: MapFragment { Map: GoogleMap map } }) RenderMap(map, indent + "  ", text);
            else if (view is ListView list)
            {
                int row = 0;
                foreach (var child in list.Children)
                {
                    text.AppendLine(indent + "  row " + row++ + ":");
                    RenderViews(child, indent + "    ", text);
                }
            }
            else foreach (var child in view.Children) RenderViews(child, indent, text);
        }

        static string Describe(View view)
        {
            string line = view.IdName;
            string label = view is TextView t ? t.Text
                : !view.Clickable ? null : string.Join(" ", view.Descendants().OfType<TextView>().Where(v => v.Id == 0 && v.IsShown && v.Text != "").Select(v => v.Text));
            if (view is EditText edit && edit.Text == "" && edit.Hint != null) label = "(" + edit.Hint + ")";
            if (!string.IsNullOrEmpty(label)) line += ": " + label;
            if (view is ProgressBar) line += " (busy)";
            if (!view.Enabled) line += " (disabled)";
            if (view is CompoundButton { Checked: true }) line += " (checked)";
            if (view is TextView { Error: string error }) line += " (error: " + error + ")";
            return line;
        }

        static void RenderMap(GoogleMap map, string indent, StringBuilder text)
        {
            string At(Android.Gms.Maps.Model.LatLng p) => p.Latitude.ToString(CultureInfo.InvariantCulture) + ", " + p.Longitude.ToString(CultureInfo.InvariantCulture);
            text.AppendLine(indent + "camera: " + At(map.CameraPosition.Target) + " zoom " + map.CameraPosition.Zoom);
            foreach (var marker in map.Markers) text.AppendLine(indent + "marker: " + marker.Title + " at " + At(marker.Position) + " (" + marker.Snippet + ")");
            foreach (var line in map.Polylines.Where(l => l.Points.Count > 0))
                text.AppendLine(indent + "route: " + string.Join(" -> ", line.Points.Select(At)));
        }
    }
}
