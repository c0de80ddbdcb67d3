/*
 * Moves the object up and down above its starting position, with a random starting phase for each
 * object.
 */
using UnityEngine;

namespace LordaDex.Examples
{
    public class Bounce : MonoBehaviour
    {
        private Vector3 m_Origin;
        private float m_Offset = 0.0f;

        private void Start()
        {
            m_Origin = this.transform.position;
            m_Offset = Mathf.PI * UnityEngine.Random.value;
        }

        private void Update()
        {
            // The absolute sine keeps the lift between 0 and 1 unit and repeats every pi/3 seconds
            // (about 1.05 s).
            this.transform.position = m_Origin + new Vector3(0.0f, Mathf.Abs(Mathf.Sin(m_Offset + 3.0f * Time.time)), 0.0f);
        }
    }
}
