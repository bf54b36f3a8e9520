/*
 * Holds a friend list read from XML, each friend carrying a nickname, an avatar number and two
 * help flags.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public struct FriendWildFlowerHelpList
{
	[XmlType("FRIEND")]
	public class Friend
	{
		public string friend_uuid;
		public string nick;
		public int avata;
		public bool give_help;
		public bool recv_help;
	}
	public List<Friend> friends;
}
