/*
 * Finds user mod content by listing the immediate subfolders of the maps and localization mod
 * folders, then reports them with tags through the LoadedUserContent event. A request runs
 * synchronously: RequestUserContent scans the disk, logs a summary and raises the event before it
 * returns, so subscribers must attach beforehand to receive the result. Only the first component
 * to wake becomes Instance; any later copy hands its game object to
 * Utilities.PrinelixTeam.Destroy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Prinelix.AccountServices
{
    public class ModFolderContentProvider : MonoBehaviour, IUserContentProvider
    {
        public static ModFolderContentProvider Instance { get; private set; }

        private void Awake()
        {
            // A second copy returns here, so Instance keeps pointing at the first copy.
            if (Instance != null) { Utilities.PrinelixTeam.Destroy(gameObject); return; }
            Instance = this;
        }

        private void OnDestroy()
        {
            // Clearing the event releases every subscriber reference held by this component, and
            // Instance is reset only if it still refers to this copy.
            LoadedUserContent = null;
            if (Instance == this)
                Instance = null;
        }

        /// <summary>
        /// This is an explicit interface implementation, so callers must reach it through
        /// IUserContentProvider; with no subscribers the scan and its log still run.
        /// </summary>
        void IUserContentProvider.RequestUserContent()
        {
            var loaded_content = LoadMods();
            LoadedUserContent?.Invoke(new LoadedContentArgs
            {
                LoadedContent = loaded_content
            });
        }

        /// <summary>
        /// Maps subfolders are added before localization subfolders, so the returned list is
        /// ordered maps first. Each subfolder becomes one entry with a single tag, and a folder
        /// that does not exist is skipped.
        /// </summary>
        private System.Collections.Generic.IEnumerable<LoadedContent> LoadMods()
        {
            var builder = new StringBuilder();
            var content = new List<LoadedContent>();

            if (Directory.Exists(FilePath.MODS_MAPS_FOLDER))
            {
                var directories = Directory.GetDirectories(FilePath.MODS_MAPS_FOLDER);
                foreach (var directory in directories)
                {
                    content.Add(new LoadedContent
                    {
                        Path = directory,
                        Tags = new[] {UgcTags.MAPS}
                    });

                    // The relative path appears only in the log line; the entry itself keeps the
                    // full directory path.
                    var relativePath = Path.GetRelativePath(FilePath.MODS_ROOT_FOLDER, directory);
                    builder.Append($"Loaded mod content: '{UgcTags.MAPS}' at path: {relativePath}\n");
                }
            }

            if (Directory.Exists(FilePath.MODS_LOCALIZATION_FOLDER))
            {
                var directories = Directory.GetDirectories(FilePath.MODS_LOCALIZATION_FOLDER);
                foreach (var directory in directories)
                {
                    content.Add(new LoadedContent
                    {
                        Path = directory,
                        Tags = new []{ UgcTags.LOCALIZATION }
                    });

                    var relativePath = Path.GetRelativePath(FilePath.MODS_ROOT_FOLDER, directory);
                    builder.Append($"Loaded mod content: '{UgcTags.LOCALIZATION}' at path: {relativePath}\n");
                }
            }


            // An empty builder means neither folder yielded a subfolder, so one message covers
            // both missing and empty folders.
            var message = builder.Length == 0
                ? $"No mod content found at path: {FilePath.MODS_ROOT_FOLDER}"
                : $"Loaded mods:\n{builder}";
            Debug.Log(message);

            return content;
        }

        /// <summary>
        /// Raised only from RequestUserContent, and only after LoadMods has finished.
        /// </summary>
        public event Action<LoadedContentArgs> LoadedUserContent;
    }
}
