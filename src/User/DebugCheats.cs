/*
 * Runs keyboard debug actions only when cheats are enabled by the player pref or a command-line
 * flag. Otherwise Start deactivates the GameObject, and Update stops running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameKit.Misc;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace RoadTrip2017.User
{
    public class DebugCheats : MonoBehaviour
    {
        private readonly Dictionary<KeyCode, Action> listeners = new Dictionary<KeyCode, Action>();

        public void Start()
        {
            gameObject.SetActive(GetIsEnabled());
        }

        private bool GetIsEnabled()
        {
            // GetInt returns 0 for a missing key, so cheats are off by default.
            return PlayerPrefs.GetInt("cheats.enabled") == 1 || GetHasArg("--enableCheats");
        }

        private static bool GetHasArg(string name)
        {
            var args = Environment.GetCommandLineArgs();
            for(var i = 0; i < args.Length; ++i)
            {
                Debug.LogFormat("{0} : {1}", i, args[i]);
            }
            return args.Contains(name);
        }

        public void Update()
        {
            // Actions must not add or clear listeners during this loop, because changing a
            // Dictionary while enumerating it throws.
            foreach (var listener in listeners)
            {
                if (Input.GetKeyUp(listener.Key))
                {
                    listener.Value();
                }
            }
        }

        public void AddListener(KeyCode keyCode, Action action)
        {
            // Dictionary.Add throws on a duplicate key, so each key can hold only one action.
            listeners.Add(keyCode, action);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }
    }
}
