/*
 * Fetches the active events from the server and sorts them into a seed list and an exploration
 * list. The lookup methods then search these lists by excute_id. Lookups find nothing until a
 * fetch has succeeded. Deploy clears both lists first, so each fetch replaces the earlier
 * contents. A server error runs an empty handler and leaves the lists unchanged.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class EventManager : MonoBehaviour
{
public List<EventState> m_list_evtstate_Seed = new List<EventState>();
public List<EventState> m_list_evtstate_Explore = new List<EventState>();



public void GetEventListFromServer()
{
	Veltalor.NetworksUtility.QueryToServer<EventEnableListResult>
	(
		"ajax_GetEventEnableList.aspx",
		(arg_Result)=>{ Deploy( arg_Result.event_state_list ); },
		(arg_Result,arg_Msg)=>{  },
		"user_key", Memory.Instance.userkey,
		"uuid"    , Memory.Instance.uuid
	);
}

/// <summary>
/// Each lookup scans linearly and uses the first match; the GetEventKey_ methods return 0 when no
/// entry has the id.
/// </summary>
public bool IsItEventSeed( int arg_ID ){ for(int i = 0; i < m_list_evtstate_Seed.Count; i++){ if(m_list_evtstate_Seed[i].excute_id == arg_ID){ return true; } } return false; }
public bool IsItEnabledExploration( int arg_ID ){ for(int i = 0; i < m_list_evtstate_Explore.Count; i++){ if(m_list_evtstate_Explore[i].excute_id == arg_ID){ return true; } } return false; }
public int GetEventKey_Seed( int arg_ID ){ for( int i=0; i<m_list_evtstate_Seed.Count; i++ )	{ if( m_list_evtstate_Seed[i].excute_id == arg_ID ){ return m_list_evtstate_Seed[i].event_key; } } return 0; }
public int GetEventKey_Explore( int arg_ID ){ for( int i=0; i<m_list_evtstate_Explore.Count; i++ )	{ if( m_list_evtstate_Explore[i].excute_id == arg_ID ){ return m_list_evtstate_Explore[i].event_key; } } return 0; }

public void RemoveEvent( TYPE arg_Type, int arg_EventKey )
{
	List<EventState> arg_List = null;

	switch( arg_Type )
	{
	// Any type other than Seed selects the exploration list.
	case TYPE.Seed   : arg_List = m_list_evtstate_Seed   ; break;
	default          : arg_List = m_list_evtstate_Explore; break;
	}

	for( int i=0; i<arg_List.Count; i++ )
	{
		if( arg_List[i].event_key == arg_EventKey )
		{
			arg_List.RemoveAt( i );
			// Only the first entry with the key is removed, and a missing key leaves the list
			// unchanged.
			break;
		}
	}
}

private void Deploy( List<EventState> arg_EventStateList )
{
	m_list_evtstate_Seed.Clear();
	m_list_evtstate_Explore.Clear();

	Veltalor.DebuggingUtility.Log( "Count of events => " + arg_EventStateList.Count );

	for( int i=0; i<arg_EventStateList.Count; i++ )
	{
		// event_type 1 means seed and 2 means exploration; entries of other types are logged but
		// not kept.
		switch( arg_EventStateList[i].event_type )
		{
		case 1: m_list_evtstate_Seed   .Add( arg_EventStateList[i] ); break;
		case 2: m_list_evtstate_Explore.Add( arg_EventStateList[i] ); break;
		}

		Veltalor.DebuggingUtility.Log
		(
			"Event info"
			, "Name => " + arg_EventStateList[i].name
			, "Type => " + arg_EventStateList[i].event_type
			, "ID   => " + arg_EventStateList[i].excute_id
			, "EventKey ==> " + arg_EventStateList[i].event_key
		);
	}
}

public enum TYPE
{
	Seed    ,
	Explore ,
}
}
