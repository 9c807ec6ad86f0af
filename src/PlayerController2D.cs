/*
 * Turns directional input and button events into 2D platformer movement, handing each frame's
 * velocity to Controller2D.Move for collision handling. PlayerInput feeds it through
 * SetDirectionalInput, SetCharacterFacing and the input-event methods. Update then applies
 * ducking, crawling, gravity with smoothing, ledge hanging and wall sliding before moving. Public
 * flags such as isAttacking, isSlideBusy, isHanging and isKnockedBack are shared state that
 * coroutines set and clear on timers, and they decide which inputs take effect. Trigger callbacks
 * find crawl spaces and climb grips and set canCrawl, canClimb and activeGrip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

[RequireComponent(typeof(Controller2D))]
public class PlayerController2D : MonoBehaviour
{
    public float maxJumpHeight = 4;
    public float minJumpHeight = 0.5f;
    public float timeToJumpApex = .6f;
    float accelerationTimeAirborne = .2f;
    float accelerationTimeGrounded = .1f;
    public float moveSpeed = 6;
    float normalSpeed = 6;
    float dashSpeed = 10;
    float slideSpeed = 10;
    float crawlSpeed = 2;

    public Vector2 wallJumpClimb = new Vector2(7.5f, 16);
    public Vector2 wallJumpOff = new Vector2(8.5f, 7);
    public Vector2 wallLeap = new Vector2(18, 17);

    public float wallSlideSpeedMax = 3;
    public float wallStickTime = .25f;
    /// <summary>
    /// Counts down only while the player pushes away from a wall during a wall slide.
    /// </summary>
    float timeToWallUnstick;

    public bool isInputEnabled = false;
    public bool isWallSlidingEnabled = false;

    /// <summary>
    /// Resolved through the singleton on every access rather than cached.
    /// </summary>
    PlayerManager player { get { return PlayerManager.Instance; } }

    float gravity;
    float maxJumpVelocity;
    float minJumpVelocity;
    Vector3 velocity;
    float velocityXSmoothing;

    PlayerControls controls;
    [HideInInspector]
    public Controller2D controllerBase;
    public bool isDucking { get { return controllerBase.isDucking; } }

    private Animator animator;
    private AudioManager audioManager;
    public bool isAttacking = false;
    public bool isMoveBusy = false;
    public bool isSlideBusy = false;
    bool isDuckStuck = false;
    public bool isSlideRecharged = true;
    public bool isCrawling = false;
    public bool canCrawl = false;
    public bool isDashing = false;
    public bool canClimb = false;
    public bool isHanging = false;
    public bool isClimbing = false;
    public bool isLettingGo = false;
    public bool isKnockedBack = false;
    Vector2 knockBackVelocity;

    Transform activeGrip;

    Vector2 directionalInput = Vector2.zero;
    bool wallSliding;
    int wallDirX;

    public Vector3 characterFacing;

    public float velocityX;
    Vector3 lastCharacterFacing;

    void Start()
    {
        controllerBase = GetComponent<Controller2D>();
        controls = GetComponent<PlayerInput>().controls;
        animator = GetComponent<Animator>();
        audioManager = FindObjectOfType<AudioManager>();

        characterFacing = new Vector3(1f, 1f, 1f);
        lastCharacterFacing = characterFacing;

        // From h = g·t²/2: with maxJumpHeight 4 and timeToJumpApex 0.6, gravity is -8 / 0.36 ≈
        // -22.22 and maxJumpVelocity ≈ 13.33.
        gravity = -(2 * maxJumpHeight) / Mathf.Pow(timeToJumpApex, 2);
        maxJumpVelocity = Mathf.Abs(gravity) * timeToJumpApex;
        // From v² = 2gh: with |gravity| ≈ 22.22 and minJumpHeight 0.5, this gives about 4.71.
        minJumpVelocity = Mathf.Sqrt(2 * Mathf.Abs(gravity) * minJumpHeight);
    }

    void Update()
    {
        animator.SetBool("ground", controllerBase.isGrounded);

        animator.SetBool("crawling", controllerBase.isDucking && isCrawling);

        // Holding Down on the ground ducks and stops horizontal motion at once, unless a slide,
        // crawl, climb or attack is under way.
        if (isInputEnabled && controllerBase.isGrounded && !controllerBase.isDucking && !isSlideBusy && !isCrawling && !isClimbing && !isAttacking && controls.Down.IsPressed)
        {
            controllerBase.isDucking = true;
            velocity.x = 0;
        }
        animator.SetBool("ducking", controllerBase.isDucking);
        // Crawling is only evaluated while inside a CrawlSpace trigger.
        if (isDucking && canCrawl)
        {
            HandleCrawling();
        }

        // Velocity is computed before climbing and wall sliding so that both can override it
        // before Move.
        CalculateVelocity();


        if (canClimb)
        {
            HandleClimbing();
        }
        if (isWallSlidingEnabled)
        {
            HandleWallSliding();
        }
            

        controllerBase.Move(velocity * Time.deltaTime, directionalInput);

        // Touching a ceiling or floor zeroes vertical speed so gravity does not build up. On a
        // slope too steep to stand on, y speed is kept and normal.y times gravity's pull is added
        // back, so the slide accelerates more slowly than a free fall.
        if (controllerBase.collisions.above || controllerBase.collisions.below)
        {
            if (controllerBase.collisions.slidingDownMaxSlope)
            {
                velocity.y += controllerBase.collisions.slopeNormal.y * -gravity * Time.deltaTime;
            }
            else
            {
                velocity.y = 0;
            }
        }

        transform.localScale = characterFacing;

        // This runs whether or not a dash is active, so it also restores moveSpeed to normalSpeed.
        // Crawl speed survives because HandleCrawling sets it again before the next
        // CalculateVelocity.
        if (isDashing && isAttacking || ((controllerBase.isDucking && !isSlideBusy) || (controllerBase.collisions.left || controllerBase.collisions.right)))
        {
            StopDashing();
        }
            
        animator.SetFloat("vSpeed", velocity.y);
        animator.SetFloat("speed", Mathf.Abs(velocity.x));
        // Public copy of this frame's horizontal velocity.
        velocityX = velocity.x;
    }

    public void SetDirectionalInput(Vector2 input)
    {
        // Assignments run in priority order. Attacking on the ground freezes movement, and ducking
        // outside a crawl space keeps only the vertical axis. Further down, a slide or a knockback
        // overrides everything.
        if (isAttacking && controllerBase.isGrounded)
            directionalInput = new Vector2(0, 0);
        else if (controllerBase.isDucking && !canCrawl)
            directionalInput = new Vector2(0, input.y);
        else
            directionalInput = input;
        

        // Releasing horizontal input ends a dash; this checks the raw input, not the filtered
        // value.
        if (isDashing && input.x == 0)
        {
            StopDashing();
        }
        if (isSlideBusy)
        {
            // A slide pushes in the facing direction regardless of the stick, since localScale.x
            // is 1 or -1.
            directionalInput = new Vector2(transform.localScale.x, 0);
        }
        if (isKnockedBack)
        {
            // Knockback drives toward the sign of the knockback's x, and zero counts as right.
            directionalInput = new Vector2(knockBackVelocity.x < 0 ? -1 : 1, 0);
        }
    }

    public void SetCharacterFacing(float facing)
    {
        // Zero input or any locking state keeps the previous facing, so the character does not
        // flip during an attack, slide, hang or knockback.
        if (facing == 0 || isAttacking || isSlideBusy || isHanging || isKnockedBack || !isInputEnabled)
            characterFacing.x = lastCharacterFacing.x;
        else
            characterFacing.x = facing;

        // Turning around cancels a dash.
        if (isDashing && characterFacing != lastCharacterFacing)
        {
            StopDashing();
        }

        transform.localScale = characterFacing;
        lastCharacterFacing = characterFacing;
        
    }

    void StopDashing()
    {
        moveSpeed = normalSpeed;
        isDashing = false;
        animator.SetBool("dashing", false);
    }

    public void OnJumpInputDown()
    {
        if (isDucking) return;
        // Every wall jump pushes away from the wall. With the wall on the left (wallDirX = -1),
        // input -1 toward it gives (7.5, 16) to climb, no input gives (8.5, 7), and input away
        // gives (18, 17).
        if (wallSliding)
        {
            if (wallDirX == directionalInput.x)
            {
                velocity.x = -wallDirX * wallJumpClimb.x;
                velocity.y = wallJumpClimb.y;
            }
            else if (directionalInput.x == 0)
            {
                velocity.x = -wallDirX * wallJumpOff.x;
                velocity.y = wallJumpOff.y;
            }
            else
            {
                velocity.x = -wallDirX * wallLeap.x;
                velocity.y = wallLeap.y;
            }
        }
        if (controllerBase.collisions.below)
        {
            // On a slope too steep to stand on, the jump follows the slope normal. Pressing into
            // the slope cancels the jump.
            if (controllerBase.collisions.slidingDownMaxSlope)
            {
                if (directionalInput.x != -Mathf.Sign(controllerBase.collisions.slopeNormal.x))
                { // not jumping against max slope
                    velocity.y = maxJumpVelocity * controllerBase.collisions.slopeNormal.y;
                    velocity.x = maxJumpVelocity * controllerBase.collisions.slopeNormal.x;
                }
            }
            else
            {
                velocity.y = maxJumpVelocity;
            }
        }
    }

    public void OnJumpInputUp()
    {
        // Releasing jump early caps upward speed at minJumpVelocity, which gives a jump height
        // anywhere between minJumpHeight and maxJumpHeight.
        if (velocity.y > minJumpVelocity)
        {
            velocity.y = minJumpVelocity;
        }
    }
    public void OnAttackInputPressed()
    {
        // attackToggle sets isAttacking at once, so presses during its 0.5 seconds are ignored.
        if(!isAttacking && !isHanging)
        StartCoroutine(attackToggle());
    }
    public void OnSpellAttackInputPressed()
    {
        if (player.currentWeapon && !isAttacking && !isHanging)
            StartCoroutine(weaponToggle());
    }
    public void OnChangeSpellInputPressed()
    {
        PlayerManager.Instance.ChangeSpell();
    }
    public void OnSlideInputPressed()
    {
        if (controllerBase.isGrounded && !isMoveBusy)
        {
            // Down+Jump on a one-way platform drops through it, and isMoveBusy blocks another
            // slide or drop for 0.2 seconds.
            if (controllerBase.collisions.onPlatform)
            {
                isMoveBusy = true;
                controllerBase.isDucking = false;
                controllerBase.FallThroughPlatform();
                StartCoroutine(jumpFromPlatformTimer());
            }
            else
            {
                // isSlideRecharged adds a 0.5-second cooldown after the slide's own 0.5 seconds.
                if (!isSlideBusy && isSlideRecharged)
                {
                    isMoveBusy = true;
                    isSlideBusy = true;
                    moveSpeed = slideSpeed;
                    Debug.Log("Slide MoveSpeed: " + moveSpeed);
                    StartCoroutine(slideTimer());
                }
            }
        }
    }

    public void OnDashInputPressed()
    {
        // Dashes only start on the ground; Update, SetDirectionalInput and SetCharacterFacing end
        // them.
        if (controllerBase.isGrounded)
        {
            isDashing = true;
            moveSpeed = dashSpeed;
            animator.SetBool("dashing", true);
        }
    }

    public void OnDuckInputDown()
    {
        if (controllerBase.isGrounded)
        {
            controllerBase.isDucking = true;
        }
    }

    public void OnDuckInputUp()
    {
        // The player only stands up when there is headroom; otherwise they stay ducked.
        if (!isSlideBusy && controllerBase.IsDirectionClear(Vector2.up))
        {
            controllerBase.isDucking = false;
        }
    }

    public void BumpIntoEnemy(Vector2 knockback)
    {
        // Bumps during an ongoing knockback are ignored, so velocity is not reset mid-flight.
        if (!isKnockedBack)
        {
            isKnockedBack = true;
            knockBackVelocity = knockback;
            velocity.x = knockback.x;
            velocity.y = knockback.y;
            TriggerKnockback();
        }
    }

    public void TriggerKnockback()
    {
        StopDashing();
        StartCoroutine(doKnockback());
    }

    IEnumerator doKnockback()
    {
        bool isAirborn = false;
        // The flag clears only after the player has left the ground and then landed again.
        while (isKnockedBack)
        {
            if (!controllerBase.isGrounded)
            {
                isAirborn = true;
            }
            if (isAirborn && controllerBase.isGrounded)
            {
                isKnockedBack = false;
            }
            yield return new WaitForEndOfFrame();
                
        }

        velocity.x = 0;

        // Death waits until the knockback has landed.
        if (player.isDead)
            player.TriggerDeath();

        yield return null;
    }

    #region Coroutines

    IEnumerator jumpFromPlatformTimer()
    {
        yield return new WaitForSeconds(0.2f);
        isMoveBusy = false;
    }

    IEnumerator slideTimer()
    {
        // The cooldown starts with the slide, and the slide lasts 0.5 seconds before the checks
        // below.
        isSlideRecharged = false;
        animator.Play(Animator.StringToHash("PlayerSlide"));
        yield return new WaitForSeconds(0.5f);
        moveSpeed = normalSpeed;
        isMoveBusy = false;
        isSlideBusy = false;
        // If there is no headroom after the slide, the player stays ducked. Otherwise horizontal
        // speed stops, and ducking follows whether Down is still held.
        if (controllerBase.isGrounded && !controllerBase.IsDirectionClear(Vector2.up))
        {
            isDuckStuck = true;
        }
        else
        {
            isDuckStuck = false;
            velocity.x = 0;
            controllerBase.isDucking = controls.Down.IsPressed;
        }

        yield return new WaitForSeconds(0.5f);
        isSlideRecharged = true;
    }

    IEnumerator attackToggle()
    {
        isMoveBusy = true;
        isAttacking = true;
        animator.SetTrigger("attack");
        player.PlayAttackSound();
        // A melee attack locks movement for 0.5 seconds, while the spell attack in weaponToggle
        // only sets isAttacking, for 0.4 seconds.
        yield return new WaitForSeconds(0.5f);
        isMoveBusy = false;
        isAttacking = false;
    }

    IEnumerator weaponToggle()
    {
        isAttacking = true;
        animator.SetTrigger("weapon");
        yield return new WaitForSeconds(0.4f);
        isAttacking = false;
    }

    #endregion

    #region Crawling

    void HandleCrawling()
    {
        // Reset every frame. Crawling counts only while ducked and moving faster than 0.01 in
        // either direction.
        isCrawling = false;

        if(controllerBase.isDucking) 
        { 
            if (velocity.x <= -0.01f || velocity.x >= 0.01f)
            {
                isCrawling = true;
                // A slide into a crawl space keeps slide speed.
                if (!isSlideBusy)
                    moveSpeed = crawlSpeed;
            }
        }
    }


    #endregion

    #region Climbing

    void HandleClimbing()
    {
        // Dying while hanging drops the player from the ledge.
        if(isHanging)
        {
            if(player.isDead)
            {
                LetGoFromHanging();
                return;
            }
        }

        // A ledge is grabbed only while falling. The player is placed half a standing width behind
        // the grip, on the side they face away from, and half a standing height below it.
        if (canClimb && !isHanging && !isLettingGo && !isClimbing && velocity.y < 0)
        {
            isHanging = true;
            isLettingGo = false;
            animator.SetTrigger("hanging");
            Vector3 offsetDirection = new Vector3(controllerBase.standingSize.x / 2, controllerBase.standingSize.y / 2, 0);
            offsetDirection.x *= characterFacing.x;
            player.transform.position = activeGrip.transform.position - offsetDirection;
            AudioManager.Instance.PlayPlayerSound(player.climbGripSound);
        }
        
        if (isHanging && !isLettingGo) {
            velocity.x = 0;
            velocity.y = 0;

            // Pushing away from the ledge, Down+Jump, or Jump with no horizontal input each
            // release the grip. Only the last also jumps upward at maxJumpVelocity.
            if(directionalInput.x != 0)
            {
                if(directionalInput.x != characterFacing.x)
                {
                    isHanging = false;
                    isLettingGo = true;
                    animator.SetTrigger("landed");
                }
            }
            if(controls.Down.IsPressed && controls.Jump.IsPressed)
            {
                isHanging = false;
                isLettingGo = true;
                animator.SetTrigger("landed");
            }

            if (!isClimbing && !isLettingGo)
            {
                if (directionalInput.x == 0 && controls.Jump.WasPressed)
                {
                    isHanging = false;
                    isLettingGo = true;
                    animator.SetTrigger("landed");
                    velocity.y = maxJumpVelocity;
                }
            }
            

            if (!isClimbing)
            {
                // Up, or Jump while pushing toward the ledge, starts the climb. Input stays
                // disabled until FinishClimb restores it.
                if (controls.Up.IsPressed || (directionalInput.x == characterFacing.x && controls.Jump.IsPressed))
                {
                    isInputEnabled = false;
                    isClimbing = true;
                    animator.SetTrigger("done");
                }
            }           
        }
    }

    public void LetGoFromHanging()
    {
        isHanging = false;
        isLettingGo = true;
        animator.SetTrigger("landed");
    }

    void FinishClimb()
    {
        // Places the player one standing width past the grip in the facing direction, and half a
        // standing height plus 0.13 above it. The player ducks first and stands only if there is
        // headroom.
        Vector3 offsetDirection = new Vector3(controllerBase.standingSize.x, -(controllerBase.standingSize.y / 2 + 0.03f + 0.1f), 0);
        offsetDirection.x *= -characterFacing.x;
        player.transform.position = activeGrip.transform.position - offsetDirection;
        controllerBase.isDucking = true;
        if(controllerBase.IsDirectionClear(Vector2.up))
        {
            controllerBase.isDucking = false;
            animator.Play("PlayerIdle");
        }
        isHanging = false;
        isClimbing = false;
        canClimb = false;
        isInputEnabled = true;
    }

    #endregion

    #region WallSlide

    void HandleWallSliding()
    {
        // Any state without a left contact counts as a wall on the right. The value only matters
        // once the side-contact check below passes.
        wallDirX = (controllerBase.collisions.left) ? -1 : 1;
        wallSliding = false;
        // Wall sliding needs side contact, no ground below and downward speed.
        if ((controllerBase.collisions.left || controllerBase.collisions.right) && !controllerBase.collisions.below && velocity.y < 0)
        {
            wallSliding = true;

            if (velocity.y < -wallSlideSpeedMax)
            {
                velocity.y = -wallSlideSpeedMax;
            }

            // While the timer is positive, the player is held with no horizontal speed. Input away
            // from the wall counts the timer down, and any other input rearms it. Once it reaches
            // zero, the next frame leaves horizontal speed free and rearms it; this also happens
            // on first contact, since the timer starts at 0.
            if (timeToWallUnstick > 0)
            {
                velocityXSmoothing = 0;
                velocity.x = 0;

                if (directionalInput.x != wallDirX && directionalInput.x != 0)
                {
                    timeToWallUnstick -= Time.deltaTime;
                }
                else
                {
                    timeToWallUnstick = wallStickTime;
                }
            }
            else
            {
                timeToWallUnstick = wallStickTime;
            }

        }
    }

    #endregion

    void CalculateVelocity()
    {
        float targetVelocityX = directionalInput.x * moveSpeed;
        // SmoothDamp eases toward input times moveSpeed over 0.1 s on the ground or 0.2 s in the
        // air. velocityXSmoothing carries its state between frames.
        velocity.x = Mathf.SmoothDamp(velocity.x, targetVelocityX, ref velocityXSmoothing, (controllerBase.collisions.below) ? accelerationTimeGrounded : accelerationTimeAirborne);

        velocity.y += gravity * Time.deltaTime;
    }


    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "CrawlSpace")
        {
            canCrawl = true;
        }
    }

    void OnTriggerStay2D(Collider2D other)
    {
        if (other.tag == "ClimbGrip")
        {
            if(velocity.y < 0 && !canClimb && !isLettingGo && !isClimbing)
            {
                float gripPosition = other.transform.position.x;
                float playerPosition = player.transform.position.x;
                float diff = gripPosition - playerPosition;
                // A grip is taken only while falling and facing it. For example, with the grip at
                // x 5 and the player at x 4, diff is 1 > 0, so the player must face right.
                if((diff < 0 && characterFacing.x < 0) || (diff > 0 && characterFacing.x > 0))
                {
                    activeGrip = other.transform;
                    canClimb = true;
                }
            }
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.tag == "CrawlSpace")
        {
            canCrawl = false;
            isCrawling = false;
            moveSpeed = normalSpeed;
            // Leaving a crawl space stands the player up if there is headroom or they are
            // airborne.
            if (controllerBase.IsDirectionClear(Vector2.up) || !controllerBase.isGrounded)
            {
                controllerBase.isDucking = false;
            }
        }
        if (other.tag == "ClimbGrip")
        {
            // Leaving a grip's trigger clears isLettingGo, which allows the next grab.
            canClimb = false;
            isLettingGo = false;
            isClimbing = false;
        }
    }
}
