/*
 * Drives a character's legacy Animation blend weights and speed effects from the state of an
 * attached Car every frame. Start sets each clip's wrap mode and layer once. Update then reads a
 * steering sign, from player input or from the car's headingNPC. It eases every looping clip's
 * weight toward zero and raises only the clips that match the current speed, turbo and steering,
 * so unused poses fade out by themselves. The same frame scales the turbo and drift effect
 * transforms, moves the drift pivots and skid objects onto their reference transforms, and for the
 * player's car sets the main camera's field of view.
 */
using System;
using UnityEngine;

public class AnimationChar2 : MonoBehaviour
{
    public Animation charAnimation;
    public Car car;

    public InputJoystick moveJoystick;
    /// <summary>
    /// Steering sign for this frame: 1 for right, -1 for left, 0 for none; it is recomputed at the
    /// top of each Update.
    /// </summary>
    int inputJoy;

    public Transform sfxTurbo;
    public Transform sfxDriftDScale;
    public Transform sfxDriftEScale;
    public Transform sfxDriftDPivot;
    public Transform sfxDriftEPivot;
    public Transform sfxDriftDRef;
    public Transform sfxDriftERef;
    public Transform skidE;
    public Transform skidD;

    /// <summary>
    /// Scale shared by both drift effect transforms; it rises while steering hard and otherwise
    /// falls by car.gravity/10 per second.
    /// </summary>
    float newScaleDrift = 0f;
    /// <summary>
    /// car.directionLatency smoothed over time; it sets the target weights of the turbo, run and
    /// drift side poses.
    /// </summary>
    float driftEasing;

    // Use this for initialization
    void Start()
    {
        // Loop is the default wrap mode; the one-shot clips are switched to Once further down.
        charAnimation.animation.wrapMode = WrapMode.Loop;

        // The looping clips are enabled up front so that Update can blend them only by setting
        // weights, without calling Play.
        charAnimation.animation["Idle"].enabled = true;
        charAnimation.animation["Run"].enabled = true;
        charAnimation.animation["RunEsquerda"].enabled = true;
        charAnimation.animation["RunDireita"].enabled = true;
        charAnimation.animation["DriftEsquerda"].enabled = true;
        charAnimation.animation["DriftDireita"].enabled = true;
        charAnimation.animation["TurboReto"].enabled = true;
        charAnimation.animation["TurboEsquerda"].enabled = true;
        charAnimation.animation["TurboDireita"].enabled = true;

        charAnimation.animation["Idle"].wrapMode = WrapMode.Loop;
        charAnimation.animation["Run"].wrapMode = WrapMode.Loop;
        charAnimation.animation["RunEsquerda"].wrapMode = WrapMode.Loop;
        charAnimation.animation["RunDireita"].wrapMode = WrapMode.Loop;
        charAnimation.animation["DriftEsquerda"].wrapMode = WrapMode.Loop;
        charAnimation.animation["DriftDireita"].wrapMode = WrapMode.Loop;
        charAnimation.animation["TurboReto"].wrapMode = WrapMode.Loop;
        charAnimation.animation["TurboEsquerda"].wrapMode = WrapMode.Loop;
        charAnimation.animation["TurboDireita"].wrapMode = WrapMode.Loop;

        // The one-shot clips go on the highest layer, 6. The legacy Animation component gives
        // weight to higher layers first, so a start, crash or celebration clip briefly overrides
        // the blended driving pose.
        charAnimation.animation["RunInicio"].wrapMode = WrapMode.Once;
        charAnimation.animation["TurboInicio"].wrapMode = WrapMode.Once;
        charAnimation.animation["TurboFim"].wrapMode = WrapMode.Once;
        charAnimation.animation["Moonwalker"].wrapMode = WrapMode.Once;
        charAnimation.animation["Derrota"].wrapMode = WrapMode.Once;
        charAnimation.animation["Derrota2"].wrapMode = WrapMode.Once;
        charAnimation.animation["Comemorou"].wrapMode = WrapMode.Once;
        charAnimation.animation["BatidanaDireita"].wrapMode = WrapMode.Once;

        charAnimation.animation["RunInicio"].layer = 6;
        charAnimation.animation["TurboInicio"].layer = 6;
        charAnimation.animation["TurboFim"].layer = 6;
        charAnimation.animation["Moonwalker"].layer = 6;
        charAnimation.animation["Derrota"].layer = 6;
        charAnimation.animation["Derrota2"].layer = 6;
        charAnimation.animation["Comemorou"].layer = 6;
        charAnimation.animation["BatidanaDireita"].layer = 6;

        // The layer order decides which pose wins when several have weight: turbo side (5),
        // TurboReto (4), drift (3), turning run (2), Run (1), then Idle (0).
        charAnimation.animation["TurboEsquerda"].layer = 5;
        charAnimation.animation["TurboDireita"].layer = 5;
        charAnimation.animation["TurboReto"].layer = 4;

        charAnimation.animation["DriftEsquerda"].layer = 3;
        charAnimation.animation["DriftDireita"].layer = 3;
        charAnimation.animation["RunEsquerda"].layer = 2;
        charAnimation.animation["RunDireita"].layer = 2;

        charAnimation.animation["Run"].layer = 1;
        charAnimation.animation["Idle"].layer = 0;
    }

    /// <summary>
    /// Cross-fades to the clip with the given name, for example one of the layer-6 one-shots set up
    /// in Start.
    /// </summary>
    public void playAnim(String anim)
    {
        charAnimation.animation.CrossFade(anim);
    }

    // Update is called once per frame
    void Update()
    {
        // Mathf.Lerp with t = deltaTime closes about deltaTime of the remaining gap each frame. At
        // 60 fps that is roughly 1.7% per frame, so driftEasing trails directionLatency smoothly.
        driftEasing = Mathf.Lerp(driftEasing, car.directionLatency, 1f * Time.deltaTime);

        if (car.player)
        {
            // Right is tested first, so when the keyboard and the joystick disagree, right wins.
            if (Input.GetAxis("Horizontal") > 0 || moveJoystick.position.x > 0)
            {
                inputJoy = 1;
            }
            else if (Input.GetAxis("Horizontal") < 0 || moveJoystick.position.x < 0)
            {
                inputJoy = -1;
            }
            else
            {
                inputJoy = 0;
            }
        }
        else
        {
            // Cars not driven by the player take their steering sign from car.headingNPC.
            if (car.headingNPC > 0)
            {
                inputJoy = 1;
            }
            else if (car.headingNPC < 0)
            {
                inputJoy = -1;
            }
            else
            {
                inputJoy = 0;
            }
        }

        float scaleTurbo;
        if (car.currentSpeed > car.MAX_SPEED)
        {
            // The turbo effect jumps to 0.2 as soon as speed passes MAX_SPEED and then grows
            // linearly. For example, with MAX_SPEED 100, MAX_SPEED_TURBO 150 and speed 125, the
            // scale is 0.2 + 25/50 = 0.7.
            scaleTurbo = 0.2f + (car.currentSpeed - car.MAX_SPEED) / (car.MAX_SPEED_TURBO - car.MAX_SPEED);
        }
        else
        {
            scaleTurbo = 0;
        }
        sfxTurbo.transform.localScale = new Vector3(scaleTurbo, scaleTurbo, scaleTurbo);

        // A value that drops below zero here is reset to 0 on the next frame.
        if (newScaleDrift > 0)
        {
            newScaleDrift -= car.gravity / 10f * Time.deltaTime;
        }
        else
        {
            newScaleDrift = 0;
        }

        // For the player only, Fire1 plays the one-shot RunInicio over the blended pose.
        if (car.player && Input.GetButtonDown("Fire1"))
        {
            charAnimation.animation.CrossFade("RunInicio");
        }

        // decay and playingBlendWeight are both 1, so each eased weight moves about deltaTime of
        // its remaining gap per frame.
        float decay = 1f;
        float playingBlendWeight = 1f;
        // Every looping clip is eased toward 0 first. The branches below then raise only the clips
        // that match this frame, so any clip they do not refresh fades out gradually.
        charAnimation.animation["TurboEsquerda"].weight = Mathf.Lerp(charAnimation.animation["TurboEsquerda"].weight, 0, playingBlendWeight * Time.deltaTime);
        charAnimation.animation["TurboDireita"].weight = Mathf.Lerp(charAnimation.animation["TurboDireita"].weight, 0, playingBlendWeight * Time.deltaTime);
        charAnimation.animation["TurboReto"].weight = Mathf.Lerp(charAnimation.animation["TurboReto"].weight, 0, playingBlendWeight * Time.deltaTime);
        charAnimation.animation["DriftEsquerda"].weight = Mathf.Lerp(charAnimation.animation["DriftEsquerda"].weight, 0, playingBlendWeight * 1f * Time.deltaTime);
        charAnimation.animation["DriftDireita"].weight = Mathf.Lerp(charAnimation.animation["DriftDireita"].weight, 0, playingBlendWeight * 1f * Time.deltaTime);
        charAnimation.animation["RunEsquerda"].weight = Mathf.Lerp(charAnimation.animation["RunEsquerda"].weight, 0, playingBlendWeight * 1f * Time.deltaTime);
        charAnimation.animation["RunDireita"].weight = Mathf.Lerp(charAnimation.animation["RunDireita"].weight, 0, playingBlendWeight * 1f * Time.deltaTime);
        charAnimation.animation["Run"].weight = Mathf.Lerp(charAnimation.animation["Run"].weight, 0, playingBlendWeight * Time.deltaTime);
        charAnimation.animation["Idle"].weight = Mathf.Lerp(charAnimation.animation["Idle"].weight, 0, playingBlendWeight * Time.deltaTime);

        if (car.currentSpeed > car.MAX_SPEED)
        {
            // TurboReto aims at how far speed sits within the turbo range: 0 at MAX_SPEED and 1 at
            // MAX_SPEED_TURBO.
            charAnimation.animation["TurboReto"].weight = Mathf.Lerp(charAnimation.animation["TurboReto"].weight, (car.currentSpeed - car.MAX_SPEED) / (car.MAX_SPEED_TURBO - car.MAX_SPEED), decay * Time.deltaTime);
            if (inputJoy == 0)
            {
                // When going straight in turbo, Idle and Run take the weight that TurboReto
                // leaves. These weights are set directly, not eased.
                charAnimation.animation["Idle"].weight = 1f - charAnimation.animation["TurboReto"].weight;
                charAnimation.animation["Run"].weight = 1f - charAnimation.animation["TurboReto"].weight;
            }
        }
        else
        {
            if (inputJoy == 0)
            {
                // Below MAX_SPEED the straight pose is split by the speed ratio. For example,
                // speed 30 with MAX_SPEED 100 eases Idle toward 0.7 and Run toward 0.3.
                charAnimation.animation["Idle"].weight = Mathf.Lerp(charAnimation.animation["Idle"].weight, 1f - (car.currentSpeed / car.MAX_SPEED), decay * Time.deltaTime);
                charAnimation.animation["Run"].weight = Mathf.Lerp(charAnimation.animation["Run"].weight, (car.currentSpeed / car.MAX_SPEED), decay * Time.deltaTime);
            }
        }

        if (inputJoy > 0)
        {
            // The right turbo pose grows only after the left one has faded (the easing above only
            // nears 0, so below 0.01 counts). It stops once it reaches driftEasing/60.
            if (car.currentSpeed > car.MAX_SPEED && car.bTurbo)
            {
                if (charAnimation.animation["TurboEsquerda"].weight < 0.01f)
                {
                    charAnimation.animation["TurboEsquerda"].weight = 0;
                    if (charAnimation.animation["TurboDireita"].weight < driftEasing / 60f)
                    {
                        charAnimation.animation["TurboDireita"].weight += car.gravity / 5f * Time.deltaTime;
                    }
                }
            }
            else
            {
                // RunDireita gets driftEasing/SKIDMARK_THRESHOLD minus the current RunEsquerda
                // weight, clamped to 0..1. The right pose therefore stays at 0 until the left one
                // has faded. For example, driftEasing 15, threshold 20 and RunEsquerda 0.25 give
                // 0.75 - 0.25 = 0.5.
                float decayRunVirandoEsq = driftEasing / car.SKIDMARK_THRESHOLD;
                decayRunVirandoEsq -= charAnimation.animation["RunEsquerda"].weight;
                if (decayRunVirandoEsq > 1f) decayRunVirandoEsq = 1f;
                if (decayRunVirandoEsq < 0) decayRunVirandoEsq = 0;
                charAnimation.animation["RunDireita"].weight = decayRunVirandoEsq;

                // DriftDireita follows the same rule with 40 as the divisor. It reaches full
                // weight once driftEasing/40 exceeds the DriftEsquerda weight by 1.
                float decayVirandoEsq = driftEasing / 40f;
                decayVirandoEsq -= charAnimation.animation["DriftEsquerda"].weight;
                if (decayVirandoEsq > 1f) decayVirandoEsq = 1f;
                if (decayVirandoEsq < 0) decayVirandoEsq = 0;
                charAnimation.animation["DriftDireita"].weight = decayVirandoEsq;

                // The drift effects grow by car.gravity/5 per second, twice the decay rate. This
                // happens only while driftEasing exceeds SKIDMARK_THRESHOLD and the scale is below
                // 1.
                if (newScaleDrift < 1f && driftEasing > car.SKIDMARK_THRESHOLD)
                {
                    newScaleDrift += car.gravity / 5f * Time.deltaTime;
                }
            }
        }
        else if (inputJoy < 0)
        {
            // This mirrors the right-turn branch: TurboEsquerda grows only after TurboDireita has
            // faded below 0.01, and stops at driftEasing/60.
            if (car.currentSpeed > car.MAX_SPEED && car.bTurbo)
            {
                if (charAnimation.animation["TurboDireita"].weight < 0.01f)
                {
                    charAnimation.animation["TurboDireita"].weight = 0;

                    if (charAnimation.animation["TurboEsquerda"].weight < driftEasing / 60f)
                    {
                        charAnimation.animation["TurboEsquerda"].weight += car.gravity / 5f * Time.deltaTime;

                    }
                }
            }
            else
            {
                float decayRunVirandoDir = driftEasing / car.SKIDMARK_THRESHOLD;
                decayRunVirandoDir -= charAnimation.animation["RunDireita"].weight;
                if (decayRunVirandoDir > 1f) decayRunVirandoDir = 1f;
                if (decayRunVirandoDir < 0) decayRunVirandoDir = 0;
                charAnimation.animation["RunEsquerda"].weight = decayRunVirandoDir;

                // DriftEsquerda uses 60 as the divisor, so with no opposite weight it reaches full
                // weight at driftEasing 60.
                float decayVirandoDir = driftEasing / 60f;
                decayVirandoDir -= charAnimation.animation["DriftDireita"].weight;
                if (decayVirandoDir > 1f) decayVirandoDir = 1f;
                if (decayVirandoDir < 0) decayVirandoDir = 0;
                charAnimation.animation["DriftEsquerda"].weight = decayVirandoDir;

                if (newScaleDrift < 1f && driftEasing > car.SKIDMARK_THRESHOLD)
                {
                    newScaleDrift += car.gravity / 5f * Time.deltaTime;
                }

                Debug.Log(driftEasing + " runAnimEsq " + decayRunVirandoDir + " driftAnimEsq " + decayVirandoDir);
            }
        }

        // Both drift effects share one scale. The pivots are snapped to their reference transforms
        // every frame so that they follow the car.
        sfxDriftDScale.transform.localScale = new Vector3(newScaleDrift, newScaleDrift, newScaleDrift);
        sfxDriftEScale.transform.localScale = new Vector3(newScaleDrift, newScaleDrift, newScaleDrift);
        sfxDriftDPivot.transform.position = sfxDriftDRef.transform.position;
        sfxDriftEPivot.transform.position = sfxDriftERef.transform.position;
        // skidE is placed at sfxDriftDRef and skidD at sfxDriftERef.
        skidE.transform.position = sfxDriftDRef.transform.position;
        skidD.transform.position = sfxDriftERef.transform.position;

        // Only the player's car sets the camera's field of view.
        if (!car.player) return;
        // The field of view widens linearly from 50 to 70 across the turbo range; halfway through
        // the range it is 60.
        if (car.currentSpeed > car.MAX_SPEED)
        {
            Camera.main.fieldOfView = 50f + 20f * ((car.currentSpeed - car.MAX_SPEED) / (car.MAX_SPEED_TURBO - car.MAX_SPEED));
        }
        else
        {
            Camera.main.fieldOfView = 50f;
        }
    }
}
