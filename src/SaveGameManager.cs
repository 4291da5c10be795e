/*
 * Drives game loading and saving for the scene. Start launches two coroutines: a loading coroutine
 * and an endless autosave loop. The loading coroutine seeds default per-environment save files,
 * then steps a progress bar through the object pool, an additive level load, animations and
 * deserializing the save files, and only then enables saving. A save splits state into three XML
 * files by SaveGameObject subtype: manager and item objects, global pool objects, and the current
 * environment's other and specific pool objects. Each file can be DES-encrypted and is written
 * through a temporary file. The allowSave flag also acts as a lock that loading and saving clear
 * while they run, and mGameLoaded keeps every Save call a no-op until loading ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using System.Security.Cryptography;

public class SaveGameManager : MonoBehaviour
{
    /// <summary>
    /// Base names of the save files. GetFilePath turns "Manager" into persistentDataPath +
    /// "/cns2_Manager.xml".
    /// </summary>
    public const string FILENAME_MANAGER = "Manager";
    public const string FILENAME_GLOBAL_OBJECTS = "GlobalObjects";
    public const string FILENAME_SPECIFIC_OBJECTS = "SpecificObjects";
    #region Encryption
    /// <summary>
    /// Created once, on first use, by InitializeEncryption; every encrypt and decrypt transform is
    /// built from these three fields.
    /// </summary>
    private static byte[] rgbKey;
    private static byte[] rgbIV;
    private static DESCryptoServiceProvider key;
    #endregion

#region Set In Inspector
    public LoadingScreen mLoadingScreen;
#endregion

#region Properties
    public bool allowSave = true;
    public bool shouldAutoSave = true;
    /// <summary>
    /// Global switch: a file is encrypted only when this flag and the caller's encrypt argument are
    /// both true.
    /// </summary>
    public bool enableEncryption = true;
    public bool logLoadingStatus = true;
    /// <summary>
    /// When set, an existing manager file is ignored and loading follows the new-game path.
    /// </summary>
    public bool startNewGame;
    /// <summary>
    /// Seconds between autosave attempts, counted by WaitForSeconds in scaled game time.
    /// </summary>
    float autoSaveIntervals = 60;
#endregion

#region Private Members
    bool mFinishedLoading;
    bool mInitialized;
    float mTimestamp;
    bool mGameLoaded;
    /// <summary>
    /// Type groups handed to the serializer, one group per file. SaveCustomFile uses
    /// ALL_CLASS_TYPES to put every group into a single file.
    /// </summary>
    readonly Type[] MANAGER_CLASS_TYPES = new Type[] { typeof(SaveGameObjectManager), typeof(SaveGameObjectItem) };
    readonly Type[] GLOBAL_CLASS_TYPES = new Type[] { typeof(SaveGameObjectPoolGlobal) };
    readonly Type[] SPECIFIC_CLASS_TYPES = new Type[] { typeof(SaveGameObjectOther), typeof(SaveGameObjectPoolSpecific) };
    readonly Type[] ALL_CLASS_TYPES = new Type[] { typeof(SaveGameObjectManager), typeof(SaveGameObjectItem), typeof(SaveGameObjectOther), typeof(SaveGameObjectPoolGlobal), typeof(SaveGameObjectPoolSpecific) };
#endregion

#region return values
    public delegate void SaveGameDelegate();
    /// <summary>
    /// Invoked once per load, after the loading screen fades out and before saving is re-enabled.
    /// </summary>
    public SaveGameDelegate OnFinishedLoading;
#endregion

#region Save Game Observer & Authorizer
    /// <summary>
    /// Observers are notified before each save, and authorizers can veto it. Both lists reject
    /// duplicates.
    /// </summary>
    List<ISaveGameObserver> mObserver = new List<ISaveGameObserver>();
    List<ISaveGameAuthorizer> mAuthorizer = new List<ISaveGameAuthorizer>();
#endregion

#region Init, Logging, etc...
    /// <summary>
    /// True when this load reads an existing save file instead of starting a new game; it is set in
    /// LoadScene before any later step reads it.
    /// </summary>
    public static bool loadedFromSavegame = false;

    /// <summary>
    /// Set by LoadCustomSaveGame and cleared at the end of LoadScene. It is static, so it survives
    /// the level load. Empty means the normal save files are used.
    /// </summary>
    static string mCustomSaveGamePath = string.Empty;

    /// <summary>
    /// Only the first Start on an instance resets global objects and begins loading. The autosave
    /// loop is started as well, but it saves nothing until mGameLoaded is set at the end of
    /// loading.
    /// </summary>
    void Start()
    {
        if (!mInitialized)
        {
            mInitialized = true;

            GlobalGameObjects.ResetAllGameObjects();
            StartCoroutine(LoadScene());
        }
        StartCoroutine(SaveGamePeriodically());
    }
#endregion

#region Encryption
    static void InitializeEncryption()
    {
        if (key == null)
        {
            key = new DESCryptoServiceProvider();
            rgbKey = System.Text.Encoding.ASCII.GetBytes("CHANGEME");
            rgbIV = System.Text.Encoding.ASCII.GetBytes("CHANGEMEIV");
        }
    }

    /// <summary>
    /// Returns a new encryptor on every call, so each file is written with fresh transform state.
    /// </summary>
    public static ICryptoTransform GetEncryptionKey()
    {
        InitializeEncryption();
        return key.CreateEncryptor(rgbKey, rgbIV);
    }

    public static ICryptoTransform GetDecryptionKey()
    {
        InitializeEncryption();
        return key.CreateDecryptor(rgbKey, rgbIV);
    }

    private const string DEFAULT_SAVEGAME_PATH = "Assets/Resources/DefaultSaveGames";
    public static string GetFilePathForDefaultSavegame(string fileName)
    {
        return DEFAULT_SAVEGAME_PATH + GetCompleteFileName(fileName);
    }

    public static string GetFilePath(string fileName)
    {
		return Application.persistentDataPath + GetCompleteFileName(fileName);
    }

    /// <summary>
    /// Uses the enum name, so Environments.kFarm gives "SpecificObjects_kFarm" and each environment
    /// gets its own file.
    /// </summary>
    public static string GetFileNameForSpecificObject(Environments environment)
    {
        return FILENAME_SPECIFIC_OBJECTS + "_" + environment;
    }

    static string GetCompleteFileName(string fileName)
    {
        return "/cns2_" + fileName + ".xml";
    }
    #endregion

#region Save & Load
    IEnumerator SaveGamePeriodically()
    {
        while (true)
        {
            // wait for a certain amount of seconds
            yield return new WaitForSeconds(autoSaveIntervals);

            // autosave is not disabled & game was loaded?
            if (allowSave && shouldAutoSave && mInitialized && mGameLoaded)
            {
                Save(SaveGameManager.SaveEventType.kAutoSave, true);
            }
        }
    }

    IEnumerator LoadScene()
    {
        // wait 2 frames, so everything is initialized before anything happens
        yield return null;
        yield return null;

        // initialization
        bool allow = allowSave;
        // Saving is blocked for the whole load and the earlier setting is restored at the end, so
        // autosave and pause saves cannot write half-loaded state.
        allowSave = false;
        // Must run before LoadSaveGame, so that the current environment's specific file exists
        // whenever a bundled default asset is available.
        CopyDefaultSavegames();
        // When a custom path is set, it also decides whether this load counts as loaded from a
        // save.
        string path = string.IsNullOrEmpty(mCustomSaveGamePath) ? GetFilePath(FILENAME_MANAGER) : mCustomSaveGamePath;
        loadedFromSavegame = !startNewGame && File.Exists(path);

        InitStatusLog();

#region Fade-In & Loading Animation
        // first screen: fade-in
        yield return StartCoroutine(StartFadeIn());

        // second: loading
        yield return StartCoroutine(StartLoadingAnimation());
        mLoadingScreen.SetProgress(0.05f);
#endregion

        // load pool object
        LogStatus("SceneAnimations");
        // Each LogStatus call names the step that just finished and times it since the previous
        // call; the one above times the fade-in and loading animation. Progress bands: the pool
        // fills 0.05 to 0.55, the level fills 0.55 to 0.95, and the bar is set to 1 before the
        // fade-out.
        yield return StartCoroutine(LoadObjectPool(0.5f));
        mLoadingScreen.SetProgress(0.55f);

        // load scene & objects
        LogStatus("ObjectPool");
        yield return StartCoroutine(LoadLevel(0.4f));
        mLoadingScreen.SetProgress(0.95f);

        // load animations and ads
        LogStatus("UnityScene");
        yield return StartCoroutine(LoadAnimationsAndAds());

        // load savegame out of pasture
        LogStatus("AnimationsAndAds");
        yield return StartCoroutine(LoadSaveGame());

        // final screen: fade-out and show buttons
        LogStatus("SaveGame");
        mLoadingScreen.SetProgress(1);
        yield return StartCoroutine(mLoadingScreen.FadeOutScreen(1.5f));

        mFinishedLoading = true;
        if (OnFinishedLoading != null)
            OnFinishedLoading();

        mLoadingScreen.Remove();
        mLoadingScreen = null;

        FinishStatusLog();

        // One more frame passes before the custom path is cleared and saving is restored, so
        // mGameLoaded is the last flag to change.
        yield return null;
        mCustomSaveGamePath = string.Empty;
        allowSave = allow;
        mGameLoaded = true;
    }
#endregion

#region Logging Loading Status
    void InitStatusLog()
    {
        if (logLoadingStatus)
        {
            mTimestamp = Time.realtimeSinceStartup;

            Debug.Log(string.Format("Started loading {0} at {1:0.00}.", loadedFromSavegame ? "from savegame" : "new game", mTimestamp));
        }
    }

    /// <summary>
    /// Logs the time since the previous timestamp and moves the timestamp forward. For example,
    /// calls at 2.0 s and then 3.5 s log "took 1.50 seconds".
    /// </summary>
    void LogStatus(string identifier)
    {
        if (logLoadingStatus)
        {
            float timestamp = Time.realtimeSinceStartup;
            Debug.Log(string.Format("Loading {0} took {1:0.00} seconds.", identifier, timestamp - mTimestamp));
            mTimestamp = timestamp;
        }
    }

    void FinishStatusLog()
    {
        if (logLoadingStatus)
        {
            mTimestamp = Time.realtimeSinceStartup;

            Debug.Log(string.Format("Finished loading at {0:0.00}.", mTimestamp));
            // Zeroed so that a later load starts its timing afresh from InitStatusLog.
            mTimestamp = 0;
        }
    }

    #region Fade-In & Loading Animation
    /// <summary>
    /// Waits two frames, then waits out the delay the loading screen returns when it starts its
    /// fade-in.
    /// </summary>
    IEnumerator StartFadeIn()
    {
        yield return null;
        yield return null;

        float delay = mLoadingScreen.StartFadeIn();
        yield return StartCoroutine(Helper.WaitForRealSeconds(delay));
    }

    /// <summary>
    /// Seeds each environment's specific save file from a bundled text asset with the same name,
    /// such as cns2_SpecificObjects_kFarm, but only when that file is missing. Existing saves are
    /// never overwritten, and a missing asset leaves no file. The text is encrypted on write when
    /// enableEncryption is set.
    /// </summary>
    void CopyDefaultSavegames()
    {
        Environments[] environments = (Environments[])System.Enum.GetValues(typeof(Environments));

        for (int i = 0; i < environments.Length; i++)
        {
            string path = GetFilePath(GetFileNameForSpecificObject(environments[i]));
            if (!File.Exists(path))
            {
                TextAsset defaultSavegameAsset = Resources.Load<TextAsset>("DefaultSaveGames/cns2_" + GetFileNameForSpecificObject(environments[i]));
                if (defaultSavegameAsset != null)
                {
                    using (FileStream fs = File.Create(path))
                    {
                        byte[] b = Encoding.UTF8.GetBytes(defaultSavegameAsset.text);

                        if (enableEncryption)
                        {
                            using (CryptoStream cs = new CryptoStream(fs, GetEncryptionKey(), CryptoStreamMode.Write))
                            {
                                cs.Write(b, 0, b.Length);
                            }
                        }
                        else
                        {
                            fs.Write(b, 0, b.Length);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes a decrypted copy beside an encrypted save and returns its path; for example,
    /// cns2_Manager.xml becomes cns2_Manager_plain.xml. Returns an empty string for an empty path
    /// or for any exception, such as a missing file or data that fails to decrypt.
    /// </summary>
    public string DecryptToFile(string filepath)
    {
        if (filepath == string.Empty)
        {
            Debug.LogError("Error during deserialization:\nEmpty filepath");
            return string.Empty;
        }

        try
        {
            string outputFile = filepath.Replace(".xml", "_plain.xml");

            using (FileStream finput = new FileStream(filepath, FileMode.Open))
            {
                // get plain text stream
                using (CryptoStream cs = new CryptoStream(finput, GetDecryptionKey(), CryptoStreamMode.Read))
                {
                    using (FileStream foutput = File.Create(outputFile))
                    {
                        // Copies one byte at a time until ReadByte returns -1 at the end of the
                        // stream.
                        int data = cs.ReadByte();
                        while (data != -1)
                        {
                            foutput.WriteByte((byte)data);
                            data = cs.ReadByte();
                        }
                    }
                }
            }

            Debug.Log("Save decrypted file to: " + outputFile);
            return outputFile;
        }
        catch (Exception e)
        {
            Debug.LogError("Error during deserialization:\n" + e.Message);
            return string.Empty;
        }
    }

    IEnumerator StartLoadingAnimation()
    {
        yield return null;
        yield return null;

        float delay = mLoadingScreen.StartAnimation();
        yield return StartCoroutine(Helper.WaitForRealSeconds(delay));
    }
    #endregion

    #region Loading Process
    /// <summary>
    /// Resets an existing pool. If the pool then reports itself uninitialized, Initialize is called
    /// once per frame and its return value is used as a 0 to 1 fraction until it reaches 1. For
    /// example, 0.5 shows 0.05 + 0.5 * 0.5 = 0.3 on the bar.
    /// </summary>
    IEnumerator LoadObjectPool(float maxProgress)
    {
        // clean-up & reset
        if (ObjectPool.isInitialized)
        {
            ObjectPool.GetInstance().Reset();
        }

        // load pool object
        if (!ObjectPool.isInitialized)
        {
            float objectPoolProgress = 0;

            while (objectPoolProgress < 1)
            {
                objectPoolProgress = ObjectPool.GetInstance().Initialize(false);

                mLoadingScreen.SetProgress(0.05f + maxProgress * objectPoolProgress);
                yield return null;
            }
        }
        yield return null;
    }

    IEnumerator LoadLevel(float maxProgress)
    {
        string levelName = "Pasture";
        // Loads the Pasture scene additively, so this manager and the loading screen stay in
        // place. An operation progress of 0.5 shows 0.55 + 0.4 * 0.5 = 0.75.
        AsyncOperation asyncLevelLoad = Application.LoadLevelAdditiveAsync(levelName);
        while (!asyncLevelLoad.isDone)
        {
            mLoadingScreen.SetProgress(0.55f + maxProgress * asyncLevelLoad.progress);
            yield return null;
        }
        yield return null;
    }

    IEnumerator LoadAnimationsAndAds()
    {
        Animations.Init();
        yield return null;
    }

    /// <summary>
    /// A custom path loads only that file. Otherwise, when a save exists, the manager file loads
    /// before the pool reload and the global file loads after it. A new game instead calls OnLoad
    /// on every MonoBehaviour that implements ISavegameSerializeable. Both branches then load the
    /// current environment's specific file.
    /// </summary>
    IEnumerator LoadSaveGame()
    {
        SaveGameDeserializer deserializer = new SaveGameDeserializer();
        if (string.IsNullOrEmpty(mCustomSaveGamePath))
        {
            /* load global & specific objects only if savegame exists */
            if (loadedFromSavegame)
            {
                // load item savegame first, so indexpictures know what is set
                deserializer.LoadGame(GetFilePath(FILENAME_MANAGER));

                // start background save game load
                yield return StartCoroutine(ObjectPool.GetInstance().ReloadObjectPool());

                deserializer.LoadGame(GetFilePath(FILENAME_GLOBAL_OBJECTS));
            }
            else
            {
                yield return StartCoroutine(ObjectPool.GetInstance().ReloadObjectPool());

                foreach (MonoBehaviour monobehaviour in FindObjectsOfType(typeof (MonoBehaviour)))
                {
                    ISavegameSerializeable savegameSerializeable = monobehaviour as ISavegameSerializeable;
                    if (savegameSerializeable != null)
                    {
                        savegameSerializeable.OnLoad();
                    }
                }
            }

            // load specific sheeps out of savegame
            Environments currentEnvironment = GlobalGameObjects.EnvironmentsManager.CurrentEnvironment;
            deserializer.LoadGame(GetFilePath(GetFileNameForSpecificObject(currentEnvironment)));
        }
        // load out of special file path
        else
        {
            deserializer.LoadGame(mCustomSaveGamePath);
        }

        yield return null;
    }

    /// <summary>
    /// Loads the specific file of the given current environment. Saving is blocked during the load
    /// and set to true afterwards, whatever its value was before.
    /// </summary>
    public void ReloadSpecificObjectsForEnvironment(Environments previousEnvironment, Environments currentEnvironment)
    {
        allowSave = false;

        SaveGameDeserializer deserializer = new SaveGameDeserializer();
        deserializer.LoadGame(GetFilePath(GetFileNameForSpecificObject(currentEnvironment)));

        allowSave = true;
    }
    #endregion
#endregion

#region Events
#region SaveEventTypes
    public enum SaveEventType
    {
        kAutoSave,
        kEnterBackground,
        kTriggeredByUser,
        kEnvironmentChange,
    }
#endregion

    public bool FinishedLoading()
    {
        return mFinishedLoading;
    }

    /// <summary>
    /// Saves when the app is paused or quits. Like every Save, this does nothing before loading
    /// finishes or while a save or load has allowSave cleared.
    /// </summary>
    void OnApplicationPause(bool isPaused)
    {
        if (isPaused)
        {
            Save(SaveGameManager.SaveEventType.kEnterBackground, true);
        }
    }

    void OnApplicationQuit()
    {
        Save(SaveGameManager.SaveEventType.kEnterBackground, true);
    }

    /// <summary>
    /// Writes every class group into one unencrypted file under the external storage directory,
    /// appending ".xml" when the name lacks it. LoadCustomSaveGame builds the same path.
    /// </summary>
    public void SaveCustomFile(string fileName, params Type[] attributes)
    {
        if (!fileName.EndsWith(".xml"))
        {
            fileName += ".xml";
        }
        
        string savegamePath = galrerel.Framework.GetExternalStorageDirectory();
        savegamePath += "/TalriTia/";
        if (!savegamePath.EndsWith("/"))
        {
            savegamePath += '/';
        }
        Directory.CreateDirectory(savegamePath);

        allowSave = false;
        
        SaveGameSerializer serializer = new SaveGameSerializer();
        CreateSaveFile(serializer, savegamePath + fileName, ALL_CLASS_TYPES, false, attributes);
        
        allowSave = true;
    }

    public void Save(SaveEventType saveType, bool encrypt)
    {
        // Public saves always pass SaveGameValue as the single attribute type.
        Save(saveType, encrypt, new Type[] { typeof(SaveGameValue) });
    }

    void Save(SaveEventType saveType, bool encrypt, params Type[] attributes)
    {
        // A null or empty attribute list logs a warning and returns before any observer is
        // notified.
        if (attributes == null || attributes.Length == 0)
        {
            Debug.LogWarning("No attributes specified, that should be saved. Abort saving.");
            return;
        }

        if (allowSave && mGameLoaded)
        {
            // Observers receive PreSaveGame even when an authorizer then vetoes the save.
            foreach (ISaveGameObserver observer in mObserver)
            {
                observer.PreSaveGame(saveType);
            }
            foreach (ISaveGameAuthorizer authorizer in mAuthorizer)
            {
                // The bool &= operator evaluates every authorizer with no short-circuit, and any
                // single false cancels this save.
                allowSave &= authorizer.AllowSaveGame();
            }

            // save game only if all observers allow
            if (allowSave)
            {
                // Cleared while writing, so a Save reached during serialization returns at the
                // gate. It is set back to true on every path past the gate, including a veto.
                allowSave = false;

                Environments currentSceneName = GlobalGameObjects.EnvironmentsManager.CurrentEnvironment;
                SaveGameSerializer serializer = new SaveGameSerializer();
                // Each save writes three files: manager and item objects, global pool objects, and
                // the current environment's other and specific pool objects.
                CreateSaveFile(serializer, GetFilePath(FILENAME_MANAGER), MANAGER_CLASS_TYPES, enableEncryption && encrypt, attributes);
                CreateSaveFile(serializer, GetFilePath(FILENAME_GLOBAL_OBJECTS), GLOBAL_CLASS_TYPES, enableEncryption && encrypt, attributes);
                CreateSaveFile(serializer, GetFilePath(GetFileNameForSpecificObject(currentSceneName)), SPECIFIC_CLASS_TYPES, enableEncryption && encrypt, attributes);
            }

            allowSave = true;
        }
    }

    /// <summary>
    /// Serializes into a sibling temporary file (for example cns2_Manager_tmp.xml), then deletes
    /// the target and moves the temporary file into its place. An exception while serializing or
    /// writing therefore leaves the previous save untouched. Errors are logged, not thrown.
    /// </summary>
    public static void CreateSaveFile(SaveGameSerializer serializer, string filename, Type[] types, bool encrypt, params Type[] attributes)
    {
        try
        {
            string tmpFile = filename.Replace(".xml", "_tmp.xml");
            byte[] b = Encoding.UTF8.GetBytes(serializer.SaveGame(types, attributes));

            using (FileStream fs = File.Create(tmpFile))
            {
                if (encrypt)
                {
                    using (CryptoStream cs = new CryptoStream(fs, GetEncryptionKey(), CryptoStreamMode.Write))
                    {
                        cs.Write(b, 0, b.Length);
                    }
                }
                else
                {
                    fs.Write(b, 0, b.Length);
                }
            }

            File.Delete(filename);
            File.Move(tmpFile, filename);
            Debug.Log("saved to " + filename);
        }
        catch (Exception e)
        {
            Debug.LogError("Error saving game at path: " + filename + "\n" + e.Message);
        }
    }

    /// <summary>
    /// Removes the manager file, the global file and every environment's specific file. File.Delete
    /// ignores files that do not exist, and the next load reseeds specific files from the bundled
    /// defaults where assets exist.
    /// </summary>
    public void DeleteSavegame()
    {
        File.Delete(GetFilePath(FILENAME_MANAGER));
        File.Delete(GetFilePath(FILENAME_GLOBAL_OBJECTS));

        Environments[] environments = (Environments[])System.Enum.GetValues(typeof(Environments));
        for (int i = 0; i < environments.Length; i++)
        {
            File.Delete(GetFilePath(GetFileNameForSpecificObject(environments[i])));
        }
    }
#endregion

#region Observer & Authorizer
    /// <summary>
    /// Adding an observer that is already present does nothing, and removing one that is absent
    /// does nothing.
    /// </summary>
    public void AddObserver(ISaveGameObserver observer)
    {
        if (!mObserver.Contains(observer))
        {
            mObserver.Add(observer);
        }
    }

    public void RemoveObserver(ISaveGameObserver observer)
    {
        if (mObserver.Contains(observer))
        {
            mObserver.Remove(observer);
        }
    }

    /// <summary>
    /// Same duplicate and absence rules as the observer list.
    /// </summary>
    public void AddAuthorizer(ISaveGameAuthorizer authorizer)
    {
        if (!mAuthorizer.Contains(authorizer))
        {
            mAuthorizer.Add(authorizer);
        }
    }

    public void RemoveAuthorizer(ISaveGameAuthorizer authorizer)
    {
        if (mAuthorizer.Contains(authorizer))
        {
            mAuthorizer.Remove(authorizer);
        }
    }
#endregion

/// <summary>
/// Stores the custom path, built with the same layout as in SaveCustomFile, and loads the loading
/// scene. LoadScene then reads the static path, treats the load as coming from a save when the file
/// exists, and deserializes only that file.
/// </summary>
public void LoadCustomSaveGame(string fileName)
    {
        if (!fileName.EndsWith(".xml"))
        {
            fileName += ".xml";
        }

        string savegamePath = galrerel.Framework.GetExternalStorageDirectory();
        savegamePath += "/TalriTia/";
        if (!savegamePath.EndsWith("/"))
        {
            savegamePath += '/';
        }

        mCustomSaveGamePath = savegamePath + fileName;

        Application.LoadLevel("LoadingScene");
    }
}
