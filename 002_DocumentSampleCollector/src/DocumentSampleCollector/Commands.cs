/*
 * Defines the application's shared routed UI commands as static singletons that windows bind menu
 * items, buttons and command bindings to. Each command is built once in a static field initializer
 * with its menu text, a name and this class as owner, and some also carry a keyboard gesture. The
 * read-only static properties hand out those same instances every time, so a CommandBinding in any
 * window matches a menu item's Command by reference.
 */
using System.Windows.Input;

namespace DocumentSampleCollector
{
	/// <summary>
	/// Custom WPF commands for the document sample collector widget.
	/// </summary>
	public class Commands
	{
		/// <summary>
		/// The underscore in each text marks the access key letter shown in menus, so "_About..."
		/// is reached with A.
		/// </summary>
		static RoutedUICommand aboutCommand = new RoutedUICommand("_About...", "about", typeof(Commands));
		static RoutedUICommand autoTriggerCommand = new RoutedUICommand("_Auto Trigger", "autoTrigger", typeof(Commands));
		/// <summary>
		/// Commands given an InputGestureCollection also fire from that key combination when focus
		/// is inside an element that handles the command; the third KeyGesture argument is only the
		/// text shown beside the menu item.
		/// </summary>
		static RoutedUICommand cancelCommand = new RoutedUICommand("_Cancel Document", "cancel", typeof(Commands), new InputGestureCollection(new[] { new KeyGesture(Key.Z, ModifierKeys.Control, "Ctrl+Z") }));
		/// <summary>
		/// Key.Subtract and Key.Add are the numeric keypad keys, so these two gestures answer to
		/// Ctrl with keypad minus and plus, not the main-row keys.
		/// </summary>
		static RoutedUICommand collapseCommand = new RoutedUICommand("_Collapse All", "collapse", typeof(Commands), new InputGestureCollection(new[] { new KeyGesture(Key.Subtract, ModifierKeys.Control, "Ctrl+-") }));
		static RoutedUICommand deleteCommand = new RoutedUICommand("_Delete Sample", "delete", typeof(Commands));
		/// <summary>
		/// Detect has an access key on D but no gesture, and Duplex has neither, so they are
		/// reachable only through whatever control binds them.
		/// </summary>
		static RoutedUICommand detectCommand = new RoutedUICommand("Document _Detect Enabled", "detect", typeof(Commands));
		static RoutedUICommand duplexCommand = new RoutedUICommand("Duplex Enabled", "duplex", typeof(Commands));
		static RoutedUICommand exitCommand = new RoutedUICommand("E_xit", "exit", typeof(Commands), new InputGestureCollection(new[] { new KeyGesture(Key.X, ModifierKeys.Control, "Ctrl+X") }));
		static RoutedUICommand expandCommand = new RoutedUICommand("_Expand All", "expand", typeof(Commands), new InputGestureCollection(new[] { new KeyGesture(Key.Add, ModifierKeys.Control, "Ctrl++") }));
		static RoutedUICommand filterCommand = new RoutedUICommand("_Filter Sample Collection", "filter", typeof(Commands), new InputGestureCollection(new[] { new KeyGesture(Key.F, ModifierKeys.Control, "Ctrl+F") }));
		static RoutedUICommand importCommand = new RoutedUICommand("_Import Sample(s)...", "import", typeof(Commands), new InputGestureCollection(new[] { new KeyGesture(Key.I, ModifierKeys.Control, "Ctrl+I") }));
		static RoutedUICommand openCommand = new RoutedUICommand("_Open Sample...", "open", typeof(Commands), new InputGestureCollection(new[] { new KeyGesture(Key.O, ModifierKeys.Control, "Ctrl+O") }));
		static RoutedUICommand openFolderCommand = new RoutedUICommand("Open _Folder", "openFolder", typeof(Commands));
		static RoutedUICommand optionsCommand = new RoutedUICommand("_Options", "options", typeof(Commands));
		static RoutedUICommand printCommand = new RoutedUICommand("_Print Sample", "print", typeof(Commands));
		/// <summary>
		/// Refresh is the only gesture here without Ctrl; ModifierKeys.None makes plain F5 fire it.
		/// </summary>
		static RoutedUICommand refreshCommand = new RoutedUICommand("_Refresh", "refresh", typeof(Commands), new InputGestureCollection(new[] { new KeyGesture(Key.F5, ModifierKeys.None, "F5") }));
		static RoutedUICommand restartCommand = new RoutedUICommand("_Restart Service", "restart", typeof(Commands));
		/// <summary>
		/// Send and Upload differ only in their text and name; as separate instances they can carry
		/// different handlers.
		/// </summary>
		static RoutedUICommand sendCommand = new RoutedUICommand("_Send Sample to CaldaVel...", "send", typeof(Commands));
		static RoutedUICommand stopCommand = new RoutedUICommand("_Stop Service", "stop", typeof(Commands));
		static RoutedUICommand triggerFromSampleCommand = new RoutedUICommand("Trigger from Sample", "triggerFromSample", typeof(Commands));
		static RoutedUICommand triggerOnDeviceCommand = new RoutedUICommand("_Trigger Now", "triggerOnDevice", typeof(Commands), new InputGestureCollection(new[] { new KeyGesture(Key.T, ModifierKeys.Control, "Ctrl+T") }));
		static RoutedUICommand uploadCommand = new RoutedUICommand("_Upload Sample to CaldaVel...", "upload", typeof(Commands));

		/// <summary>
		/// Each property is a plain getter over its field with no setter, so callers cannot replace
		/// a command and every reference to it is the same object.
		/// </summary>
		static public RoutedUICommand About
		{
			get { return aboutCommand; }
		}

		static public RoutedUICommand AutoTrigger
		{
			get { return autoTriggerCommand; }
		}

		static public RoutedUICommand Cancel
		{
			get { return cancelCommand; }
		}

		static public RoutedUICommand Collapse
		{
			get { return collapseCommand; }
		}

		static public RoutedUICommand Delete
		{
			get { return deleteCommand; }
		}

		static public RoutedUICommand Detect
		{
			get { return detectCommand; }
		}

		static public RoutedUICommand Duplex
		{
			get { return duplexCommand; }
		}

		static public RoutedUICommand Exit
		{
			get { return exitCommand; }
		}

		static public RoutedUICommand Expand
		{
			get { return expandCommand; }
		}

		static public RoutedUICommand Filter
		{
			get { return filterCommand; }
		}

		static public RoutedUICommand Import
		{
			get { return importCommand; }
		}

		static public RoutedUICommand Open
		{
			get { return openCommand; }
		}

		static public RoutedUICommand OpenFolder
		{
			get { return openFolderCommand; }
		}

		static public RoutedUICommand Options
		{
			get { return optionsCommand; }
		}

		static public RoutedUICommand Print
		{
			get { return printCommand; }
		}

		static public RoutedUICommand Refresh
		{
			get { return refreshCommand; }
		}

		static public RoutedUICommand Restart
		{
			get { return restartCommand; }
		}

		static public RoutedUICommand Send
		{
			get { return sendCommand; }
		}

		static public RoutedUICommand Stop
		{
			get { return stopCommand; }
		}

		static public RoutedUICommand TriggerFromSample
		{
			get { return triggerFromSampleCommand; }
		}

		static public RoutedUICommand TriggerOnDevice
		{
			get { return triggerOnDeviceCommand; }
		}

		static public RoutedUICommand Upload
		{
			get { return uploadCommand; }
		}
	}
}
