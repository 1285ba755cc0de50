/*
 * Builds request packets for the server in one shared static buffer, tmp, and returns how many of
 * its bytes form the packet, so each packet must be sent before the next is built. Every packet
 * starts with a four-letter ASCII tag and one byte holding the total packet length, followed by
 * zero-terminated ASCII strings.
 */
using UnityEngine;
using System.Net.Sockets;
using System.Text;

class PacketHelper {

	public static byte[] tmp = new byte[8192];
	
	public static int constructPacketGetRooms (string filter) {
		// Capping the filter at 128 characters keeps the total, filter plus 6, within the single
		// length byte.
		if (filter.Length > 128)
			filter = filter.Substring(0, 128);

		tmp [0] = (byte)'G';
		tmp [1] = (byte)'T';
		tmp [2] = (byte)'R';
		tmp [3] = (byte)'S';
        tmp [4] = (byte)(filter.Length + 6);

		byte[] filterBytes 		= Encoding.ASCII.GetBytes (filter);
		
		for (int i = 0; i < filterBytes.Length; i++) {
			tmp [5 + i] 			= filterBytes [i];
		}
		tmp[5 + filterBytes.Length] = 0;

		// Tag 4 + length byte 1 + filter + terminator 1; for filter "ab" this gives 8, matching
		// the value in tmp[4].
		return 4 + 1 + filterBytes.Length + 1;
	}
	
	public static int constructPacketGetMapData(string pass) {
		if (pass.Length > 128)
				pass = pass.Substring(0, 128);
			
			tmp [0] 					= (byte)'G';
			tmp [1] 					= (byte)'T';
			tmp [2] 					= (byte)'M';
			tmp [3] 					= (byte)'P';
			// Nine fixed bytes: the tag, the length byte, three zero bytes and the terminator.
			tmp [4] 					= (byte)(pass.Length + 4 + 3 + 2);
			
			tmp [5]						= 0x00; // Placeholder for totalPacketsAmount
			tmp [6]						= 0x00;
			tmp [7]						= 0x00;
		
			byte[] passBytes 		= Encoding.ASCII.GetBytes (pass);
			
			for (int i = 0; i < passBytes.Length; i++) {
				tmp [8 + i] 			= passBytes [i];
				}
		tmp [8 + passBytes.Length] = 0;
			
			return 4 + 1 + 3 + passBytes.Length + 1;
		}
	
	public static int constructPacketCreateRoom(string name, string pass) {

		tmp[0] 					= (byte)'C';
		tmp[1] 					= (byte)'T';
		tmp[2] 					= (byte)'R';
		tmp[3] 					= (byte)'M';
		tmp[4] 					= (byte)(name.Length + 4 + 2 + 1 + pass.Length);
		
		byte[] nameBytes 		= Encoding.ASCII.GetBytes (name);
		
		for (int i = 0; i < nameBytes.Length; i++) {
			tmp[5 + i] 			= nameBytes [i];
		}
		tmp[5 + nameBytes.Length] = 0;

		int startOfPass			= 5 + nameBytes.Length + 1;
		
		byte[] passBytes 		= Encoding.ASCII.GetBytes (pass);
		
		for (int i = 0; i < passBytes.Length; i++) {
			tmp[startOfPass + i] 			= passBytes [i];
		}
		tmp[startOfPass + passBytes.Length] = 0;

		// Equals the value in tmp[4]: for name "ab" and pass "xyz", the 5-byte header plus 2 + 1 +
		// 3 + 1 gives 12.
		return startOfPass + passBytes.Length + 1;
	}

	/// <summary>
	/// Same layout and length rule as the create-room packet, with a different tag.
	/// </summary>
	public static int constructPacketJoinRoom(string name, string pass) {
		// 1. Place header JTRM, NAME, \0, PASS, \0

		tmp[0] 					= (byte)'J';
		tmp[1] 					= (byte)'T';
		tmp[2] 					= (byte)'R';
		tmp[3] 					= (byte)'M';
        tmp[4] 					= (byte)(name.Length + 4 + 2 + 1 + pass.Length);

        byte[] nameBytes 		= Encoding.ASCII.GetBytes (name);
		
		for (int i = 0; i < nameBytes.Length; i++) {
			tmp[5 + i] 			= nameBytes [i];
		}
		tmp[5 + nameBytes.Length] = 0;

		int startOfPass			= 5 + nameBytes.Length + 1;
		
		byte[] passBytes 		= Encoding.ASCII.GetBytes (pass);
		
		for (int i = 0; i < passBytes.Length; i++) {
			tmp[startOfPass + i] 			= passBytes [i];
		}
		tmp[startOfPass + passBytes.Length] = 0;

		return startOfPass + passBytes.Length + 1;
	}
}
