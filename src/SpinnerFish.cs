/*
 * A fish that chases and eats clicker objects, and otherwise drifts with random spins. Each frame,
 * Update keeps or picks a target among the container's clicker objects and adds to its eat time
 * while in range. It then runs the inherited wall, obstruction, movement, motion-state and outline
 * steps. UpdateMove integrates acceleration and any active torque into a velocity clamped to the
 * data's speed limits. UpdateMotionState either follows the target or, every rotation_Interval
 * seconds, rolls one of eight behaviours that set the Spin power and may start a torque coroutine.
 */
using MoreMountains.Tools;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpinnerFish : Fish
{
    public Spin spin;

    protected override void Update()
    {
        UpdateNeighbors();

        if (MMSingleton<ObjectContainer>.Instance.IsReserveClickerObject())
        {
            if (targetClickerObject != null)
            {
                // Catches a target removed from the container while its reference is still held;
                // the target is then dropped and a new one is searched for in the same frame.
                if (MMSingleton<ObjectContainer>.Instance.IsContainClickerObjectGUID(targetClickerObjectGuid))
                {
                    transform.LookAt(targetClickerObject.transform.position);
                    // Steers straight at the target with maxSpeed as the magnitude; UpdateMove
                    // applies this and then clears it.
                    accel = (targetClickerObject.transform.position - transform.position).normalized * data.maxSpeed;
                }
                else
                {
                    targetClickerObject = null;
                    targetClickerObjectGuid = "";
                }
            }

            if (targetClickerObject == null)
            {
                // Only clicker objects strictly closer than 0.4 units qualify.
                targetClickerObject = MMSingleton<ObjectContainer>.Instance.GetMostNearClickerObject(transform.position, 0.4f);
                if (targetClickerObject != null)
                {
                    targetClickerObjectGuid = targetClickerObject.GetGuid();
                }
            }

            if (targetClickerObject != null)
            {
                if (Vector3.Distance(transform.position, targetClickerObject.transform.position) < 0.1f)
                {
                    // eatTime is not reset when the fish leaves range. With an eatTimeMax of 1,
                    // the fish calls SuccessObject once per second of total contact.
                    eatTime += Time.deltaTime;
                    if (eatTime >= eatTimeMax)
                    {
                        targetClickerObject.SuccessObject(Power, true);
                        eatTime = 0;
                        MMSingleton<AquariumGameManager>.Instance.PlayPointGetUi(transform.position, Power);
                    }
                }
            }
        }

        wallJudge = false;
        UpdateWalls();

        UpdateObstruct();

        UpdateMove();

        UpdateMotionState();

        EditOutline();
    }

    protected override void UpdateMove()
    {
        if (motionState == MotionState.Idle)
        {
            // Idle zeroes the pitch while keeping yaw and roll, and skips all movement.
            transform.localEulerAngles = new Vector3(0, transform.localEulerAngles.y, transform.localEulerAngles.z);
            return;
        }

        float dt = Time.deltaTime;
        velocity += accel * dt;
        if (currentTorque != Vector3.zero)
        {
            // Torque is added as a direct velocity change each frame, not scaled by dt.
            velocity += currentTorque;
        }

        Vector3 dir = velocity.normalized;
        float spd = velocity.magnitude;
        // For example, with minSpeed 0.05, maxSpeed 0.2 and a speed of 0.5, the velocity becomes
        // 0.2 in the same direction. A zero velocity stays zero because its normalized direction
        // is zero.
        velocity = Mathf.Clamp(spd, data.minSpeed, data.maxSpeed) * dir;

        pos += velocity * dt;
        transform.position = pos;

        colPos = BasePositionObject.transform.position;

        // Cleared so that each frame's steering must be set again.
        accel = Vector3.zero;

        preAccel = Vector3.zero;
    }

    protected override void UpdateMotionState()
    {
        if (targetClickerObject != null)
        {
            // Returning here skips the random spins for as long as a target exists.
            if ((Vector3.Distance(targetClickerObject.transform.position, transform.position) <= 0.01f))
            {
                motionState = MotionState.Idle;
            }
            else
            {
                motionState = MotionState.Swim;
            }
            return;
        }

        t += Time.deltaTime;

        if (t >= rotation_Interval)
        {
            // Integer Range excludes 8, so each case has a 1/8 chance. Cases 0–3 apply normal
            // torque along the four up/right diagonals, 4–5 apply strong torque, 6 spins slowly
            // while idle, and 7 spins slowly while swimming.
            int r = UnityEngine.Random.Range(0, 8);

            if (r == 0)
            {
                spin.SpinPower = 1600f;
                StartCoroutine(ApplyTorque(-transform.up, -transform.right));
                motionState = MotionState.Swim;
            }
            else if (r == 1)
            {
                spin.SpinPower = 1600f;
                StartCoroutine(ApplyTorque(-transform.up, transform.right));
                motionState = MotionState.Swim;

            }
            else if (r == 2)
            {
                spin.SpinPower = 1600f;
                StartCoroutine(ApplyTorque(transform.up, -transform.right));
                motionState = MotionState.Swim;

            }
            else if (r == 3)
            {
                spin.SpinPower = 1600f;
                StartCoroutine(ApplyTorque(transform.up, transform.right));
                motionState = MotionState.Swim;

            }

            else if (r == 4)
            {
                spin.SpinPower = 1600f;
                StartCoroutine(ApplyStrongTorque(-transform.up, transform.right));
                motionState = MotionState.Swim;
            }
            else if (r == 5)
            {
                spin.SpinPower = 1600f;

                StartCoroutine(ApplyStrongTorque(-transform.up, -transform.right));
                motionState = MotionState.Swim;
            }

            else if (r == 6)
            {
                spin.SpinPower = 400f;
                motionState = MotionState.Idle;
            }
            else if (r == 7)
            {
                spin.SpinPower = 400f;
                motionState = MotionState.Swim;
            }

            // The timer resets only after a roll.
            t = 0;
        }
    }

    /// <summary>
    /// Like ApplyTorque, but the power starts at ten times firstTorquePower and fades linearly to
    /// zero over torqueTime. With a firstTorquePower of 0.01, the power is 0.05 halfway through.
    /// The direction is the normalized sum of the axes captured when the coroutine starts.
    /// </summary>
    protected IEnumerator ApplyStrongTorque(Vector3 v1, Vector3 v2 = default(Vector3))
    {
        float t = 0;

        while (t < (torqueTime))
        {
            t += Time.deltaTime;
            currentTorquePower = Mathf.Lerp(firstTorquePower * 10, 0, t / (torqueTime));

            currentTorque = (v1 + v2).normalized * currentTorquePower;
            yield return 0;
        }

        // Cleared at the end so UpdateMove stops adding it.
        currentTorque = Vector3.zero;
    }
}
