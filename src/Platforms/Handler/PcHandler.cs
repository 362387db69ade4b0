/*
 * Desktop platform handler that keeps data in files through the SaveGameFree static API and
 * manages the local backup folder. Save, Load, Delete and Exists pass straight to the library once
 * Init has set its global options. GetFiles forwards the search pattern, so the filter from the
 * base class's GetBackupFiles reaches the library. The backup check overrides the base version: it
 * reads file creation times instead of parsing dates out of file names, and it also prunes the
 * folder.
 */
using BayatGames.SaveGameFree;
using Platforms.Achievements;
using System;
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Linq;

namespace Platforms.Handler
{
    public class PcHandler : PlatformHandler
    {
        public override void Init()
        {
            SaveGame.Encode = true;
            SaveGame.UsePlayerPrefs = false;

            _initialized = true;
        }

        public override void Save<T>(string identifier, T obj)
        {
            SaveGame.Save(identifier, obj);
        }

        public override T Load<T>(string identifier, T defaultValue)
        {
            return SaveGame.Load(identifier, defaultValue);
        }

        public override PlatformFile[] GetFiles(string identifier, string searchPattern = null)
        {
            var fileInfoList = SaveGame.GetFiles(identifier, searchPattern);

            // A null result stays null; otherwise each FileInfo becomes a PcFile, in the same
            // order.
            if(fileInfoList == null)
            {
                return null;
            }

            var files = new PlatformFile[fileInfoList.Length];

            for(var i = 0; i < files.Length; i++)
            {
                files[i] = new PcFile(fileInfoList[i]);
            }

            return files;
        }

        public override void Delete(string identifier)
        {
            SaveGame.Delete(identifier);
        }

        public override bool Exists(string identifier)
        {
            return SaveGame.Exists(identifier);
        }

        public override bool IsDlcInstalled(EDlcType dlc)
        {
            return false;
        }

        /// <summary>
        /// Collects the Creation Time of the newest backup file, deletes any files
        /// over the max value of 10 as well. 
        /// </summary>
        /// <returns>Creation Date of the latest back-up file</returns>
        public override DateTime GetBackUpTimeAndCheckFiles()
        {
            Debug.Log("Checking backup files on PC...");

            // Fallback result, 25 hours before now. It is returned when the folder is missing or
            // holds no matching files, and it equals the base class's value for the empty case.
            DateTime newestBackUpFile = DateTime.Now.AddHours(-25);

            // Ensure backup folder exists
            string backupFolder = Application.persistentDataPath + "/backup";
            if(Directory.Exists(backupFolder))
            {
                // Get all .save backup files
                string[] backupFiles = Directory.GetFiles(backupFolder, BACKUP_PATTERN);
                Debug.Log($"Found {backupFiles.Length} backup files.");

                if(backupFiles.Length > 0)
                {
                    // Sort by creation date (oldest first)
                    List<string> orderedFiles = backupFiles
                        .OrderBy(file => new FileInfo(file).CreationTime)
                        .ToList();

                    // Get the newest backup file timestamp (last in sorted list)
                    newestBackUpFile = new FileInfo(orderedFiles[orderedFiles.Count - 1]).CreationTime;

                    // Remove oldest backups until only 10 remain
                    for(int i = orderedFiles.Count; i > 10; i--)
                    {
                        // The list is sorted oldest first, so index 0 is always the oldest file
                        // left. With 13 files, the loop runs for i = 13, 12 and 11, deleting three
                        // files and keeping 10. The newest time was read beforehand from the last
                        // entry, which is never deleted.
                        FileInfo fileInfo = new FileInfo(orderedFiles[0]);
                        Debug.Log("Deleting oldest file: " + fileInfo.FullName);
                        File.Delete(fileInfo.FullName);
                        orderedFiles.RemoveAt(0);
                    }
                }
                else
                {
                    Debug.Log("Not enough files to require cleanup.");
                }
            }
            else
            {
                // A missing folder is created here, and the fallback time is returned.
                Directory.CreateDirectory(backupFolder);
            }

            return newestBackUpFile;
        }

        public class PcFile : PlatformFile
        {
            private readonly FileInfo _fileInfo;

            public override string Name => _fileInfo?.Name;

            internal PcFile(FileInfo fileInfo)
            {
                _fileInfo = fileInfo;
            }
        }
    }

}
