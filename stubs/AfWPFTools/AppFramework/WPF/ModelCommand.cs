// Stand-in for the NGStudio host: model commands, view command lists and the command registry (no WPF UI types).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;

namespace Braveren.AppFramework.WPF
{
	public delegate void ModelCommandExecute(object parameter);

	public delegate bool ModelCommandCanExecute(object parameter);

	/// <summary>A command that calls the model's delegates.</summary>
	public class ModelCommand : ICommand
	{
		private readonly ModelCommandExecute _execute;
		private readonly ModelCommandCanExecute _canExecute;

		public ModelCommand(ModelCommandExecute execute, ModelCommandCanExecute canExecute)
		{
			_execute = execute;
			_canExecute = canExecute;
		}

		public event EventHandler CanExecuteChanged;

		public bool CanExecute(object p)
		{
			return _execute != null && (_canExecute == null || _canExecute(p));
		}

		public void Execute(object p)
		{
			if (_execute != null)
				_execute(p);
		}

		public void OnCanExecuteChanged()
		{
			EventHandler handler = CanExecuteChanged;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
	}

	/// <summary>A model command with an on/off state (e.g. a checked menu item).</summary>
	public class StateModelCommand : ModelCommand, INotifyPropertyChanged
	{
		private bool _state;

		public StateModelCommand(ModelCommandExecute execute, ModelCommandCanExecute canExecute)
			: base(execute, canExecute)
		{
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public bool State
		{
			get { return _state; }
			set
			{
				if (_state == value)
					return;
				_state = value;
				PropertyChangedEventHandler handler = PropertyChanged;
				if (handler != null)
					handler(this, new PropertyChangedEventArgs("State"));
			}
		}
	}

	/// <summary>One entry of a <see cref="ViewCommandList"/>: a command the host shows (e.g. as a menu item).</summary>
	public class ViewCommand
	{
		public string Name { get; set; }

		public string Header { get; set; }

		public ICommand Command { get; set; }
	}

	/// <summary>Commands a plug-in declares in XAML (a ResourceDictionary entry).</summary>
	public class ViewCommandList : List<ViewCommand>
	{
	}

	/// <summary>Commands registered by the plug-ins, per owner type.</summary>
	public static class CommandRegistry
	{
		private static readonly Dictionary<Type, List<ViewCommand>> _commands = new Dictionary<Type, List<ViewCommand>>();

		public static void AddCommands(ViewCommandList commands, Type owner)
		{
			lock (_commands)
			{
				List<ViewCommand> list;
				if (!_commands.TryGetValue(owner, out list))
					_commands[owner] = list = new List<ViewCommand>();
				list.AddRange(commands);
			}
		}

		/// <summary>Every registered command (used by the host to build its menu).</summary>
		public static IList<ViewCommand> GetCommands()
		{
			List<ViewCommand> all = new List<ViewCommand>();
			lock (_commands)
			{
				foreach (List<ViewCommand> list in _commands.Values)
					all.AddRange(list);
			}
			return all;
		}
	}
}
