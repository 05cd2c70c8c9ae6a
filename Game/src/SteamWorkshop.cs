/*
 * Uploads a folder as a zipped Steam Workshop item, and downloads and unpacks the user's
 * subscribed items into skins or mods folders beside the game's data folder. Each long task runs
 * as a coroutine. It waits for steamState to return to nothing, sets it while working, and resets
 * it when done. Requests go out through the cloud interface. The callbacks hooked in Start write
 * the replies into fields and result containers, and the coroutines poll those each frame. Start
 * hooks the callbacks and then launches the first DownloadAllUGC.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ManagedSteam.SteamTypes;
using ManagedSteam;

using System.Security.Cryptography;
using ManagedSteam.CallbackStructures;


public class SteamWorkshop : MonoBehaviour
{

  /// <summary>
  /// DateTimeFromUnixTimestampSeconds adds its seconds to this UTC instant, so 86400 gives exactly
  /// one day past it.
  /// </summary>
  private static readonly System.DateTime UnixEpoch =
    new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);


  /// <summary>
  /// Pages through the user's own published file IDs, then requests details for each one. This
  /// leaves one entry per ID in myPublishedFiles, in request order. Both phases poll fields that
  /// CallbackEnumerateUserPublishedFiles and CallbackGetPublishedFileDetailsResult fill. The
  /// details callback only appends while steamState is enumeratingPublishedFiles, so the caller
  /// must set that state first.
  /// </summary>
  IEnumerator GetMyUploadedContent()
  {
    myPublishedFiles = new List<GetPublishedFileDetailsResultContainer>();
    // -1 means no page has arrived yet, which keeps the outer loop going for the first request; a
    // reported total of 0 ends it.
    totalPublishedFilesEnumerating = -1;
    currentSelfPublishedEnumerationIndex = 0;
    myPublishedFileIDs = new List<PublishedFileId>();
    int prev_currentSelfPublishedEnumerationIndex = currentSelfPublishedEnumerationIndex;
    // Example: with a total of 120 and pages of 50, requests go out at 0, 50 and 100; after the
    // third callback the index is 120 and the loop stops.
    while (totalPublishedFilesEnumerating < 0 || currentSelfPublishedEnumerationIndex < totalPublishedFilesEnumerating)
    {
      cloud.EnumerateUserPublishedFiles(currentSelfPublishedEnumerationIndex);
      // Waits until CallbackEnumerateUserPublishedFiles advances the index, or reports no items at
      // all. If that callback never arrives, this loop never ends, since there is no timeout here.
      while (currentSelfPublishedEnumerationIndex == prev_currentSelfPublishedEnumerationIndex && totalPublishedFilesEnumerating != 0)
      {
        yield return null;
      }
      // Remembered so the inner wait can spot the next callback's advance.
      prev_currentSelfPublishedEnumerationIndex = currentSelfPublishedEnumerationIndex;
    }

    for (int i = 0; i < myPublishedFileIDs.Count; i++)
    {
      cloud.GetPublishedFileDetails(myPublishedFileIDs[i]);
      // Each details callback appends one entry, so Count reaching i + 1 means the reply for ID i
      // has arrived.
      while (myPublishedFiles.Count < (i + 1))
      {
        yield return null;
      }
    }

  }

  /// <summary>
  /// Starts an upload only when idle; a call made while another task runs is ignored, not queued.
  /// </summary>
  public void UploadContent(bool isSkin, string path, string title, string description)
  {
    if (steamState == SteamState.nothing)
      StartCoroutine(UploadUGC(isSkin, path, title, description));
  }

  /// <summary>
  /// Zips the folder at path in memory and writes it to Steam Cloud under its lower-cased folder
  /// name plus .zip. It then either publishes a new Workshop item or updates the user's own item
  /// whose file name matches. It enumerates the user's published files first to decide which, and
  /// opens the item's page when the write succeeded. The busy animation stays on for the whole run.
  /// </summary>
  IEnumerator UploadUGC(bool isSkin, string path, string title, string description)
  {
    if (steamState != SteamState.nothing)
    {
      Debug.Log("Upload To Workshop Waiting while: " + steamState);
    }

    // Coroutines run on the main thread, so once this loop exits nothing else changes steamState
    // before the assignment below.
    while (steamState != SteamState.nothing)
    {
      yield return new WaitForEndOfFrame();
    }

    Messenger<bool>.Broadcast("ShowBusyAnimation", true);

    Debug.Log("upload process starting");
    steamState = SteamState.enumeratingPublishedFiles;

    yield return StartCoroutine(GetMyUploadedContent());

    steamState = SteamState.uploadingUGC;

    DirectoryInfo di = new DirectoryInfo(path);
    string dirName = di.Name;
    dirName = dirName.ToLower();
    // Example: a path ending in MyCoolSkin gives dirName mycoolskin and zipFileName
    // mycoolskin.zip. That name is both the cloud file name and the key for finding an existing
    // item.
    string zipFileName = dirName;
    zipFileName += ".zip";

    Debug.Log("zipFileName:" + zipFileName);

    // check to see if we need to update an existing ugc instead
    bool updateExisting = false;
    PublishedFileId ugcId = new PublishedFileId();
    // The stored name is lower-cased too, so an item uploaded as MyCoolSkin.zip still matches; the
    // first match wins.
    foreach (GetPublishedFileDetailsResultContainer kv in myPublishedFiles)
    {
      if (kv.fileName.ToLower() == zipFileName)
      {
        Debug.Log("Existing UGC of mine found with file name:" + kv.fileName);
        updateExisting = true;
        ugcId = kv.publishedFileID;
        break;
      }
    }

    // zip it. Save to memory instead of disk because you can't write
    // to disk with this then directly upload from disk
    byte[] data = null;

    using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
    {
      zip.AddDirectory(path);
      zip.Comment = title;
      using (MemoryStream zippedInMemory = new MemoryStream())
      {
        zip.Save(zippedInMemory);
        data = zippedInMemory.ToArray();
      }
    }
    Debug.Log("zipped data bytes length is:" + data.Length);

    // find preview image
    string previewImagePath = null;
    // Search order: the jpg, then the png, named workshop_image_640x360 inside the folder, then
    // uigraphic.jpg, then a default in StreamingAssets. If none exists, imgBytes stays null.
    if (File.Exists(path + "/workshop_image_640x360.jpg"))
    {
      previewImagePath = path + "/workshop_image_640x360.jpg";
    }
    else if (File.Exists(path + "/workshop_image_640x360.png"))
    {
      previewImagePath = path + "/workshop_image_640x360.png";
    }
    else if (File.Exists(path + "/uigraphic.jpg"))
    {
      previewImagePath = path + "/uigraphic.jpg";
    }
    else if (File.Exists(Application.streamingAssetsPath + "/workshop_image_640x360.jpg"))
    {
      previewImagePath = Application.streamingAssetsPath + "/workshop_image_640x360.jpg";
    }

    byte[] imgBytes = null;
    if (previewImagePath != null)
    {
      imgBytes = File.ReadAllBytes(previewImagePath);
    }

    // With no preview found, GetExtension(null) returns null, so the name is just pre plus
    // dirName; a png gives premycoolskin.png.
    string previewImageName = "pre" + dirName + System.IO.Path.GetExtension(previewImagePath);

    List<string> tags = new List<string>();
    // This single tag decides, on download, whether the item goes under skins or mods.
    tags.Add(isSkin ? "skin" : "mod");

    bool success = false;
    if (!updateExisting)
    {
      Debug.Log("UGC upload. Creating title:" + title + " zipfile:" + zipFileName);

      if (cloud.Write(zipFileName, data))
      {

        // Cleared before the call so the wait below ends only on this share's callback.
        fileShareResultContainer.ready = false;
        cloud.Share(zipFileName);
        Debug.Log("called cloud.share on file name:" + zipFileName);
        while (!fileShareResultContainer.ready)
        {
          yield return new WaitForEndOfFrame();
        }

        // write img
        bool cloudWriteImgRet = imgBytes != null && cloud.Write(previewImageName, imgBytes);
        Debug.Log("cloud.Write of preview image returned:" + cloudWriteImgRet + " image name was:" + previewImageName);

        publishFileResultContainer.ready = false;
        cloud.PublishWorkshopFile(
          zipFileName,
          previewImageName,
          SteamUserFriends.appid,
          title,
          description,
          ManagedSteam.SteamTypes.RemoteStoragePublishedFileVisibility.Public,
          tags,
          ManagedSteam.SteamTypes.WorkshopFileType.Community
        );

        while (!publishFileResultContainer.ready)
        {
          yield return new WaitForEndOfFrame();
        }
        // Set once the publish callback arrives, whatever its ioFailure or result; ugcId then
        // comes from that callback.
        success = true;
        ugcId = publishFileResultContainer.publishedFileId;
      }
      else
      {
        Debug.Log("CLOUD WRITE FAILED (new ugc)!");
      }
    }
    else
    {
      Debug.Log("UGC upload. Updating existing." + title);
      if (cloud.Write(zipFileName, data))
      {

        // Update path: the file, the tags and, if found, the preview are staged on one handle and
        // sent together by CommitPublishedFileUpdate; title and description are not staged.
        PublishedFileUpdateHandle handle = cloud.CreatePublishedFileUpdateRequest(ugcId);
        cloud.UpdatePublishedFileFile(handle, zipFileName);
        cloud.UpdatePublishedFileTags(handle, tags);

        if (previewImagePath != null)
        {
          bool cloudWriteImgRet = cloud.Write(previewImageName, imgBytes);
          cloud.UpdatePublishedFilePreviewFile(handle, previewImageName);
        }

        updatePublishedFileResultContainer.ready = false;
        cloud.CommitPublishedFileUpdate(handle);
        while (!updatePublishedFileResultContainer.ready)
        {
          yield return new WaitForEndOfFrame();
        }

        success = true;
      }
      else
      {
        Debug.Log("CLOUD WRITE FAILED (updating existing ugc)!");
      }
    }

    Debug.Log("Done uploading ugc");
    if (success)
    {
      // Opens the item's community page by its published file ID.
      SteamUserFriends.instance.BrowseTo("http://steamcommunity.com/sharedfiles/filedetails/?id=" + ugcId.ToString());
    }

    // Reached on every path, failed writes included, so waiting tasks can proceed.
    steamState = SteamState.nothing;
    Messenger<bool>.Broadcast("ShowBusyAnimation", false);
  }

  void Start()
  {
    // Cuts the last path segment, so a data folder at /Games/Game/Game_Data gives /Games/Game;
    // skins and mods are stored beneath it.
    rootPath = Application.dataPath.Substring(0, Application.dataPath.LastIndexOf('/'));
    
    // Without the Steam interface, no callbacks are hooked and no download starts.
    if (Steamworks.SteamInterface == null)
    {
      Debug.LogError("SteamInterface startup failed!");
      return;
    }

    cloud = Steamworks.SteamInterface.Cloud;

    // All callbacks are attached before the first request goes out, which is the DownloadAllUGC
    // started at the end.
    cloud.CloudEnumerateUserSubscribedFilesResult +=
      CallbackEnumerateUserSubscribedFiles;

    cloud.CloudGetPublishedFileDetailsResult +=
      CallbackGetPublishedFileDetailsResult;

    cloud.CloudDownloadUGCResult +=
      CallbackUGCDownload;

    cloud.CloudEnumerateUserPublishedFilesResult +=
      CallbackEnumerateUserPublishedFiles;

    cloud.CloudFileShareResult +=
      CallbackFileShareResult;

    cloud.CloudPublishFileResult +=
      CallbackPublishFileResult;

    cloud.CloudUpdatePublishedFileResult +=
      CallbackUpdatePublishedFileResult;


    StartCoroutine(DownloadAllUGC());
  }

  /// <summary>
  /// Fills the container that UploadUGC's update path polls; setting ready ends that wait.
  /// </summary>
  void CallbackUpdatePublishedFileResult(ManagedSteam.CallbackStructures.CloudUpdatePublishedFileResult value, bool ioFailure)
  {

    updatePublishedFileResultContainer.publishedFileId = value.PublishedFileId;
    updatePublishedFileResultContainer.ready = true;
    updatePublishedFileResultContainer.ioFailure = ioFailure;
  }

  /// <summary>
  /// Ends UploadUGC's publish wait and hands it the new item's published ID.
  /// </summary>
  void CallbackPublishFileResult(ManagedSteam.CallbackStructures.CloudPublishFileResult value, bool ioFailure)
  {

    Debug.Log("CallbackPublishFileResult. ioFailure:" + ioFailure + " result:" + value.Result + " publishedFileID:" + value.PublishedFileId.AsUInt64.ToString());

    publishFileResultContainer.ready = true;
    publishFileResultContainer.publishedFileId = value.PublishedFileId;
    publishFileResultContainer.ioFailure = ioFailure;
  }
  /// <summary>
  /// Ends UploadUGC's share wait; the handle is stored but not read by the upload.
  /// </summary>
  void CallbackFileShareResult(ManagedSteam.CallbackStructures.CloudFileShareResult value, bool ioFailure)
  {

    Debug.Log("CallbackFileShareResult. ioFailure:" + ioFailure + " result:" + value.Result + " handle:" + value.Handle.AsUInt64.ToString());

    fileShareResultContainer.ready = true;
    fileShareResultContainer.ioFailure = ioFailure;
    fileShareResultContainer.handle = value.Handle;
  }

  /// <summary>
  /// Copies the reply into a container and routes it by steamState. It goes into mySubscribedFiles
  /// while subscriptions are enumerated and into myPublishedFiles while own files are, and is
  /// dropped in any other state.
  /// </summary>
  void CallbackGetPublishedFileDetailsResult(
    ManagedSteam.CallbackStructures.CloudGetPublishedFileDetailsResult value, bool ioFailure)
  {
    Debug.Log("CallbackGetPublishedFileDetailsResult. ioFailure:" + ioFailure + " name:" + value.FileName + " handle:" + value.File.AsUInt64);

    GetPublishedFileDetailsResultContainer gpfrc;

    gpfrc.ioFailure = ioFailure;
    gpfrc.handle = value.File;
    gpfrc.publishedFileID = value.PublishedFileId;
    gpfrc.timeUpdated = value.TimeUpdated;
    gpfrc.tags = value.Tags;
    gpfrc.description = value.Description;
    gpfrc.previewHandle = value.PreviewFile;
    gpfrc.previewSize = value.PreviewFileSize;
    gpfrc.steamIDOwner = value.SteamIDOwner;
    gpfrc.fileName = value.FileName;
    gpfrc.fileSize = value.FileSize;
    gpfrc.visibility = value.Visibility;

    if (steamState == SteamState.enumeratingSubscribedFiles)
    {
      mySubscribedFiles.Add(gpfrc);
    }
    else if (steamState == SteamState.enumeratingPublishedFiles)
    {
      myPublishedFiles.Add(gpfrc);
    }
  }


  /// <summary>
  /// Details of one published file. A default instance with handle 0 and a null fileName marks an
  /// entry whose details timed out, and DownloadAllUGC skips it.
  /// </summary>
  struct GetPublishedFileDetailsResultContainer
  {
    public bool ioFailure;
    public UGCHandle handle;
    public PublishedFileId publishedFileID;
    public uint timeUpdated;
    public string tags;
    public string description;
    public UGCHandle previewHandle;
    public int previewSize;
    public SteamID steamIDOwner;
    public string fileName;
    public int fileSize;
    public RemoteStoragePublishedFileVisibility visibility;
  }

  /// <summary>
  /// The three result containers follow one pattern: the requester clears ready before a call, and
  /// the matching callback sets it along with the reply.
  /// </summary>
  struct FileShareResultContainer
  {
    public bool ready;
    public UGCHandle handle;
    public bool ioFailure;
  }
  struct PublishFileResultContainer
  {
    public bool ready;
    public PublishedFileId publishedFileId;
    public bool ioFailure;
  }

  struct UpdatePublishedFileResultContainer
  {
    public bool ready;
    public PublishedFileId publishedFileId;
    public bool ioFailure;
  }

  /// <summary>
  /// Records the total and appends this page's IDs. Advancing the index is what releases
  /// GetMyUploadedContent's wait; for example, 50 results from index 0 move it to 50.
  /// </summary>
  void CallbackEnumerateUserPublishedFiles(ManagedSteam.CallbackStructures.CloudEnumerateUserPublishedFilesResult value, bool ioFailure)
  {
    Debug.Log("total published files:" + value.TotalResultCount);
    totalPublishedFilesEnumerating = value.TotalResultCount;
    for (int i = 0; i < value.ResultsReturned; i++)
    {
      myPublishedFileIDs.Add(value.PublishedFileId[i]);
    }
    currentSelfPublishedEnumerationIndex += value.ResultsReturned;
  }


  /// <summary>
  /// The same as the published-file callback, but for subscriptions, releasing
  /// GetMySubscribedContent's page wait.
  /// </summary>
  void CallbackEnumerateUserSubscribedFiles(ManagedSteam.CallbackStructures.CloudEnumerateUserSubscribedFilesResult value, bool ioFailure)
  {
    Debug.Log("total subscribed files:" + value.TotalResultCount + " ioFailure:" + ioFailure);
    totalSubscribedFilesEnumerating = value.TotalResultCount;
    for (int i = 0; i < value.ResultsReturned; i++)
    {
      mySubscribedFileIDs.Add(value.PublishedFileId[i]);
    }
    currentSubscribedEnumerationIndex += value.ResultsReturned;
  }


  /// <summary>
  /// Collects the subscribed file IDs page by page and, when getDetails is set, one details entry
  /// per ID. A page wait gives up after twice enumerationTimeoutPerFile (10 s by default), and then
  /// both lists are cleared. A details wait past enumerationTimeoutPerFile adds a placeholder so
  /// the count still advances. Sets steamState itself and leaves it at nothing on exit.
  /// </summary>
  IEnumerator GetMySubscribedContent(bool getDetails)
  {
    Debug.Log("GetMySubscribedContent");
    steamState = SteamState.enumeratingSubscribedFiles;

    mySubscribedFiles = new List<GetPublishedFileDetailsResultContainer>();
    totalSubscribedFilesEnumerating = -1;
    currentSubscribedEnumerationIndex = 0;
    mySubscribedFileIDs = new List<PublishedFileId>();

    // enumerate all subscribed file ids with status

    bool timedOut = false; // bail out if this goes wrong

    int prev_currentSuscribedEnumerationIndex = currentSubscribedEnumerationIndex;
    while (!timedOut && (totalSubscribedFilesEnumerating < 0 || currentSubscribedEnumerationIndex < totalSubscribedFilesEnumerating
      ))
    {
      cloud.EnumerateUserSubscribedFiles(currentSubscribedEnumerationIndex);
      float startSeconds = Time.realtimeSinceStartup;
      while (!timedOut && currentSubscribedEnumerationIndex == prev_currentSuscribedEnumerationIndex && totalSubscribedFilesEnumerating != 0)
      {
        yield return null;
        float waitSeconds = Time.realtimeSinceStartup - startSeconds;
        if (waitSeconds > (enumerationTimeoutPerFile * 2.0f))
        {
          Debug.LogError("Timed out waiting for subscribed fileIDs. Bailing");
          timedOut = true;
        }
      }
      prev_currentSuscribedEnumerationIndex = currentSubscribedEnumerationIndex;
    }

    // get more detailed blurb of info about each file
    if (!timedOut && getDetails)
    {
      for (int i = 0; i < mySubscribedFileIDs.Count; i++)
      {
        Debug.Log("getting details for file:" + mySubscribedFileIDs[i]);
        cloud.GetPublishedFileDetails(mySubscribedFileIDs[i]);
        float startSeconds = Time.realtimeSinceStartup;
        while (mySubscribedFiles.Count < (i + 1))
        {
          yield return null;
          float waitSeconds = Time.realtimeSinceStartup - startSeconds;
          // Example: at the default 5 s, a reply still missing after 5 s gets a placeholder with
          // handle 0 and a null fileName. This satisfies Count, so the loop moves on to the next
          // ID.
          if (waitSeconds > enumerationTimeoutPerFile)
          {
            Debug.LogError("Timed out waiting for details on workshop file" + mySubscribedFileIDs[i]);
            GetPublishedFileDetailsResultContainer gpfrc = default(GetPublishedFileDetailsResultContainer);
            gpfrc.handle = new UGCHandle(0);
            gpfrc.fileName = null;
            mySubscribedFiles.Add(gpfrc);
          }
        }
      }
    }

    // Partial results are dropped, so callers see either the full lists or empty ones.
    if (timedOut)
    {
      mySubscribedFileIDs.Clear();
      mySubscribedFiles.Clear();
    }

    steamState = SteamState.nothing;
  }

  public void CheckForNewSubscriptions()
  {
    StartCoroutine(CheckForNewSubscriptionsCO());
  }

  /// <summary>
  /// Compares the IDs from the last enumeration with a fresh ID-only enumeration, and restarts the
  /// full download only if some ID is new; removed subscriptions alone do not trigger it.
  /// </summary>
  IEnumerator CheckForNewSubscriptionsCO()
  {
    Debug.Log("checking for new workshop subscriptions");
    while (steamState != SteamState.nothing)
    {
      Debug.Log("waiting in CheckForNewSubscriptionsCO while steamstate is:" + steamState);
      yield return new WaitForEndOfFrame();
    }
    // IDs are copied as numbers because GetMySubscribedContent replaces mySubscribedFileIDs with a
    // new list.
    List<ulong> alreadyKnownSubscriptions = new List<ulong>();

    // remember old subscriptions
    for (int i = 0; i < mySubscribedFileIDs.Count; i++)
    {
      alreadyKnownSubscriptions.Add(mySubscribedFileIDs[i].AsUInt64);
      Debug.Log("PRE already downloaded workshop item" + mySubscribedFileIDs[i].AsUInt64);
    }

    // fetch more up to date subscriptions
    yield return StartCoroutine(GetMySubscribedContent(false));

    // download new subscriptions if necessary
    bool reFetchNeeded = false;
    for (int i = 0; i < mySubscribedFileIDs.Count; i++)
    {
      if (!alreadyKnownSubscriptions.Contains(mySubscribedFileIDs[i].AsUInt64))
      {
        Debug.Log("need to get workshop item" + mySubscribedFileIDs[i].AsUInt64);
        reFetchNeeded = true;
        break;
      }
      else
      {
        Debug.Log("already downloaded workshop item" + mySubscribedFileIDs[i].AsUInt64);
      }
    }

    if (reFetchNeeded)
    {
      Debug.Log("new workshop subscriptions found. starting download");
      // DownloadAllUGC enumerates again with details and compares update times, so items already
      // current are not fetched again.
      StartCoroutine(DownloadAllUGC());
    }
    else
    {
      Debug.Log("no new workshop subscriptions found.");
      steamState = SteamState.nothing;
    }


  }

  static public System.DateTime DateTimeFromUnixTimestampSeconds(long seconds)
  {
    return UnixEpoch.AddSeconds(seconds);
  }

  /// <summary>
  /// Enumerates subscriptions with details, then downloads, one at a time, each item whose local
  /// folder is missing or older than its update time. For each one it sets gCurrentDownloadIsSkin,
  /// requests the download and waits until CallbackUGCDownload raises countUnzippedFiles.
  /// Afterwards it reloads the scene when anything was downloaded and the current scene is Unlocks
  /// or CharacterSelector_Jump.
  /// </summary>
  public IEnumerator DownloadAllUGC()
  {
    yield return new WaitForEndOfFrame();
    bool hadToWait = false;

    if (steamState != SteamState.nothing)
    {
      Debug.Log("DowloadAllUGC waiting while steamState is " + steamState);
      hadToWait = true;
    }
    while (steamState != SteamState.nothing)
    {
      yield return new WaitForEndOfFrame();
    }

    if (hadToWait)
    {
      Debug.Log("DowloadAllUGC done waiting. continue");
    }

    Debug.Log("starting UGC download process");
    Messenger<bool>.Broadcast("ShowBusyAnimation", true);

    yield return StartCoroutine(GetMySubscribedContent(true));

    steamState = SteamState.downloadingUGC;

    // download each item
    totalFilesToUnzip = 0;
    countUnzippedFiles = 0;
    foreach (GetPublishedFileDetailsResultContainer kv in mySubscribedFiles)
    {
      Debug.Log("maybe will download ugc:" + kv.fileName + " fileSize:" + kv.fileSize + " visibility:" + kv.visibility + " handle:" + kv.handle.AsUInt64);

      ulong creatorID = 0;
      bool isSkin = true;
      string ugcPath = null;
      // Handle 0 marks a timed-out placeholder; any exception while building the path, such as
      // from null tags, drops the item.
      if (kv.handle.AsUInt64 != 0)
      {
        try
        {
          isSkin = kv.tags.Contains("skin");
          creatorID = kv.steamIDOwner.AsUInt64;
          // Example: owner 765 and file mycoolskin.zip tagged skin give
          // rootPath/skins/765/mycoolskin, the same path CallbackUGCDownload extracts to.
          ugcPath = rootPath + (isSkin ? "/skins/" : "/mods/") + creatorID.ToString() + "/" + Path.GetFileNameWithoutExtension(kv.fileName);
        }
        catch (System.Exception e)
        {
          Debug.LogWarning("UGC download path problem (possibly deleted content you were subscribed to): " + e.ToString());
          ugcPath = null;
        }
      }

      if (ugcPath != null &&
        !string.IsNullOrEmpty(kv.fileName))
      {
        // have we already got this and is the latest?
        bool shouldDownload = true;
        System.DateTime ugcUpdateTime = DateTimeFromUnixTimestampSeconds(kv.timeUpdated);
        if (Directory.Exists(ugcPath))
        {
          DirectoryInfo di = new DirectoryInfo(ugcPath);
          System.DateTime existingUpdateTime = di.LastWriteTime.ToUniversalTime();

          // The folder's write time is stamped after extraction, so it stays at or after
          // timeUpdated until the item is updated again; equal times count as current.
          if (System.DateTime.Compare(existingUpdateTime, ugcUpdateTime) >= 0)
          {
            shouldDownload = false;
            Debug.Log("not downloading ugc " + kv.fileName + ". Existing on disk is newer");
          }
        }

        if (shouldDownload)
        {
          totalFilesToUnzip++;
          Debug.Log("starting download for UGC:" + kv.fileName);
          int oldCountUnzippedFiles = countUnzippedFiles;
          // A field is enough because the callback gets no tags and each download is awaited
          // before the next starts.
          gCurrentDownloadIsSkin = kv.tags.Contains("skin");
          cloud.UGCDownload(kv.handle, 0);
          // The callback's finally block raises the counter on every outcome, which ends this
          // wait.
          while (countUnzippedFiles == oldCountUnzippedFiles)
          {
            yield return null;
          }
        }
      }
      else
      {
        Debug.LogWarning("not downloading ugc. Filename:" + kv.fileName + "+ Handle:" + kv.handle.AsUInt64);
      }
    }
    int totalFilesDownloaded = totalFilesToUnzip;

    Debug.Log("downloaded " + totalFilesToUnzip + " UGCs");
    while (countUnzippedFiles < totalFilesToUnzip)
    {
      // wait for all the ugc zips to finish downloading and unzipping
      yield return new WaitForEndOfFrame();
    }

    steamState = SteamState.nothing;
    Messenger<bool>.Broadcast("ShowBusyAnimation", false);

    timesDownloadAllUGC_completed++;

    // re-launch current scene if necessary to reflect new ugc
    if (totalFilesDownloaded > 0)
    {
      // Only these two scenes are reloaded when something new was downloaded.
      if (Application.loadedLevelName == "Unlocks" ||
        Application.loadedLevelName == "CharacterSelector_Jump"
        )
      {
        Debug.Log("ugc download complete. Reloading scene to reflect changes");
        Application.LoadLevel(Application.loadedLevel);
      }
      else
      {
        Debug.Log("ugc download complete. not reloading scene.");
      }
    }
    else
    {
      Debug.Log("ugc download complete. nothing downloaded.");
    }
  }

  /// <summary>
  /// Reads the downloaded bytes into a temp zip and extracts its entries under skins or mods for
  /// the creator. It then renames the script to the folder's case and stamps the folder's write
  /// time, so DownloadAllUGC treats the item as current.
  /// </summary>
  void CallbackUGCDownload(ManagedSteam.CallbackStructures.CloudDownloadUGCResult value, bool ioFailure)
  {
    Debug.Log("CallbackUGCDownload. value.Size:" + value.Size + " value.Handle:" + value.Handle + " value.Result:" + value.Result + " ioFailure:" + ioFailure);

    // Every exit path, a throw included, still reaches the counter increment at the end, which
    // DownloadAllUGC waits on.
    try
    {
      if (!ioFailure && value.Result == SteamTypes.Result.OK)
      {
        byte[] datas = new byte[value.Size];
        int ret = cloud.UGCRead(value.Handle, datas, 0);
        Debug.Log("cloud.UGCRead ret:" + ret);

        // A short read skips extraction but still counts the file as handled.
        if (ret != value.Size)
        {
          Debug.LogError("SteamWorkshop file read wasn't expected size!");
        }
        else
        {
          // must write to temp because cant't write directly to data dir
          string tempTo = Application.temporaryCachePath + "/" + Path.GetFileName(value.FileName);
          using (FileStream fs = File.Open(tempTo, FileMode.Create, FileAccess.Write))
          using (BinaryWriter writer = new BinaryWriter(fs))
          {
            Debug.Log("wrote ugc data to temp file:" + tempTo);
            writer.Write(datas);
          }

          // unzip
          using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile(tempTo))
          {
            ulong creatorID = value.CreatorID.AsUInt64;
            bool isSkin = gCurrentDownloadIsSkin;
            // Built as in DownloadAllUGC, but from the callback's file name and creator, with the
            // skin flag taken from gCurrentDownloadIsSkin.
            string ugcPath = rootPath + (isSkin ? "/skins/" : "/mods/") + creatorID.ToString() + "/" + Path.GetFileNameWithoutExtension(value.FileName);
            if (!Directory.Exists(ugcPath))
            {
              Directory.CreateDirectory(ugcPath);
            }
            Debug.Log("Extracting UGC to:" + ugcPath);
            foreach (Ionic.Zip.ZipEntry entry in zip)
            {
              // Entries whose resolved path leaves ugcPath, such as ../x, are skipped; the rest
              // overwrite existing files.
              if (!IsInsideFolder(ugcPath, entry.FileName))
              {
                Debug.LogWarning("Skipping UGC zip entry outside target folder:" + entry.FileName);
                continue;
              }
              entry.Extract(ugcPath, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
            }
            // mark as up to date so it isn't downloaded again on every restart
            DirectoryInfo di = new DirectoryInfo(ugcPath);
            // The folder has the zip's lower-cased name; its script, read as <folder>/<folder>.lua, gets the same case.
            string script = di.Name + ".lua";
            // Example: folder mycoolskin holding MyCoolSkin.lua gets it renamed to mycoolskin.lua,
            // overwriting any file of that name.
            foreach (FileInfo lua in di.GetFiles("*.lua"))
              if (lua.Name != script && lua.Name.ToLower() == script) lua.MoveTo(Path.Combine(ugcPath, script), true);
            // Local time is stored here; DownloadAllUGC converts it with ToUniversalTime before
            // comparing.
            di.LastWriteTime = System.DateTime.Now;
          }
          File.Delete(tempTo);
        }
      }
      else
      {
        Debug.Log("ioFailure error on CallbackUGCDownload");
      }
    }
    finally
    {
      countUnzippedFiles++;
    }
  }

  /// <summary>
  /// Resolves both paths to full form, gives the base exactly one trailing separator, and requires
  /// the entry's full path to start with it. Example: base /r/skins/7/a with entry ../b resolves to
  /// /r/skins/7/b, which lacks the prefix /r/skins/7/a/, so the result is false. The separator also
  /// rejects a sibling like /r/skins/7/ab, and an empty name returns false.
  /// </summary>
  private static bool IsInsideFolder(string baseFolder, string entryName)
  {
    if (string.IsNullOrEmpty(entryName))
      return false;
    string basePath = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
    string target = Path.GetFullPath(Path.Combine(baseFolder, entryName));
    return target.StartsWith(basePath, System.StringComparison.Ordinal);
  }

  /// <summary>
  /// The details callback routes replies by this value, and each long task waits for nothing before
  /// starting.
  /// </summary>
  enum SteamState
  {
    nothing,
    enumeratingSubscribedFiles,
    enumeratingPublishedFiles,
    uploadingUGC,
    downloadingUGC
  }

  private static SteamWorkshop s_Instance = null;
  /// <summary>
  /// Finds the component in the scene on first access and caches it; it stays null when none
  /// exists, with a warning only in the editor.
  /// </summary>
  public static SteamWorkshop instance
  {
    get
    {
      if (s_Instance == null)
      {
        s_Instance = FindObjectOfType(typeof(SteamWorkshop)) as SteamWorkshop;
        if (s_Instance == null && Application.isEditor)
          Debug.LogWarning("Could not locate a SteamWorkshop object. You should have exactly " +
                  "one SteamWorkshop in the scene.");
      }

      return s_Instance;
    }
  }

  /// <summary>
  /// The same lookup without the warning; a true result leaves the instance cached.
  /// </summary>
  public static bool Exists()
  {
    if (s_Instance == null)
    {
      s_Instance = FindObjectOfType(typeof(SteamWorkshop)) as SteamWorkshop;
    }
    return s_Instance != null;
  }


  private ICloud cloud;

  private int currentSubscribedEnumerationIndex;
  private int currentSelfPublishedEnumerationIndex;

  private SteamState steamState = SteamState.nothing;

  private float enumerationTimeoutPerFile = 5.0f; // timeout if more than this many seconds between successive enumerations of file details

  /// <summary>
  /// -1 until the first page reports a total.
  /// </summary>
  private int totalPublishedFilesEnumerating = -1;
  private List<GetPublishedFileDetailsResultContainer> myPublishedFiles;
  private FileShareResultContainer fileShareResultContainer;
  private PublishFileResultContainer publishFileResultContainer;
  private UpdatePublishedFileResultContainer updatePublishedFileResultContainer;
  private List<PublishedFileId> myPublishedFileIDs;

  /// <summary>
  /// Static and set in Start; empty until then.
  /// </summary>
  public static string rootPath = "";

  private int totalSubscribedFilesEnumerating = -1;

  private List<GetPublishedFileDetailsResultContainer> mySubscribedFiles;
  /// <summary>
  /// totalFilesToUnzip counts requested downloads and countUnzippedFiles counts finished callbacks;
  /// DownloadAllUGC waits until they meet.
  /// </summary>
  private int totalFilesToUnzip;
  private int countUnzippedFiles;
  private List<PublishedFileId> mySubscribedFileIDs;
  private int timesDownloadAllUGC_completed = 0;
  private bool gCurrentDownloadIsSkin;
}
