/*
 * Implements the developer console's command handlers, each a static method that takes the raw
 * parameter text and returns the message the console prints. The handlers keep no state of their
 * own and reach the game through singletons and registries such as PlayerRegistry,
 * DeveloperConsole.Instance, DeveloperConsolePresenter.Instance, GameTime and Options. Most
 * handlers first check that the console instance exists and return null when it does not; the
 * toggles and Die skip that check. Boolean parameters go through bool.TryParse, so "true" or
 * "False" parse, while "1" or "yes" fall through to an invalid-parameter message.
 */
using System;
using UnityEngine;
using System.Text;
using static Options;
using Prinelix.Utilities;
using Prinelix.Utilities.UGUI;
using Prinelix.Developer.UI;
using Rewired;

namespace Prinelix.Developer
{
	/// <summary>
	/// Class to handle delegates that process input from the Developer Console.
	/// </summary>
	public static class DeveloperConsoleCommands
	{
		/// <summary>
		/// Flips each player's own flag rather than setting one shared value, so players that start
		/// in different states stay opposite after the call; the parameter is ignored.
		/// </summary>
		public static string ToggleInvincibility(string param)
		{
			foreach(var player in PlayerRegistry.AllPlayers)
			{
				player.Statistics.Invincible = !player.Statistics.Invincible;
			}
			return "Success.";
		}

		/// <summary>
		/// Hands the toggle to each player's DeveloperMode through its replicated call, instead of
		/// writing a flag directly as ToggleInvincibility does.
		/// </summary>
		public static string ToggleGodMode(string param)
		{
			foreach(var player in PlayerRegistry.AllPlayers)
			{
				player.DeveloperMode.ReplicatedToggleGodMode();
			}
			return "Success.";
		}

		/// <summary>
		/// Affects only the local player, applying a fixed 700 damage through the replicated damage
		/// path with an empty string as the second argument.
		/// </summary>
		public static string Die(string param)
		{
			PlayerRegistry.LocalPlayer.Statistics.ReplicatedApplyDamage(700f, string.Empty);
			return "Success.";
		}
		
		/// <summary>
		/// Runs both UI toggles and reports each result on its own line; because both flip state,
		/// running the command twice restores the original visibility, and if one half was changed
		/// separately the two halves stay out of step.
		/// </summary>
		public static string ToggleUI(string param)
		{
			string playerRes = TogglePlayerUI(string.Empty);
			string gameRes = ToggleGameUI(string.Empty);
			return $"Toggling player UI... {playerRes}\nToggling game UI... {gameRes}";
		}

		public static string ToggleGameUI(string param)
		{
			// GameObject.Find only returns active objects, so an inactive or renamed GameUI root
			// yields the failure message.
			GameObject gameUI = GameObject.Find("GameUI");
			if(gameUI == null)
			{
				return "Failed.";
			}
			// Hiding is done by switching the UI camera off rather than deactivating the object,
			// so the UI hierarchy keeps running; with no camera under the root the call still
			// reports success without changing anything.
			Camera uiCamera = gameUI.GetComponentInChildren<Camera>();
			if(uiCamera != null)
			{
				uiCamera.enabled = !uiCamera.enabled;
			}
			return "Success.";
		}

		public static string TogglePlayerUI(string param)
		{
			foreach(var player in PlayerRegistry.AllPlayers)
			{
				// Each player's UI camera is toggled independently, and players without a camera
				// are skipped silently.
				Camera uiCamera = player.PlayerUI.GetComponentInChildren<Camera>();
				if(uiCamera != null)
				{
					uiCamera.enabled = !uiCamera.enabled;
				}
			}
			return "Success.";
		}
		
		public static string CaptureMode(string param)
		{
			// Returns null rather than a message when no console exists, the convention shared by
			// most handlers here.
			if(DeveloperConsole.Instance == null)
			{
				return null;
			}
			
			bool value;
			if(bool.TryParse(param, out value))
			{
				if(value)
				{
					// "true" loads the prefab from Resources and instantiates a new copy at the
					// origin each time, so calling it again while capture mode is on creates
					// another instance.
					CaptureMode prefab = Resources.Load<CaptureMode>("Prefabs/CAPTURE_MODE");
					if(prefab != null)
					{
						UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
						return "Success. Capture mode enabled";
					}
					else
					{
						return "Failed. No CaptureMode prefab found.";
					}
				}
				else
				{
					// FindObjectOfType returns a single instance, so "false" destroys one
					// CaptureMode object per call.
					var obj = UnityEngine.Object.FindObjectOfType<CaptureMode>();
					if(obj != null)
					{
						BravaNia.Destroy(obj.gameObject);
						return "Success. Capture mode disabled.";
					}
					else
					{
						return "Success. Capture mode was not enabled.";
					}
				}
			}
			return $"Invalid parameter. Use {UGUITools.FormatColor("true", "33EE33")} or {UGUITools.FormatColor("false.", "33EE33")}";
		}
		
		public static string GlobalReflections(string param)
		{
			if(DeveloperConsole.Instance == null)
			{
				return null;
			}
			
			bool value;
			if (bool.TryParse(param, out value))
			{
                // Enables or disables the first PrinelixGlobalReflections component found; a
                // missing component is reported as a failure even when the parameter parsed.
                var gr = UnityEngine.Object.FindObjectOfType<PrinelixGlobalReflections>();
                if (gr != null)
                {
                    gr.enabled = value;
                    return "Success.";
                }
                return "Failed. No PrinelixGlobalReflections component found.";
            }
            return $"Invalid parameter. Use {UGUITools.FormatColor("true", "33EE33")} or {UGUITools.FormatColor("false.", "33EE33")}";
        }
		         
		public static string Help(string param)
        {
			if(!DeveloperConsole.Instance)
			{
				return null;
			}
			
			// The list forms are matched by exact string comparison, so "List" or extra spaces are
			// treated as a command name instead.
			if(string.IsNullOrEmpty(param))
			{
                return $"Invalid parameter. Use {UGUITools.FormatColor("list", "33EE33")} for a list of possible commands, or {UGUITools.FormatColor("<command>", "33EE33")} for a description of a certain command.";
            }
            
            var console = DeveloperConsole.Instance;
            
            // Plain "list" and "list false" both pass false, so true is only reached by typing
            // "list true" in full.
            if(param == "list true")
            {
                return console.GetHelpList(true);
            }
            else if(param == "list" || param == "list false")
            {
                return console.GetHelpList(false);
            }

            if(console.Commands.ContainsKey(param))
            {
                var command = console.Commands[param];

                // Builds name, space, parameters, space, description, then help with no separator,
                // using UGUITools colour tags; a null Parameters adds nothing but both spaces
                // remain, so a command with no parameters renders as "name  description" with two
                // spaces.
                StringBuilder sb = new StringBuilder();
                sb.Append(UGUITools.FormatColor(param, "2B99E7"));
                sb.Append(" ");
                sb.Append(command.Parameters == null ? string.Empty : UGUITools.FormatColor(command.Parameters, "33EE33"));
                sb.Append(" ");
                sb.Append(command.Description);
                sb.Append(command.Help == null?  string.Empty : UGUITools.FormatColor(command.Help, "DCDCDC"));
                return sb.ToString();
            }
            else
            {
                return $"Failed. Help not found for {UGUITools.FormatColor(param, "33EE33")}";
            }   
        }
		
		public static string TimeScale(string param)
		{
			if(!DeveloperConsole.Instance)
			{
				return null;
			}
			if(string.IsNullOrEmpty(param))
			{
				return $"Invalid parameter. Enter a number greater than 0.";
			}
			// The menu check comes after the empty check, so an empty parameter outside the menu
			// reports the parameter error rather than the state error.
			if(Game.State != GameState.Menu)
			{
				return "Failed. Time scale can only be set at main menu.";
			}
			int val;
			// Only whole numbers above zero are accepted, so "2" sets the static
			// GameTime.TIME_SCALE to 2 while "0.5" or "0" is rejected.
			if(int.TryParse(param, out val) && val > 0)
			{
				GameTime.TIME_SCALE = val;
				return "Success.";
			}
			return $"Invalid parameter. Enter a number greater than 0.";
		}
		
		/// <summary>
		/// Formats a fixed report from Unity's SystemInfo and ignores the parameter; its name
		/// shadows the System namespace inside this class, which is why expression-context
		/// references below use global::System.
		/// </summary>
		public static string System(string param)
		{
			if(!DeveloperConsole.Instance)
			{
				return null;
			}
			
			StringBuilder sb = new StringBuilder();
			sb.Append("Operating System:\n");
			sb.AppendFormat("Version:         {0}\n", SystemInfo.operatingSystem);
			sb.AppendFormat("Processor Count: {0}\n", SystemInfo.processorCount);
			sb.AppendFormat("Processor Type:  {0}\n", SystemInfo.processorType);
			sb.AppendFormat("Memory:          {0} MB\n", SystemInfo.systemMemorySize);
			sb.Append("\n");
			sb.Append("Graphics Device:\n");
			sb.AppendFormat("Device:       {0}\n", SystemInfo.graphicsDeviceName);
			sb.AppendFormat("Vendor:       {0}\n", SystemInfo.graphicsDeviceVendor);
			sb.AppendFormat("Vendor Id:    {0}\n", SystemInfo.graphicsDeviceVendorID);
			sb.AppendFormat("Memory:       {0} MB\n", SystemInfo.graphicsMemorySize);
			sb.AppendFormat("Shader API:   {0}\n", SystemInfo.graphicsDeviceVersion);
			sb.AppendFormat("Shader Level: {0}", SystemInfo.graphicsShaderLevel);
			
			return sb.ToString();
		}
		
		public static string DebugOptions(string param)
		{
			if(!DeveloperConsole.Instance)
			{
				return null;
			}
			
			// Any non-empty text passes this check; the parameter is not compared with "list", so
			// every value prints the same report.
			if(string.IsNullOrEmpty(param))
			{
				return $"Invalid parameter. Use {UGUITools.FormatColor("list", "33EE33")}.";
			}
			
			StringBuilder sb = new StringBuilder();
			// Each value is wrapped in brackets so an empty or whitespace value is still visible
			// in the output.
			var GraphicsSettings = Options.GraphicsSettings;
			sb.Append("Graphics Settings:\n");
			sb.AppendFormat("Preset:                 [{0}]\n", GraphicsSettings.Preset);
			sb.AppendFormat("Resolution:             [{0}]\n", GraphicsSettings.Resolution);
			sb.AppendFormat("Fixed Frame Rate:       [{0}]\n", GraphicsSettings.FixedFrameRate);
			sb.AppendFormat("Vertical Sync:          [{0}]\n", GraphicsSettings.VerticalSync);
			sb.AppendFormat("Full Screen:            [{0}]\n", GraphicsSettings.FullScreen);
			sb.AppendFormat("Field Of View:          [{0}]\n", GraphicsSettings.FieldOfView);
			sb.AppendFormat("Draw Distance:          [{0}]\n", GraphicsSettings.DrawDistance);
			sb.AppendFormat("Texture Quality:        [{0}]\n", GraphicsSettings.TextureQuality);
			sb.AppendFormat("Shadow Quality:         [{0}]\n", GraphicsSettings.ShadowQuality);
			sb.AppendFormat("Shader Quality:         [{0}]\n", GraphicsSettings.ShaderQuality);
			sb.AppendFormat("Antialiasing:           [{0}]\n", GraphicsSettings.Antialiasing);
			sb.AppendFormat("Ambient Occlusion:      [{0}]\n", GraphicsSettings.AmbientOcclusion);
			sb.AppendFormat("Motion Blur:            [{0}]\n", GraphicsSettings.MotionBlur);
			sb.AppendFormat("Bloom:                  [{0}]\n", GraphicsSettings.Bloom);
			sb.AppendFormat("Lens Effects:           [{0}]\n", GraphicsSettings.LensEffects);
			sb.Append("\n");
			
			return sb.ToString();
		}

		public static string DumpLog(string param)
		{
			if(!DeveloperConsole.Instance)
			{
				return null;
			}

			try
			{ 
				// LogToFile signals failure either by returning null or by throwing; both map to a
				// failure message, with the exception text appended in the second case.
				string path = DeveloperConsole.Instance.LogToFile();
				if(path == null)
					return "Failed. Error writing log file to desktop.";
				return "Success. Log file saved to: " + path;
			}
			catch(Exception e)
			{
				return "Failed. Error writing log file to desktop. \n" + e;				
			}
		}

		public static string ViewLog(string param)
		{
			if(!DeveloperConsole.Instance || !DeveloperConsolePresenter.Instance)
			{
				return null;
			}

			// An empty parameter behaves like "true", so stack traces are included by default; the
			// logs are appended to the current output rather than replacing it.
			if(string.IsNullOrEmpty(param))
			{
				DeveloperConsolePresenter.Instance.LoadLogs(true);
				return "Success.";
			}
			else
			{
				bool value;
				if(bool.TryParse(param, out value))
				{
					DeveloperConsolePresenter.Instance.LoadLogs(value);
					return "Success.";
				}
				return $"Invalid parameter. Use {UGUITools.FormatColor("true", "33EE33")} or {UGUITools.FormatColor("false.", "33EE33")}";
			}
		}

		public static string ClearLog(string param)
		{
			// Needs both the console and its presenter; if either is missing the handler returns
			// null without clearing, and the clearing itself is done by the console.
			if(!DeveloperConsole.Instance || !DeveloperConsolePresenter.Instance)
			{
				return null;
			}

			DeveloperConsole.Instance.ClearLogs();
			return "Success.";
		}

		public static string Save(string param)
		{
			if(!DeveloperConsole.Instance)
			{
				return null;
			}

			// Saves using the current game mode; the returned message does not depend on the save
			// outcome.
			SaveManager.Save(Game.Mode, true);
			return "Success.";
		}
		         
		public static string FPS(string param)
        {
			if(!DeveloperConsole.Instance)
			{
				return null;
			}
			
			if(string.IsNullOrEmpty(param))
			{
                return $"Invalid parameter. Use {UGUITools.FormatColor("true", "33EE33")} or {UGUITools.FormatColor("false.", "33EE33")}";
            }
            
            bool value;
			if(bool.TryParse(param, out value))
			{
                // The static FPSCounter.Enable turns both the counter's text and its Update loop
                // on or off.
                if(FPSCounter.Instance)
                {
                    FPSCounter.Enable(value);
                    return "Success.";
                }                
                return "Failed. No FPS counter component found.";
            }
            return $"Invalid parameter. Use {UGUITools.FormatColor("true", "33EE33")} or {UGUITools.FormatColor("false.", "33EE33")}";
        }
		
		public static string TestConsole(string param)
        {
			if(!DeveloperConsole.Instance)
			{
				return null;
			}
			
			if(string.IsNullOrEmpty(param))
			{
                return $"Invalid parameter. Use {UGUITools.FormatColor("true", "33EE33")} or {UGUITools.FormatColor("false.", "33EE33")}";
            }
            
            bool value;
			if(bool.TryParse(param, out value))
			{
                // Sets the TestingConsole component's enabled flag; an empty parameter has already
                // been rejected before parsing.
                if(TestingConsole.Instance)
                {
                    TestingConsole.Instance.enabled = value;
                    return "Success.";
                }                
                return "Failed. No TestingConsole component found.";
            }
            return $"Invalid parameter. Use {UGUITools.FormatColor("true", "33EE33")} or {UGUITools.FormatColor("false.", "33EE33")}";
        }
				
		public static string ChangeTime(string param)
		{
			if(!DeveloperConsole.Instance)
			{
				return null;
			}
			
			// Atmosphere is only checked for existence, while the value itself is written to
			// GameTime.Instance.MilitaryTime.
			if(!Atmosphere.Instance)
			{
				return "Failed. No Atmosphere component found.";
			}
			
			if(string.IsNullOrEmpty(param))
			{
				return $"Invalid parameter. Enter a number between {UGUITools.FormatColor("0", "33EE33")} and {UGUITools.FormatColor("24", "33EE33")}";
			}
			
			float val;
			
			// Accepts any float from 0 to 24 inclusive, so "13.5" sets the time to 13.5 while "25"
			// or "-1" is rejected.
			if(float.TryParse(param, out val) && (val >= 0 && val <= 24))
			{
				GameTime.Instance.MilitaryTime = val;
				return "Success.";
			}
			
			return $"Invalid parameter. Enter a number between {UGUITools.FormatColor("0", "33EE33")} and {UGUITools.FormatColor("24", "33EE33")}";
		}

		public static string DebugAudio(string param)
		{
			if(!DeveloperConsole.Instance)
			{
				return null;
			}

			AudioManager manager = AudioManager.GetAudioPlayer() as AudioManager;
			if(manager == null)
			{
				return "Failed. No AudioManager component found.";
			}

			string ret = string.Empty;

			// The pool and active list are private fields of AudioManager read by reflection, so
			// renaming either field breaks this command at run time rather than at compile time.
			System.Collections.Generic.Stack<AudioActor> pool = typeof(AudioManager).GetField("_actorPool", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic).GetValue(manager) as System.Collections.Generic.Stack<AudioActor>;
			// The as cast yields null when the field holds a different type, and that line of
			// output is then left out while the command still reports success.
			if(pool != null)
			{
				ret = "Pooled Actors: " + pool.Count;
			}

			System.Collections.Generic.IList<AudioActor> active = typeof(AudioManager).GetField("_activeActors", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic).GetValue(manager) as System.Collections.Generic.IList<AudioActor>;
			if(active != null)
			{
				ret += "\nActive Actors: " + active.Count;
			}

			ret += "\nSuccess.";
			return ret;
		}		
	}
}
