// Stand-in for Xamarin.Forms.Xaml's runtime XAML loader (Extensions.LoadFromXaml): it finds the class's XAML among the
// calling assembly's embedded resources, reads it with System.Xml.Linq and applies it to the instance (the root element
// is that instance): objects, properties (bindable or CLR), attached properties, property elements, content properties,
// resources, styles, triggers, OnPlatform, markup extensions, DataTemplates, x:Name in name scopes and event handlers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
    /// <summary>
    /// Finds a class's XAML differently from Xamarin.Forms, which looks it up through the
    /// assembly's XamlResourceId attributes. Here every .xaml resource in the assembly is parsed
    /// once, indexed by its x:Class, and cached per assembly, so XAML without x:Class can never be
    /// found. Loading then walks the elements recursively. It keeps the chain of enclosing objects
    /// for StaticResource lookups. An attribute whose x:Reference names an element not yet
    /// registered is queued and applied after the whole document has been read.
    /// </summary>
    public static class Extensions
    {
        static readonly Dictionary<Assembly, Dictionary<string, XElement>> Documents = new Dictionary<Assembly, Dictionary<string, XElement>>();

        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            var root = FindXaml(callingType);
            if (root == null)
                throw new XamlParseException($"No embedded XAML resource has x:Class=\"{callingType.FullName}\" in {callingType.Assembly.GetName().Name}");
            XamlLoader.Load(view, root, callingType.Assembly);
            return view;
        }

        static XElement FindXaml(Type callingType)
        {
            var assembly = callingType.Assembly;
            lock (Documents)
            {
                if (!Documents.TryGetValue(assembly, out var byClass))
                {
                    byClass = new Dictionary<string, XElement>();
                    foreach (var name in assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)))
                    {
                        using (var stream = assembly.GetManifestResourceStream(name))
                        {
                            var root = XDocument.Load(stream, LoadOptions.SetLineInfo).Root;
                            var cls = root?.Attribute(XamlLoader.X + "Class")?.Value;
                            if (cls != null)
                                byClass[cls.Trim()] = root;
                        }
                    }
                    Documents[assembly] = byClass;
                }
                return byClass.TryGetValue(callingType.FullName, out var found) ? found : null;
            }
        }
    }

    sealed class XamlLoader
    {
        internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";
        const string FormsUri = "http://xamarin.com/schemas/2014/forms";
        static readonly object Skip = new object();
        static readonly Dictionary<string, Type> TypeCache = new Dictionary<string, Type>();
        static readonly Dictionary<string, List<string>> XmlnsCache = new Dictionary<string, List<string>>();

        readonly object eventRoot;
        readonly INameScope scope;
        readonly XamlLoader outer;
        readonly Assembly assembly;
        readonly List<object> parents;
        readonly Stack<Type> targetTypes = new Stack<Type>();
        readonly List<Action> deferred = new List<Action>();
        readonly HashSet<object> waiting = new HashSet<object>(ReferenceEqualityComparer.Instance);
        bool final;

        XamlLoader(object eventRoot, INameScope scope, XamlLoader outer, Assembly assembly, List<object> parents)
        {
            this.eventRoot = eventRoot;
            this.scope = scope;
            this.outer = outer;
            this.assembly = assembly;
            this.parents = parents;
        }

        sealed class DeferException : Exception
        {
        }

        sealed class Markup
        {
            public string Name;
            public readonly List<object> Positional = new List<object>();
            public readonly List<KeyValuePair<string, object>> Named = new List<KeyValuePair<string, object>>();

            public object Get(string key, int position = -1)
            {
                foreach (var pair in Named)
                    if (pair.Key == key)
                        return pair.Value;
                return position >= 0 && position < Positional.Count ? Positional[position] : null;
            }
        }

        internal static void Load(object view, XElement root, Assembly assembly)
        {
            INameScope scope = null;
            if (view is BindableObject bindable)
            {
                scope = NameScope.GetNameScope(bindable);
                if (scope == null)
                    NameScope.SetNameScope(bindable, scope = new NameScope());
            }
            var loader = new XamlLoader(view, scope ?? new NameScope(), null, assembly, new List<object>());
            loader.parents.Add(view);
            loader.Populate(view, root);
            loader.RunDeferred();
        }

        void RunDeferred()
        {
            final = true;
            for (var i = 0; i < deferred.Count; i++)
                deferred[i]();
            deferred.Clear();
        }

        static bool IsX(XNamespace ns) => ns == X;

        static XamlParseException Error(string message, IXmlLineInfo info, Exception inner = null) => new XamlParseException(message, info, inner);

        #region Objects

        object Create(XElement e)
        {
            var local = e.Name.LocalName;
            if (IsX(e.Name.Namespace))
            {
                if (local == "Static" || local == "Reference" || local == "Type" || local == "Null")
                    return EvalMarkup(ElementMarkup(e, "x:" + local), e, null, null);
                // Of the x: elements, only Static, Reference, Type, Null and the primitive type
                // names are handled. x:Array, which Xamarin.Forms supports, throws here.
                var primitive = XPrimitive(local) ?? throw Error($"x:{local} is not supported", e);
                return Convert(e.Value, primitive, e);
            }
            if (local == "StaticResource" && ResolveType(e.Name, e, false) == null)
                return EvalMarkup(ElementMarkup(e, local), e, null, null);
            if (local == "OnPlatform")
                return CreateOnPlatform(e);

            var type = ResolveType(e.Name, e, true);
            if (type == null)
                return Skip;

            // <Color x:Key="...">#F2F2F2</Color>: text-only content converts to the element's type.
            var text = string.Concat(e.Nodes().OfType<XText>().Select(t => t.Value)).Trim();
            if (text.Length > 0 && !e.HasElements && ContentPropertyName(type) == null)
            {
                var converted = Convert(text, type, e);
                RegisterName(e, converted);
                return converted;
            }

            var targetTypeAttr = e.Attribute("TargetType");
            var targetType = targetTypeAttr == null ? null
                : targetTypeAttr.Value.StartsWith("{", StringComparison.Ordinal) ? (Type)ParseAttributeValue(targetTypeAttr.Value, e, null, null)
                : ResolveTypeName(targetTypeAttr.Value, e);
            object obj;
            try
            {
                var templateCtor = type.GetConstructor(new[] { typeof(Func<object>) });
                if (templateCtor != null)
                    return CreateTemplate(e, templateCtor);
                // x:FactoryMethod is not read: attributes in the x: namespace are skipped, and the
                // object is always built by a constructor. Xamarin.Forms calls the named static
                // method instead.
                var args = e.Element(X + "Arguments")?.Elements().Select(Create).ToArray() ?? new object[0];
                if (args.Length > 0)
                    obj = Activator.CreateInstance(type, args);
                else if (targetType != null && type.GetConstructor(new[] { typeof(Type) }) != null)
                    obj = Activator.CreateInstance(type, targetType);
                else
                {
                    targetTypeAttr = null;
                    obj = Activator.CreateInstance(type);
                }
            }
            catch (Exception ex) when (!(ex is XamlParseException))
            {
                throw Error($"Cannot create {type.FullName}: {(ex as TargetInvocationException)?.InnerException?.Message ?? ex.Message}", e, ex);
            }

            if (targetType != null)
                targetTypes.Push(targetType);
            parents.Add(obj);
            try
            {
                Populate(obj, e, targetTypeAttr);
            }
            finally
            {
                parents.RemoveAt(parents.Count - 1);
                if (targetType != null)
                    targetTypes.Pop();
            }
            // Markup extensions get a null service provider here, both for elements and for
            // attribute syntax. Xamarin.Forms passes a provider that supplies the target object,
            // target property and root object, so an extension that uses it fails or behaves
            // differently here.
            return obj is IMarkupExtension extension ? extension.ProvideValue(null) : obj;
        }

        static Type XPrimitive(string local)
        {
            switch (local)
            {
                case "String": return typeof(string);
                case "Object": return typeof(object);
                case "Boolean": return typeof(bool);
                case "Char": return typeof(char);
                case "Byte": return typeof(byte);
                case "Int16": return typeof(short);
                case "Int32": return typeof(int);
                case "Int64": return typeof(long);
                case "Single": return typeof(float);
                case "Double": return typeof(double);
                case "Decimal": return typeof(decimal);
                case "TimeSpan": return typeof(TimeSpan);
                case "DateTime": return typeof(DateTime);
                case "Uri": return typeof(Uri);
                default: return null;
            }
        }

        static Markup ElementMarkup(XElement e, string name)
        {
            var markup = new Markup { Name = name };
            foreach (var a in e.Attributes().Where(a => !a.IsNamespaceDeclaration))
                markup.Named.Add(new KeyValuePair<string, object>(a.Name.LocalName, a.Value));
            return markup;
        }

        // <OnPlatform x:TypeArguments="x:String"><On Platform="Android" Value="..." /></OnPlatform>: the Android value.
        object CreateOnPlatform(XElement e)
        {
            var typeArgument = e.Attribute(X + "TypeArguments")?.Value;
            var type = typeArgument != null ? ResolveTypeName(typeArgument, e) : typeof(object);
            var platform = Device.RuntimePlatform ?? "Android";
            foreach (var on in e.Elements().Where(c => c.Name.LocalName == "On"))
            {
                var platforms = (on.Attribute("Platform")?.Value ?? "").Split(',').Select(p => p.Trim());
                if (!platforms.Contains(platform, StringComparer.OrdinalIgnoreCase))
                    continue;
                var valueElement = on.Elements().FirstOrDefault(c => c.Name.LocalName == "On.Value")?.Elements().FirstOrDefault();
                object value = valueElement != null ? Create(valueElement) : ParseAttributeValue(on.Attribute("Value")?.Value, on, null, null);
                return Convert(value, type, on);
            }
            var fallback = e.Attribute("Default");
            return fallback != null ? Convert(ParseAttributeValue(fallback.Value, e, null, null), type, e)
                : type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        // DataTemplate/ControlTemplate: a factory that builds the template's subtree anew, with its own name scope.
        object CreateTemplate(XElement e, ConstructorInfo ctor)
        {
            var content = e.Elements().FirstOrDefault(c => !c.Name.LocalName.Contains(".") && !IsX(c.Name.Namespace));
            var snapshot = parents.ToList();
            Func<object> factory = () =>
            {
                if (content == null)
                    return null;
                var loader = new XamlLoader(eventRoot, new NameScope(), this, assembly, snapshot.ToList());
                var view = loader.Create(content);
                if (view is BindableObject bindable)
                    NameScope.SetNameScope(bindable, loader.scope);
                loader.RunDeferred();
                return view;
            };
            var template = ctor.Invoke(new object[] { factory });
            parents.Add(template);
            try
            {
                Populate(template, e, null, content);
            }
            finally
            {
                parents.RemoveAt(parents.Count - 1);
            }
            return template;
        }

        void RegisterName(XElement e, object obj)
        {
            var name = e.Attribute(X + "Name")?.Value;
            if (name == null)
                return;
            scope.RegisterName(name, obj);
            var styleId = obj.GetType().GetProperty("StyleId", BindingFlags.Public | BindingFlags.Instance);
            if (styleId != null && styleId.CanWrite && styleId.PropertyType == typeof(string) && styleId.GetValue(obj) == null)
                styleId.SetValue(obj, name);
        }

        void Populate(object obj, XElement e, XAttribute skipAttribute = null, XElement skipElement = null)
        {
            RegisterName(e, obj);
            // Property before Value, so a Setter's Value converts to the property's type.
            foreach (var a in e.Attributes().OrderBy(a => a.Name.LocalName == "Property" ? 0 : 1))
            {
                if (a == skipAttribute || a.IsNamespaceDeclaration || IsX(a.Name.Namespace))
                    continue;
                ApplyAttribute(obj, a, e);
            }

            // Property elements apply in document order; the content children apply together where the first one stands.
            var contentChildren = e.Elements().Where(c => c != skipElement && !c.Name.LocalName.Contains(".")
                && !(IsX(c.Name.Namespace) && c.Name.LocalName == "Arguments")).ToList();
            foreach (var child in e.Elements())
            {
                if (child.Name.LocalName.Contains("."))
                    ApplyPropertyElement(obj, child);
                else if (contentChildren.Count > 0 && child == contentChildren[0])
                    ApplyContent(obj, e, contentChildren, "");
            }
            var text = e.HasElements ? "" : e.Value.Trim();
            if (text.Length > 0)
                ApplyContent(obj, e, contentChildren, text);
        }

        void ApplyContent(object obj, XElement e, List<XElement> contentChildren, string text)
        {
            var contentName = ContentPropertyName(obj.GetType());
            if (contentName == null)
            {
                if (!IsCollection(obj))
                    throw Error($"{obj.GetType().FullName} has no content property", e);
                foreach (var child in contentChildren)
                    AddCreated(obj, child);
                return;
            }
            if (contentChildren.Count == 0)
            {
                SetMember(obj, contentName, text, e);
                return;
            }
            SetPropertyFromElements(obj, contentName, contentChildren, e);
        }

        // A trigger or condition whose x:Reference waits for the end of the document joins its collection after it.
        void AddCreated(object collection, XElement child)
        {
            var item = Create(child);
            if (item == Skip)
                return;
            if (!(item is Element) && waiting.Contains(item))
                deferred.Add(() => AddToCollection(collection, item, child));
            else
                AddToCollection(collection, item, child);
        }

        static string ContentPropertyName(Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var attribute = t.GetCustomAttributesData().FirstOrDefault(a => a.AttributeType.Name == "ContentPropertyAttribute");
                if (attribute != null && attribute.ConstructorArguments.Count > 0)
                    return attribute.ConstructorArguments[0].Value as string;
            }
            if (typeof(IEnumerable).IsAssignableFrom(type) && !(type.GetProperty("Children") != null))
                return null;
            // Xamarin.Forms takes the content property only from the ContentProperty attribute.
            // Here, when no attribute is found, the first of these public properties the type has
            // is used. An enumerable type without Children gets none, so its child elements are
            // added to it directly.
            return new[] { "Content", "Children", "View", "Setters", "Spans", "GradientStops" }.FirstOrDefault(n => type.GetProperty(n) != null);
        }

        static bool IsCollection(object obj) => obj is IList || obj is ResourceDictionary || obj != null && FindAdd(obj.GetType()) != null;

        static MethodInfo FindAdd(Type type) => type.GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m => m.Name == "Add" && m.GetParameters().Length == 1);

        void AddToCollection(object collection, object item, XElement itemElement)
        {
            if (collection is ResourceDictionary dictionary)
            {
                var key = itemElement.Attribute(X + "Key")?.Value;
                if (key == null)
                {
                    var targetType = item?.GetType().GetProperty("TargetType")?.GetValue(item) as Type;
                    if (targetType == null)
                        throw Error("A resource needs an x:Key", itemElement);
                    key = targetType.FullName;
                }
                dictionary.Add(key, item);
                return;
            }
            var add = FindAdd(collection.GetType());
            if (add != null)
            {
                var itemType = add.GetParameters()[0].ParameterType;
                add.Invoke(collection, new[] { Convert(item, itemType, itemElement) });
            }
            else if (collection is IList list)
                list.Add(item);
            else
                throw Error($"Cannot add {item} to {collection.GetType().FullName}", itemElement);
        }

        #endregion

        #region Properties

        void ApplyAttribute(object obj, XAttribute a, XElement e)
        {
            try
            {
                var name = a.Name.LocalName;
                var dot = name.IndexOf('.');
                if (dot > 0)
                {
                    var ownerNs = a.Name.Namespace == XNamespace.None ? e.GetDefaultNamespace() : a.Name.Namespace;
                    var owner = ResolveType(ownerNs + name.Substring(0, dot), e, false);
                    if (owner == null)
                    {
                        if (IsOtherPlatform(ownerNs.NamespaceName))
                            return;
                        throw Error($"Type {name.Substring(0, dot)} not found in xmlns {ownerNs.NamespaceName}", a);
                    }
                    var propertyName = name.Substring(dot + 1);
                    var value = ParseAttributeValue(a.Value, e, obj, propertyName);
                    if (value == Skip)
                        return;
                    if (owner.IsInstanceOfType(obj))
                        SetMember(obj, propertyName, value, a);
                    else
                        SetAttached(obj, owner, propertyName, value, a);
                }
                else
                {
                    var value = ParseAttributeValue(a.Value, e, obj, name);
                    if (value != Skip)
                        SetMember(obj, name, value, a);
                }
            }
            catch (DeferException)
            {
                waiting.Add(obj);
                var saved = parents.ToList();
                deferred.Add(() =>
                {
                    var current = parents.ToList();
                    parents.Clear();
                    parents.AddRange(saved);
                    ApplyAttribute(obj, a, e);
                    parents.Clear();
                    parents.AddRange(current);
                });
            }
            catch (Exception ex) when (!(ex is XamlParseException))
            {
                throw Error($"{a.Name.LocalName}=\"{a.Value}\": {(ex as TargetInvocationException)?.InnerException?.Message ?? ex.Message}", a, ex);
            }
        }

        // <Owner.Property>children</Owner.Property>
        void ApplyPropertyElement(object obj, XElement p)
        {
            var name = p.Name.LocalName;
            var dot = name.IndexOf('.');
            var owner = ResolveType(p.Name.Namespace + name.Substring(0, dot), p, false);
            if (owner == null)
            {
                if (IsOtherPlatform(p.Name.NamespaceName))
                    return;
                throw Error($"Type {name.Substring(0, dot)} not found in xmlns {p.Name.NamespaceName}", p);
            }
            var propertyName = name.Substring(dot + 1);
            var children = p.Elements().ToList();
            if (owner.IsInstanceOfType(obj))
            {
                SetPropertyFromElements(obj, propertyName, children, p);
                return;
            }
            if (children.Count != 1)
                throw Error($"Attached property {name} takes one value", p);
            var value = Create(children[0]);
            if (value != Skip)
                SetAttached(obj, owner, propertyName, value, p);
        }

        // Sets a property from element values: one assignable value is set, else each value is added to the collection.
        void SetPropertyFromElements(object obj, string propertyName, List<XElement> children, XElement context)
        {
            var bindable = FindBindableProperty(obj.GetType(), propertyName);
            var clr = FindProperty(obj.GetType(), propertyName);
            var propertyType = bindable?.ReturnType ?? clr?.PropertyType ?? throw Error($"No property {propertyName} on {obj.GetType().FullName}", context);
            var writable = bindable != null && !bindable.IsReadOnly || clr != null && clr.CanWrite;
            if (children.Count == 1)
            {
                var probe = children[0];
                var itemType = IsX(probe.Name.Namespace) || probe.Name.LocalName == "OnPlatform" || probe.Name.LocalName.EndsWith("Resource") ? null : ResolveType(probe.Name, probe, false);
                if (writable && (itemType == null || propertyType.IsAssignableFrom(itemType) || !typeof(IEnumerable).IsAssignableFrom(propertyType) || propertyType == typeof(string)))
                {
                    var value = Create(probe);
                    if (value != Skip)
                        SetMember(obj, propertyName, value, probe);
                    return;
                }
            }
            var current = bindable != null && obj is BindableObject b ? b.GetValue(bindable) : clr?.GetValue(obj);
            if (current == null)
            {
                if (!writable || propertyType.IsAbstract || propertyType.IsInterface)
                    throw Error($"{propertyName} on {obj.GetType().FullName} is null and cannot be created", context);
                current = Activator.CreateInstance(propertyType);
                SetMember(obj, propertyName, current, context);
            }
            parents.Add(current);
            try
            {
                foreach (var child in children)
                    AddCreated(current, child);
            }
            finally
            {
                parents.RemoveAt(parents.Count - 1);
            }
        }

        static BindableProperty FindBindableProperty(Type type, string name)
        {
            var field = type.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            if (field != null && typeof(BindableProperty).IsAssignableFrom(field.FieldType))
                return (BindableProperty)field.GetValue(null);
            var property = type.GetProperty(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            return property != null && typeof(BindableProperty).IsAssignableFrom(property.PropertyType) ? (BindableProperty)property.GetValue(null) : null;
        }

        static PropertyInfo FindProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var property = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null && property.GetIndexParameters().Length == 0)
                    return property;
            }
            return null;
        }

        void SetMember(object obj, string name, object value, IXmlLineInfo info)
        {
            var type = obj.GetType();
            var bindableObject = obj as BindableObject;
            var bindable = bindableObject != null ? FindBindableProperty(type, name) : null;
            try
            {
                if (bindable != null)
                {
                    if (value is BindingBase binding && !bindable.ReturnType.IsAssignableFrom(typeof(BindingBase)))
                        bindableObject.SetBinding(bindable, binding);
                    else
                        bindableObject.SetValue(bindable, Convert(value, bindable.ReturnType, info, type, FindProperty(type, name)));
                    return;
                }
                var property = FindProperty(type, name);
                if (property != null && property.CanWrite)
                {
                    var propertyType = property.PropertyType;
                    // A Setter's Value takes the type of its Property.
                    if (name == "Value" && FindProperty(type, "Property")?.GetValue(obj) is BindableProperty target)
                        propertyType = target.ReturnType;
                    property.SetValue(obj, Convert(value, propertyType, info, TargetTypeOrNull() ?? type, property));
                    return;
                }
                var ev = type.GetEvent(name, BindingFlags.Public | BindingFlags.Instance);
                if (ev != null && value is string handler)
                {
                    HookEvent(obj, ev, handler, info);
                    return;
                }
            }
            catch (TargetInvocationException ex)
            {
                throw Error($"Setting {name} on {type.FullName} failed: {ex.InnerException?.Message}", info, ex.InnerException);
            }
            throw Error($"No property, bindable property, or event found for '{name}' on {type.FullName}", info);
        }

        void SetAttached(object obj, Type owner, string name, object value, IXmlLineInfo info)
        {
            var bindable = FindBindableProperty(owner, name);
            if (bindable != null && obj is BindableObject bindableObject)
            {
                if (value is BindingBase binding && !bindable.ReturnType.IsAssignableFrom(typeof(BindingBase)))
                    bindableObject.SetBinding(bindable, binding);
                else
                    bindableObject.SetValue(bindable, Convert(value, bindable.ReturnType, info, obj.GetType()));
                return;
            }
            var setter = owner.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == "Set" + name && m.GetParameters().Length == 2 && m.GetParameters()[0].ParameterType.IsInstanceOfType(obj));
            if (setter == null)
                throw Error($"No attached property {owner.Name}.{name} for {obj.GetType().FullName}", info);
            setter.Invoke(null, new[] { obj, Convert(value, setter.GetParameters()[1].ParameterType, info, obj.GetType()) });
        }

        void HookEvent(object obj, EventInfo ev, string handlerName, IXmlLineInfo info)
        {
            MethodInfo method = null;
            for (var t = eventRoot.GetType(); t != null && method == null; t = t.BaseType)
                method = t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == handlerName && m.GetParameters().Length == ev.EventHandlerType.GetMethod("Invoke").GetParameters().Length);
            if (method == null)
                throw Error($"No method {handlerName} on {eventRoot.GetType().FullName} for event {ev.Name}", info);
            ev.AddEventHandler(obj, Delegate.CreateDelegate(ev.EventHandlerType, eventRoot, method));
        }

        Type TargetTypeOrNull() => targetTypes.Count > 0 ? targetTypes.Peek() : null;

        BindableProperty ResolveBindableProperty(string name, IXmlLineInfo info, XElement e)
        {
            var dot = name.IndexOf('.');
            Type owner;
            if (dot > 0)
            {
                owner = ResolveTypeName(name.Substring(0, dot), e);
                name = name.Substring(dot + 1);
            }
            else
                owner = TargetTypeOrNull() ?? throw Error($"Property \"{name}\" needs a TargetType", info);
            return FindBindableProperty(owner, name) ?? throw Error($"No bindable property {name} on {owner.FullName}", info);
        }

        #endregion

        #region Markup extensions

        object ParseAttributeValue(string raw, XElement e, object target, string property)
        {
            if (raw == null)
                return null;
            if (raw.StartsWith("{}", StringComparison.Ordinal))
                return raw.Substring(2);
            if (!raw.StartsWith("{", StringComparison.Ordinal))
                return raw;
            var i = 0;
            var markup = ParseMarkup(raw, ref i, e);
            return EvalMarkup(markup, e, target, property);
        }

        static Markup ParseMarkup(string s, ref int i, IXmlLineInfo info)
        {
            i++;
            SkipSpaces(s, ref i);
            var start = i;
            while (i < s.Length && !char.IsWhiteSpace(s[i]) && s[i] != '}' && s[i] != ',')
                i++;
            var markup = new Markup { Name = s.Substring(start, i - start) };
            while (true)
            {
                SkipSpaces(s, ref i);
                if (i >= s.Length)
                    throw Error($"Unterminated markup extension: {s}", info);
                if (s[i] == '}')
                {
                    i++;
                    return markup;
                }
                if (s[i] == ',')
                {
                    i++;
                    continue;
                }
                var token = ReadValue(s, ref i, info);
                SkipSpaces(s, ref i);
                if (i < s.Length && s[i] == '=' && token is string key)
                {
                    i++;
                    SkipSpaces(s, ref i);
                    markup.Named.Add(new KeyValuePair<string, object>(key.Trim(), ReadValue(s, ref i, info)));
                }
                else
                    markup.Positional.Add(token);
            }
        }

        static void SkipSpaces(string s, ref int i)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i]))
                i++;
        }

        // A value: a nested {markup}, a 'quoted' or "quoted" string, or text up to , } or =
        static object ReadValue(string s, ref int i, IXmlLineInfo info)
        {
            if (i < s.Length && s[i] == '{')
                return ParseMarkup(s, ref i, info);
            var text = new System.Text.StringBuilder();
            if (i < s.Length && (s[i] == '\'' || s[i] == '"'))
            {
                var quote = s[i++];
                while (i < s.Length && s[i] != quote)
                {
                    if (s[i] == '\\' && i + 1 < s.Length)
                        i++;
                    text.Append(s[i++]);
                }
                i++;
                return text.ToString();
            }
            while (i < s.Length && s[i] != ',' && s[i] != '}' && s[i] != '=')
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                    i++;
                text.Append(s[i++]);
            }
            return text.ToString().Trim();
        }

        object EvalValue(object value, XElement e, object target, string property) =>
            value is Markup markup ? EvalMarkup(markup, e, target, property) : value;

        object EvalMarkup(Markup m, XElement e, object target, string property)
        {
            var colon = m.Name.IndexOf(':');
            var ns = colon < 0 ? e.GetDefaultNamespace() : e.GetNamespaceOfPrefix(m.Name.Substring(0, colon)) ?? throw Error($"Unknown prefix in {m.Name}", e);
            var local = colon < 0 ? m.Name : m.Name.Substring(colon + 1);
            if (IsX(ns))
            {
                switch (local)
                {
                    case "Null":
                        return null;
                    case "Type":
                        return ResolveTypeName((string)EvalValue(m.Get("TypeName", 0), e, target, property), e);
                    case "Static":
                        return EvalStatic((string)EvalValue(m.Get("Member", 0), e, target, property), e);
                    case "Reference":
                        return FindName((string)EvalValue(m.Get("Name", 0), e, target, property), e);
                }
                throw Error($"Markup extension x:{local} is not supported", e);
            }
            if (ns == FormsUri || ResolveType(ns + local + "Extension", e, false) == null && ResolveType(ns + local, e, false) == null)
            {
                switch (local)
                {
                    case "Binding":
                        return CreateBinding(m, e, target, property);
                    case "StaticResource":
                        return FindResource((string)EvalValue(m.Get("Key", 0), e, target, property), e);
                    case "OnPlatform":
                        return EvalValue(m.Get(Device.RuntimePlatform ?? "Android") ?? m.Get("Default"), e, target, property) ?? Skip;
                }
            }
            var type = ResolveType(ns + local + "Extension", e, false) ?? ResolveType(ns + local, e, false)
                ?? throw Error($"Markup extension {m.Name} not found", e);
            var instance = Activator.CreateInstance(type);
            // Custom markup extensions accept only Name=value pairs here, and a positional value
            // throws. Xamarin.Forms assigns a positional value to the extension's ContentProperty,
            // as in {local:Translate Hello}.
            if (m.Positional.Count > 0)
                throw Error($"{m.Name} takes named values only", e);
            foreach (var pair in m.Named)
                SetMember(instance, pair.Key, EvalValue(pair.Value, e, target, property), e);
            return instance is IMarkupExtension extension ? extension.ProvideValue(null) : instance;
        }

        Binding CreateBinding(Markup m, XElement e, object target, string property)
        {
            var binding = new Binding { Path = (EvalValue(m.Get("Path", 0), e, target, property) as string) ?? "." };
            foreach (var pair in m.Named.Where(p => p.Key != "Path"))
                SetMember(binding, pair.Key, EvalValue(pair.Value, e, target, property), e);
            return binding;
        }

        object EvalStatic(string member, XElement e)
        {
            var dot = member.LastIndexOf('.');
            if (dot < 0)
                throw Error($"x:Static needs Type.Member: {member}", e);
            var type = ResolveTypeName(member.Substring(0, dot), e);
            var name = member.Substring(dot + 1);
            // Non-public too: compiled XAML reaches the assembly's internal members (AppResources is internal).
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.FlattenHierarchy;
            var field = type.GetField(name, flags);
            if (field != null)
                return field.GetValue(null);
            var prop = type.GetProperty(name, flags);
            if (prop != null)
                return prop.GetValue(null);
            throw Error($"No static member {name} on {type.FullName}", e);
        }

        object FindResource(string key, XElement e)
        {
            for (var i = parents.Count - 1; i >= 0; i--)
            {
                var owner = parents[i];
                var dictionary = owner as ResourceDictionary ?? ResourcesOf(owner);
                if (dictionary != null && dictionary.TryGetValue(key, out var value))
                    return value;
            }
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                return appValue;
            throw Error($"StaticResource not found for key {key}", e);
        }

        static ResourceDictionary ResourcesOf(object owner)
        {
            var property = owner?.GetType().GetProperty("Resources", BindingFlags.Public | BindingFlags.Instance);
            return property != null && property.PropertyType == typeof(ResourceDictionary) && property.GetIndexParameters().Length == 0
                ? (ResourceDictionary)property.GetValue(owner) : null;
        }

        object FindName(string name, XElement e)
        {
            for (var loader = this; loader != null; loader = loader.outer)
            {
                var found = loader.scope.FindByName(name);
                if (found != null)
                    return found;
            }
            if (!final)
                throw new DeferException();
            throw Error($"x:Reference: no element named {name}", e);
        }

        #endregion

        #region Types

        static bool IsOtherPlatform(string uri)
        {
            var platform = uri.Split(';').Select(p => p.Trim()).FirstOrDefault(p => p.StartsWith("targetPlatform=", StringComparison.Ordinal));
            if (platform != null)
                return !platform.EndsWith("=Android", StringComparison.Ordinal);
            return uri.IndexOf("iOS", StringComparison.Ordinal) >= 0 || uri.IndexOf("UIKit", StringComparison.Ordinal) >= 0;
        }

        // "prefix:Name" or "Name" (default xmlns) -> Type
        Type ResolveTypeName(string qualified, XElement e)
        {
            qualified = qualified.Trim();
            var colon = qualified.IndexOf(':');
            var ns = colon < 0 ? e.GetDefaultNamespace() : e.GetNamespaceOfPrefix(qualified.Substring(0, colon)) ?? throw Error($"Unknown prefix in {qualified}", e);
            var local = colon < 0 ? qualified : qualified.Substring(colon + 1);
            if (IsX(ns))
                return XPrimitive(local) ?? throw Error($"x:{local} is not a known type", e);
            return ResolveType(ns + local, e, false) ?? throw Error($"Type {qualified} not found", e);
        }

        Type ResolveType(XName name, IXmlLineInfo info, bool required)
        {
            var uri = name.NamespaceName;
            var local = name.LocalName;
            if (IsX(name.Namespace))
                return XPrimitive(local);
            if (uri.StartsWith("clr-namespace:", StringComparison.Ordinal) && IsOtherPlatform(uri))
                return null;
            Type type;
            var cacheKey = uri + "|" + local;
            lock (TypeCache)
                if (TypeCache.TryGetValue(cacheKey, out type))
                    return type;
            foreach (var ns in ClrNamespaces(uri))
            {
                type = Assemblies().Select(a => a.GetType(ns + "." + local)).FirstOrDefault(t => t != null);
                if (type != null)
                    break;
            }
            if (type == null && required)
            {
                if (IsOtherPlatform(uri))
                    return null;
                throw Error($"Type {local} not found in xmlns {uri}", info);
            }
            lock (TypeCache)
                TypeCache[cacheKey] = type;
            return type;
        }

        List<string> ClrNamespaces(string uri)
        {
            if (uri.StartsWith("clr-namespace:", StringComparison.Ordinal))
                return new List<string> { uri.Substring("clr-namespace:".Length).Split(';')[0].Trim() };
            lock (XmlnsCache)
            {
                if (XmlnsCache.TryGetValue(uri, out var cached))
                    return cached;
                var result = uri == FormsUri ? new List<string> { "Xamarin.Forms", "Xamarin.Forms.Xaml" } : new List<string>();
                foreach (var a in Assemblies())
                    foreach (var attribute in a.GetCustomAttributesData().Where(d => d.AttributeType.Name == "XmlnsDefinitionAttribute" && d.ConstructorArguments.Count >= 2))
                        if (attribute.ConstructorArguments[0].Value as string == uri && attribute.ConstructorArguments[1].Value is string clr && !result.Contains(clr))
                            result.Add(clr);
                return XmlnsCache[uri] = result;
            }
        }

        // The loaded assemblies plus the calling assembly's references (loaded on demand).
        IEnumerable<Assembly> Assemblies()
        {
            var seen = new HashSet<string>();
            foreach (var a in new[] { assembly, typeof(BindableObject).Assembly }.Concat(AppDomain.CurrentDomain.GetAssemblies()))
                if (!a.IsDynamic && seen.Add(a.FullName))
                    yield return a;
            foreach (var reference in assembly.GetReferencedAssemblies())
            {
                if (seen.Contains(reference.FullName))
                    continue;
                Assembly loaded = null;
                try
                {
                    loaded = Assembly.Load(reference);
                }
                catch (IOException)
                {
                }
                if (loaded != null && seen.Add(loaded.FullName))
                    yield return loaded;
            }
        }

        #endregion

        #region Conversion

        object Convert(object value, Type type, IXmlLineInfo info, Type ownerType = null, MemberInfo member = null)
        {
            if (type == null || type == typeof(object) || value == null && !type.IsValueType)
                return value;
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null)
                return Activator.CreateInstance(type);
            if (type.IsInstanceOfType(value))
                return value;
            try
            {
                if (value is string s)
                    return ConvertString(s, type, info, ownerType, member);
                var implicitOp = FindImplicit(value.GetType(), value.GetType(), type) ?? FindImplicit(type, value.GetType(), type);
                if (implicitOp != null)
                    return implicitOp.Invoke(null, new[] { value });
                if (value is Color color && typeof(Brush).IsAssignableFrom(type))
                    return new SolidColorBrush(color);
                if (type == typeof(string))
                    return string.Format(CultureInfo.InvariantCulture, "{0}", value);
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
                    return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (!(ex is XamlParseException))
            {
                throw Error($"Cannot convert \"{value}\" to {type.FullName}: {ex.Message}", info, ex);
            }
            throw Error($"Cannot convert {value.GetType().FullName} \"{value}\" to {type.FullName}", info);
        }

        static MethodInfo FindImplicit(Type declaring, Type from, Type to) =>
            declaring.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(m =>
                (m.Name == "op_Implicit" || m.Name == "op_Explicit") && m.ReturnType == to && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsAssignableFrom(from));

        object ConvertString(string s, Type type, IXmlLineInfo info, Type ownerType, MemberInfo member)
        {
            if (type == typeof(string))
                return s;
            var t = s.Trim();
            var invariant = CultureInfo.InvariantCulture;
            if (type.IsEnum)
            {
                var parts = t.Split(',').Select(p => System.Convert.ToInt64(Enum.Parse(type, p.Trim(), true), invariant));
                return Enum.ToObject(type, parts.Aggregate(0L, (a, b) => a | b));
            }
            if (type == typeof(Type))
                return ResolveTypeName(t, info as XElement ?? (info as XAttribute)?.Parent);
            if (type == typeof(BindableProperty))
                return ResolveBindableProperty(t, info, info as XElement ?? (info as XAttribute)?.Parent);
            if (type == typeof(bool))
                return bool.Parse(t);
            if (type == typeof(TimeSpan))
                return TimeSpan.Parse(t, invariant);
            if (type == typeof(DateTime))
                return DateTime.Parse(t, invariant);
            if (type == typeof(Uri))
                return new Uri(t, UriKind.RelativeOrAbsolute);
            if (type == typeof(double) || type == typeof(float))
            {
                if (double.TryParse(t, NumberStyles.Float, invariant, out var number))
                    return System.Convert.ChangeType(number, type, invariant);
                // Named font sizes come from the fixed table in Device.GetNamedSize, not from the
                // platform as in Xamarin.Forms. When no owner type is known, they are sized as for
                // a Label: for example, "Default" gives 14.
                if (Enum.TryParse<NamedSize>(t, out var namedSize))
                    return System.Convert.ChangeType(Device.GetNamedSize(namedSize, ownerType ?? typeof(Label)), type, invariant);
            }
            if (type.IsPrimitive || type == typeof(decimal))
                return System.Convert.ChangeType(t, type, invariant);
            var attribute = member?.GetCustomAttribute<TypeConverterAttribute>() ?? type.GetCustomAttribute<TypeConverterAttribute>();
            var converterType = attribute != null ? Type.GetType(attribute.ConverterTypeName) : null;
            if (converterType != null)
                return ((TypeConverter)Activator.CreateInstance(converterType)).ConvertFromInvariantString(t);
            if (typeof(Brush).IsAssignableFrom(type) && type.IsAssignableFrom(typeof(SolidColorBrush)))
                return new SolidColorBrush((Color)ConvertString(t, typeof(Color), info, ownerType, null));
            const BindingFlags statics = BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase;
            var field = type.GetField(t, statics);
            if (field != null && type.IsAssignableFrom(field.FieldType))
                return field.GetValue(null);
            var property = type.GetProperty(t, statics);
            if (property != null && type.IsAssignableFrom(property.PropertyType))
                return property.GetValue(null);
            var fromString = FindImplicit(type, typeof(string), type);
            if (fromString != null)
                return fromString.Invoke(null, new object[] { t });
            throw Error($"Cannot convert \"{s}\" to {type.FullName}", info);
        }

        #endregion
    }
}
