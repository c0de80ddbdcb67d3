/*
 * Common contract for the HUD's word and silhouette lists: Setup and RefreshList prepare text,
 * FillItemList moves sets from a queue into the visible slots, and UpdateItemList reacts when an
 * item of a shown set is found.
 */
using System;
using System.Collections.Generic;
using RoadTrip2017.Game;
using UnityEngine;

namespace RoadTrip2017.Views
{
    public abstract class ItemList : MonoBehaviour
    {
        public abstract void Setup(GameMode gameMode, 
            string languageId, string sceneName, bool canUseAltText, float amount);

        public abstract void RefreshList(string languageId,
            string sceneName, bool canUseAltText);

        public abstract void FillItemList(Queue<Set> sets, Func<Set> dequeueSets, 
            Action<Set> activeAction);

        public abstract void UpdateItemList(Item item, Queue<Set> sets, 
            Func<Set> dequeueSets, Action<Set> activeAction, Action<Item> updateAction);
    }
}
