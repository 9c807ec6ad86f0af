// Stand-in for Prime31's CharacterController2D asset: only what PlayerController and PlayerMotor call, built on the project's Controller2D.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public class CharacterController2D : Controller2D
    {
        public event Action<RaycastHit2D> onControllerCollidedEvent;
        public event Action<Collider2D> onTriggerEnterEvent;
        public event Action<Collider2D> onTriggerExitEvent;

        /// <summary>The last move's actual displacement per second.</summary>
        public Vector3 velocity;
        /// <summary>Set to drop through the one-way platform underneath on the next move.</summary>
        public bool ignoreOneWayPlatformsThisFrame;

        readonly List<RaycastHit2D> hitsThisMove = new List<RaycastHit2D>();

        public bool isPlatform { get { return collisions.onPlatform; } }

        public void move(Vector3 deltaMovement)
        {
            if (ignoreOneWayPlatformsThisFrame)
            {
                FallThroughPlatform();
                ignoreOneWayPlatformsThisFrame = false;
            }

            Vector3 start = transform.position;
            hitsThisMove.Clear();
            Move(deltaMovement, Vector2.zero);
            if (Time.deltaTime > 0f)
            {
                velocity = (transform.position - start) / Time.deltaTime;
            }

            if (onControllerCollidedEvent != null)
            {
                foreach (var hit in hitsThisMove.ToArray())
                {
                    onControllerCollidedEvent(hit);
                }
            }
        }

        /// <summary>Nothing to do: Controller2D reads the collider's bounds on every move.</summary>
        public void refreshRayBounds()
        {
        }

        public bool IsDirectionBlocked(Vector3 direction)
        {
            return !IsDirectionClear(direction);
        }

        protected override void OnCollided(RaycastHit2D hit)
        {
            hitsThisMove.Add(hit);
        }

        void OnTriggerEnter2D(Collider2D col)
        {
            if (onTriggerEnterEvent != null)
            {
                onTriggerEnterEvent(col);
            }
        }

        void OnTriggerExit2D(Collider2D col)
        {
            if (onTriggerExitEvent != null)
            {
                onTriggerExitEvent(col);
            }
        }
    }
}
