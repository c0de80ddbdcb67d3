/*
 * Serializable player record written to JSON as id and name; every constructed instance starts
 * with a fresh GUID string as its id.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace RoadTrip2017.User
{
    [Serializable]
    public class PlayerProfile
    {        
        [JsonProperty("id")]
        public string Id {get; private set;}

        [JsonProperty("name")]
        public string Name { get; set; }

        public PlayerProfile()
        {            
            Guid g = Guid.NewGuid();
            Id = g.ToString();
        }

        public PlayerProfile(string playerName) : this()
        {
            Name = playerName;
        }                

        public override string ToString()
        {
            return string.Format("name '{0}' id {1}", Name, Id);
        }
    }
}
