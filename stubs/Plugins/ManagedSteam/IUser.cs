// Stand-in for the Steam client wrapper (ManagedSteam): the user interface (sign-in state, id, auth session tickets).
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using ManagedSteam.CallbackStructures;
using ManagedSteam.SteamTypes;

namespace ManagedSteam
{
	public class IUser
	{
		readonly Steam steam;
		uint lastTicket;

		public event Action<GetAuthSessionTicketResponse> GetAuthSessionTicketResponse;

		internal IUser(Steam steam)
		{
			this.steam = steam;
		}

		public bool IsLoggedOn()
		{
			return true;
		}

		public SteamID GetSteamID()
		{
			return steam.userId;
		}

		// Writes a ticket (the user's id and 16 random bytes) into the buffer now; the response follows on a later frame.
		public uint GetAuthSessionTicket(IntPtr buffer, int bufferLength, out uint ticketLength)
		{
			byte[] ticket = new byte[24];
			BitConverter.GetBytes(steam.userId.AsUInt64).CopyTo(ticket, 0);
			RandomNumberGenerator.Fill(new Span<byte>(ticket, 8, 16));
			ticketLength = (uint)Math.Min(ticket.Length, bufferLength);
			Marshal.Copy(ticket, 0, buffer, (int)ticketLength);
			GetAuthSessionTicketResponse r = new GetAuthSessionTicketResponse { Result = Result.OK, AuthTicket = new AuthTicketHandle(++lastTicket) };
			steam.Post(() => GetAuthSessionTicketResponse?.Invoke(r));
			return lastTicket;
		}
	}
}
