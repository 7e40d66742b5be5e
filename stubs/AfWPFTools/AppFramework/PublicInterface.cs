// Stand-in for the NGStudio host: service registry, public events and published implementation types.
using System;
using System.Collections.Generic;

namespace Braveren.AppFramework
{
	/// <summary>Marker of an interface published through <see cref="PublicInterface"/>.</summary>
	public interface IPublicInterface
	{
	}

	/// <summary>Registry of published service instances, one per interface type.</summary>
	public static class PublicInterface
	{
		private static readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

		public static void Publish<T>(T instance) where T : class
		{
			lock (_services)
				_services[typeof(T)] = instance;
		}

		public static T Get<T>() where T : class
		{
			lock (_services)
			{
				object instance;
				return _services.TryGetValue(typeof(T), out instance) ? instance as T : null;
			}
		}

		/// <summary>Removes the published instance of T if it is <paramref name="instance"/>.</summary>
		public static void Revoke<T>(T instance) where T : class
		{
			lock (_services)
			{
				object published;
				if (_services.TryGetValue(typeof(T), out published) && ReferenceEquals(published, instance))
					_services.Remove(typeof(T));
			}
		}
	}

	/// <summary>Implementation types published for interfaces; instances are created on demand.</summary>
	public static class ClassTypeImplementingInterface
	{
		private static readonly Dictionary<Type, Type> _types = new Dictionary<Type, Type>();

		public static void Publish<T>(Type implementation)
		{
			lock (_types)
				_types[typeof(T)] = implementation;
		}

		/// <summary>Creates an instance of the type published for T (non-public ctors too); null if none.</summary>
		public static T CreateInstance<T>() where T : class
		{
			Type type;
			lock (_types)
			{
				if (!_types.TryGetValue(typeof(T), out type))
					return null;
			}
			return (T)Activator.CreateInstance(type, true);
		}
	}

	public delegate void PublicEventHandler(object hint);

	/// <summary>Public event raised when caches must be flushed.</summary>
	public class FlushCache
	{
	}

	/// <summary>Process-wide events identified by a type.</summary>
	public static class PublicEvent
	{
		private static readonly Dictionary<Type, List<PublicEventHandler>> _handlers = new Dictionary<Type, List<PublicEventHandler>>();

		public static void Attach<T>(PublicEventHandler handler)
		{
			lock (_handlers)
			{
				List<PublicEventHandler> list;
				if (!_handlers.TryGetValue(typeof(T), out list))
					_handlers[typeof(T)] = list = new List<PublicEventHandler>();
				list.Add(handler);
			}
		}

		public static void Detach<T>(PublicEventHandler handler)
		{
			lock (_handlers)
			{
				List<PublicEventHandler> list;
				if (_handlers.TryGetValue(typeof(T), out list))
					list.Remove(handler);
			}
		}
	}
}
