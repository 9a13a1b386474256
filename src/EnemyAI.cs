/*
 * Steers an enemy along A* paths toward a target, animates it by its heading, damages a target in
 * reach, and destroys tower colliders it overlaps. SelectTarget runs in FixedUpdate and switches
 * the target to the nearest object on targetLayer within range, or back to the target held at
 * Start. UpdatePath re-plans once per second toward whatever target is current. OnPathComplete
 * swaps in each new path, and Update walks its waypoints.
 */
using System;
using Pathfinding;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

public class EnemyAI : MonoBehaviour
{
    public Transform target;
    public LayerMask targetLayer;

    private Transform mainTarget;
    public LayerMask towerLayerMask;

    public float attackRange = 1f;
    public float attackDamage = 200f;
    public float range = 10f;
    public float speed = 200f;
    public float nextWaypointDistance = 3f;

    public Animator animator;
    public bool isAttacking;
    
    public float slowEffectDuration = 0.1f;
    /// <summary>
    /// Starting at negative infinity means no slow applies until something sets this to a time in
    /// realtimeSinceStartup seconds.
    /// </summary>
    public float slowEffectSet = Single.NegativeInfinity;
    public float slowEffectMultiplier = 0.5f;

    private Path _path;
    private int _currentWaypoint;
    private bool _reachedEndOfPath;
    private Seeker _seeker;
    private Collider2D _collider;
    // Start is called before the first frame update
    void Start()
    {
       _seeker  = GetComponent<Seeker>();
       _collider = GetComponent<Collider2D>();
       
       // Remembered so SelectTarget can return to it when nothing is in range.
       mainTarget = target;

       InvokeRepeating("UpdatePath",0f,1f);
    }

    void UpdatePath()
    {
        // A new search starts only when the seeker has finished the previous one, so a slow search
        // skips that tick.
        if (_seeker.IsDone())
        {
            Debug.Log("Updating Path!");
            _seeker.StartPath(transform.position,target.position,OnPathComplete);
        }
    }

    void OnPathComplete(Path p)
    {
        if (!p.error)
        {
            _path = p;
            // Each new path restarts at its first waypoint.
            _currentWaypoint = 0;
            // When the path's last point differs from the target position, the target was not
            // reached exactly, and this is only logged.
            if(_path.vectorPath.Count > 0 && target != null && target.position != _path.vectorPath[_path.vectorPath.Count - 1])
                Debug.Log("Cant Reach!");
        }
    }

    private void Update()
    {
        float currentMoveSpeedMultiplier = 1f;
        // Example: slowed at 10.0 with duration 0.1, the multiplier applies until 10.1 real
        // seconds.
        if (slowEffectSet + slowEffectDuration >= Time.realtimeSinceStartup)
        {
            currentMoveSpeedMultiplier = slowEffectMultiplier;
        }
        
        if (_path == null)
        {
            return;
        }

        if (_currentWaypoint >= _path.vectorPath.Count)
        {
            // At the end of the path the enemy only attacks; DestroyTowers is not run here.
            _reachedEndOfPath = true;
            // Standing at the end of its path, the enemy still damages a target within attackRange.
            AttackTarget();
            return;
        }
        else
        {
            _reachedEndOfPath = false;
        }

        Vector2 position =  _path.vectorPath[_currentWaypoint];
        Vector3 direction = (position - new Vector2(transform.position.x, transform.position.y)).normalized; 
        
        int animationState = 0;
        
        if (isAttacking)
        {
            animator.SetInteger("state",7);
        }
        // The larger axis picks the facing: up 0, down 1, left 2, right 3. Attacking adds 4,
        // giving 4 to 7.
        if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
        {
            if (direction.x > 0)
            {
                animationState = 3;
            }
            else
            {
                animationState = 2;
            }
        } else
        {
            if (direction.y > 0)
            {
                animationState = 0;
            }
            else
            {
                animationState = 1;
            }
        }
        
        if(isAttacking)
            animationState += 4;
        animator.SetInteger("state",animationState);
        
        // Example: speed 200, deltaTime 0.02 and no slow give a step of 4. A waypoint 3 away is
        // snapped to and the index advances; otherwise the enemy moves one step toward it.
        if (Vector2.Distance(transform.position, _path.vectorPath[_currentWaypoint]) <
            Time.deltaTime * speed * currentMoveSpeedMultiplier)
        {
            transform.position = position;
            _currentWaypoint++;
            
        }
        else
        {
            transform.position += Time.deltaTime * direction * speed * currentMoveSpeedMultiplier;
        }
        
        AttackTarget();
        DestroyTowers();
    }

    public void FixedUpdate()
    {
        SelectTarget();
    }

    void DestroyTowers()
    {
        // OverlapCollider fills at most these 16 slots and leaves the rest null, hence the null
        // check; overlaps beyond 16 wait for a later frame.
        Collider2D[] collidersWithWall = new Collider2D[16];
        ContactFilter2D contactFilter2D = new ContactFilter2D()
        {
            useTriggers = false
        };

        contactFilter2D.SetLayerMask(towerLayerMask);
        contactFilter2D.useLayerMask = true;
        Physics2D.OverlapCollider(_collider,contactFilter2D,collidersWithWall);

        foreach (Collider2D hit in collidersWithWall)
        {
            if (hit != null)
            {
                Destroy(hit.gameObject);
            }
        }
    }
    
    public void AttackTarget()
    {
        if (target == null)
        {
            return;
        }
        
        if (Vector2.Distance(transform.position, target.position) <= attackRange)
        {
            // attackDamage is per second. At 200 and deltaTime 0.02, each frame subtracts 4.
            target.gameObject.GetComponent<Utils.DestroyableObject>().AddDamage(attackDamage * Time.deltaTime);
            // isAttacking is read by the animation code on the next Update.
            isAttacking = true;
        }
        else
        {
            isAttacking = false;
        }
    }

    public void SelectTarget()
    {
        Collider2D[] near = Physics2D.OverlapCircleAll(transform.position, range, targetLayer);

        GameObject nearestTarget = null;
        
        foreach (var hit in near)
        {
            if (nearestTarget == null)
            {
                nearestTarget = hit.gameObject;
            }
            else
            {
                float currentDistance = Vector2.Distance(transform.position, nearestTarget.transform.position);
                if ((Vector2.Distance(transform.position, hit.gameObject.transform.position)) < currentDistance)
                {
                    nearestTarget = hit.gameObject;
                }
            }
        }

        // An empty overlap leaves nearestTarget null, so the fallback to the main target is chosen
        // here.
        if (near.Length != 0)
        {
            target = nearestTarget.transform;
            
        }
        else
        {
            target = mainTarget;
        }
    }
}
