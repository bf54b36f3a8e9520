/*
 * Describes one wild flower slot, with a gauge running up to max_gauge, bonus values, timing
 * fields and a short state code; the nested State enum maps the XML values "0" to "3" onto names.
 */
using UnityEngine;
using System.Xml.Serialization;

public class WildFlower
{
	public enum State
	{
		[XmlEnum("0")]  
		Disable,
		[XmlEnum("1")]  
		Empty,
		[XmlEnum("2")]  
		Exist,
		[XmlEnum("3")]  
		RequestedHelping,
	}
	public long wild_flower_key;
	public int seed_id;
	public short slot;
	public short need_min_gauge;
	public short bonus_from_mandrake;
	public short bonus_from_illust;
	public short current_gauge;
	public short max_gauge;
	public int expire;
	public int next_start;
	/// <summary>
	/// Stored as a plain short, so XML fills it with the raw number and the State enum's XML
	/// mapping plays no part here.
	/// </summary>
	public short state;
	public int acquired_mandrake_id;
	public int acquired_rare;
}
