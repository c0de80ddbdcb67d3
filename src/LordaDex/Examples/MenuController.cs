/*
 * Keeps the camera controller disabled until the menu button is clicked, then re-enables it and
 * hides the menu.
 */
using UnityEngine;

namespace LordaDex.Examples
{
    public class MenuController : MonoBehaviour
    {
        public CameraController m_Player;

        void Awake()
        {
            m_Player.enabled = false;
        }

        public void OnButtonClickCallback()
        {
            m_Player.enabled = true;
            this.gameObject.SetActive(false);
        }
    }
}
