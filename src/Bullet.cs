/*
 * Moves a projectile straight toward a target each frame, turns it to face that way, and on
 * arrival subtracts its damage from the target's DestroyableObject. Until SetTarget supplies a
 * target, or once that target is gone, Update destroys the bullet.
 */
using UnityEngine;
using Utils;

public class Bullet : MonoBehaviour
{
    private GameObject target;
    public float velocity;
    public float damage;

    private bool _shouldDestroy;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (target == null)
        {
            GameObject.Destroy(this.gameObject);
            return;
        }

        // The hit is only flagged in SeekTarget, so the bullet is destroyed on the frame after it
        // hits.
        if (_shouldDestroy)
        {
            GameObject.Destroy(this.gameObject);
            return;
        }

        SeekTarget();
    }

    public void SetTarget(GameObject target, float velocity, float damage)
    {
        this.target = target;
        this.velocity = velocity;
        this.damage = damage;
    }

    private void SeekTarget()
    {
        float distance = Vector2.Distance(target.transform.position, transform.position);
        Vector3 direction = (target.transform.position - transform.position).normalized;
        
        RotateToTarget(direction);


        // Arrival test: if the remaining distance is shorter than this frame's step, snap onto the
        // target and hit it; for example, velocity 10 at deltaTime 0.02 gives a step of 0.2.
        if (distance < Time.deltaTime * velocity)
        {
            transform.position = target.transform.position;
            
            target.GetComponent<Utils.DestroyableObject>().AddDamage(damage);

            _shouldDestroy = true;
        }
        else
        {
            transform.position += direction * (Time.deltaTime * velocity);
        }
    }

    private void RotateToTarget(Vector2 direction)
    {
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg ;
        // Atan2 measures from +x, so subtracting 90 degrees turns a sprite that points along +y
        // toward the direction.
        transform.rotation = Quaternion.Euler(new Vector3(0f,0f,angle - 90));
        
    }
}
