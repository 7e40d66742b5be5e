// Stand-in for the NGStudio host: the export collection's commands, the command registry and command sequences.
using System;
using System.Collections.Generic;
using System.Threading;
using Braveren.PinnacleServices;
using Braveren.PinnacleServices.Commands.Export;

namespace Braveren.AppFramework.StandIn
{
	/// <summary>Creates the export commands.</summary>
	public class StandInCommandRegistry : ICommandRegistry
	{
		private static readonly Dictionary<Type, Func<object>> Factories = new Dictionary<Type, Func<object>>
		{
			{ typeof(IExportInterpolationCommand), () => new StandInInterpolationCommand() },
			{ typeof(IExportApplyPresetCommand), () => new StandInApplyPresetCommand() },
			{ typeof(IExportApplyParameterSetCommand), () => new StandInApplyParameterSetCommand() },
			{ typeof(IExportSelectMarkInOutCommand), () => new StandInSelectMarkInOutCommand() },
			{ typeof(IExportSelectTransformerCommand), () => new StandInSelectTransformerCommand() }
		};

		public T CreateCommand<T>() where T : class
		{
			Func<object> factory;
			return Factories.TryGetValue(typeof(T), out factory) ? (T)factory() : null;
		}
	}

	/// <summary>A command on the export collection named by SetExportCollection.</summary>
	public abstract class StandInExportCommand : IExportCollectionCommand
	{
		public ObjectId CollectionId { get; private set; }

		public void SetExportCollection(ObjectId id)
		{
			CollectionId = id;
		}

		internal abstract void Apply(StandInExportCollection collection);
	}

	internal class StandInInterpolationCommand : StandInExportCommand, IExportInterpolationCommand
	{
		private OperatorInterpolationAction[] _actions = new OperatorInterpolationAction[0];

		public void SetActions(OperatorInterpolationAction[] actions)
		{
			_actions = actions;
		}

		public MTime EffectDuration { get; set; }

		/// <summary>The stand-in stores the values as given: nothing is changed by validation.</summary>
		public bool ModifiedByValidation { get; private set; }

		internal override void Apply(StandInExportCollection collection)
		{
			foreach (OperatorInterpolationAction action in _actions)
			{
				if (action.type == OperatorInterpolationActionType.SetValue && action.key != null && action.key.Point != null)
					collection.SetValue(action.ParameterID, action.key.Point.Value);
			}
		}
	}

	internal class StandInApplyPresetCommand : StandInExportCommand, IExportApplyPresetCommand
	{
		public IOperatorPreset Preset { get; set; }

		internal override void Apply(StandInExportCollection collection)
		{
			collection.ApplyPreset(Preset);
		}
	}

	internal class StandInApplyParameterSetCommand : StandInExportCommand, IExportApplyParameterSetCommand
	{
		public string ParameterSet { get; set; }

		internal override void Apply(StandInExportCollection collection)
		{
			collection.ParameterSetText = ParameterSet;
		}
	}

	internal class StandInSelectMarkInOutCommand : StandInExportCommand, IExportSelectMarkInOutCommand
	{
		public MTime MarkIn { get; set; }

		public MTime MarkOut { get; set; }

		internal override void Apply(StandInExportCollection collection)
		{
			collection.MarkIn = MarkIn;
			collection.MarkOut = MarkOut;
		}
	}

	internal class StandInSelectTransformerCommand : StandInExportCommand, IExportSelectTransformerCommand
	{
		public OperatorId Theme { get; set; }

		internal override void Apply(StandInExportCollection collection)
		{
			collection.Transformer = Theme;
		}
	}

	public class StandInCommandSequenceManager : ICommandSequenceManager
	{
		/// <summary>The context is a stand-in document (IDocument.Context).</summary>
		public ICommandSequence CreateCommandSequence(object context, string name)
		{
			return new StandInCommandSequence((StandInDocument)context, name);
		}
	}

	/// <summary>Executes commands on one document, one at a time, then raises the document's Changed(Refresh).</summary>
	public class StandInCommandSequence : ICommandSequence
	{
		private readonly StandInDocument _document;
		private readonly object _lock = new object();

		public StandInCommandSequence(StandInDocument document, string name)
		{
			_document = document;
			Name = name;
		}

		public string Name { get; private set; }

		/// <summary>Locks the document for the command; Execute releases the lock.</summary>
		public bool TryLockContext(IDocCommand command, int timeout)
		{
			return Monitor.TryEnter(_lock, timeout);
		}

		public void Execute(IDocCommand command)
		{
			StandInExportCommand exportCommand = (StandInExportCommand)command;
			if (!Monitor.IsEntered(_lock))
				Monitor.Enter(_lock);
			try
			{
				IObjectSnapshot snapshot = _document.GetObject(exportCommand.CollectionId);
				StandInExportCollection collection = snapshot != null ? snapshot.As<StandInExportCollection>() : null;
				if (collection == null)
					throw new InvalidOperationException("The command's export collection is not in the document of this sequence");
				exportCommand.Apply(collection);
			}
			finally
			{
				Monitor.Exit(_lock);
			}
			_document.RaiseChanged();
		}
	}
}
