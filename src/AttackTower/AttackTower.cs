/*
 * Runs one tower each frame, either as a placement preview or as a placed tower. Update first
 * shows or hides the range circle, then acts on towerState. The two preview states only swap the
 * sprite. A built shooting tower aims at the nearest tagged enemy in range and fires bullets at a
 * fixed interval. A built slowing tower timestamps every enemy in range and keeps one beam object
 * per enemy in slowCast. Every stat comes from upgradeValues[upgradeState], and _lastState lets
 * SetSprite run only when towerState was changed from outside, as Building does during placement.
 */
using System;
using System.Collections.Generic;
using Building;
using UnityEngine;

namespace AttackTower
{
    public class AttackTower : MonoBehaviour
    {
        /// <summary>
        /// Index into upgradeValues that every frame reads range and the other stats from, so it
        /// must name an existing element or Update throws.
        /// </summary>
        public int upgradeState;

        public TowerType towerType;
        public TowerState towerState;
        public Sprite builtTowerSprite;
        public Sprite allowTowerSprite;
        public Sprite denyTowerSprite;

        /// <summary>
        /// Only element 0 of this array and of photonCosts is read here, through the Initial cost
        /// properties that Building checks and deducts on placement.
        /// </summary>
        public float[] iridiumCosts;
        public float[] photonCosts;
        public int expansionState;

        public TowerUpgrade[] upgradeValues;

        public Transform bulletPosition;
        public GameObject bulletPrefab;
        public bool showRangeCircle = true;
        public float rangeCircleAlpha = 0.1f;
        public GameObject rangeCircle;
        public GameObject slowCastGameObject;

        /// <summary>
        /// Starts at 0, so the first shot is allowed once the real time since startup reaches
        /// attackSpeed.
        /// </summary>
        private float _lastShotTimeStamp;
        private GameObject _target;
        private SpriteRenderer _rangeCircleRenderer;
        private SpriteRenderer _towerSpriteRenderer;
        /// <summary>
        /// The state the current sprite matches; comparing it with towerState each frame detects a
        /// change made by another component.
        /// </summary>
        private TowerState _lastState;

        /// <summary>
        /// Maps each enemy currently being slowed to its beam object. Entries are added when an
        /// enemy enters range and destroyed when it leaves, and any left over are destroyed with
        /// the tower.
        /// </summary>
        private Dictionary<GameObject, GameObject> slowCast = new Dictionary<GameObject, GameObject>();

        public float InitialIridiumCosts
        {
            get { return iridiumCosts[0]; }
        }

        public float InitialPhotonCosts
        {
            get { return photonCosts[0]; }
        }

        private void Start()
        {
            // Both renderers are cached here because Update uses them every frame, so rangeCircle
            // must be assigned and this object needs a SpriteRenderer.
            _rangeCircleRenderer = rangeCircle.GetComponent<SpriteRenderer>();
            _towerSpriteRenderer = GetComponent<SpriteRenderer>();
            _lastState = towerState;
            SetSprite();
        }

        private void Update()
        {
            // Runs in every state, so a preview shows its range before it is placed.
            RenderRangeCircle();
            switch (towerState)
            {
                case TowerState.BUILT:
                    if (towerType == TowerType.SHOOT)
                    {
                        UpdateTowerStateBuilt();
                    }
                    else
                    {
                        SlowTowerBuilt();
                    }

                    break;
                case TowerState.ALLOW_BUILT:
                    UpdateTowerStateAllow();
                    break;
                case TowerState.DENY_BUILT:
                    UpdateTowerStateDeny();
                    break;
                // A value outside the three named states is handled like a built shooting tower.
                default:
                    UpdateTowerStateBuilt();
                    break;
            }
        }

        void OnDestroy()
        {
            // The beams are instantiated without a parent, so they would stay in the scene after
            // the tower is destroyed unless removed here.
            foreach (var slowCastObject in slowCast.Values)
            {
                Destroy(slowCastObject);
            }
        }

        private void SlowTowerBuilt()
        {
            if (_lastState != TowerState.BUILT)
            {
                SetSprite();
            }

            List<GameObject> allEnemies = FindAllEnemiesInRange(upgradeValues[upgradeState].range);
            foreach (var enemy in allEnemies)
            {
                // Writes the current real time into the enemy's slowEffectSet every frame while it
                // stays in range. How that timestamp slows the enemy is decided by EnemyAI.
                enemy.GetComponent<EnemyAI>().slowEffectSet = Time.realtimeSinceStartup;
                
                if (!slowCast.ContainsKey(enemy))
                {
                    // The beam is spawned at the origin and moved into place by DrawSlowCast later
                    // in this same call.
                    slowCast.Add(enemy, Instantiate(slowCastGameObject, Vector3.zero, Quaternion.identity));
                }
            }

            // The keys are copied first because removing entries while enumerating the
            // dictionary's own Keys would throw.
            var list = new List<GameObject>(slowCast.Keys);
            for (int i = 0; i < list.Count; i++)
            {
                var enemy = list[i];
                // An enemy that left range or was destroyed is no longer in allEnemies, so its
                // beam is removed here.
                if (!allEnemies.Contains(enemy))
                {
                    Destroy(slowCast[enemy]);
                    slowCast.Remove(enemy);
                }
                else
                {
                    DrawSlowCast(gameObject, enemy, slowCast[enemy]);
                }
            }
        }

        private void UpdateTowerStateBuilt()
        {
            if (_lastState != TowerState.BUILT)
            {
                SetSprite();
            }

            // The target is chosen again every frame, so the tower switches whenever another enemy
            // becomes nearer.
            _target = FindNearestEnemy();
            if (_target != null)
            {
                TurnTower(_target);
                // CanShoot resets the shot timestamp when it returns true, so it is called only
                // when a shot will follow.
                if (CanShoot())
                {
                    Shoot(_target);
                }
            }
        }

        private void UpdateTowerStateAllow()
        {
            if (_lastState != TowerState.ALLOW_BUILT)
            {
                SetSprite();
            }
        }

        private void UpdateTowerStateDeny()
        {
            if (_lastState != TowerState.DENY_BUILT)
            {
                SetSprite();
            }
        }

        private void SetSprite()
        {
            switch (towerState)
            {
                case TowerState.BUILT:
                    _towerSpriteRenderer.sprite = builtTowerSprite;
                    break;
                case TowerState.DENY_BUILT:
                    _towerSpriteRenderer.sprite = denyTowerSprite;
                    // DENY hides the range circle and ALLOW shows it. BUILT leaves showRangeCircle
                    // unchanged; Building sets it to false on the placed copy.
                    showRangeCircle = false;
                    break;
                case TowerState.ALLOW_BUILT:
                    _towerSpriteRenderer.sprite = allowTowerSprite;
                    showRangeCircle = true;
                    break;
                default:
                    _towerSpriteRenderer.sprite = builtTowerSprite;
                    break;
            }

            _lastState = towerState;
        }

        private GameObject FindNearestEnemy()
        {
            var enemies = GameObject.FindGameObjectsWithTag("Enemy");
            if (enemies.Length == 0)
            {
                return null;
            }

            // Starting the minimum at the range makes one comparison do both the range filter and
            // the nearest search. For example, with range 3 and enemies at 4 and 2.5, the one at 4
            // is skipped and 2.5 is chosen. If no enemy is within range, null is returned.
            // Distance here is measured from the range circle's position.
            var closestDistance = upgradeValues[upgradeState].range;
            GameObject closestEnemy = null;
            foreach (var enemy in enemies)
            {
                var distance =
                    Vector2.Distance(enemy.transform.position, rangeCircle.transform.position);
                if (distance <= closestDistance)
                {
                    closestEnemy = enemy;
                    closestDistance = distance;
                }
            }

            return closestEnemy;
        }

        private bool CanShoot()
        {
            // attackSpeed acts as the minimum number of seconds between shots. For example, with
            // 0.5 and a last shot at 10.0, the next shot is allowed from 10.5. Real time is used,
            // so Time.timeScale has no effect on it.
            if (_lastShotTimeStamp + upgradeValues[upgradeState].attackSpeed <= Time.realtimeSinceStartup)
            {
                _lastShotTimeStamp = Time.realtimeSinceStartup;
                return true;
            }

            return false;
        }

        private void Shoot(GameObject enemy)
        {
            var bullet = Instantiate(bulletPrefab, bulletPosition.position, Quaternion.identity);
            var bulletScript = bullet.GetComponent<Bullet>();
            // The bullet prefab must carry a Bullet component, which receives the target together
            // with the current level's speed and damage.
            bulletScript.SetTarget(enemy, upgradeValues[upgradeState].bulletVelocity, upgradeValues[upgradeState].damage);
        }

        private void TurnTower(GameObject enemy)
        {
            Vector2 direction = enemy.transform.position - transform.position;
            // Atan2 gives the angle measured from the +x axis. Subtracting 90 turns the object's
            // local +y toward the enemy. For example, an enemy directly to the right gives angle 0
            // and a rotation of -90.
            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, angle - 90));
        }

        private void RenderRangeCircle()
        {
            if (showRangeCircle)
            {
                _rangeCircleRenderer.color = new Color(1, 1, 1, rangeCircleAlpha);
                // The circle is scaled to twice the range on x and y, so a sprite one world unit
                // wide covers the full range diameter.
                rangeCircle.transform.localScale = new Vector3(upgradeValues[upgradeState].range * 2,
                    upgradeValues[upgradeState].range * 2, 1);
            }
            else
            {
                _rangeCircleRenderer.color = new Color(1, 1, 1, 0);
            }
        }
        private List<GameObject> FindAllEnemiesInRange(float range)
        {
            var enemies = GameObject.FindGameObjectsWithTag("Enemy");
            var result = new List<GameObject>();

            foreach (var enemy in enemies)
            {
                // Distance here is measured from the tower's own transform, not from the range
                // circle as in FindNearestEnemy.
                if (Vector2.Distance(enemy.transform.position, transform.position) <= range)
                {
                    result.Add(enemy);
                }
            }

            return result;
        }

        private void DrawSlowCast(GameObject tower, GameObject enemy, GameObject slowCast)
        {
            // diffX and diffY are half the offset from the enemy to the tower, so the tower
            // position minus them is the midpoint. For example, a tower at (0,0) and an enemy at
            // (4,2) give a diff of (-2,-1), and the beam sits at (2,1).
            var diffX = (tower.transform.position.x - enemy.transform.position.x) / 2;
            var diffY = (tower.transform.position.y - enemy.transform.position.y) / 2;
            var distance = Vector2.Distance(tower.transform.position, enemy.transform.position);

            slowCast.transform.position = new Vector3(tower.transform.position.x - diffX, tower.transform.position.y - diffY, 0);
            // Only the y scale follows the distance, using half of it. In the example above the
            // distance is about 4.47, so the y scale is about 2.24.
            slowCast.transform.localScale = new Vector3(1, distance / 2, 1);
            var angle = Mathf.Atan2(diffY, diffX) * Mathf.Rad2Deg;
            // Adding 90 to the diff angle aligns the beam's local y axis with the line from tower
            // to enemy.
            slowCast.transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle + 90));
        }
    }

    /// <summary>
    /// ALLOW_BUILT and DENY_BUILT are preview states set by Building, and BUILT marks a placed
    /// tower.
    /// </summary>
    public enum TowerState
    {
        ALLOW_BUILT,
        DENY_BUILT,
        BUILT,
    }

    public enum TowerType
    {
        SHOOT,
        SLOW
    }

    /// <summary>
    /// One entry per upgrade level, selected by upgradeState.
    /// </summary>
    [Serializable]
    public struct TowerUpgrade
    {
        [SerializeField] public float range;
        [SerializeField] public float damage;
        /// <summary>
        /// Used by CanShoot as the minimum number of seconds between shots.
        /// </summary>
        [SerializeField] public float attackSpeed;
        [SerializeField] public float bulletVelocity;
    }
}
