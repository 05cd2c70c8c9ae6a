// Stand-in for the Steam client wrapper (ManagedSteam): the results its callbacks deliver.
using ManagedSteam.SteamTypes;

namespace ManagedSteam.CallbackStructures
{
	public struct GetAuthSessionTicketResponse
	{
		public Result Result;
		public AuthTicketHandle AuthTicket;
	}

	public struct GameOverlayActivated
	{
		public bool Active;
	}

	public struct CloudFileShareResult
	{
		public Result Result;
		public UGCHandle Handle;
	}

	public struct CloudPublishFileResult
	{
		public Result Result;
		public PublishedFileId PublishedFileId;
	}

	public struct CloudUpdatePublishedFileResult
	{
		public Result Result;
		public PublishedFileId PublishedFileId;
	}

	public struct CloudEnumerateUserPublishedFilesResult
	{
		public int ResultsReturned;
		public int TotalResultCount;
		public PublishedFileId[] PublishedFileId;
	}

	public struct CloudEnumerateUserSubscribedFilesResult
	{
		public int ResultsReturned;
		public int TotalResultCount;
		public PublishedFileId[] PublishedFileId;
	}

	public struct CloudGetPublishedFileDetailsResult
	{
		public Result Result;
		public PublishedFileId PublishedFileId;
		public UGCHandle File;
		public UGCHandle PreviewFile;
		public SteamID SteamIDOwner;
		public uint TimeUpdated;
		public RemoteStoragePublishedFileVisibility Visibility;
		public string Tags;
		public string Description;
		public string FileName;
		public int FileSize;
		public int PreviewFileSize;
	}

	public struct CloudDownloadUGCResult
	{
		public Result Result;
		public UGCHandle Handle;
		public int Size;
		public string FileName;
		public SteamID CreatorID;
	}
}
