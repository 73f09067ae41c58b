// Stand-in for Mono.Android's Android.Views, Android.Widget, Android.Graphics and Android.Net:
// the views an app looks up, the layout and menu inflaters that build them from its resources, lists, menus and toasts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using AndroidHost;

namespace Android
{
    public static class Resource
    {
        public static class Id
        {
            public const int Home = 16908332;
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int argb) { Argb = argb; }
        public int Argb { get; }
        public static Color Red => new Color(unchecked((int)0xffff0000));
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;
        Uri(string text) { this.text = text; }
        public static Uri Parse(string text) => new Uri(text);
        public string Scheme => text.Contains(':') ? text.Substring(0, text.IndexOf(':')) : null;
        public override string ToString() => text;
    }
}

namespace Android.Views
{
    using Android.App;
    using Android.Widget;

    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum GravityFlags { Start = 8388611, End = 8388613, Left = 3, Right = 5 }

    public class View : Java.Lang.Object
    {
        public int Id { get; set; }
        public Context Context { get; internal set; }
        public ViewGroup Parent { get; internal set; }
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Focusable { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public int BackgroundResource { get; private set; }
        public event EventHandler Click;

        public void SetBackgroundResource(int resid) => BackgroundResource = resid;
        internal bool Clickable => Click != null;

        /// <summary>Shown: it and every parent visible.</summary>
        public bool IsShown => Visibility == ViewStates.Visible && (Parent == null || Parent.IsShown);

        /// <summary>A tap: raises Click only on a view that is enabled and shown.</summary>
        public virtual bool PerformClick()
        {
            // Android's performClick checks neither Enabled nor visibility, and returns true only
            // when a listener is set; here a view with no Click handler still returns true.
            if (!Enabled || !IsShown) return false;
            Click?.Invoke(this, EventArgs.Empty);
            return true;
        }

        public virtual IEnumerable<View> Children => Enumerable.Empty<View>();

        public IEnumerable<View> Descendants() => new[] { this }.Concat(Children.SelectMany(c => c.Descendants()));

        public T FindViewById<T>(int id) where T : View => (T)Descendants().FirstOrDefault(v => v.Id == id);

        internal Fragment FindFragment(int id) => Descendants().OfType<FragmentView>().Select(f => f.Fragment).FirstOrDefault(f => f.Id == id);

        /// <summary>The id's name in the app's resources, as a person reads it on the screen.</summary>
        public string IdName => Id == 0 ? null : AndroidHost.Resources.NameOf(Id);
    }

    public class ViewGroup : View
    {
        internal readonly List<View> children = new List<View>();
        public override IEnumerable<View> Children => children;
        /// <summary>
        /// Android throws when the child already has a parent, but here the child is only
        /// re-parented and stays in its old group's list too.
        /// </summary>
        public void AddView(View child) { child.Parent = this; children.Add(child); }
        /// <summary>
        /// Children keep their Parent here, while Android detaches them.
        /// </summary>
        public void RemoveAllViews() => children.Clear();
    }

    /// <summary>The place of a &lt;fragment&gt; in a layout.</summary>
    public class FragmentView : View
    {
        public Fragment Fragment { get; internal set; }
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        bool IsChecked { get; }
        IMenuItem SetChecked(bool check);
    }

    public interface IMenu
    {
        int Size();
    }

    public class MenuItem : Java.Lang.Object, IMenuItem
    {
        public MenuItem(int id, string title) { ItemId = id; Title = title; }
        public int ItemId { get; }
        public string Title { get; }
        public bool IsChecked { get; private set; }
        public IMenuItem SetChecked(bool check) { IsChecked = check; return this; }
        public override string ToString() => Title;
    }

    public class Menu : Java.Lang.Object, IMenu
    {
        public readonly List<MenuItem> Items = new List<MenuItem>();
        public int Size() => Items.Count;

        /// <summary>Adds the items of a menu resource.</summary>
        internal void Inflate(int menuRes)
        {
            var android = AndroidHost.Resources.AndroidNs;
            foreach (var item in AndroidHost.Resources.Open(menuRes).Descendants("item"))
            {
                // Only id and title are read, and items of submenus land in this one flat list,
                // whereas Android nests them.
                string id = ((string)item.Attribute(android + "id"))?.Split('/').Last();
                Items.Add(new MenuItem(id == null ? 0 : AndroidHost.Resources.IdOf(id), (string)item.Attribute(android + "title")));
            }
        }
    }

    /// <summary>Builds views from layout XML: the element name picks the view type.</summary>
    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context context;
        LayoutInflater(Context context) { this.context = context; }
        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Build(AndroidHost.Resources.Open(resource).Root);
            if (root != null && attachToRoot) { root.AddView(view); return root; }
            return view;
        }

        View Build(XElement element)
        {
            var android = AndroidHost.Resources.AndroidNs;
            string Attr(string name) => (string)element.Attribute(android + name);
            View view;
            if (element.Name.LocalName == "fragment")
            {
                // An unknown fragment class falls back to a bare Fragment, where Android fails to
                // inflate.
                var fragment = (Fragment)Activator.CreateInstance(TypeOf(Attr("name").Replace("com.google.", "")) ?? typeof(Fragment));
                view = new FragmentView { Fragment = fragment };
            }
            else
            {
                var type = TypeOf(element.Name.LocalName);
                // An unknown element becomes a plain ViewGroup, where Android throws an
                // InflateException.
                view = type != null && typeof(View).IsAssignableFrom(type) ? (View)Activator.CreateInstance(type) : new ViewGroup();
            }
            view.Context = context;
            string id = Attr("id");
            if (id != null) view.Id = AndroidHost.Resources.IdOf(id.Split('/').Last());
            if (view is FragmentView holder) holder.Fragment.Id = view.Id;
            if (view is TextView text)
            {
                // Values are taken as written, so a @string/ reference stays literal, unlike
                // Android, which resolves it.
                text.Text = Attr("text") ?? "";
                text.Hint = Attr("hint");
            }
            view.Visibility = Attr("visibility") switch { "gone" => ViewStates.Gone, "invisible" => ViewStates.Invisible, _ => ViewStates.Visible };
            view.Enabled = Attr("enabled") != "false";
            if (view is CompoundButton compound) compound.Checked = Attr("checked") == "true";
            foreach (var child in element.Elements())
                if (view is ViewGroup group) group.AddView(Build(child));
            return view;
        }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        /// <summary>"TextView" is Android.Widget.TextView; "android.support.v7.widget.Toolbar" is Android.Support.V7.Widget.Toolbar.</summary>
        static Type TypeOf(string name)
        {
            if (types.TryGetValue(name, out var found)) return found;
            var assembly = typeof(View).Assembly;
            string Capital(string part) => char.ToUpperInvariant(part[0]) + part.Substring(1);
            var type = name.Contains('.')
                ? assembly.GetType(string.Join(".", name.Split('.').Select(Capital)))
                : assembly.GetType("Android.Widget." + name) ?? assembly.GetType("Android.Views." + name);
            return types[name] = type;
        }
    }
}

namespace Android.Widget
{
    using Android.Graphics;
    using Android.Views;

    public class TextView : View
    {
        string text = "";

        /// <summary>A change of the text clears the error, as Android's editor does.</summary>
        public string Text
        {
            get => text;
            // A null value is stored as null here, while Android's TextView stores an empty
            // string.
            set { if (value != text) Error = null; text = value; }
        }
        public string Hint { get; set; }
        public string Error { get; set; }
        public Color TextColor { get; private set; }
        public void SetTextColor(Color color) => TextColor = color;
    }

    public class EditText : TextView { }
    public class Button : TextView { }
    public class ImageView : View { }
    public class ImageButton : ImageView { }
    public class ProgressBar : View { }
    public class LinearLayout : ViewGroup { }
    public class FrameLayout : ViewGroup { }
    public class RadioGroup : LinearLayout { }

    public class CompoundButton : Button
    {
        bool isChecked;
        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        /// <summary>A tap toggles the button, then raises Click.</summary>
        public override bool PerformClick()
        {
            if (!Enabled || !IsShown) return false;
            Toggle();
            return base.PerformClick();
        }

        protected virtual void Toggle() => Checked = !Checked;

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton { }

    public class RadioButton : CompoundButton
    {
        /// <summary>A radio button only turns on, and turns off the others of its group.</summary>
        protected override void Toggle()
        {
            // Only a tap unchecks the siblings; setting Checked to true directly leaves them on,
            // whereas Android's RadioGroup unchecks the others either way.
            if (Parent is RadioGroup group)
                foreach (var other in group.Children.OfType<RadioButton>()) if (other != this) other.Checked = false;
            Checked = true;
        }
    }

    public class CalendarView : FrameLayout
    {
        public DateTime Date { get; private set; } = DateTime.Today;
        public event EventHandler<DateChangeEventArgs> DateChange;

        /// <summary>A person picks a day.</summary>
        public void Pick(DateTime date)
        {
            Date = date;
            DateChange?.Invoke(this, new DateChangeEventArgs(date.Year, date.Month - 1, date.Day));
        }

        public class DateChangeEventArgs : EventArgs
        {
            public DateChangeEventArgs(int year, int month, int dayOfMonth) { Year = year; Month = month; DayOfMonth = dayOfMonth; }
            public int Year { get; }
            public int Month { get; }
            public int DayOfMonth { get; }
        }
    }

    public class ListView : ViewGroup
    {
        BaseAdapter adapter;
        public BaseAdapter Adapter
        {
            get => adapter;
            set
            {
                adapter?.Lists.Remove(this);
                adapter = value;
                adapter?.Lists.Add(this);
                Refresh();
            }
        }

        /// <summary>A row per adapter position.</summary>
        internal void Refresh()
        {
            RemoveAllViews();
            if (adapter == null) return;
            // Every position gets a fresh row at once with no recycled view, while Android builds
            // only the visible rows and passes a convertView to reuse.
            for (int i = 0; i < adapter.Count; i++) AddView(adapter.GetView(i, null, this));
        }
    }

    public abstract class BaseAdapter : Java.Lang.Object
    {
        internal readonly List<ListView> Lists = new List<ListView>();
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public void NotifyDataSetChanged() { foreach (var list in Lists.ToList()) list.Refresh(); }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        readonly string text;
        Toast(string text) { this.text = text; }
        /// <summary>
        /// The duration is ignored, and Show only records the text for the device's next render.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
        public void Show() => Device.Toasts.Add(text);
    }
}
