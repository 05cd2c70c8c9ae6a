// Stand-in for the Steam client wrapper (ManagedSteam): remote storage and the workshop, kept in the stand-in's folder (cloud/ and workshop/<published id>/).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using ManagedSteam.CallbackStructures;
using ManagedSteam.SteamTypes;

namespace ManagedSteam
{
	public class ICloud
	{
		const int PageSize = 50;

		// A published item's details, kept as details.json beside its files.
		class Item
		{
			public ulong Id, Owner;
			public string Title, Description, Tags, File, Preview;
			public int Visibility;
			public uint Updated;
		}

		static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true };

		readonly Steam steam;
		readonly Dictionary<ulong, KeyValuePair<string, SteamID>> contents = new Dictionary<ulong, KeyValuePair<string, SteamID>>();
		readonly Dictionary<ulong, byte[]> downloaded = new Dictionary<ulong, byte[]>();
		readonly Dictionary<ulong, Item> updates = new Dictionary<ulong, Item>();
		ulong lastUpdate;

		public event Action<CloudFileShareResult, bool> CloudFileShareResult;
		public event Action<CloudPublishFileResult, bool> CloudPublishFileResult;
		public event Action<CloudUpdatePublishedFileResult, bool> CloudUpdatePublishedFileResult;
		public event Action<CloudEnumerateUserPublishedFilesResult, bool> CloudEnumerateUserPublishedFilesResult;
		public event Action<CloudEnumerateUserSubscribedFilesResult, bool> CloudEnumerateUserSubscribedFilesResult;
		public event Action<CloudGetPublishedFileDetailsResult, bool> CloudGetPublishedFileDetailsResult;
		public event Action<CloudDownloadUGCResult, bool> CloudDownloadUGCResult;

		internal ICloud(Steam steam)
		{
			this.steam = steam;
		}

		string CloudDir { get { return Path.Combine(steam.Folder, "cloud"); } }
		string WorkshopDir { get { return Path.Combine(steam.Folder, "workshop"); } }
		string SubscribedFile { get { return Path.Combine(WorkshopDir, "subscribed.txt"); } }

		public bool Write(string fileName, byte[] data)
		{
			if (data == null) return false;
			Directory.CreateDirectory(CloudDir);
			File.WriteAllBytes(Path.Combine(CloudDir, fileName), data);
			return true;
		}

		public void Share(string fileName)
		{
			string path = Path.Combine(CloudDir, fileName);
			bool found = File.Exists(path);
			CloudFileShareResult r = new CloudFileShareResult { Result = found ? Result.OK : Result.FileNotFound, Handle = found ? Handle(path, steam.userId) : new UGCHandle(0) };
			steam.Post(() => CloudFileShareResult?.Invoke(r, false));
		}

		public void PublishWorkshopFile(string file, string previewFile, AppID appId, string title, string description, RemoteStoragePublishedFileVisibility visibility, List<string> tags, WorkshopFileType type)
		{
			CloudPublishFileResult r = new CloudPublishFileResult { Result = Result.FileNotFound };
			if (File.Exists(Path.Combine(CloudDir, file)))
			{
				// The new id is the highest existing one, but at least 100000000, plus one, so the
				// first item gets 100000001; appId and type are ignored, whereas Steam assigns the
				// id itself.
				Item item = new Item { Id = Math.Max(Ids().DefaultIfEmpty(0UL).Max(), 100000000UL) + 1, Owner = steam.userId.AsUInt64, Title = title, Description = description, Visibility = (int)visibility };
				Save(item, new Item { File = file, Preview = previewFile, Tags = string.Join(",", tags) });
				r = new CloudPublishFileResult { Result = Result.OK, PublishedFileId = new PublishedFileId(item.Id) };
			}
			steam.Post(() => CloudPublishFileResult?.Invoke(r, false));
		}

		public PublishedFileUpdateHandle CreatePublishedFileUpdateRequest(PublishedFileId id)
		{
			updates[++lastUpdate] = new Item { Id = id.AsUInt64 };
			return new PublishedFileUpdateHandle(lastUpdate);
		}

		public void UpdatePublishedFileFile(PublishedFileUpdateHandle handle, string file)
		{
			updates[handle.AsUInt64].File = file;
		}

		public void UpdatePublishedFilePreviewFile(PublishedFileUpdateHandle handle, string previewFile)
		{
			updates[handle.AsUInt64].Preview = previewFile;
		}

		public void UpdatePublishedFileTags(PublishedFileUpdateHandle handle, List<string> tags)
		{
			updates[handle.AsUInt64].Tags = string.Join(",", tags);
		}

		public void CommitPublishedFileUpdate(PublishedFileUpdateHandle handle)
		{
			Item change = updates[handle.AsUInt64];
			updates.Remove(handle.AsUInt64);
			Item item = Load(change.Id);
			CloudUpdatePublishedFileResult r = new CloudUpdatePublishedFileResult { PublishedFileId = new PublishedFileId(change.Id), Result = Result.OK };
			if (item == null || (change.File != null && !File.Exists(Path.Combine(CloudDir, change.File)))) r.Result = Result.FileNotFound;
			else if (item.Owner != steam.userId.AsUInt64) r.Result = Result.AccessDenied;
			else Save(item, change);
			steam.Post(() => CloudUpdatePublishedFileResult?.Invoke(r, false));
		}

		public void EnumerateUserPublishedFiles(int startIndex)
		{
			ulong[] ids = Ids().Where(id => Load(id).Owner == steam.userId.AsUInt64).OrderBy(id => id).ToArray();
			PublishedFileId[] page = Page(ids, startIndex);
			CloudEnumerateUserPublishedFilesResult r = new CloudEnumerateUserPublishedFilesResult { TotalResultCount = ids.Length, ResultsReturned = page.Length, PublishedFileId = page };
			steam.Post(() => CloudEnumerateUserPublishedFilesResult?.Invoke(r, false));
		}

		public void EnumerateUserSubscribedFiles(int startIndex)
		{
			ulong[] ids = Subscribed().ToArray();
			PublishedFileId[] page = Page(ids, startIndex);
			CloudEnumerateUserSubscribedFilesResult r = new CloudEnumerateUserSubscribedFilesResult { TotalResultCount = ids.Length, ResultsReturned = page.Length, PublishedFileId = page };
			steam.Post(() => CloudEnumerateUserSubscribedFilesResult?.Invoke(r, false));
		}

		// Subscribes this user to a published item (what the workshop page's Subscribe button does).
		public void SubscribePublishedFile(PublishedFileId id)
		{
			// No result is posted, unlike Steam, where subscribing is answered by a callback.
			if (Subscribed().Contains(id.AsUInt64)) return;
			Directory.CreateDirectory(WorkshopDir);
			File.AppendAllText(SubscribedFile, id.AsUInt64 + Environment.NewLine);
		}

		public void GetPublishedFileDetails(PublishedFileId id)
		{
			Item item = Load(id.AsUInt64);
			CloudGetPublishedFileDetailsResult r = new CloudGetPublishedFileDetailsResult { Result = Result.FileNotFound, PublishedFileId = id };
			if (item != null)
			{
				string dir = Path.Combine(WorkshopDir, item.Id.ToString());
				SteamID owner = new SteamID(item.Owner);
				r.Result = Result.OK;
				r.File = Handle(Path.Combine(dir, item.File), owner);
				r.FileName = item.File;
				r.FileSize = (int)new FileInfo(Path.Combine(dir, item.File)).Length;
				if (item.Preview != null)
				{
					r.PreviewFile = Handle(Path.Combine(dir, item.Preview), owner);
					r.PreviewFileSize = (int)new FileInfo(Path.Combine(dir, item.Preview)).Length;
				}
				r.SteamIDOwner = owner;
				r.TimeUpdated = item.Updated;
				r.Visibility = (RemoteStoragePublishedFileVisibility)item.Visibility;
				r.Tags = item.Tags;
				r.Description = item.Description;
			}
			steam.Post(() => CloudGetPublishedFileDetailsResult?.Invoke(r, false));
		}

		// Fetches the content behind a handle; UGCRead then hands out its bytes.
		public void UGCDownload(UGCHandle handle, uint priority)
		{
			KeyValuePair<string, SteamID> c;
			CloudDownloadUGCResult r = new CloudDownloadUGCResult { Result = Result.FileNotFound, Handle = handle };
			// The priority argument is ignored, and the whole file is read here before the result
			// is posted.
			if (contents.TryGetValue(handle.AsUInt64, out c) && File.Exists(c.Key))
			{
				byte[] data = File.ReadAllBytes(c.Key);
				downloaded[handle.AsUInt64] = data;
				r = new CloudDownloadUGCResult { Result = Result.OK, Handle = handle, Size = data.Length, FileName = Path.GetFileName(c.Key), CreatorID = c.Value };
			}
			steam.Post(() => CloudDownloadUGCResult?.Invoke(r, false));
		}

		public int UGCRead(UGCHandle handle, byte[] data, int offset)
		{
			byte[] content;
			if (!downloaded.TryGetValue(handle.AsUInt64, out content) || offset >= content.Length) return 0;
			int n = Math.Min(data.Length, content.Length - offset);
			Array.Copy(content, offset, data, 0, n);
			return n;
		}

		UGCHandle Handle(string path, SteamID owner)
		{
			foreach (KeyValuePair<ulong, KeyValuePair<string, SteamID>> c in contents)
			{
				if (c.Value.Key == path) return new UGCHandle(c.Key);
			}
			// Handles count up from 1, one per path, and live only in this object, so a handle
			// kept from an earlier run downloads as FileNotFound, unlike Steam's lasting handles.
			ulong h = (ulong)contents.Count + 1;
			contents[h] = new KeyValuePair<string, SteamID>(path, owner);
			return new UGCHandle(h);
		}

		static PublishedFileId[] Page(ulong[] ids, int start)
		{
			return ids.Skip(start).Take(PageSize).Select(id => new PublishedFileId(id)).ToArray();
		}

		IEnumerable<ulong> Ids()
		{
			if (!Directory.Exists(WorkshopDir)) return new ulong[0];
			return Directory.GetDirectories(WorkshopDir).Select(d => Path.GetFileName(d)).Where(n => n.All(char.IsDigit)).Select(ulong.Parse).Where(id => Load(id) != null);
		}

		IEnumerable<ulong> Subscribed()
		{
			if (!File.Exists(SubscribedFile)) return new ulong[0];
			return File.ReadAllLines(SubscribedFile).Where(l => l.Trim().Length > 0).Select(l => ulong.Parse(l.Trim()));
		}

		Item Load(ulong id)
		{
			string path = Path.Combine(WorkshopDir, id.ToString(), "details.json");
			return File.Exists(path) ? JsonSerializer.Deserialize<Item>(File.ReadAllText(path), json) : null;
		}

		// Copies the changed files from remote storage into the item's folder (replacing the old ones) and stores its details.
		void Save(Item item, Item change)
		{
			string dir = Path.Combine(WorkshopDir, item.Id.ToString());
			Directory.CreateDirectory(dir);
			item.File = Replace(dir, item.File, change.File);
			item.Preview = Replace(dir, item.Preview, change.Preview);
			if (change.Tags != null) item.Tags = change.Tags;
			item.Updated = (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			File.WriteAllText(Path.Combine(dir, "details.json"), JsonSerializer.Serialize(item, json));
		}

		string Replace(string dir, string old, string name)
		{
			if (name == null || !File.Exists(Path.Combine(CloudDir, name))) return old;
			if (old != null && old != name) File.Delete(Path.Combine(dir, old));
			File.Copy(Path.Combine(CloudDir, name), Path.Combine(dir, name), true);
			return name;
		}
	}
}
