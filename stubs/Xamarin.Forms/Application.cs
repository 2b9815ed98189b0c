// Stand-in for Xamarin.Forms Application: Current, MainPage (sends Appearing), modal stack, Resources, Properties kept in a JSON file, OnStart/OnSleep/OnResume driven by SendStart/SendSleep/SendResume.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public class Application : Element
    {
        static readonly JsonSerializerOptions s_json = new JsonSerializerOptions { IncludeFields = true };
        static readonly object s_saveLock = new object();

        readonly List<Page> _modalPages = new List<Page>();
        Page _mainPage;
        ResourceDictionary _resources;
        IDictionary<string, object> _properties;

        public Application()
        {
            Current = this;
        }

        public static Application Current { get; set; }

        // Where Properties are kept between runs: LocalApplicationData/SyvoLio/properties.json.
        public static string PropertiesFilePath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "SyvoLio", "properties.json");

        public Page MainPage
        {
            get => _mainPage;
            // The stub raises Appearing on the new page, and Disappearing on the old page and the
            // dropped modal pages, itself and at once; in Xamarin.Forms the platform's renderer
            // raises these events as the page is shown.
            set
            {
                if (value == null)
                    throw new ArgumentNullException(nameof(value));
                if (_mainPage == value)
                    return;
                var old = _mainPage;
                var oldModals = _modalPages.ToList();
                _modalPages.Clear();
                OnPropertyChanging();
                _mainPage = value;
                AddLogicalChild(value);
                OnPropertyChanged();
                foreach (var modal in Enumerable.Reverse(oldModals))
                {
                    modal.SendDisappearing();
                    RemoveLogicalChild(modal);
                }
                old?.SendDisappearing();
                if (old != null)
                    RemoveLogicalChild(old);
                value.SendAppearing();
            }
        }

        internal ResourceDictionary ResourcesIfCreated => _resources;

        public ResourceDictionary Resources { get => _resources ?? (_resources = new ResourceDictionary()); set => _resources = value; }

        internal IReadOnlyList<Page> ModalPages => _modalPages.ToList();

        Page TopPage => _modalPages.LastOrDefault() ?? _mainPage;

        /// <summary>
        /// Completes at once and raises the page events itself; Xamarin.Forms pushes through the
        /// platform, which animates and raises them.
        /// </summary>
        internal Task PushModal(Page page)
        {
            if (page == null)
                throw new ArgumentNullException(nameof(page));
            var top = TopPage;
            _modalPages.Add(page);
            AddLogicalChild(page);
            top?.SendDisappearing();
            page.SendAppearing();
            return Task.CompletedTask;
        }

        internal Task<Page> PopModal()
        {
            if (_modalPages.Count == 0)
                throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
            var page = _modalPages[_modalPages.Count - 1];
            _modalPages.RemoveAt(_modalPages.Count - 1);
            page.SendDisappearing();
            TopPage?.SendAppearing();
            RemoveLogicalChild(page);
            return Task.FromResult(page);
        }

        public IDictionary<string, object> Properties => _properties ?? (_properties = LoadProperties());

        static IDictionary<string, object> LoadProperties()
        {
            var properties = new Dictionary<string, object>();
            try
            {
                var path = PropertiesFilePath;
                if (!File.Exists(path))
                    return properties;
                using (var document = JsonDocument.Parse(File.ReadAllText(path)))
                {
                    foreach (var entry in document.RootElement.EnumerateObject())
                    {
                        try
                        {
                            var type = Type.GetType(entry.Value.GetProperty("type").GetString());
                            if (type != null)
                                properties[entry.Name] = JsonSerializer.Deserialize(entry.Value.GetProperty("value").GetRawText(), type, s_json);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return properties;
        }

        /// <summary>
        /// Writes synchronously on the calling thread and returns a completed task, whereas
        /// Xamarin.Forms saves asynchronously through the platform's deserializer.
        /// </summary>
        public Task SavePropertiesAsync()
        {
            var properties = Properties;
            KeyValuePair<string, object>[] snapshot;
            lock (properties)
                snapshot = properties.ToArray();
            var document = new Dictionary<string, object>();
            foreach (var pair in snapshot)
            {
                if (pair.Value == null)
                    continue;
                var type = pair.Value.GetType();
                document[pair.Key] = new Dictionary<string, object>
                {
                    ["type"] = type.Assembly == typeof(object).Assembly ? type.FullName : type.FullName + ", " + type.Assembly.GetName().Name,
                    ["value"] = pair.Value
                };
            }
            var path = PropertiesFilePath;
            lock (s_saveLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                var temp = path + ".tmp";
                File.WriteAllText(temp, JsonSerializer.Serialize(document, s_json));
                File.Move(temp, path, true);
            }
            return Task.CompletedTask;
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnSleep()
        {
        }

        protected virtual void OnResume()
        {
        }

        // Called by the platform (the Android stand-in) as the app starts, goes to the background and comes back.
        public void SendStart() => OnStart();

        public void SendSleep()
        {
            OnSleep();
            SavePropertiesAsync();
        }

        public void SendResume() => OnResume();
    }
}
