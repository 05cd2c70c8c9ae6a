// Stand-in for the Steam client wrapper (ManagedSteam): its value types and enums.
namespace ManagedSteam.SteamTypes
{
	public struct AppID
	{
		public readonly uint AsUInt32;
		public AppID(uint id) { AsUInt32 = id; }
	}

	public struct SteamID
	{
		public readonly ulong AsUInt64;
		public SteamID(ulong id) { AsUInt64 = id; }
	}

	public struct PublishedFileId
	{
		public readonly ulong AsUInt64;
		public PublishedFileId(ulong id) { AsUInt64 = id; }
		public override string ToString() { return AsUInt64.ToString(); }
	}

	public struct UGCHandle
	{
		public readonly ulong AsUInt64;
		public UGCHandle(ulong handle) { AsUInt64 = handle; }
		public override string ToString() { return AsUInt64.ToString(); }
	}

	public struct PublishedFileUpdateHandle
	{
		public readonly ulong AsUInt64;
		public PublishedFileUpdateHandle(ulong handle) { AsUInt64 = handle; }
	}

	public struct AuthTicketHandle
	{
		public readonly uint AsUInt32;
		public AuthTicketHandle(uint handle) { AsUInt32 = handle; }
	}

	public enum Result { OK = 1, Fail = 2, FileNotFound = 9, AccessDenied = 15 }

	public enum FriendFlags { All = 0xFFFF }

	public enum FriendRelationship { None = 0, Friend = 3 }

	public enum RemoteStoragePublishedFileVisibility { Public = 0 }

	public enum WorkshopFileType { Community = 0 }
}
