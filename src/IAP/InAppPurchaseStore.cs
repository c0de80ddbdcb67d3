/*
 * Stores whether the full-game unlock was bought. It keeps the product id, encrypted, under one
 * PlayerPrefs key, and the check decrypts that value and compares it with the given id.
 */
using AvoEx;
using UnityEngine;

namespace RoadTrip2017.IAP
{
	public class InAppPurchaseStore 
	{
		private const string key = "iap.store";

		#region Public Static Methods
		public static bool GetIsFullGameUnlockPurchased(string productId)
		{
			Debug.Log("GetIsFullGameUnlockPurchased");
			if (PlayerPrefs.HasKey(key))
			{
				var str = GetDecryptedString(PlayerPrefs.GetString(key));
				// A null result from decrypting counts as not purchased, and so does a stored id
				// that differs from the one asked for.
				var unlockPurchased = str != null && str.Equals(productId);
				Debug.LogFormat("unlockPurchased {0}", unlockPurchased);
				return unlockPurchased;
			}
			return false;
		}

		public static void SetIsFullGameUnlockPurchased(string productId)
		{
			PlayerPrefs.SetString(key, GetEncryptedString(productId));
		}
		#endregion

		private static string GetDecryptedString(string keyValue)
		{
			return AesEncryptor.DecryptString(keyValue);
		}

		private static string GetEncryptedString(string productId)
		{
			return AesEncryptor.Encrypt(productId);
		}
	}
}
