// Stand-in for Prism.Unity.PrismApplication and Prism.Unity.UnityContainerExtension (Prism.Unity.Forms), over the real Unity container.
using System;
using System.Linq;
using Prism.Ioc;
using Unity;
using Unity.Resolution;

namespace Prism.Unity
{
    public abstract class PrismApplication : PrismApplicationBase
    {
        protected PrismApplication(IPlatformInitializer initializer = null) : base(initializer)
        {
        }

        protected override IContainerExtension CreateContainerExtension() => new UnityContainerExtension(new UnityContainer());
    }

    public class UnityContainerExtension : IContainerExtension
    {
        public UnityContainerExtension(IUnityContainer container)
        {
            Instance = container;
        }

        public IUnityContainer Instance { get; }

        public void Register(Type from, Type to) => Instance.RegisterType(from, to);

        public void Register(Type from, Type to, string name) => Instance.RegisterType(from, to, name);

        public void RegisterInstance(Type type, object instance) => Instance.RegisterInstance(type, instance);

        public void RegisterSingleton(Type from, Type to) => Instance.RegisterSingleton(from, to);

        public object Resolve(Type type) => Instance.Resolve(type);

        public object Resolve(Type type, string name) => Instance.Resolve(type, name);

        // Each (Type, Instance) pair replaces that dependency wherever it is asked for in the object graph.
        public object Resolve(Type type, params (Type Type, object Instance)[] parameters) =>
            Instance.Resolve(type, parameters.Select(p => (ResolverOverride)new DependencyOverride(p.Type, p.Instance)).ToArray());
    }
}
