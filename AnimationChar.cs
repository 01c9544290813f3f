using UnityEngine;

/// <summary>
/// Drives the rider's animation from the car's state. Start chooses the high or low rig and sets
/// the wrap mode and layer of each clip. Update then rebuilds the clip blend weights every frame
/// and scales the turbo and drift effects. For the player it also sets the main camera's field of
/// view.
/// </summary>
public class AnimationChar : MonoBehaviour {

    public GameObject[] vDestroy;
    public GameObject[] vDestroyLow;
    public Animation charAnimation;
    public Animation charAnimationLow;
    public GameObject charHigh, charLow, landingStatus;
    public Car car;
    public InputJoystick moveJoystick;
    /// <summary>
    /// Steering sign for this frame (1, -1 or 0), recomputed in Update; it picks which
    /// side-blending branch runs.
    /// </summary>
    private int inputJoy;

    public Transform sfxTurbo, sfxDriftDScale, sfxDriftEScale, sfxDriftDPivot, sfxDriftEPivot, sfxDriftDRef,
        sfxDriftERef, sfxDriftDRefLow, sfxDriftERefLow;

    public Transform skidE, skidD;

    /// <summary>
    /// Uniform scale for both drift effect transforms. It copies the active drift clip weight while
    /// drifting and otherwise shrinks by gravity/10 per second, stopping at 0.
    /// </summary>
    private float newScaleDrift;

    /// <summary>
    /// Smoothed steering value, eased toward car.directionLatency for the player or car.headingNPC
    /// otherwise, and compared against car.SKIDMARK_THRESHOLD to choose run or drift blending.
    /// </summary>
    public float driftEasing;
    private bool lowAssets;

    void Start() {
        // Must run first because every later branch reads car.player; a name containing the text
        // of Global.player marks this car as the player.
        if (gameObject.name.IndexOf("" + Global.player) != -1) {
            car.player = true;
        }
        // In time trial, every non-player car loses its vDestroy objects.
        if (Global.gameModes == "timeTrial" && !car.player) {
            for (int i = 0; i < vDestroy.Length; i++)
            {
                Destroy(vDestroy[i]);
            }
        }

        lowAssets = false;

        // Only the listed device generations on the iPhone platform change the flag; any other
        // platform or generation keeps the false set above.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            switch (iPhoneSettings.generation)
            {
                case iPhoneGeneration.iPhone:
                    lowAssets = true;
                    break;
                case iPhoneGeneration.iPhone3G:
                    lowAssets = true;
                    break;
                case iPhoneGeneration.iPhone3GS:
                    lowAssets = true;
                    break;
                case iPhoneGeneration.iPodTouch1Gen:
                    lowAssets = true;
                    break;
                case iPhoneGeneration.iPodTouch2Gen:
                    lowAssets = true;
                    break;
                case iPhoneGeneration.iPodTouch3Gen:
                    lowAssets = true;
                    break;
                case iPhoneGeneration.iPad1Gen:
                    lowAssets = false;
                    break;
            }
        }

        // Forcing non-player cars to low means the test below only passes for non-player cars,
        // which lose skid marks and the vDestroyLow objects.
        if (!car.player) {
            lowAssets = true;
        }

        if (lowAssets && !car.player) {
            car.bSkidMarks = false;
            for (int i = 0; i < vDestroyLow.Length; i++) {
                Destroy(vDestroyLow[i]);
            }
        }
        
        // Any non-player car or low-asset player is switched to the low rig and the low drift
        // references, and charHigh is destroyed; a high-asset player keeps the high rig. All clip
        // setup below acts on whichever rig was kept.
        if (!car.player || lowAssets) {
            charAnimation = charAnimationLow;
            sfxDriftDRef = sfxDriftDRefLow;
            sfxDriftERef = sfxDriftERefLow;
            if (!car.player) {
                Destroy(landingStatus);
            }
            Destroy(charHigh);
        } else {
            // discard low assets
            Destroy(charLow);
        }

        // Idle and the six one-shot clips are only looked up when lowAssets is false, so the low
        // rig is never asked for them.
        charAnimation.animation.wrapMode = WrapMode.Loop;
        if (!lowAssets) {
            charAnimation["Idle"].enabled = true;
        }
        charAnimation["Run"].enabled = true;
        charAnimation["RunEsquerda"].enabled = true;
        charAnimation["RunDireita"].enabled = true;
        charAnimation["DriftEsquerda"].enabled = true;
        charAnimation["DriftDireita"].enabled = true;
        charAnimation["TurboReto"].enabled = true;
        if (!lowAssets) {
            charAnimation["Idle"].wrapMode = WrapMode.Loop;
        }

        charAnimation["Run"].wrapMode = WrapMode.Loop;
        charAnimation["RunEsquerda"].wrapMode = WrapMode.Loop;
        charAnimation["RunDireita"].wrapMode = WrapMode.Loop;
        charAnimation["DriftEsquerda"].wrapMode = WrapMode.Loop;
        charAnimation["DriftDireita"].wrapMode = WrapMode.Loop;
        charAnimation["TurboReto"].wrapMode = WrapMode.Loop;

        if (!lowAssets) {
            charAnimation["RunInicio"].wrapMode = WrapMode.Once;
            charAnimation["TurboFim"].wrapMode = WrapMode.Once;
            charAnimation["Comemorou"].wrapMode = WrapMode.Once;
            charAnimation["Moonwalker"].wrapMode = WrapMode.Once;
            charAnimation["Derrota"].wrapMode = WrapMode.Once;
            charAnimation["BatidaDireita"].wrapMode = WrapMode.Once;
        }
        
        charAnimation["Salto"].wrapMode = WrapMode.Once;

        // In Unity's Animation component, higher layers take weight first. The one-shots and Salto
        // (6) therefore sit over TurboReto (4), then the drift clips (3), then the side runs (2),
        // Run (1) and Idle (0).
        if (!lowAssets) {
            charAnimation["RunInicio"].layer = 6;
            charAnimation["TurboFim"].layer = 6;
            charAnimation["Comemorou"].layer = 6;
            charAnimation["Moonwalker"].layer = 6;
            charAnimation["Derrota"].layer = 6;
            charAnimation["BatidaDireita"].layer = 6;
        }
        
        charAnimation["Salto"].layer = 6;
        charAnimation["TurboReto"].layer = 4;
        charAnimation["DriftEsquerda"].layer = 3;
        charAnimation["DriftDireita"].layer = 3;
        charAnimation["RunEsquerda"].layer = 2;
        charAnimation["RunDireita"].layer = 2;
        charAnimation["Run"].layer = 1;
        if (!lowAssets) {
            charAnimation["Idle"].layer = 0;
        }
    }

    /// <summary>
    /// Cross-fades to the named clip. With lowAssets set, the six one-shot names are skipped, so
    /// callers can pass them whichever rig is active.
    /// </summary>
    public void playAnim(string anim)
    {
        if (!(lowAssets) || (lowAssets && !(anim == "RunInicio" || anim == "TurboFim" || anim == "Comemorou" ||
                                            anim == "Moonwalker" || anim == "Derrota" || anim == "BatidaDireita")))
        {
            charAnimation.CrossFade(anim);
        }
    }
	
	void Update () {
		// Controlando os blend weights da animação
        // bloco de código que funciona para jogador (easing no player) e NPC
        if (car.player)
        {
            // The player eases at rate 1 per second, and the steering sign comes straight from
            // car.incrementSteer.
            driftEasing = Mathf.Lerp(driftEasing, car.directionLatency, 1f * Time.deltaTime);
            if (car.incrementSteer > 0f)
            {
                inputJoy = 1;
            }
            else if (car.incrementSteer < 0f)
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
            // ele interpola o valor até de fato atingir os valores corretos
            driftEasing = Mathf.Lerp(driftEasing, car.headingNPC, 2f * Time.deltaTime);
            // Non-player cars use a dead zone of 0.3 on the eased heading: 0.5 gives 1, -0.2 gives
            // 0, -0.4 gives -1.
            if (Mathf.Abs(driftEasing) > 0.3f)
            {
                if (driftEasing > 0)
                {
                    inputJoy = 1;
                }
                else
                {
                    inputJoy = -1;
                }
            }
            else
            {
                inputJoy = 0;
            }

        }

        // final da parte de ajuste do easing de player/NPC

        // partículas na flame
        float flameNew;
        // Fraction of the way from MAX_SPEED toward MAX_SPEED_TURBO, and 0 while jumping or at or
        // below MAX_SPEED. With MAX_SPEED 100, MAX_SPEED_TURBO 150 and speed 125 it gives 0.5. It
        // is not clamped, so speeds past MAX_SPEED_TURBO exceed 1. It also drives the FOV below.
        if (car.currentSpeed > car.MAX_SPEED && !car.jumping)
		{
			flameNew = (car.currentSpeed-car.MAX_SPEED)/(car.MAX_SPEED_TURBO-car.MAX_SPEED);
		}else
		{
			flameNew = 0f;
		}
		sfxTurbo.transform.localScale = new Vector3(flameNew, flameNew, flameNew);

        // tamanho das partículas na borda dos pneus tem de acordo com o drift
        if (newScaleDrift > 0)
		{
			newScaleDrift -= car.gravity/10*Time.deltaTime;
		}else
		{
			newScaleDrift = 0;
		}
				
		// Both rates feed Lerp with Time.deltaTime. Each frame closes about rate×deltaTime of the
		// gap to the target.
		float rateChangeTurbo = 2f;
		float rateChangeInputReturn = 2f;
		
		if (charAnimation["TurboReto"].weight > 0f)
		{
			charAnimation["TurboReto"].weight -= car.gravity/7*Time.deltaTime;
		}else
		{
			charAnimation["TurboReto"].weight = 0f;
		}
		
		if (charAnimation["Run"].weight > 0f)
		{
			charAnimation["Run"].weight -= car.gravity/10*Time.deltaTime;
		}else
		{
			charAnimation["Run"].weight = 0f;
		}
        if (!lowAssets) {
            if (charAnimation["Idle"].weight > 0f) {
                charAnimation["Idle"].weight -= car.gravity / 10 * Time.deltaTime;
            } else {
                charAnimation["Idle"].weight = 0f;
            }
        }
        // Above MAX_SPEED, TurboReto takes the same fraction as the flame, and Run and Idle take
        // the remainder (0.5 gives Run 0.5). Below it, Run is speed/MAX_SPEED and Idle the rest:
        // speed 25 with MAX_SPEED 100 gives Run 0.25 and Idle 0.75.
        if (car.currentSpeed > car.MAX_SPEED)
        {
            charAnimation["TurboReto"].weight = (car.currentSpeed - car.MAX_SPEED) / (car.MAX_SPEED_TURBO - car.MAX_SPEED);
            if (!lowAssets) {
                charAnimation["Idle"].weight = 1f - charAnimation["TurboReto"].weight;
            }
            charAnimation["Run"].weight = 1f - charAnimation["TurboReto"].weight;
        }
        else
        {
            if (!lowAssets) {
                charAnimation["Idle"].weight = 1f - (car.currentSpeed / car.MAX_SPEED);
            }
            charAnimation["Run"].weight = car.currentSpeed / car.MAX_SPEED;
        }

		// Each side first drains the opposite pair's weights at gravity/10 per second. Only when
		// both of them reach 0 does this side ramp up, so the two sides never blend together.
		if (inputJoy > 0)
		{
            // esquerda
			if(charAnimation["DriftEsquerda"].weight > 0f)
			{
				charAnimation["DriftEsquerda"].weight-= car.gravity/10*Time.deltaTime;
			}else
			{
				charAnimation["DriftEsquerda"].weight = 0f;
			}
			if(charAnimation["RunEsquerda"].weight > 0f)
			{
				charAnimation["RunEsquerda"].weight-= car.gravity/10*Time.deltaTime;
			}else
			{
				charAnimation["RunEsquerda"].weight = 0f;
			}
			// Below the threshold, only the run clip rises and the drift clip fades. At or above
			// it, both rise, and the drift weight also sets newScaleDrift.
			if (driftEasing < car.SKIDMARK_THRESHOLD)
			{
				if (charAnimation["RunEsquerda"].weight <= 0f && charAnimation["DriftEsquerda"].weight <= 0f)
				{
					charAnimation["DriftDireita"].weight = Mathf.Lerp(charAnimation["DriftDireita"].weight, 0f, rateChangeTurbo * Time.deltaTime);
					if (car.player)
					{
						charAnimation["RunDireita"].weight = Mathf.Lerp(charAnimation["RunDireita"].weight, 1f, rateChangeTurbo * Time.deltaTime);
					}else
					{
						// A non-player's run target scales with the heading. For example,
						// driftEasing 0.5 with a threshold of 2 gives a target of 0.25, where the
						// player always targets 1.
						charAnimation["RunDireita"].weight = Mathf.Lerp(charAnimation["RunDireita"].weight, (driftEasing/car.SKIDMARK_THRESHOLD), rateChangeTurbo * Time.deltaTime);
					}
				}
			}else
			{
				if (charAnimation["RunEsquerda"].weight <= 0f && charAnimation["DriftEsquerda"].weight <= 0f)
				{
					charAnimation["RunDireita"].weight = Mathf.Lerp(charAnimation["RunDireita"].weight, 1f, rateChangeTurbo * Time.deltaTime);
					if (car.player)
					{
						charAnimation["DriftDireita"].weight = Mathf.Lerp(charAnimation["DriftDireita"].weight, 1f, rateChangeTurbo * Time.deltaTime);
					}else
					{
						charAnimation["DriftDireita"].weight = Mathf.Lerp(charAnimation["DriftDireita"].weight, (driftEasing/48f), rateChangeTurbo * Time.deltaTime);
					}
					newScaleDrift = charAnimation["DriftDireita"].weight;
				}
			}
			
		}else if (inputJoy < 0)
		{
            // direita
			if(charAnimation["DriftDireita"].weight > 0f)
			{
				charAnimation["DriftDireita"].weight-= car.gravity/10*Time.deltaTime;
			}else
			{
				charAnimation["DriftDireita"].weight = 0f;
			}
			if(charAnimation["RunDireita"].weight > 0f)
			{
				charAnimation["RunDireita"].weight-= car.gravity/10*Time.deltaTime;
			}else
			{
				charAnimation["RunDireita"].weight = 0f;
			}
            // In this branch a non-player's heading is negative, so its magnitude is used for both
            // the threshold test and the weight targets. The player keeps the signed value.
            float curDriftEasing = driftEasing;
            if (!car.player)
			{
                curDriftEasing = Mathf.Abs(driftEasing);
			}
			if (curDriftEasing < car.SKIDMARK_THRESHOLD)
			{
				if (charAnimation["RunDireita"].weight <= 0f && charAnimation["DriftDireita"].weight <= 0f)
				{
					charAnimation["DriftEsquerda"].weight = Mathf.Lerp(charAnimation["DriftEsquerda"].weight, 0f, rateChangeTurbo * Time.deltaTime);
					if (car.player)
					{
						charAnimation["RunEsquerda"].weight = Mathf.Lerp(charAnimation["RunEsquerda"].weight, 1f, rateChangeTurbo * Time.deltaTime);
					}else
					{
                        charAnimation["RunEsquerda"].weight = Mathf.Lerp(charAnimation["RunEsquerda"].weight, (curDriftEasing / car.SKIDMARK_THRESHOLD), rateChangeTurbo * Time.deltaTime);
					}
				}
			}else
			{
				if (charAnimation["RunDireita"].weight <= 0f && charAnimation["DriftDireita"].weight <= 0f)
				{
					charAnimation["RunEsquerda"].weight = Mathf.Lerp(charAnimation["RunEsquerda"].weight, 1f, rateChangeTurbo * Time.deltaTime);
					if (car.player)
					{
						charAnimation["DriftEsquerda"].weight = Mathf.Lerp(charAnimation["DriftEsquerda"].weight, 1f, rateChangeTurbo * Time.deltaTime);
					}else
					{
                        charAnimation["DriftEsquerda"].weight = Mathf.Lerp(charAnimation["DriftEsquerda"].weight, (curDriftEasing / 48f), rateChangeTurbo * Time.deltaTime);
					}
                        
					newScaleDrift = charAnimation["DriftEsquerda"].weight;
				}
			}
			
		}else if (inputJoy == 0)
		{
			// With no steering, all four side clips ease toward 0 at rate 2 per second.
			charAnimation["DriftEsquerda"].weight = Mathf.Lerp(charAnimation["DriftEsquerda"].weight, 0f, rateChangeInputReturn * Time.deltaTime);	
			charAnimation["RunEsquerda"].weight = Mathf.Lerp(charAnimation["RunEsquerda"].weight, 0f, rateChangeInputReturn * Time.deltaTime);			
			charAnimation["DriftDireita"].weight = Mathf.Lerp(charAnimation["DriftDireita"].weight, 0f, rateChangeInputReturn * Time.deltaTime);	
			charAnimation["RunDireita"].weight = Mathf.Lerp(charAnimation["RunDireita"].weight, 0f, rateChangeInputReturn * Time.deltaTime);
		}
		
		// Escalando o drift na Electric Wave
		sfxDriftDScale.transform.localScale = new Vector3(newScaleDrift, newScaleDrift, newScaleDrift);
		sfxDriftEScale.transform.localScale = new Vector3(newScaleDrift, newScaleDrift, newScaleDrift);
		
		// Torna as rodas e skidmarks com pivot igual ao transform das referências
		if(gameObject.name == "0Player")
		{
			sfxDriftDPivot.transform.position = sfxDriftDRef.transform.position;
			sfxDriftEPivot.transform.position = sfxDriftERef.transform.position;
			if(gameObject.name == "0Player")
			{
				skidE.transform.position = sfxDriftDRef.transform.position;
				skidD.transform.position = sfxDriftERef.transform.position;
			}
		}

        // FOV do player (quando está acima da velocidade máxima sobe em 20 para dar efeito de velocidade)
        if (car.player && car.enabled)
        {
            if (car.currentSpeed > car.MAX_SPEED)
            {
                Camera.main.fieldOfView = 50 + (20f * flameNew);
            }
            else
            {
                Camera.main.fieldOfView = 50;
            }
        }
	}
}
