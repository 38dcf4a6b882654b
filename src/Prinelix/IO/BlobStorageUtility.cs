/*
 * Turns a file or directory under a root folder into a BlobPacket, and writes received packets
 * back under that same root. SetRootPath must run first, because the other public methods read the
 * shared _rootPath. CreateBlobPacket names the packet and each entry by its path relative to the
 * root. IngestBlobPacket then rebuilds that layout by combining the root with each entry name.
 * IngestBlobs deserializes each stored packet and ingests them in turn.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Prinelix.Utilities;
using UnityEngine;


namespace Prinelix.IO
{
    public class BlobStorageUtility
    {
        private string _rootPath;

        public void SetRootPath(string absolutePath)
        {
            if (absolutePath == null) throw new ArgumentNullException(nameof(absolutePath));
            _rootPath = Path.Sanitize(absolutePath);
            // GetRelativePath also needs this trailing '/', since it throws for a root without
            // one.
            if (!_rootPath.EndsWith('/'.ToString()))
            {
                // Always add this at the end so it's more clear on what relative we are using.
                _rootPath += "/";
            }
        }

        public string GetBlobName(string filePath)
        {
            return GetRelativePath(_rootPath, filePath);
        }


        public BlobPacket CreateBlobPacket(string filePath)
        {
            filePath = Path.Sanitize(filePath);

            // This is a substring test, not a prefix test: the root text may appear anywhere in
            // the sanitized path.
            if (!filePath.Contains(_rootPath))
            {
                throw new ArgumentException($"Full path '{filePath}' does not contain root path '{_rootPath}'",
                    nameof(filePath));
            }

            return CreateBlobPacket(filePath, _rootPath);
        }

        private BlobPacket CreateBlobPacket(string filePath, string rootPath)
        {
            var blobName = GetRelativePath(rootPath, filePath);
            var blobPacket = new BlobPacket(blobName);

            FileAttributes attributes = File.GetAttributes(filePath);

            // A directory becomes one entry per file inside it. Anything else becomes a single
            // entry with the same name as the packet.
            if (attributes.HasFlag(FileAttributes.Directory))
            {
                // Directory entries (and all files within them) are read one by one.
                var filesToAddToBlob = Directory.GetFiles(filePath, "*.*", SearchOption.AllDirectories)
                    .Where(file => !file.EndsWith("meta"));
                
                // Entries are named relative to the root, not to the chosen directory, so the
                // directory's own name stays in every entry name. AddPayloadEntry's false result
                // for a duplicate is ignored.
                foreach (var file in filesToAddToBlob)
                {
                    // Read the file and add that file to the packet.
                    blobPacket.AddPayloadEntry(GetRelativePath(rootPath, file), File.ReadAllBytes(file));
                }
            }
            else
            {
                // Single file entry
                blobPacket.AddPayloadEntry(blobName, File.ReadAllBytes(filePath));
            }

            // The log lists each entry with its size in KB, as given by ToSize.
            var builder = new StringBuilder();
            foreach (BlobPacketPayload entry in blobPacket.PayloadEntries)
            {
                builder.AppendFormat("{0} >> {1} KB\n", entry.Name, entry.Data.Length.ToSize(ESizeUnits.KB));
            }

            Debug.Log(
                string.Format("Created blob packet '{0}' with {1} payload entry(s):\n", blobPacket.Name,
                    blobPacket.PayloadEntries.Count()) + builder);
            return blobPacket;
        }

        public void IngestBlobs(IDictionary<string, byte[]> blobsData)
        {
            // The dictionary keys are not used; each value must be bytes produced by
            // BlobPacket.Serialize.
            foreach (var blobData in blobsData)
            {
                byte[] data = blobData.Value;
                var blobPacket = BlobPacket.Deserialize(data);
                IngestBlobPacket(blobPacket);
            }
        }

        public void IngestBlobPacket(BlobPacket blobPacket)
        {
            var builder = new StringBuilder();
            foreach (BlobPacketPayload entry in blobPacket.PayloadEntries)
            {
                builder.AppendFormat("{0} >> {1} KB\n", entry.Name, entry.Data.Length.ToSize(ESizeUnits.KB));
            }

            Debug.Log(
                string.Format("Received blob packet '{0}' with {1} payload entry(s):\n", blobPacket.Name,
                    blobPacket.PayloadEntries.Count()) + builder);

            // Write each blob to disk.
            foreach (BlobPacketPayload blobEntry in blobPacket.PayloadEntries)
            {
                string relativePath = blobEntry.Name;
                byte[] data = blobEntry.Data;

                var fullPath = Path.Combine(_rootPath, relativePath);

                // Both paths are fully resolved, so an entry name whose ".." segments climb out of
                // the root throws here. Entries earlier in this loop have already been written by
                // then.
                if (!IsWithinRoot(fullPath))
                {
                    throw new InvalidDataException(
                        $"Blob entry '{relativePath}' resolves outside of root path '{_rootPath}'");
                }

                // Creating the parent folder lets entries from subfolders land even when those
                // folders don't exist yet.
                var parentDirectory = Directory.GetParent(fullPath).FullName;

                if (!Directory.Exists(parentDirectory))
                {
                    Directory.CreateDirectory(parentDirectory);
                }

                // An existing file at the target is deleted, then replaced by the payload bytes.
                if (File.Exists(fullPath))
                {
                    File.Delete(fullPath);
                }

                File.WriteAllBytes(fullPath, data);
            }
        }

        private bool IsWithinRoot(string fullPath)
        {
            string rootFullPath = System.IO.Path.GetFullPath(_rootPath);
            // Appending a separator makes the prefix test match whole folder names. For root
            // "/data", the path "/data2/x" is rejected because it does not start with "/data/".
            if (!rootFullPath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) &&
                !rootFullPath.EndsWith(System.IO.Path.AltDirectorySeparatorChar.ToString()))
            {
                rootFullPath += System.IO.Path.DirectorySeparatorChar;
            }

            string resolvedPath = System.IO.Path.GetFullPath(fullPath);
            // The ordinal comparison makes this check case-sensitive.
            return resolvedPath.StartsWith(rootFullPath, StringComparison.Ordinal);
        }

        private static string GetRelativePath(string relativeTo, string path)
        {
            // Empty strings throw ArgumentNullException just as null does.
            if (String.IsNullOrEmpty(relativeTo)) throw new ArgumentNullException(nameof(relativeTo));
            if (String.IsNullOrEmpty(path)) throw new ArgumentNullException(nameof(path));

            relativeTo = Path.Sanitize(relativeTo);
            if (!relativeTo.EndsWith('/'.ToString()))
            {
                throw new ArgumentException(
                    $"'{relativeTo}' path must end with a directory separator '{'/'}'",
                    nameof(relativeTo));
            }

            path = Path.Sanitize(path);
            // Replace removes every occurrence of the root text. For example, root "Game/" and
            // path "Game/Maps/a.bin" give "Maps/a.bin" before the final sanitize.
            return Path.Sanitize(path.Replace(relativeTo, ""));
        }
    }
}
