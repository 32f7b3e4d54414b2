/*
 * Holds one player's id, alias and friend flag. fromJSON parses a JSON array of objects into these
 * players.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;


public class GameCenterPlayer
{
	public string playerId;
	public string alias;
	public bool isFriend;


	public GameCenterPlayer( Hashtable ht )
	{
		if( ht.Contains( "playerId" ) )
			playerId = ht["playerId"] as string;

		if( ht.Contains( "alias" ) )
			alias = ht["alias"] as string;

		// When present the value must be a boolean; a missing key leaves false.
		if( ht.Contains( "isFriend" ) )
			isFriend = (bool)ht["isFriend"];
	}


	public static List<GameCenterPlayer> fromJSON( string json )
	{
		var playerList = new List<GameCenterPlayer>();
		var dict = MiniJsonExtensions.arrayListFromJson( json );

		// Every array element must be a Hashtable; the foreach cast throws otherwise.
		foreach( Hashtable ht in dict )
			playerList.Add( new GameCenterPlayer( ht ) );

		return playerList;
	}


	public override string ToString()
	{
		return string.Format( "<Player> playerId: {0}, alias: {1}, isFriend: {2}", playerId, alias, isFriend );
	}

}
