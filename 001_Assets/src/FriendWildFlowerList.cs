/*
 * Holds the same friend entry as the help list, plus each friend's own list of wild flower slots,
 * read from XML as FRIEND elements.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Collections.Generic;

public struct FriendWildFlowerList
{
	[XmlType("FRIEND")]
	public class Friend
	{
		public string friend_uuid;
		public string nick;
		public int avata;
		public bool give_help;
		public bool recv_help;
		public List<WildFlower> list;
	}
	public List<Friend> friends;
}
