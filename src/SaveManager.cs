/*
 * Reads, validates, writes, backs up and deletes the per-mode save files in the current slot
 * folder. Every path comes from GetSaveFolderPath, which depends on
 * Options.GeneralSettings.LastSaveSlotUsed, so ChangeCurrentSlot redirects all later calls. Most
 * file operations first go through TryGetSaveFilePath, which also fails while the account service
 * is uninitialized. Save gathers every IPersistentSaveable MonoBehaviour under a Persistent node,
 * adds Version before it and custom settings after, raises PreSave and BeforeWrite around that,
 * then writes through SaveToFile's temporary-file swap. GetSaveFileVersion reads the version by
 * character position, relying on Version being the first root field.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Prinelix;
using Prinelix.AccountServices;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.UI;
using Prinelix.Utilities;
using Rewired;
using Renmelia;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using JToken = Newtonsoft.Json.Linq.JToken;


public static class SaveManager
{
    public static event Action PreSave;
    /// <summary>
    /// BeforeWrite receives the finished root after every node is added, so handlers can still add
    /// or change fields before it reaches disk.
    /// </summary>
    public static event Action<JObject> BeforeWrite;
    public static event Action DeletedSaveFile;

    /// <summary>
    /// Returns null and logs an error when the root or its Persistent field is null or empty, so
    /// callers must handle null.
    /// </summary>
    public static JObject GetPersistentData(JObject root)
    {
        if (root == null || root.IsNull())
        {
            Debug.LogError("SaveManager::LoadSaveFile:: Root was null or empty.");
            return null;
        }

        JObject persistent = root.GetField("Persistent");
        if (persistent != null && !persistent.IsNull())
            return persistent;

        Debug.LogError("SaveManager::LoadSaveFile:: [Persistent] node is null, empty or missing.");
        return null;
    }
    
    public static string GetSaveFolderPath()
    {
        return PathTools.Combine(FilePath.SAVE_FOLDER, FilePath.GetSlotFolderName(Options.GeneralSettings.LastSaveSlotUsed));
    }
    
    public static string GetSaveFilePath(GameMode mode)
    {
        // The file name is "data" plus a mode-specific extension, so each mode keeps its own file
        // in the same slot folder.
        return PathTools.Combine(GetSaveFolderPath(), "data" + FilePath.GetSaveFileExtension(mode));
    }

    public static bool TryGetSaveFilePath(GameMode mode, out string saveFilePath)
    {
        // The out value stays empty on the early failures, but once the folder exists it is set to
        // the path even when the method then returns false because the file is missing.
        saveFilePath = string.Empty;
        
        if (!GAccountService.Get().Initialized)
        {
            Debug.LogError("SaveManager::CheckSaveFileExists:: DRM not initialized.");
            return false;
        }

        string saveFolder = GetSaveFolderPath();

        if (string.IsNullOrEmpty(saveFolder) || !Directory.Exists(saveFolder))
            return false;

        string path = GetSaveFilePath(mode);
        if (string.IsNullOrEmpty(path))
            return false;

        saveFilePath = path;

        return File.Exists(saveFilePath);
    }
    
    public static bool CheckSaveFileVersion(GameMode mode)
    {
        try
        {
            // GetSaveFileVersion returns null both for a missing file and for a parse failure, and
            // this check treats either case as invalid.
            var saveVersion = GetSaveFileVersion(mode);
            if (saveVersion == null)
                return false;

            if (!ValidateVersionNumber(saveVersion))
            {
                Debug.LogError($"SaveManager::CheckSaveFileVersion:: {mode} save file is an older version.");
                return false;
            }

            Debug.Log($"SaveManager::CheckSaveFileVersion:: Valid {mode} save file version [" + saveVersion + "]");
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError("SaveManager::CheckSaveFileVersion:: There was an error parsing save file version:\n" + e.Message);
            return false;
        }
    }

    public static VersionStatus CompareSaveFileVersion(GameMode mode, Version otherVersion)
    {
        // A null comparison version ranks the save as Newer, and a missing or unreadable save
        // ranks as Older.
        if (otherVersion == null)
            return VersionStatus.Newer;
        
        var saveVersion = GetSaveFileVersion(mode);
        if (saveVersion == null)
            return VersionStatus.Older;

        // The raw CompareTo result is cast straight to VersionStatus, so the enum values must line
        // up with the sign that CompareTo returns.
        return (VersionStatus)saveVersion.CompareTo(otherVersion);
    }
    
    public static Version GetSaveFileVersion(GameMode mode)
    {
        if (!GAccountService.Get().Initialized)
        {
            Debug.LogError("SaveManager::GetSaveFileVersion:: Steam not initialized.");
            return null;
        }

		string savePath;
		if (!TryGetSaveFilePath(mode, out savePath))
		{
			Debug.Log($"SaveManager::GetSaveFileVersion:: {mode} save file does not exist.");
			return null;
		}
		
		try {

			using (var fs = new FileStream(savePath, FileMode.Open, FileAccess.Read))
            {
				using (var sr = new StreamReader(fs))
				{
					string currentVersionLine;
					
					// Consumes the file's first character, which for a JSON object is the opening
					// brace, before checking for a line break.
					sr.Read();

                    // A line break right after the first character marks the multi-line layout; CR
                    // and LF are checked separately so that both CRLF and LF endings are skipped.
                    bool foundCarriageReturn = sr.Peek() == '\r';
                    if (foundCarriageReturn)
                        sr.Read();

                    bool foundNewLine = sr.Peek() == '\n';
                    if (foundNewLine)
                        sr.Read();
					
					// return version number if new data structure is loaded
					if (foundCarriageReturn || foundNewLine)
					{
						// For a line of the form "Version": "…", the quote, the word Version,
						// quote, colon, space and opening quote fill indexes 0 to 11, so the
						// seven-character value starts at 12.
						currentVersionLine = sr.ReadLine().Trim();
						// Substring throws on a line shorter than 19 characters, and the Version
						// constructor throws on a malformed value; both land in the catch and
						// return null.
						return new Version(currentVersionLine.Substring(12,7));
					}

                    // otherwise load old structure
                    var buffer = new char[20];
                    // In the single-line layout the field follows the consumed brace with no
                    // space, so "Version":" fills indexes 0 to 10 of the 20 characters read and
                    // the value starts at 11.
                    sr.Read(buffer,0,buffer.Length);
                    currentVersionLine = new string(buffer);
                    return new Version(currentVersionLine.Substring(11,7));
				}
			}


		} catch (Exception e)
		{
			Debug.LogError("SaveManager::GetSaveFileVersion:: Error loading version data from save file:\n\n" + e.Message);
			return null;
		}
    }

    /// <summary>
    /// Validates a version number.
    /// </summary>
    public static bool ValidateVersionNumber(Version version)
    {
        // Accepts versions equal to or newer than BuildInformation.MinimumVersion; version must
        // not be null.
        var versionStatus = (VersionStatus)version.CompareTo(BuildInformation.MinimumVersion);
        return versionStatus == VersionStatus.Equal || versionStatus == VersionStatus.Newer;
    }
    
    public static bool ValidateSaveFile(GameMode mode)
    {
        // The version check runs first, and the full JSON parse in ValidateSaveFileFast is skipped
        // when it fails.
        return CheckSaveFileVersion(mode)
               && ValidateSaveFileFast(mode);
    }

    private static bool ValidateSaveFileFast(GameMode mode)
    {
        string savePath;
		if (!TryGetSaveFilePath(mode, out savePath))
		{
			Debug.LogError("SaveManager:: Error loading save file. File does not exist.");
			return false;
		}

        try {

            using (var fs = new FileStream(savePath, FileMode.Open, FileAccess.Read))
            {
				using (var sr = new StreamReader(fs))
				{
					// Create a reader that will quickly traverse the json data.
					using(var reader = new JsonTextReader(sr))
					{
						// Gather everything into a token
						JToken token = JToken.ReadFrom(reader);
						
						// The root must have children and Persistent.StrandedWorld must exist with
						// children; any parse error is caught below and also gives false.
						if (token == null || !token.HasValues)
						{
							Debug.LogError("SaveManager:: Error loading save file. Data was null or empty.");
							return false;
						}
						
						// Validate Stranded World Data
						var strandedWorldData = token.SelectToken("Persistent.StrandedWorld");
						if (strandedWorldData.IsNullOrDestroyed() || !strandedWorldData.HasValues)
						{
							Debug.LogError("SaveManager:: Error loading save file. Stranded world data was null or empty.");
							return false;
						}
						
						return true;
					}
				
				}
			}
			
		} catch (Exception e)
		{
			Debug.LogError("SaveManager:: Error loading save file:\n\n" + e);
		}

        return false;
    }
    
    public static JObject LoadSaveFile(GameMode mode)
    {
        string saveFile;
		if (!TryGetSaveFilePath(mode, out saveFile))
		{
			Debug.LogError($"SaveManager::LoadSaveFile:: Error loading {mode} save file. File does not exist.");
			return null;
		}
		
		JObject save = null;
		
        // using a file stream seems to increase the performance of reading large saves.
        using (var fs = new FileStream(saveFile, FileMode.Open, FileAccess.Read))
        {
            using (var sr = new StreamReader(fs))
            {
				// The whole file is read into one string before parsing; exceptions from opening
				// or reading it are not caught here.
				save = new JObject(sr.ReadToEnd());
			}
		}
		
		if (save.IsNull())
		{
			Debug.LogError("SaveManager::LoadSaveFile:: Error loading save file. Data was null or empty.");
			return null;
		}
		
		// This is the same StrandedWorld requirement as ValidateSaveFileFast, checked on the
		// parsed JObject with a slash path instead of Newtonsoft's dotted path.
		var data = save.Get("Persistent/StrandedWorld");
		if (data.IsNullOrDestroyed() || data.IsNull())
		{
			Debug.LogError("SaveManager::LoadSaveFile:: Error loading save file. Stranded world data was null or empty.");
			return null;
		}
		
		// Load custom settings
		
		JObject jCustomSettings = save.GetField("CustomSettings");

		// Loading replaces Options.CustomSettings as a side effect, even when SavingUtilities.Load
		// reports failure; a save without the node leaves the current settings as they are.
		if (jCustomSettings != null)
		{
			var customSettings = new GameSettings();
			var passed = SavingUtilities.Load(customSettings, jCustomSettings);
			if (!passed)
				Debug.LogError("SaveManager::Load:: Could not load [CustomSettings] data.");

			Options.CustomSettings = customSettings;
		} 
		else
			Debug.LogError("SaveManager::Load:: Old Save Detected. No [CustomSettings] data was found.");

        return save;
    }

    /// <summary>
    /// Fastest way to validate and/or open a JSON file from disk.
    /// </summary>
    public static JToken LoadSaveFileFast(string path)
    {
        JToken token;
        // using a file stream seems to increase the performance of reading large saves.
        try {

            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                using (var sr = new StreamReader(fs))
                {
                    // Create a reader that will quickly traverse the json data.
                    using(var reader = new JsonTextReader(sr))
                    {
                        // Gather everything into a token
                        token = JToken.ReadFrom(reader);

                        // Null or empty roots are turned into exceptions so they share the catch
                        // below, which logs and returns null.
                        if (token == null)
                            throw new Exception("Root data null.");
                        
                        if (!token.HasValues)
                            throw new Exception("Root data empty.");
                    }

                }
            }
			
		} catch (Exception e)
		{
			Debug.LogError("SaveManager:: Error loading save file:\n\n" + e);
            return null;
		}

        return token;
    }
    
    /// <summary>
    /// Backs up an old save file just in case it needs to be reverted.
    /// </summary>
    public static void BackupSaveFiles(string suffix = "")
    {
        // A null or empty suffix falls back to "_BACKUP", so passing "" is the same as passing
        // nothing.
        if (string.IsNullOrEmpty(suffix))
            suffix = "_BACKUP";

        string survivalSave;
        string tycoonSave;
        string campaignSave;

        if (TryGetSaveFilePath(GameMode.Survival, out survivalSave))
        {
            var backup = survivalSave + suffix;
            // Only modes whose save file exists are copied, and an earlier backup with the same
            // suffix is overwritten.
            File.Copy(survivalSave, backup, true);
        }

        if (TryGetSaveFilePath(GameMode.Tycoon, out tycoonSave))
        {
            var backup = tycoonSave + suffix;
            File.Copy(tycoonSave, backup, true);
        }
        
        if (TryGetSaveFilePath(GameMode.Campaign, out campaignSave))
        {
            var backup = campaignSave + suffix;
            File.Copy(campaignSave, backup, true);
        }
    }
    
    /// <summary>
    /// Deletes a given save file.
    /// </summary>
    public static void DeleteSaveFile(GameMode mode)
    {
        string saveFile;
        if (!TryGetSaveFilePath(mode, out saveFile))
            return;

        if (File.Exists(saveFile))
        {
            File.Delete(saveFile);
            // DeletedSaveFile fires once for each file actually removed, so DeleteSaveFiles can
            // raise it from zero to three times.
            DeletedSaveFile?.Invoke();
        }
    }

    /// <summary>
    /// Deletes all save files.
    /// </summary>
    public static void DeleteSaveFiles()
    {
        DeleteSaveFile(GameMode.Survival);
        DeleteSaveFile(GameMode.Tycoon);
        DeleteSaveFile(GameMode.Campaign);
    }

    /// <summary>
    /// Saves the game.
    /// </summary>
    public static JObject Save(GameMode mode, bool write = true)
    {
        try {
            // Exceptions from PreSave handlers are caught and logged so they cannot stop the save.
            PreSave?.Invoke();
        } catch (Exception e)
        {
            Debug.Log("SaveManager::Save:: Errors were thrown in PreSave event.\n\n" + e);
        }

		// Build data.
		JObject jRoot = new JObject();
        
        // The persistent node is used by the Json Serialization system to save/load json serializable things.
        JObject persistent = new JObject();

		// Player save
		JObject jPlayerRegistry = PlayerRegistry.Save();
        persistent.AddField("PlayerRegistry", jPlayerRegistry);

		// Find all unsaved objects and serialize it.
		Object.FindObjectsOfType<MonoBehaviour>()
            .Where(behaviour => behaviour is IPersistentSaveable)
            .OrderBy(behaviour => !(behaviour is StrandedWorld))
            .Cast<IPersistentSaveable>()
            .ToList()
            .ForEach(saveable =>
            {
                var data = SavingUtilities.Save(saveable);
                if (data != null)
                    persistent.AddField(saveable.GetType().Name, data);
				else
					Debug.LogError("SaveManager::Save:: Error saving a persistent object.\n\nName: " + saveable.GetType().Name);
            });

		// Version
		jRoot.AddField("Version", BuildInformation.BuildVersion.ToPaddedString());
		
        // Add persistent data
		jRoot.AddField("Persistent", persistent);
        
        // Server-Client
        LevelLoader.Instance?.PatchServerClientCopy(jRoot);
        
        // Custom Settings (World Customizer)
        var jCustomSettings = SavingUtilities.Save(Options.CustomSettings);
        if (jCustomSettings != null)
            jRoot.AddField("CustomSettings", jCustomSettings);
		
        
        try {
            BeforeWrite?.Invoke(jRoot);
        } catch (Exception e)
        {
            Debug.Log("SaveManager::Save:: Errors were thrown in BeforeWrite event.\n\n" + e);
        }

        // With write false, the root is built and returned without touching disk, and both events
        // still fire.
        if (write)
        {
            var saveFile = GetSaveFilePath(mode);
            // A successful write posts a four-second notification to the local player; a failure
            // shows an error dialogue to Rewired player 0.
            if (SaveToFile(saveFile, jRoot))
                LocalizedNotification.Post(PlayerRegistry.LocalPlayer, NotificationPriority.Immediate, 4f, "BED_NTF_SAVED_DESC");
            else
            {
                DialogueBox.Show(ReInput.players.GetPlayer(0), 
                    "SAVE_DB_ERROR_TITLE", 
                    "SAVE_DB_ERROR_DESC", 
                    DialogueButton.Ok, 
                    DialogueIcon.Warning, 
                    DialogueType.Base);

                // The partly written temporary file is removed after a failed write, so a truncated
                // file is not left behind.
                if (File.Exists(saveFile + ".tmp"))
                    File.Delete(saveFile + ".tmp");
            }

        }

        // Clean up memory.
        GC.Collect();

		return jRoot;
    }
        
    /// <summary>
    /// Writes data to a path.
    /// </summary>
    public static bool SaveToFile(string path, JObject rootData)
    {
        if (string.IsNullOrEmpty(path))
        {
            Debug.LogError("Path is null or empty!");
            return false;
        }
        
        if (rootData == null || rootData.IsNull())
        {
            Debug.LogError("Root data is null or empty!");
            return false;
        }
		
        // Write save to disk.
		try {
			// The data is written to a temporary file first, and the existing save is only
			// replaced once writing has completed.
			var tempPath = path + ".tmp";
			// FileMode.Create truncates any .tmp file left over from an earlier attempt.
			using (var fs = new FileStream(tempPath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
			{
				using (var sw = new StreamWriter(fs))
				{
					sw.Write(rootData.ToString());
				}
			}

			// File.Replace swaps the finished temp file over the existing save without keeping a
			// backup (null third argument). With no existing save the temp file is simply renamed.
			// An exception before this point leaves the existing save untouched.
			if (File.Exists(path))
				File.Replace(tempPath, path, null);
			else
				File.Move(tempPath, path);
			return true;
		} catch (Exception e)
		{
			Debug.Log("SaveManager:: Error saving progress:\n\n" + e);
		}

        return false;
    } 
    
    /// <summary>
    /// Loads a save file from a given mode.
    /// </summary>
    public static JObject Load(GameMode mode)
    {
        string saveFile;
        if (!TryGetSaveFilePath(mode, out saveFile))
            return null;

        // Unlike LoadSaveFile, this makes no structure checks and does not touch
        // Options.CustomSettings.
        using (var fs = new FileStream(saveFile, FileMode.Open, FileAccess.Read))
        {
            using (var sr = new StreamReader(fs))
                return new JObject(sr.ReadToEnd());
        }
    }

    /// <summary>
    /// Shortcut function for saving a game, useful if already serialized in memory.
    /// </summary>
    public static void Save(GameMode mode, JObject save)
    {
        string saveFile = GetSaveFilePath(mode);
        // The bool from SaveToFile is not returned, so a failed write shows up only in its log.
        SaveToFile(saveFile, save);
    }
    
    public static bool ChangeCurrentSlot(int slotID)
    {
        Debug.Log("SaveManager:: Selecting slot " + slotID);
        var previousSlot = Options.GeneralSettings.LastSaveSlotUsed;

        // Changing the slot redirects GetSaveFolderPath and every save path built from it, and
        // rebuilds the world and heightmap folder paths under the new slot.
        Options.GeneralSettings.LastSaveSlotUsed = slotID;
        var slotFolderName = FilePath.GetSlotFolderName(slotID);

        FilePath.WORLD_FOLDER = PathTools.Combine(FilePath.SAVE_FOLDER, slotFolderName, "World");
        FilePath.HEIGHTMAPS_FOLDER = PathTools.Combine(FilePath.SAVE_FOLDER,slotFolderName, "Heightmaps");

        // True only when the slot actually changed; reselecting the current slot still refreshes
        // the folder paths.
        return previousSlot != slotID;
    }
}
