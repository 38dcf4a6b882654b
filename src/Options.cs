using System;
using System.IO;
using Prinelix;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using UnityEngine;

/// <summary>
/// Main class for handling game options, settings, and file operations.
/// This static class manages various settings categories (General, Graphics, Audio, Input)
/// and provides methods for saving and loading configuration data.
/// </summary>
public static class Options
{
    /// <summary>
    /// Finalizer to automatically clean up event subscriptions when static class is unloaded.
    /// This ensures memory leaks are prevented by clearing all event handlers.
    /// </summary>
    private static readonly OptionsFinalizer _finalizer = new OptionsFinalizer();

    /// <summary>
    /// Core game settings including general gameplay preferences.
    /// </summary>
    private static GeneralSettings _generalSettings = new GeneralSettings();
    
    /// <summary>
    /// Graphics settings for visual quality and performance.
    /// Default is set to MEDIUM preset.
    /// </summary>
    private static GraphicsSettings _graphicsSettings = GraphicsPreset.MEDIUM;
    
    /// <summary>
    /// Audio settings for sound levels and configurations.
    /// </summary>
    private static AudioSettings _audioSettings = new AudioSettings();

    /// <summary>
    /// Input/control settings for keyboard, mouse, and gamepad.
    /// </summary>
    private static InputSettings _inputSettings = new InputSettings();

    /// <summary>
    /// Custom game settings.
    /// </summary>
    private static GameSettings _customSettings = new GameSettings();

    /// <summary>
    /// Version information of the current options data.
    /// </summary>
    private static System.Version _version = new System.Version();

    /// <summary>
    /// Gets the general game settings.
    /// </summary>
    public static GeneralSettings GeneralSettings => _generalSettings;

    /// <summary>
    /// Gets or sets the graphics settings.
    /// </summary>
    public static GraphicsSettings GraphicsSettings { get => _graphicsSettings; set => _graphicsSettings = value; }

    /// <summary>
    /// Gets the audio settings.
    /// </summary>
    public static AudioSettings AudioSettings => _audioSettings;

    /// <summary>
    /// Gets or sets the input settings.
    /// </summary>
    public static InputSettings InputSettings { get => _inputSettings; set => _inputSettings = value; }

    /// <summary>
    /// Gets or sets the custom game settings.
    /// </summary>
    public static GameSettings CustomSettings { get => _customSettings; set => _customSettings = value; }

    /// <summary>
    /// Gets the version of the loaded options data.
    /// </summary>
    public static System.Version Version => _version;

    /// <summary>
    /// Event triggered before settings are saved to allow last-minute adjustments.
    /// </summary>
    public static event Action PreSave;
    
    /// <summary>
    /// Event triggered after settings have been successfully saved.
    /// </summary>
    public static event Action Saved;
    
    /// <summary>
    /// Event triggered after settings have been loaded from file.
    /// Provides access to the loaded JSON object for custom processing.
    /// </summary>
    public static event Action<JObject> Loaded;

    /// <summary>
    /// Finalizer class to ensure events are cleaned up when the static class is unloaded.
    /// </summary>
    private sealed class OptionsFinalizer
    {
        /// <summary>
        /// The static readonly field keeps this instance reachable while Options' statics live, so
        /// the finalizer runs only when the domain is torn down.
        /// </summary>
        ~OptionsFinalizer()
        {
            Options.Unload();
        }
    }

    /// <summary>
    /// Unloads the Options class by clearing all event handlers.
    /// Called automatically by the finalizer.
    /// </summary>
    private static void Unload()
    {
        // Nulling the delegates drops the static references to every subscriber.
        PreSave = null;
        Saved = null;
        Loaded = null;
    }

    /// <summary>
    /// Saves all current game settings to the options file.
    /// Serializes all settings categories into a JSON object and writes it to the designated file path.
    /// </summary>
    public static void Save()
    {
        // Trigger pre-save event to allow last-minute adjustments
        PreSave?.Invoke();

        // Create a JSON object to store all settings
        JObject jobject = new JObject();
        
        // Add version information to ensure compatibility
        jobject.AddField("Version", BuildInformation.BuildVersion.ToPaddedString());
        
        // Add each settings category as separate fields
        jobject.AddField("General", SavingUtilities.Save(Options._generalSettings));
        // Version is added before these sections and must stay the first field, because
        // GetFileVersion reads it by character position without parsing the JSON.
        jobject.AddField("Graphics", SavingUtilities.Save(Options._graphicsSettings));
        jobject.AddField("Input", SavingUtilities.Save(Options._inputSettings));
        jobject.AddField("Audio", SavingUtilities.Save(Options._audioSettings));

        // Attempt to save the file with proper error handling
        bool saveSucceeded = false;
        // FileMode.Create truncates an existing file before writing, so a failure midway can leave
        // a fragment. The fragment is deleted below, and the next Load then finds no file and
        // keeps defaults instead of parsing it.
        try
        {
            // Create directory structure if it doesn't exist
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath.OPTIONS_FILE));
            
            // Open file stream for writing
            using (FileStream fileStream = new FileStream(FilePath.OPTIONS_FILE, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
            {
                using (StreamWriter streamWriter = new StreamWriter(fileStream))
                {
                    streamWriter.Write(jobject.ToString());
                }
            }
            // This is set only after both usings are disposed, so the final flush to disk is
            // covered by the try, and a flush error lands in the catch.
            saveSucceeded = true;
        }
        catch (Exception ex)
        {
            saveSucceeded = false;
            Debug.LogError("Options::Save:: Could not save options to file.\n" + ex);
        }
        
        // If save was successful, trigger saved event
        if (saveSucceeded)
        {
            // Saved is raised only after a complete write. On failure the exception is not
            // rethrown, and callers learn of it only through the log.
            Action saved = Options.Saved;
            if (saved == null)
            {
                return;
            }
            saved();
            return;
        }
        
        // If save failed, clean up partial/corrupted file
        if (File.Exists(FilePath.OPTIONS_FILE))
        {
            File.Delete(FilePath.OPTIONS_FILE);
        }
    }

    /// <summary>
    /// Loads game settings from the options file.
    /// Parses the JSON file and populates all settings categories, falling back to defaults when needed.
    /// </summary>
    public static void Load()
    {
        // Check if the options file exists
        if (!File.Exists(FilePath.OPTIONS_FILE))
        {
            // A missing file returns before any setting is touched. Current values remain:
            // defaults at startup, with graphics on the MEDIUM preset. Loaded is not raised.
            Debug.LogWarning("Options::Load:: Could not load options data. No file was found. \nOptions settings have been reverted to defaults.");
            return;
        }

        // Parse the JSON object from file with error handling
        JObject jobject;
        try
        {
            using (StreamReader streamReader = new StreamReader(FilePath.OPTIONS_FILE))
            {
                // The whole file is read and parsed in one step. Any I/O or parse error leaves
                // every setting unchanged.
                jobject = new JObject(streamReader.ReadToEnd());
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Options::Load:: Could not load options data. \nOptions settings have been reverted to defaults. \n\n" + ex);
            return;
        }
        
        // Verify that we got valid data
        if (jobject == null || jobject.IsNull())
        {
            Debug.LogError("Options::Load:: Could not load options data. No data was found. \nOptions settings have been reverted to defaults.");
            return;
        }

        // Extract and restore version information if present
        JObject field = jobject.GetField("Version");
        if (field != null)
        {
            try
            {
                // A malformed version string is logged, and _version keeps its previous value.
                // Loading of the sections continues either way.
                Options._version = new System.Version(field.GetValue<string>());
            }
            catch (Exception ex2)
            {
                Debug.LogError("Options::Load:: Could not load version data. No data was found. \n\n" + ex2);
            }
        }

        // Load general settings
        JObject field2 = jobject.GetField("General");
        if (field2 != null)
        {
            // Each section gets a fresh instance before loading, so a failed or partial load
            // leaves defaults for that section rather than the values held before. An absent
            // section keeps its current values.
            Options._generalSettings = new GeneralSettings();
            if (!SavingUtilities.Load(Options._generalSettings, field2))
            {
                Debug.LogError("Options::Load:: Could not load [general] data. \nGeneral settings have been reverted to defaults.");
            }
        }
        else
        {
            Debug.LogError("Options::Load:: No [general] data was found. \nGeneral settings have been reverted to defaults.");
        }
        
        // Load graphics settings
        JObject field3 = jobject.GetField("Graphics");
        if (field3 != null)
        {
            // The fallback here is a parameterless GraphicsSettings, not the MEDIUM preset used as
            // the initial value.
            Options._graphicsSettings = new GraphicsSettings();
            if (!SavingUtilities.Load(Options._graphicsSettings, field3))
            {
                Debug.LogError("Options::Load:: Could not load [graphics] data. \nGeneral settings have been reverted to defaults.");
            }
        }
        else
        {
            Debug.LogError("Options::Load:: No [graphics] data was found. \nGraphics settings have been reverted to defaults.");
        }
        
        // Load audio settings
        JObject field4 = jobject.GetField("Audio");
        if (field4 != null)
        {
            Options._audioSettings = new AudioSettings();
            if (!SavingUtilities.Load(Options._audioSettings, field4))
            {
                Debug.LogError("Options::Load:: Could not load [audio] data. \nAudio settings have been reverted to defaults.");
            }
        }
        else
        {
            Debug.LogError("Options::Load:: No [audio] data was found. \nAudio settings have been reverted to defaults.");
        }
        
        // Load input settings
        JObject field5 = jobject.GetField("Input");
        if (field5 != null)
        {
            Options._inputSettings = new InputSettings();
            if (!SavingUtilities.Load(Options._inputSettings, field5))
            {
                Debug.LogError("Options::Load:: Could not load [input] data. \nInput settings have been reverted to defaults.");
            }
        }
        else
        {
            Debug.LogError("Options::Load:: No [input] data was found. \nInput settings have been reverted to defaults.");
        }
        
        // Notify listeners that loading is complete
        Action<JObject> loaded = Options.Loaded;
        if (loaded != null)
        {
            // Listeners receive the whole parsed object, so they can read fields beyond the four
            // sections. It is raised even when some sections failed to load.
            loaded(jobject);
        }
    }

    /// <summary>
    /// Gets the version information from the options file without fully loading the settings.
    /// Useful for checking compatibility before full loading.
    /// </summary>
    /// <returns>The version from the options file, or null if not found or file doesn't exist</returns>
    public static System.Version GetFileVersion()
    {
        // Check if the options file exists
        if (!File.Exists(FilePath.OPTIONS_FILE))
        {
            Debug.Log("Options::GetFileVersion:: Options file does not exist.");
            return null;
        }

        try
        {
            // Open the file for reading
            using (FileStream fileStream = new FileStream(FilePath.OPTIONS_FILE, FileMode.Open, FileAccess.Read))
            {
                using (StreamReader streamReader = new StreamReader(fileStream))
                {
                    // Skip the first character and check for carriage return/line feed
                    streamReader.Read();
					// The first Read skips the object's opening character. An optional "\r" (13)
					// and then "\n" (10) are consumed to tell whether the file was written with
					// line breaks.
					bool hasCarriageReturn = streamReader.Peek() == 13;
					if (hasCarriageReturn)
					{
						streamReader.Read();
					}
					bool hasLineFeed = streamReader.Peek() == 10;
					if (hasLineFeed)
					{
						streamReader.Read();
					}
					string value;
					if (hasCarriageReturn || hasLineFeed)
					{
						// With line breaks, the version is taken from the next line
						value = streamReader.ReadLine().Trim().Substring(12, 7);
					}
					else
					{
						// Without line breaks, the version is taken from a fixed position
						char[] buffer = new char[20];
						// Read may return fewer than 20 characters. Unfilled slots stay '\0', so
						// on a short file the Substring or the Version parse fails and the catch
						// returns null.
						streamReader.Read(buffer, 0, buffer.Length);
						value = new string(buffer).Substring(11, 7);
					}
					
					// Create and return the Version object
					return new System.Version(value);
                }
            }
        }
        catch (Exception ex)
        {
            // Every failure returns null, the same as a missing file, so callers can tell the two
            // apart only through the log.
            Debug.LogError("Options::GetFileVersion:: Error loading version data from options file:\n\n" + ex.Message);
            return null;
        }
    }
}
