// Stand-in for the maker's Studio shell basics (Devart.Shell): argument guards, tracing, user-facing
// exceptions, generic event arguments and the event aggregator.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace Devart.Shell
{
	public static class Guard
	{
		public static void ArgumentNotNull(object value, string name)
		{
			if (value == null)
			{
				throw new ArgumentNullException(name);
			}
		}

		public static void ArgumentNotNullOrEmpty(string value, string name)
		{
			if (string.IsNullOrEmpty(value))
			{
				throw new ArgumentException("The value must not be empty.", name);
			}
		}
	}

	/// <summary>
	/// Writes trace lines to System.Diagnostics.Trace.
	/// </summary>
	public static class Tracer
	{
		public static void WriteLine(string format, params object[] args)
		{
			Trace.WriteLine(args.Length == 0 ? format : string.Format(format, args));
		}

		public static void WriteInfoLine(string format, params object[] args)
		{
			WriteLine("Info: " + (args.Length == 0 ? format : string.Format(format, args)));
		}

		public static void WriteErrorLine(string format, params object[] args)
		{
			WriteLine("Error: " + (args.Length == 0 ? format : string.Format(format, args)));
		}

		public static void WriteException(Exception exception)
		{
			WriteLine("Exception: " + exception);
		}
	}

	/// <summary>
	/// An error whose message is meant for the user.
	/// </summary>
	[Serializable]
	public class MessageException : Exception
	{
		public MessageException()
		{
		}

		public MessageException(string message)
			: base(message)
		{
		}

		public MessageException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	public class EventArgs<T> : EventArgs
	{
		public EventArgs(T value)
		{
			Value = value;
		}

		public T Value { get; }
	}

	public enum ThreadOption
	{
		PublisherThread,
		UIThread,
		BackgroundThread,
	}

	public interface IEventAggregator
	{
		TEvent GetEvent<TEvent>() where TEvent : EventBase, new();
	}

	public abstract class EventBase
	{
	}

	/// <summary>
	/// An event that subscribers get through the aggregator; UI-thread subscribers are called through
	/// the synchronization context of the thread that subscribed.
	/// </summary>
	public class CompositePresentationEvent<TPayload> : EventBase
	{
		private sealed class Subscription
		{
			public Action<TPayload> Action;
			public ThreadOption Option;
			public SynchronizationContext Context;
		}

		private readonly List<Subscription> subscriptions = new List<Subscription>();

		public void Subscribe(Action<TPayload> action)
		{
			Subscribe(action, ThreadOption.PublisherThread, false);
		}

		public void Subscribe(Action<TPayload> action, ThreadOption threadOption)
		{
			Subscribe(action, threadOption, false);
		}

		public void Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
		{
			lock (subscriptions)
			{
				subscriptions.Add(new Subscription { Action = action, Option = threadOption, Context = SynchronizationContext.Current });
			}
		}

		public void Unsubscribe(Action<TPayload> action)
		{
			lock (subscriptions)
			{
				subscriptions.RemoveAll(s => s.Action == action);
			}
		}

		public bool Contains(Action<TPayload> action)
		{
			lock (subscriptions)
			{
				return subscriptions.Exists(s => s.Action == action);
			}
		}

		public void Publish(TPayload payload)
		{
			Subscription[] current;
			lock (subscriptions)
			{
				current = subscriptions.ToArray();
			}
			foreach (Subscription subscription in current)
			{
				if (subscription.Option == ThreadOption.UIThread && subscription.Context != null && subscription.Context != SynchronizationContext.Current)
				{
					subscription.Context.Send(_ => subscription.Action(payload), null);
				}
				else if (subscription.Option == ThreadOption.BackgroundThread)
				{
					ThreadPool.QueueUserWorkItem(_ => subscription.Action(payload));
				}
				else
				{
					subscription.Action(payload);
				}
			}
		}
	}

	public class EventAggregator : IEventAggregator
	{
		private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();

		public TEvent GetEvent<TEvent>() where TEvent : EventBase, new()
		{
			lock (events)
			{
				EventBase value;
				if (!events.TryGetValue(typeof(TEvent), out value))
				{
					value = new TEvent();
					events.Add(typeof(TEvent), value);
				}
				return (TEvent)value;
			}
		}
	}
}
