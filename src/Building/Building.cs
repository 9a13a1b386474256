/*
 * Handles placement: number keys 1 to 5 create a preview of a tower prefab, a drill or a photon
 * generator, and each selection first discards any earlier preview. Each frame the preview snaps
 * to the grid cell under the mouse, is drawn half transparent, and is checked against physics
 * overlaps on the configured layers and against resourceManager. The result sets its ALLOW or DENY
 * state. A left click while it is allowed clones the preview as a built object and deducts its
 * first-level costs. Holding left Shift keeps the preview for further placements, and Escape
 * discards it.
 */
using System;
using AttackTower;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Building
{
    public class Building : MonoBehaviour
    {
        /// <summary>
        /// Each prefab must carry an AttackTower component. SelectTower takes the index modulo this
        /// length, so an empty array fails there.
        /// </summary>
        public GameObject[] availableTowerPrefabs;
        public GameObject drillPrefab;
        public GameObject photonGeneratorPrefab;
        public ResourceManager resourceManager;

        /// <summary>
        /// An overlap with any collider on a deny mask blocks placement. The iridium allow mask
        /// must instead be overlapped at least once.
        /// </summary>
        public LayerMask denyTowerBuildingLayerMask;
        public LayerMask allowIridiumGeneratorLayerMask;
        public LayerMask denyIridiumGeneratorLayerMask;
        public LayerMask denyPhotonGeneratorLayerMask;

        /// <summary>
        /// Null when there is no main camera; MoveObjectToGrid then leaves the preview where it is.
        /// </summary>
        private Vector2? _cursorPosition;
        private GameObject _buildTower;
        private GameObject _buildDrill;
        private GameObject _buildPhotonGenerator;

        private void Start()
        {
        }

        private void Update()
        {
            _cursorPosition = GetCameraWorldPosition();
            // A preview created here appears at the origin and is moved to the cursor by the
            // Update calls below in the same frame.
            KeysPressed();
            // Handled after the number keys, so a selection and Escape pressed in the same frame
            // leave no preview.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                DeleteStoredBuildings();
            }

            if (_buildTower != null)
            {
                UpdateBuildTower();
            }

            if (_buildDrill != null)
            {
                UpdateDrill();
            }

            if (_buildPhotonGenerator != null)
            {
                UpdatePhotonGenerator();
            }
        }

        private void UpdateDrill()
        {
            MoveObjectToGrid(_buildDrill);
            var spriteRenderer = _buildDrill.GetComponent<SpriteRenderer>();
            var generatorScript = _buildDrill.GetComponent<Generator>();
            // Opacity is reapplied every frame, and each built copy resets its own to 1.
            SetSpriteOpacity(spriteRenderer, 0.5f);
            // The allow or deny state is recomputed every frame, so the preview's sprite switches
            // as the cursor moves.
            if (CanBuildIridiumGenerator(_buildDrill) && EnoughResourcesGenerator(generatorScript))
            {
                generatorScript.generatorState = Generator.GeneratorState.ALLOW_BUILT;
                if (ShouldBuild())
                {
                    BuildDrill();
                    // Destroy takes effect only after the current Update, so the costs can still
                    // be read from the preview's script even if BuildDrill just discarded the
                    // preview.
                    RemoveGeneratorResources(generatorScript);
                }
            }
            else
            {
                generatorScript.generatorState = Generator.GeneratorState.DENY_BUILT;
            }
        }

        private void UpdateBuildTower()
        {
            MoveObjectToGrid(_buildTower);
            var spriteRenderer = _buildTower.GetComponent<SpriteRenderer>();
            var attackTowerScript = _buildTower.GetComponent<AttackTower.AttackTower>();
            SetSpriteOpacity(spriteRenderer, 0.5f);
            if (CanBuildTower(_buildTower) && EnoughResourcesTower(attackTowerScript))
            {
                attackTowerScript.towerState = AttackTower.TowerState.ALLOW_BUILT;
                if (ShouldBuild())
                {
                    BuildTower();
                    // The preview may already have been passed to Destroy in BuildTower, but its
                    // script can still be read here because destruction is delayed until after
                    // this Update.
                    RemoveTowerResources(attackTowerScript);
                }
            }
            else
            {
                attackTowerScript.towerState = AttackTower.TowerState.DENY_BUILT;
            }
        }

        private void UpdatePhotonGenerator()
        {
            MoveObjectToGrid(_buildPhotonGenerator);
            var spriteRenderer = _buildPhotonGenerator.GetComponent<SpriteRenderer>();
            var generatorScript = _buildPhotonGenerator.GetComponent<Generator>();
            SetSpriteOpacity(spriteRenderer, 0.5f);
            if (CanBuildPhotonGenerator(_buildPhotonGenerator) && EnoughResourcesGenerator(generatorScript))
            {
                generatorScript.generatorState = Generator.GeneratorState.ALLOW_BUILT;
                if (ShouldBuild())
                {
                    BuildPhotonGenerator();
                    RemoveGeneratorResources(generatorScript);
                }
            }
            else
            {
                generatorScript.generatorState = Generator.GeneratorState.DENY_BUILT;
            }
        }

        private void MoveObjectToGrid(GameObject gameObject)
        {
            if (!_cursorPosition.HasValue)
            {
                return;
            }

            // Snaps to cell centres on half-integer coordinates. For example, x = 2.3 gives
            // Round(2.8) - 0.5 = 2.5, and x = 3.1 gives Round(3.6) - 0.5 = 3.5. The z coordinate
            // is kept.
            float x = Mathf.Round(_cursorPosition.Value.x + 0.5f) - 0.5f;
            float y = Mathf.Round(_cursorPosition.Value.y + 0.5f) - 0.5f;
            gameObject.transform.position = new Vector3(x, y, gameObject.transform.position.z);
        }


        private bool CanBuildTower(GameObject tower)
        {
            var collider = tower.GetComponent<BoxCollider2D>();
            // The buffer only caps how many hits are written, because the test only needs to know
            // whether the count is zero. Trigger colliders are ignored.
            Collider2D[] results = new Collider2D[16];
            var filter = new ContactFilter2D
            {
                useTriggers = false
            };
            filter.SetLayerMask(denyTowerBuildingLayerMask);
            filter.useLayerMask = true;
            return Physics2D.OverlapCollider(collider, filter, results) == 0;
        }

        private bool CanBuildIridiumGenerator(GameObject generator)
        {
            var collider = generator.GetComponent<BoxCollider2D>();
            Collider2D[] allowResults = new Collider2D[16];
            ContactFilter2D filter = new ContactFilter2D
            {
                useTriggers = false
            };
            filter.SetLayerMask(allowIridiumGeneratorLayerMask);
            filter.useLayerMask = true;
            // A drill needs at least one overlap on the allow layers and none on the deny layers.
            int allowAmount = Physics2D.OverlapCollider(collider, filter, allowResults);

            Collider2D[] denyResults = new Collider2D[16];
            ContactFilter2D filter2 = new ContactFilter2D
            {
                useTriggers = false
            };
            filter2.SetLayerMask(denyIridiumGeneratorLayerMask);
            filter2.useLayerMask = true;
            var denyAmount = Physics2D.OverlapCollider(collider, filter2, denyResults);

            // For example, a drill over empty ground gives allowAmount 0 and is denied even with
            // nothing blocking it.
            return allowAmount >= 1 && denyAmount == 0;
        }

        private bool CanBuildPhotonGenerator(GameObject buildPhotonGenerator)
        {
            var collider = buildPhotonGenerator.GetComponent<BoxCollider2D>();
            Collider2D[] results = new Collider2D[16];
            var filter = new ContactFilter2D
            {
                useTriggers = false
            };
            filter.SetLayerMask(denyPhotonGeneratorLayerMask);
            filter.useLayerMask = true;
            return Physics2D.OverlapCollider(collider, filter, results) == 0;
        }

        private void SetSpriteOpacity(SpriteRenderer spriteRenderer, float opacity)
        {
            spriteRenderer.color = new Color(1f, 1f, 1f, opacity);
        }

        private bool ShouldBuild()
        {
            // True only in the frame the button goes down, so holding the button places one
            // building.
            return Input.GetMouseButtonDown(0);
        }

        private void BuildTower()
        {
            // The clone copies the preview's components and snapped position, including its half
            // opacity and ALLOW state, which are overwritten below.
            var tower = Instantiate(_buildTower, _buildTower.transform.position, Quaternion.identity);
            var towerScript = tower.GetComponent<AttackTower.AttackTower>();
            towerScript.towerState = AttackTower.TowerState.BUILT;
            // The placed tower's range circle is hidden.
            towerScript.showRangeCircle = false;
            SetSpriteOpacity(tower.GetComponent<SpriteRenderer>(), 1);
            // With left Shift held, the preview stays so the same building can be placed again.
            if (!Input.GetKey(KeyCode.LeftShift))
            {
                DeleteStoredBuildings();
            }
        }

        private void BuildDrill()
        {
            var drill = Instantiate(_buildDrill, _buildDrill.transform.position, Quaternion.identity);
            var generatorScript = drill.GetComponent<Generator>();
            generatorScript.generatorState = Generator.GeneratorState.BUILT;
            // Only built copies receive the resource manager and are activated; previews never
            // reach this call.
            generatorScript.resourceManager = resourceManager;
            generatorScript.ActivateGenerator();
            SetSpriteOpacity(drill.GetComponent<SpriteRenderer>(), 1);
            if (!Input.GetKey(KeyCode.LeftShift))
            {
                DeleteStoredBuildings();
            }
        }

        private void BuildPhotonGenerator()
        {
            var generator = Instantiate(_buildPhotonGenerator, _buildPhotonGenerator.transform.position,
                Quaternion.identity);
            var generatorScript = generator.GetComponent<Generator>();
            generatorScript.generatorState = Generator.GeneratorState.BUILT;
            generatorScript.resourceManager = resourceManager;
            generatorScript.ActivateGenerator();
            SetSpriteOpacity(generator.GetComponent<SpriteRenderer>(), 1);
            if (!Input.GetKey(KeyCode.LeftShift))
            {
                DeleteStoredBuildings();
            }
        }

        /// <summary>
        /// Clears all three preview slots. It is called on Escape, before every new selection and
        /// after a placement without Shift.
        /// </summary>
        private void DeleteStoredBuildings()
        {
            if (_buildTower != null)
            {
                Destroy(_buildTower);
                _buildTower = null;
            }

            if (_buildPhotonGenerator != null)
            {
                Destroy(_buildPhotonGenerator);
                _buildPhotonGenerator = null;
            }

            if (_buildDrill != null)
            {
                Destroy(_buildDrill);
                _buildDrill = null;
            }
        }

        private void SelectTower(int index, Vector2 position)
        {
            DeleteStoredBuildings();
            var prefabAmount = availableTowerPrefabs.Length;
            // The index wraps around. For example, with two prefabs, key 3 (index 2) selects
            // prefab 0.
            index %= prefabAmount;
            _buildTower = Instantiate(availableTowerPrefabs[index], position, Quaternion.identity);
            var attackTowerScript = _buildTower.GetComponent<AttackTower.AttackTower>();
            // The preview starts as denied until the first frame's checks run.
            attackTowerScript.towerState = AttackTower.TowerState.DENY_BUILT;
        }

        private void SelectDrill()
        {
            DeleteStoredBuildings();
            _buildDrill = Instantiate(drillPrefab, Vector2.zero, Quaternion.identity);
            var generatorScript = _buildDrill.GetComponent<Generator>();
            generatorScript.generatorState = Generator.GeneratorState.DENY_BUILT;
        }

        private void SelectPhotonGenerator()
        {
            DeleteStoredBuildings();
            _buildPhotonGenerator = Instantiate(photonGeneratorPrefab, Vector3.zero, Quaternion.identity);
            var generatorScript = _buildPhotonGenerator.GetComponent<Generator>();
            generatorScript.generatorState = Generator.GeneratorState.DENY_BUILT;
        }

        private Vector2? GetCameraWorldPosition()
        {
            var mousePos = Input.mousePosition;
            if (Camera.main == null)
            {
                return null;
            }

            // The world point is converted to a Vector2, which drops z.
            return Camera.main.ScreenToWorldPoint(mousePos);
        }

        private void KeysPressed()
        {
            // Because this is an else-if chain, only the first pressed key in the order 1 to 5 is
            // handled in a frame.
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                SelectTower(0, Vector2.zero);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                SelectTower(1, Vector2.zero);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                SelectTower(2, Vector2.zero);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha4))
            {
                SelectDrill();
            }
            else if (Input.GetKeyDown(KeyCode.Alpha5))
            {
                SelectPhotonGenerator();
            }
        }

        /// <summary>
        /// Flux is always passed as zero by the callers below, so only iridium and photon cost
        /// limit building.
        /// </summary>
        private bool EnoughResources(float photon, float iridium, float flux)
        {
            // All three amounts must be available for the check to pass.
            return resourceManager.EnoughIridium(iridium) && resourceManager.EnoughPhoton(photon) &&
                   resourceManager.EnoughFlux(flux);
        }

        /// <summary>
        /// No check is made here; the Update methods call this only after EnoughResources passed in
        /// the same frame.
        /// </summary>
        private void RemoveResources(float photon, float iridium, float flux)
        {
            resourceManager.RemoveFlux(flux);
            resourceManager.RemoveIridium(iridium);
            resourceManager.RemovePhoton(photon);
        }

        private bool EnoughResourcesGenerator(Generator generatorScript)
        {
            // The initial costs are element 0 of the building's cost arrays.
            return EnoughResources(generatorScript.InitialPhotonCosts, generatorScript.InitialIridiumCosts, 0);
        }

        private bool EnoughResourcesTower(AttackTower.AttackTower attackTowerScript)
        {
            return EnoughResources(attackTowerScript.InitialPhotonCosts, attackTowerScript.InitialIridiumCosts, 0);
        }

        private void RemoveGeneratorResources(Generator generatorScript)
        {
            RemoveResources(generatorScript.InitialPhotonCosts, generatorScript.InitialIridiumCosts, 0);
        }

        private void RemoveTowerResources(AttackTower.AttackTower attackTowerScript)
        {
            RemoveResources(attackTowerScript.InitialPhotonCosts, attackTowerScript.InitialIridiumCosts, 0);
        }
    }
}
