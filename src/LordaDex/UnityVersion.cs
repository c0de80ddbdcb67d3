using UnityEngine;

namespace LordaDex
{
	/**
	* Contain useful functions to test which version of Unity you're using.
	*/
	public class UnityVersion
	{
		/**
		* Returns true if this version of Unity hasthe pro license.
		*/
		static public bool HasPro()
		{
			// Queried on every call; nothing is cached here.
			return Application.HasProLicense();
		}
	}
}
