/*
 * Keeps a static registry of players keyed by "Player" plus network ID, and renames each player's
 * GameObject to that key.
 */
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

public class GameManager : MonoBehaviour
{
   private const string playerIDPrefix = "Player";

   private static Dictionary<string, Player> players = new Dictionary<string, Player>();

    public static void RegisterPlayer(string netID, Player pLayer){
      string _playerID = playerIDPrefix + netID;
      // Dictionary.Add throws on a duplicate key, so re-registering fails before the rename.
      players.Add(_playerID, pLayer);
      pLayer.transform.name = _playerID;
    }

    public static Player GetPlayer(string playerID){
      return players[playerID];
    }
}
