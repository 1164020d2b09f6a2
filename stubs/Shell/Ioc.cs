// Stand-in for the maker's Studio shell IoC container (Devart.Shell): registrations by service type
// and optional name, singletons, constructor injection with explicit arguments, a parent fallback.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Devart.Shell
{
	public interface IIocContainer
	{
		Guid Id { get; }

		T Resolve<T>(params object[] args);

		object Resolve(Type type, params object[] args);

		bool IsRegistered<T>();
	}

	public interface IIocContainerBuilder
	{
		void Register<TImplementation, TService>(string name = null) where TImplementation : TService;

		void RegisterSingletone<TImplementation, TService>(string name = null) where TImplementation : TService;

		void RegisterInstance<TService>(TService instance, string name = null);
	}

	public interface IIocModuleRegistration
	{
		void Register(IIocContainerBuilder builder);
	}

	/// <summary>
	/// Marks a class whose Register method fills a provider's container.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class IocRegistrationAttribute : Attribute
	{
	}

	public class IocContainer : IIocContainer, IIocContainerBuilder
	{
		private sealed class Registration
		{
			public Type Implementation;
			public bool Singleton;
			public object Instance;
		}

		private readonly Dictionary<Tuple<Type, string>, Registration> registrations = new Dictionary<Tuple<Type, string>, Registration>();
		private readonly Dictionary<Guid, IocContainer> children = new Dictionary<Guid, IocContainer>();
		private readonly IocContainer parent;

		public IocContainer(Guid id, IocContainer parent = null)
		{
			Id = id;
			this.parent = parent;
			RegisterInstance<IIocContainer>(this);
		}

		public Guid Id { get; }

		/// <summary>
		/// The child container of a provider, made on first use; it falls back to this container.
		/// </summary>
		public IIocContainer this[Guid id]
		{
			get { return GetChild(id); }
		}

		public IocContainer GetChild(Guid id)
		{
			lock (children)
			{
				IocContainer container;
				if (!children.TryGetValue(id, out container))
				{
					container = new IocContainer(id, this);
					children.Add(id, container);
				}
				return container;
			}
		}

		/// <summary>
		/// The child containers made so far.
		/// </summary>
		public IList<IocContainer> Children
		{
			get
			{
				lock (children)
				{
					return children.Values.ToList();
				}
			}
		}

		public void Register<TImplementation, TService>(string name = null) where TImplementation : TService
		{
			registrations[Key(typeof(TService), name)] = new Registration { Implementation = typeof(TImplementation) };
		}

		public void RegisterSingletone<TImplementation, TService>(string name = null) where TImplementation : TService
		{
			registrations[Key(typeof(TService), name)] = new Registration { Implementation = typeof(TImplementation), Singleton = true };
		}

		public void RegisterInstance<TService>(TService instance, string name = null)
		{
			registrations[Key(typeof(TService), name)] = new Registration { Implementation = instance.GetType(), Singleton = true, Instance = instance };
		}

		/// <summary>
		/// Fills the container from every [IocRegistration] class of the given types.
		/// </summary>
		public void RegisterModules(IEnumerable<Type> types)
		{
			foreach (Type type in types.Where(t => t.IsDefined(typeof(IocRegistrationAttribute), false) && typeof(IIocModuleRegistration).IsAssignableFrom(t)))
			{
				((IIocModuleRegistration)Activator.CreateInstance(type)).Register(this);
			}
		}

		public bool IsRegistered<T>()
		{
			return IsRegistered(typeof(T));
		}

		public bool IsRegistered(Type type, string name = null)
		{
			return Find(type, name) != null;
		}

		/// <summary>
		/// The class registered for the service type (here or in the parent), or null.
		/// </summary>
		public Type GetImplementationType(Type type, string name = null)
		{
			Registration registration = Find(type, name);
			return registration == null ? null : registration.Implementation;
		}

		/// <summary>
		/// True when this container itself (not its parent) holds a registration of the type.
		/// </summary>
		public bool IsRegisteredHere(Type type, string name = null)
		{
			return registrations.ContainsKey(Key(type, name));
		}

		public T Resolve<T>(params object[] args)
		{
			return (T)Resolve(typeof(T), args);
		}

		/// <summary>
		/// A leading string argument that names a registration selects it; the other arguments go
		/// to the constructor in order, and parameters they don't fit (such as a leading
		/// IIocContainer) are resolved from the container.
		/// </summary>
		public object Resolve(Type type, params object[] args)
		{
			args = args ?? new object[0];
			Registration registration = null;
			if (args.Length > 0 && args[0] is string)
			{
				registration = Find(type, (string)args[0]);
				if (registration != null)
				{
					args = args.Skip(1).ToArray();
				}
			}
			registration = registration ?? Find(type, null);
			if (registration == null)
			{
				if (type.IsAbstract || type.IsInterface)
				{
					throw new InvalidOperationException("The type " + type.FullName + " is not registered in container " + Id + ".");
				}
				return Create(type, args);
			}
			if (registration.Instance != null)
			{
				return registration.Instance;
			}
			object instance = Create(registration.Implementation, args);
			if (registration.Singleton)
			{
				registration.Instance = instance;
			}
			return instance;
		}

		private Registration Find(Type type, string name)
		{
			Registration registration;
			if (registrations.TryGetValue(Key(type, name), out registration))
			{
				return registration;
			}
			return parent == null ? null : parent.Find(type, name);
		}

		private object Create(Type type, object[] args)
		{
			var constructors = type.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
				.OrderByDescending(c => c.GetParameters().Length);
			foreach (ConstructorInfo constructor in constructors)
			{
				ParameterInfo[] parameters = constructor.GetParameters();
				if (parameters.Length < args.Length)
				{
					continue;
				}
				var values = new object[parameters.Length];
				bool fits = true;
				int next = 0;
				for (int i = 0; i < parameters.Length && fits; i++)
				{
					Type parameterType = parameters[i].ParameterType;
					if (next < args.Length && (args[next] == null ? !parameterType.IsValueType : parameterType.IsInstanceOfType(args[next])))
					{
						values[i] = args[next++];
					}
					else if (next < args.Length)
					{
						fits = Find(parameterType, null) != null;
						values[i] = fits ? Resolve(parameterType) : null;
					}
					else if (parameters[i].HasDefaultValue)
					{
						values[i] = parameters[i].DefaultValue;
					}
					else if (Find(parameterType, null) != null)
					{
						values[i] = Resolve(parameterType);
					}
					else
					{
						fits = false;
					}
				}
				if (fits && next == args.Length)
				{
					return constructor.Invoke(values);
				}
			}
			throw new InvalidOperationException("No constructor of " + type.FullName + " fits the given arguments.");
		}

		private static Tuple<Type, string> Key(Type type, string name)
		{
			return Tuple.Create(type, name);
		}
	}
}
