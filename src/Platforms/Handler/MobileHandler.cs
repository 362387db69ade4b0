/*
 * Shared base for the Android and iOS handlers. It stores data through the SaveGameFree static API
 * and saves progress when the app goes to the background during the event scene. Its cloud,
 * achievement and leaderboard hooks only log unless a subclass overrides them. The two events are
 * static, so they are shared by every mobile handler instance: subscribers hear save changes and
 * logins from whichever handler raises them through InvokeSaveGameChange or InvokeLoginSuccess.
 */
using BayatGames.SaveGameFree;
using BayatGames.SaveGameFree.Serializers;

using System;
using UnityEngine;
using System.IO;

namespace Platforms.Handler
{
    public abstract class MobileHandler : PlatformHandler
    {
        /// <summary>
        /// Event that will be called after a new SaveGame is Pushed for every Handler that inherits from Mobile
        /// </summary>
        public static event Action OnSaveGameChanged;

        /// <summary>
        /// Event that will be called after a successful Login to a Cloud Service
        /// </summary>
        public static event Action OnLoginSuccess;

        /// <summary>
        /// Returns true if the platform supports cloud saves
        /// </summary>
        public virtual bool SupportsCloudSave => false;

        /// <summary>
        /// Sets global SaveGameFree options that apply to every later Save, Load, Delete and Exists
        /// call: encoding is on, and data goes to files instead of PlayerPrefs. Setting the
        /// initialized flag lets the base class pass achievement and stats updates through.
        /// </summary>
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
            // A null result from the library is passed on as null; otherwise each FileInfo is
            // wrapped one-to-one in a MobileFile, in the library's order.
            var fileInfoList = SaveGame.GetFiles(identifier, null);

            if (fileInfoList == null)
            {
                return null;
            }

            var files = new PlatformFile[fileInfoList.Length];

            for(var i = 0; i < files.Length; i++)
            {
                files[i] = new MobileFile(fileInfoList[i]);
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
        /// Unity calls this on the component when the app pauses or resumes. Resuming (pause false)
        /// does nothing, and pausing saves only while the scene named EventScene is loaded.
        /// </summary>
        void OnApplicationPause(bool pause)
        {
            if(!pause)
            {
                return;
            }

            Debug.Log("App moved to BACKGROUND");
            //if not in game don't save anything
            if(!SceneControlManager.Instance.IsSceneLoaded("EventScene"))
            {
                return;
            }

            SaveDataManager.Instance.SaveProgress(true);
            Debug.Log("App moved to Background: Saved Progress");
        }

        public virtual void GetRemoteData()
        {
            Debug.Log("PlatformHandler build does not support: GetRemoteData");
        }

        public virtual void PushRemoteData()
        {
            Debug.Log("PlatformHandler build does not support: PushRemoteData");
        }

        public virtual void ReadPushRemoteData()
        {
            Debug.Log("PlatformHandler build does not support: ReadPushRemoteData");
        }

        public virtual void DeleteRemoteData()
        {
            Debug.Log("PlatformHandler build does not support: DeleteRemoteData");
        }

        public virtual void SignInOrShowAchievements()
        {
            Debug.Log("PlatformHandler build does not support: SignInOrShowAchievements");
        }

        public virtual void ShowLeaderboard()
        {
            Debug.Log("Mobile Handler: Feature not yet implemented");
        }

        public void InvokeSaveGameChange()
        {
            OnSaveGameChanged?.Invoke();
        }

        /// <summary>
        /// Fetching persistent stats is started before the OnLoginSuccess listeners run; with no
        /// achievement handler, only the event is raised.
        /// </summary>
        public void InvokeLoginSuccess()
        {
            if(_achievementHandler != null)
            {
                _achievementHandler.FetchPersistentStats();
            }
            
            OnLoginSuccess?.Invoke();
        }

        public virtual bool IsAuthenticated() { return false; }

        public class MobileFile : PlatformFile
        {
            private readonly FileInfo _fileInfo;

            /// <summary>
            /// Returns null rather than throwing when the wrapped FileInfo is null.
            /// </summary>
            public override string Name => _fileInfo?.Name;

            internal MobileFile(FileInfo fileInfo)
            {
                _fileInfo = fileInfo;
            }
        }
    }
}
