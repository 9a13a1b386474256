using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Utils
{
    /// <summary>
    /// Health holder for anything that can be damaged; destroying one flagged gameEndsIfDestroyed
    /// loses the game.
    /// </summary>
    public class DestroyableObject : MonoBehaviour
    {
        public float healthMaximum = 1000f;
        public Text showHealth;

        public float _healthPoints;
        public bool repairable;
        public bool gameEndsIfDestroyed;

        // Start is called before the first frame update
        void Start()
        {
            // Health always starts full, at a maximum that may be raised before Start.
            _healthPoints = healthMaximum;
        }

        // Update is called once per frame
        void Update()
        {
            if (showHealth != null)
            {
                showHealth.text = ((int) _healthPoints).ToString();
            }
        }

        public void Repair()
        {
            if (repairable)
            {
                _healthPoints = healthMaximum;
            }
        }

        public void AddDamage(float damage)
        {
            _healthPoints -= damage;
            // Zero health counts as dead, and each call below zero calls Kill again until the
            // object is gone.
            if (_healthPoints <= 0)
            {
                Kill();
            }
        }

        void Kill()
        {
            if (gameEndsIfDestroyed)
            {
                // The lost scene is loaded before destruction.
                SceneManager.LoadScene("LostScene");
            }
            Destroy(gameObject);
        }
    }
}
