using System;
using System.Windows.Input;

namespace RevealID.ViewModel
{
	/// <summary>
	/// An <see cref="ICommand"/> that runs a delegate.
	/// </summary>
	public class DelegateCommand : ICommand
	{
		private readonly Action<object> _execute;
		private readonly Func<object, bool> _canExecute;

		public DelegateCommand(Action execute)
			: this(parameter => execute())
		{
		}

		public DelegateCommand(Action<object> execute, Func<object, bool> canExecute = null)
		{
			_execute = execute ?? throw new ArgumentNullException(nameof(execute));
			_canExecute = canExecute;
		}

		public event EventHandler CanExecuteChanged
		{
			// Forwards to CommandManager.RequerySuggested, so WPF re-queries CanExecute on its own
			// input events. The command never raises this event itself.
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		public bool CanExecute(object parameter)
		{
			// With no predicate the command can always run.
			return _canExecute == null || _canExecute(parameter);
		}

		public void Execute(object parameter)
		{
			_execute(parameter);
		}
	}
}
