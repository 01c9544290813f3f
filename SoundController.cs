/*
 * Drives the player car's engine and speed-alarm sounds from its speed on each physics step. Awake
 * finds the car and creates two looping audio sources that start silent. While RaceInfo.isRacing
 * is true, FixedUpdate maps speed to an engine pitch, using separate ranges below and above
 * MAX_SPEED, and SetVolume derives the engine volume from that pitch. Both sounds fade while the
 * car is jumping, while effects are off or after the race ends.
 */
using UnityEngine;
 
public class SoundController : MonoBehaviour
{
	private Car car;
 
	private AudioClip AlarmClip;
	public AudioSource Alarm;
 
	private AudioClip EngineClip;
	public AudioSource EAudio;
 
	public float EVolume = 1f;
 
	private float idlePitch = 0.3f;
	private float highPitchFirst = 1.2f;
	private float startPitch = 1f;
	private float highPitchSecond = 2f;
 
	private void Awake()
	{
		// The object and clip names are built from Global.player, so Awake throws if no object
		// named with that prefix plus Player exists.
		GameObject playerObject = GameObject.Find(Global.player+"Player");
		this.car = playerObject.GetComponent<Car>();
		this.EngineClip = Resources.Load("Motor"+Global.player) as AudioClip;
 
		this.AlarmClip = Resources.Load("alarme") as AudioClip;
		this.Alarm = gameObject.AddComponent("AudioSource") as AudioSource;
		this.Alarm.clip = this.AlarmClip;
		this.Alarm.loop = true;
		this.Alarm.playOnAwake = true;
		this.Alarm.volume = 0f;
 
		this.EAudio = gameObject.AddComponent("AudioSource") as AudioSource;
		this.EAudio.loop = true;
		this.EAudio.playOnAwake = true;
		this.EAudio.clip = this.EngineClip;
		this.EAudio.volume = 0f;
	}
 
	private void FixedUpdate()
	{
		if (RaceInfo.isRacing)
		{
			int gear = 0;
			float speedRatio = 0f;
			// Above MAX_SPEED, speedRatio becomes the fraction of the turbo range used. For example,
			// with MAX_SPEED 100 and MAX_SPEED_TURBO 150, a speed of 125 gives 0.5.
			if (this.car.currentSpeed > this.car.MAX_SPEED)
			{
				gear = 1;
				speedRatio = (this.car.currentSpeed - this.car.MAX_SPEED) / (this.car.MAX_SPEED_TURBO - this.car.MAX_SPEED);
 
				this.Alarm.pitch = 0.5f + speedRatio;
				if (this.car.jumping || !Global.bEffect || RaceInfo.hasFinishedRace)
				{
					this.Alarm.volume = Mathf.Lerp(this.Alarm.volume, 0f, 1f * Time.deltaTime);
				}
				else if (speedRatio > 0.5f)
				{
					// At a speedRatio of 0.8 the alarm pitch is 1.3 and its volume is (0.8 - 0.5)
					// × 0.3 = 0.09; at or below 0.5 the alarm fades instead.
					this.Alarm.volume = (speedRatio - 0.5f) * 0.3f;
				}
				else
				{
					this.Alarm.volume = Mathf.Lerp(this.Alarm.volume, 0f, 1f * Time.deltaTime);
				}
			}
			else
			{
				speedRatio = this.car.currentSpeed / this.car.MAX_SPEED;
				gear = 0;
				this.Alarm.pitch = 0f;
				this.Alarm.volume = 0f;
			}
 
			float pitch = 0f;
			if (gear == 0)
			{
				// Mathf.Lerp clamps its factor to 0..1. At half of MAX_SPEED the pitch is 0.75,
				// and in the turbo range a ratio of 0.5 gives 1.5.
				pitch = Mathf.Lerp(this.idlePitch, this.highPitchFirst, speedRatio);
			}
			else if (gear == 1)
			{
				pitch = Mathf.Lerp(this.startPitch, this.highPitchSecond, speedRatio);
			}
 
			this.SetPitch(pitch);
			this.SetVolume(pitch);
		}
	}
 
	public void SetPitch(float pitch)
	{
		this.EAudio.pitch = pitch;
	}
 
	public void SetVolume(float pitch)
	{
		// Pitches at or below startPitch give 0, so the whole normal-speed range targets 0.89 ×
		// EVolume. A pitch of 1.5 gives 0.5 and a target of 0.945 × EVolume.
		float turboBlend = Mathf.Lerp(0f, 1f, (pitch - this.startPitch) / (this.highPitchSecond - this.startPitch));
		float targetVolume = Mathf.Lerp(this.EVolume * 0.89f, this.EVolume, turboBlend);
		if (this.car.jumping || !Global.bEffect || RaceInfo.hasFinishedRace)
		{
			this.EAudio.volume = Mathf.Lerp(this.EAudio.volume, 0f, 1f * Time.deltaTime);
		}
		else
		{
			// The target is targetVolume while accelerating and 0.8 × targetVolume otherwise. The
			// volume eases toward it at a rate of 1 × deltaTime per step.
			this.EAudio.volume = Mathf.Lerp(this.EAudio.volume, targetVolume * 0.8f + targetVolume * 0.2f * Mathf.Clamp01(this.car.accelerating ? 1 : 0), 1f * Time.deltaTime);
		}
	}
}
