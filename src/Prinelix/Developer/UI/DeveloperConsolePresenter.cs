/*
 * Connects the DeveloperConsole to a view adapter: the view calls Initialize, after which console
 * log events are appended to the view's output label and submitted input text is sent to the
 * console for execution. The backslash key opens and closes the view outside multiplayer. Showing
 * it switches Rewired input so that only the console map of player 0 stays active, and Hide
 * restores the cached maps. Only one presenter is kept, through the static Instance set in
 * Initialize.
 */
using System.Text;
using UnityEngine;
using Prinelix.Utilities;

namespace Prinelix.Developer.UI
{	
	public class DeveloperConsolePresenter : MonoBehaviour
	{
		#region Fields
		private static DeveloperConsolePresenter _Instance;
		
		private IDeveloperConsoleViewAdapter _view;
		private DeveloperConsole _console;
		#endregion	
		
		#region Properties
		public static DeveloperConsolePresenter Instance
		{
			get
			{
				return _Instance;
			}
		}

		public bool IsOpen
		{
			get
			{
				return _view.Visible;
			}
		}
		#endregion	
		
		#region Event Handlers
		public void Initialize(IDeveloperConsoleViewAdapter view)
		{
			// A second presenter destroys its own GameObject, leaving the first as Instance and
			// the second view unconnected.
			if(_Instance)
			{
				BravaNia.Destroy(this.gameObject);
				return;
			}
			_Instance = this;
			
			_view = view;
			_console = DeveloperConsole.Instance;
			
			if(_console)
			{
				// Passing the static Clear overload registers it as the "clear" handler, since
				// only that overload takes and returns a string.
				_console.AddConsoleCommand("clear", "clears the console", DeveloperConsolePresenter.Clear);
				_console.Log += new DeveloperConsole.LoggingEventHandler(DeveloperConsole_Log);
			}
			else
			{
				// Without a console the component disables itself before input events are wired
				// and before Hide, so the view stays in whatever state the scene left it.
				Debug.LogError("DeveloperConsoleUI::Start:: Error finding DeveloperConsole instance.");
				enabled = false;
                return;
			}

			ClearControlEvents();
			SetControlEvents();

			// Hide acts only when the view is visible, so an already hidden view starts closed
			// without its input maps being touched.
			Hide();
		}

		private void OnDestroy()
		{
			// Unsubscribing keeps the console from calling into this presenter after it is
			// destroyed.
			if(_console)
			{
				_console.Log -= DeveloperConsole_Log;
			}			
		}
		#endregion
		
		public void Show()
		{
			_view.Show();
			// All players' maps are disabled first so the next call can re-enable just the
			// DevConsole map for player 0; Hide reverses the two steps in mirrored order.
			RewiredUtilities.SetAndCacheMapsEnabled(RewiredUtilities.Players, false);
			RewiredUtilities.SetAndCacheMapsEnabled(Rewired.ReInput.players.GetPlayer(0), true, (int)RewiredUtilities.ControlMap.DevConsole);
			_view.InputField.Text = "Enter command...";
			_view.InputField.Select();			
		}

		public void Hide()
		{
			if(_view.Visible)
			{
				_view.Hide();
				RewiredUtilities.SetAndCacheMapsEnabled(Rewired.ReInput.players.GetPlayer(0), false, (int)RewiredUtilities.ControlMap.DevConsole);
				RewiredUtilities.SetAndCacheMapsEnabled(RewiredUtilities.Players, true);
			}
		}

		private void ClearControlEvents()
		{
			
		}
		
		private void SetControlEvents()
		{
			_view.InputField.KeyDown += new Prinelix.UI.InputFieldEventHandler(InputField_KeyDown);
		}
		
		#region Monobehaviours
		private void Update()
		{	
			// The toggle key is ignored entirely in multiplayer modes.
			if(Renmelia.MPExtensions.IsMultiplayer(Game.Mode))
			{
               return;
            }
			
			if (Input.GetKeyDown(KeyCode.Backslash))
			{
				if(_view.Visible)
				{
					Hide();
				}
				else
				{
					Show();		
				}
            }			
		}
		#endregion
		
		public void Clear()
		{
			_view.OutputLabel.Text = "\n";
		}
		
		private void DeveloperConsole_Log(DeveloperConsole.ConsoleLog log)
		{
			// Each log entry adds its message and trace, each followed by a newline, to the
			// existing text.
			_view.OutputLabel.Text += string.Format("{0}\n{1}\n", log.Message, log.Trace);
		}

		public void LoadLogs(bool stacktrace = true)
		{
			StringBuilder sb = new StringBuilder();

			for(int i = 0;i < DeveloperConsole.Instance.CachedLogs.Count;i++)
			{
				var log = DeveloperConsole.Instance.CachedLogs[i];

				if(stacktrace)
				{
					sb.Append(string.Format("{0}\n{1}\n", log.Message, log.Trace));
				}
				else
				{
					sb.Append(string.Format("{0}\n", log.Message));
				}
			}

			// Appended to the current output, so loading twice shows the cached logs twice unless
			// Clear runs in between.
			_view.OutputLabel.Text += sb.ToString();
		}

        public void InputField_KeyDown(string arg)
        {
            // The key-down event fires for each key, so a command executes only when the Submit
            // button is also down in that frame.
            if(Input.GetButtonDown("Submit"))
            {
                // An empty input is not executed.
                if(string.IsNullOrEmpty(_view.InputField.Text))
                {
                    return;
                }
                
                _console.Execute(_view.InputField.Text);
                // Resetting the text to the prompt and reselecting keeps focus in the field for
                // the next command.
                _view.InputField.Text = "Enter command...";
                _view.InputField.Select();
            }
        }

		public static string Clear(string param)
		{
			if(!DeveloperConsole.Instance)
			{
				return null;
			}
			
			if(!Instance)
			{
				return "Failed. No DeveloperConsoleUI component found.";
			}
			
			Instance.Clear();
			// Returns an empty string so nothing further is printed after the clear.
			return string.Empty;
		}
	}	
}
