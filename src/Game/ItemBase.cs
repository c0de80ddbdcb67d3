/*
 * Shows an item's found state. ShowFound tints the item with a _2dxFX_ColorChange component, added
 * if missing, using the serialized saturation and brightness. It also moves the item to the
 * serialized sorting order and plays the item_found animation. OnFoundComplete then marks the item
 * found, raises FoundCompleteEvent and deactivates the object, and Reset clears the found flag and
 * the tint.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace RoadTrip2017.Game
{
    public class ItemBase : MonoBehaviour
	{
		public event Action<ItemBase> FoundCompleteEvent;

		[SerializeField, Range(-2f, 2f)]
		private float colorSaturation;

		[SerializeField, Range(-2f, 2f)]
		private float brightness;

		[SerializeField]
		private int sortingOrder;

		private Animator anim;

		private readonly int itemFoundAnim = Animator.StringToHash("item_found");

		public bool IsFound { get; set; }

		public void Pause(bool isPaused)
		{
			// The Animator is looked up on first use; Pause and ShowFound need one on the object.
			if(anim == null)
			{
				anim = GetComponent<Animator>();
			}

			if (isPaused)
			{
				anim.enabled = false;
			}
			else
			{
				anim.enabled = true;
			}
		}

		public void Reset()
		{
			IsFound = false;
			var colorChange = GetComponent<_2dxFX_ColorChange>();
			if (colorChange != null)
			{
				colorChange.enabled = false;
			}
		}

        public void ShowFound()
        {
            var colorChange = GetComponent<_2dxFX_ColorChange>();
			if (colorChange == null)
			{
				gameObject.AddComponent<_2dxFX_ColorChange>();
				// Looked up again after adding so colorChange refers to the new component.
				colorChange = GetComponent<_2dxFX_ColorChange>();
			}

            if (colorChange != null)
			{
				colorChange.enabled = true;
				colorChange._HueShift = 0f;
				colorChange._Saturation = colorSaturation;
				colorChange._ValueBrightness = brightness;
			}

			MoveToFrontLayer();

			if(anim == null)
			{
				anim = GetComponent<Animator>();
			}
			anim.Play(itemFoundAnim);
        }

		public void MoveToFrontLayer()
		{
			var renderer = GetComponent<SpriteRenderer>();
			renderer.sortingOrder = sortingOrder;
		}

		/// <summary>
		/// Called whenever item is found.
		/// It marks the item as found, raises the found complete event
		/// and hides the item
		/// </summary>
		public void OnFoundComplete()
		{
			IsFound = true;

			// Handlers run before SetActive(false), so they see the object still active.
			OnFoundCompleteEvent();

			gameObject.SetActive(false);
		}

		protected virtual void OnFoundCompleteEvent()
		{
			var handler = FoundCompleteEvent;
			if (handler != null)
			{
				handler(this);
			}
		}
	}
}
