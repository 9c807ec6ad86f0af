using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class Controller2D : MonoBehaviour
{
    const float skinWidth = .015f;
    const float dstBetweenRays = .25f;
    const float fallThroughTime = .25f;
    const string platformTag = "Platform";

    public LayerMask collisionMask;
    public CollisionInfo collisions;

    BoxCollider2D box;
    Vector2 standingBoxSize;
    Vector2 standingOffset;
    bool ducking;
    float fallThroughUntil = -1;
    int faceDir = 1;

    /// <summary>The standing box in world units, taken in Awake.</summary>
    public Vector2 standingSize { get; private set; }

    public bool isGrounded { get { return collisions.below; } }

    public bool isDucking
    {
        get { return ducking; }
        set
        {
            if (value == ducking) return;
            ducking = value;
            // The ducking box is half as tall, with its bottom edge where the standing box's is.
            box.size = value ? new Vector2(standingBoxSize.x, standingBoxSize.y / 2) : standingBoxSize;
            box.offset = value ? new Vector2(standingOffset.x, standingOffset.y - standingBoxSize.y / 4) : standingOffset;
        }
    }

    void Awake()
    {
        box = GetComponent<BoxCollider2D>();
        standingBoxSize = box.size;
        standingOffset = box.offset;
        Vector3 scale = transform.lossyScale;
        standingSize = new Vector2(box.size.x * Mathf.Abs(scale.x), box.size.y * Mathf.Abs(scale.y));
    }

    /// <summary>
    /// Moves by moveAmount, cut short by collisionMask. Input is not used: dropping through a
    /// one-way platform goes through FallThroughPlatform.
    /// </summary>
    public void Move(Vector2 moveAmount, Vector2 input)
    {
        collisions.Reset();
        Bounds inner = InnerBounds();

        // With no horizontal move the rays still look ahead in the last direction, so wall
        // contact holds while standing against a wall.
        if (moveAmount.x != 0)
        {
            faceDir = (int)Mathf.Sign(moveAmount.x);
        }
        HorizontalCollisions(ref moveAmount, inner);
        if (moveAmount.y != 0)
        {
            VerticalCollisions(ref moveAmount, inner);
        }

        transform.Translate(moveAmount);
    }

    public void FallThroughPlatform()
    {
        fallThroughUntil = Time.time + fallThroughTime;
    }

    public bool IsDirectionClear(Vector2 direction)
    {
        Bounds inner = InnerBounds();
        Vector2 dir;
        float length;
        if (direction == Vector2.up)
        {
            // Room to stand up: the height the current box lacks, above its top.
            dir = Vector2.up;
            length = standingSize.y - box.bounds.size.y + skinWidth;
        }
        else
        {
            dir = Mathf.Abs(direction.x) >= Mathf.Abs(direction.y) ? new Vector2(Mathf.Sign(direction.x), 0) : new Vector2(0, Mathf.Sign(direction.y));
            length = skinWidth * 2 + .05f;
        }

        bool vertical = dir.x == 0;
        float span = vertical ? inner.size.x : inner.size.y;
        int rayCount = RayCount(span);
        for (int i = 0; i < rayCount; i++)
        {
            float along = span * i / (rayCount - 1);
            Vector2 origin = vertical
                ? new Vector2(inner.min.x + along, dir.y > 0 ? inner.max.y : inner.min.y)
                : new Vector2(dir.x > 0 ? inner.max.x : inner.min.x, inner.min.y + along);
            // One-way platforms only block from above.
            RaycastHit2D hit;
            if (Cast(origin, dir, length + skinWidth, dir.y >= 0, false, out hit) >= 0)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>Called for each hit that shortens a move.</summary>
    protected virtual void OnCollided(RaycastHit2D hit)
    {
    }

    void HorizontalCollisions(ref Vector2 moveAmount, Bounds inner)
    {
        float directionX = faceDir;
        float rayLength = Mathf.Max(Mathf.Abs(moveAmount.x), skinWidth) + skinWidth;
        int rayCount = RayCount(inner.size.y);
        float spacing = inner.size.y / (rayCount - 1);

        for (int i = 0; i < rayCount; i++)
        {
            Vector2 origin = new Vector2(directionX < 0 ? inner.min.x : inner.max.x, inner.min.y + spacing * i);
            // Platforms are passed from the side, and a ray starting inside a collider ignores it.
            RaycastHit2D hit;
            float distance = Cast(origin, Vector2.right * directionX, rayLength, true, true, out hit);
            if (distance < 0) continue;

            moveAmount.x = (distance - skinWidth) * directionX;
            rayLength = distance;
            collisions.left = directionX < 0;
            collisions.right = directionX > 0;
            OnCollided(hit);
        }
    }

    void VerticalCollisions(ref Vector2 moveAmount, Bounds inner)
    {
        float directionY = Mathf.Sign(moveAmount.y);
        float rayLength = Mathf.Abs(moveAmount.y) + skinWidth;
        int rayCount = RayCount(inner.size.x);
        float spacing = inner.size.x / (rayCount - 1);
        // Platforms hold only from above, and not while falling through them.
        bool passPlatforms = directionY > 0 || Time.time < fallThroughUntil;

        for (int i = 0; i < rayCount; i++)
        {
            Vector2 origin = new Vector2(inner.min.x + spacing * i + moveAmount.x, directionY < 0 ? inner.min.y : inner.max.y);
            RaycastHit2D hit;
            float distance = Cast(origin, Vector2.up * directionY, rayLength, passPlatforms, false, out hit);
            if (distance < 0) continue;

            moveAmount.y = (distance - skinWidth) * directionY;
            rayLength = distance;
            collisions.below = directionY < 0;
            collisions.above = directionY > 0;
            if (directionY < 0)
            {
                collisions.slopeNormal = hit.normal;
                collisions.onPlatform = hit.collider.CompareTag(platformTag);
            }
            OnCollided(hit);
        }
    }

    /// <summary>
    /// An axis-aligned ray against collisionMask that looks past what it should pass through: its
    /// own colliders, triggers, platforms (when asked), and colliders it starts inside (platforms
    /// always, others when asked). Returns the distance from origin, or -1 for no hit.
    /// </summary>
    float Cast(Vector2 origin, Vector2 dir, float length, bool passPlatforms, bool passInside, out RaycastHit2D hit)
    {
        float travelled = 0;
        for (int tries = 0; tries < 8; tries++)
        {
            hit = Physics2D.Raycast(origin, dir, length - travelled, collisionMask);
            if (!hit) break;
            bool platform = hit.collider.CompareTag(platformTag);
            bool inside = hit.distance == 0;
            if (!(hit.collider.gameObject == gameObject || hit.collider.isTrigger || (platform && (passPlatforms || inside)) || (inside && passInside)))
            {
                return travelled + hit.distance;
            }

            // Step just past the far side of that collider and look again.
            Bounds b = hit.collider.bounds;
            float through = dir.x > 0 ? b.max.x - origin.x : dir.x < 0 ? origin.x - b.min.x : dir.y > 0 ? b.max.y - origin.y : origin.y - b.min.y;
            through = Mathf.Max(through, 0) + .0001f;
            origin += dir * through;
            travelled += through;
            if (travelled >= length) break;
        }
        hit = new RaycastHit2D();
        return -1;
    }

    Bounds InnerBounds()
    {
        Bounds bounds = box.bounds;
        bounds.extents -= new Vector3(skinWidth, skinWidth, 0);
        return bounds;
    }

    static int RayCount(float span)
    {
        return Mathf.Max(2, Mathf.RoundToInt(span / dstBetweenRays));
    }

    public struct CollisionInfo
    {
        public bool above, below;
        public bool left, right;
        public bool slidingDownMaxSlope;
        public Vector2 slopeNormal;
        public bool onPlatform;

        public void Reset()
        {
            above = below = false;
            left = right = false;
            slidingDownMaxSlope = false;
            slopeNormal = Vector2.zero;
            onPlatform = false;
        }
    }
}
