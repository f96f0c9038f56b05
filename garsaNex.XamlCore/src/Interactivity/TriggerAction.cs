/*
 * Trigger actions, chiefly one that starts a storyboard. BeginStoryboard's Storyboard and optional
 * Name are locked once it is sealed. Sealing groups child timelines by target name into resolvers
 * that bind to the named element and make it each timeline's target. It then registers the action
 * by name with a manager service on its DataObject, where GetBeginStoryboardByName finds it.
 * Cloning copies the storyboard timeline by timeline, and Dispose releases the resolvers and the
 * name registration.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using garsaNex.Core;
using garsaNex.Core.Extensions;
using garsaNex.Core.Monads;
using garsaNex.XamlCore.Extensions;
using garsaNex.XamlCore.PropertyCore;

namespace garsaNex.XamlCore.Interactivity
{
	public abstract class TriggerActionBase : InteractivityObjectBase<TriggerActionBase>
	{
		public abstract void Invoke();
		public override void CopyMembers(TriggerActionBase source)
		{

		}
	}

	[ContentProperty("Storyboard")]
	public class BeginStoryboard : TriggerActionBase
	{
		public BeginStoryboard()
		{
			State = StoryboardState.Stopped;
		}

		/// <summary>
		/// Copies only the child timelines, not settings of the source storyboard itself. Each
		/// clone has its target name, target property and Interaction property set again
		/// explicitly, and null names and properties are skipped.
		/// </summary>
		internal static Storyboard CloneStoryboard(Storyboard source)
		{
			var result = new Storyboard();

			foreach (var t in source.Children)
			{
				var sourceTimeline = t.Clone();
				var storyboardTargetName = Storyboard.GetTargetName(t);
				if (storyboardTargetName != null)
				{
					Storyboard.SetTargetName(sourceTimeline, storyboardTargetName);
				}
				var storyboardTargetProperty = Storyboard.GetTargetProperty(t);
				if (storyboardTargetProperty != null)
				{
					Storyboard.SetTargetProperty(sourceTimeline, storyboardTargetProperty);
				}
				Interaction.SetProperty(sourceTimeline, Interaction.GetProperty(t));
				result.Children.Add(sourceTimeline);
			}
			return result;
		}

		/// <summary>
		/// Serves every timeline that names the same element. Target is bound by ElementName, and
		/// whenever it resolves, the element becomes the storyboard target of all registered
		/// timelines.
		/// </summary>
		private class TimelineTargetResolver : DependencyObject, IDisposable
		{
			private static readonly DependencyProperty TargetProperty =
					DependencyPropertyManager.Register("Target", typeof(DependencyObject), typeof(TimelineTargetResolver),
							new PropertyMetadata(null, DP.Callback<TimelineTargetResolver>(tr => tr.OnTargetChanged())));
			private readonly List<Timeline> timelines = new List<Timeline>();

			public TimelineTargetResolver(string targetName)
			{
				BindingOperations.SetBinding(this, TargetProperty, new Binding { ElementName = targetName, BindsDirectlyToSource = true });
			}

			public void AddTimeLine(Timeline timeline)
			{
				// A timeline added twice is ignored. If the element has already resolved, the
				// target is set at once; otherwise OnTargetChanged sets it later.
				if (timelines.Contains(timeline))
				{
					return;
				}
				timelines.Add(timeline);
				var target = (DependencyObject)GetValue(TargetProperty);
				if (target != null)
				{
					Storyboard.SetTarget(timeline, target);
				}
			}

			private void OnTargetChanged()
			{
				var target = GetValue(TargetProperty) as DependencyObject;
				// A null target leaves the targets already set on the timelines unchanged.
				if (target == null)
				{
					return;
				}

				foreach (var timeline in timelines)
				{
					Storyboard.SetTarget(timeline, target);
				}
			}

			public void Dispose()
			{
				timelines.Clear();
				ClearValue(TargetProperty);
			}
		}

		private class BeginStoryboardManager : ServiceBase<DependencyObject>
		{
			/// <summary>
			/// One entry per name. A later registration under the same name replaces the earlier
			/// one, and unnamed actions are never stored.
			/// </summary>
			private readonly Dictionary<string, BeginStoryboard> registeredStrStoryboards = new Dictionary<string, BeginStoryboard>();

			public override void Dispose()
			{
				base.Dispose();
				registeredStrStoryboards.Clear();
			}

			public BeginStoryboard GetBeginStoryboard(string name)
			{
				return registeredStrStoryboards.GetValueOrDefault(name, null);
			}

			public void RegisterStoryBoard(BeginStoryboard beginStoryboard)
			{
				if (beginStoryboard.Name != null)
				{
					registeredStrStoryboards[beginStoryboard.Name] = beginStoryboard;
				}
			}

			public void UnregisterStoryBoard(BeginStoryboard beginStoryboard)
			{
				// Removes the entry only if it still points to this instance, so disposing an
				// older action keeps a newer one registered under the same name.
				if (beginStoryboard.Name != null && GetBeginStoryboard(beginStoryboard.Name) == beginStoryboard)
				{
					registeredStrStoryboards.Remove(beginStoryboard.Name);
				}
			}
		}
		private readonly Dictionary<string, TimelineTargetResolver> timelineTargetResolvers = new Dictionary<string, TimelineTargetResolver>();
		private string name;
		private Storyboard storyboard;
		public string Name
		{
			get { return name; }
			set
			{
				CheckSeal();
				name = value;
			}
		}
		public StoryboardState State { get; set; }

		public Storyboard Storyboard
		{
			get { return storyboard; }
			set
			{
				CheckSeal();
				storyboard = value;
			}
		}
		public override void CopyMembers(TriggerActionBase source)
		{
			base.CopyMembers(source);
			var bs = (BeginStoryboard)source;
			// A null storyboard stays null. Otherwise the copy owns separate timelines, so the
			// resolvers created when the copy is sealed target the copy's timelines, not the
			// source's.
			Storyboard = bs.Storyboard.Return(CloneStoryboard, null);
			Name = bs.Name;
		}

		public override void Dispose()
		{
			base.Dispose();
			foreach (var resolver in timelineTargetResolvers.Values)
			{
				DetachContext(resolver);
				resolver.Dispose();
			}
			timelineTargetResolvers.Clear();
			// Unregisters only when both the data object and its manager exist.
			DataObject.Do(t => t.GetService<BeginStoryboardManager>().Do(m => m.UnregisterStoryBoard(this)));

		}
		public override void Invoke()
		{
			if (Storyboard == null)
			{
				return;
			}
			// A paused storyboard is stopped before Begin. State becomes Running only here.
			if (State == StoryboardState.Paused)
			{
				Storyboard.Stop();
			}
			Storyboard.Begin();
			State = StoryboardState.Running;
		}
		/// <summary>
		/// Runs with IsSealed already true, so Name and Storyboard are fixed. A missing storyboard
		/// throws, and timelines without a target name get no resolver.
		/// </summary>
		protected override void Seal()
		{
			base.Seal();
			if (Storyboard == null)
			{
				throw new Exception("Storyboard property can not be null");
			}

			foreach (var timeline in Storyboard.Children)
			{
				var targetName = Storyboard.GetTargetName(timeline);
				if (targetName != null)
				{
					GetTimelineResolver(targetName)
							.AddTimeLine(timeline);
				}
			}
			var manager = DataObject.GetServiceOrCreate(() => new BeginStoryboardManager());
			manager.RegisterStoryBoard(this);
		}
		internal static BeginStoryboard GetBeginStoryboardByName(DependencyObject targetObject, string name)
		{
			return targetObject
				.GetService<BeginStoryboardManager>()
				.Return(s => s.GetBeginStoryboard(name), (BeginStoryboard)null);
		}
		/// <summary>
		/// Creates one resolver per target name on first request and attaches it to this object's
		/// context, which Dispose later detaches.
		/// </summary>
		private TimelineTargetResolver GetTimelineResolver(string targetName)
		{
			return timelineTargetResolvers.GetValueOrCreate(targetName, () => AttachContext(new TimelineTargetResolver(targetName)));
		}
	}
}
